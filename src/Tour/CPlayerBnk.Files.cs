namespace n
{
	internal partial class CPlayerBnk
	{
		internal static readonly string[] FileGroups = { string.Empty, "Strokes", "Volley", "Slide", "Serve" };

		// The player's animation info files: [0] his own (the model's), then by motion group (strokes, volley/smash, slide, serve).
		internal string[] Files = new string[5];

		// The files of model a for a woman when b, else a man: his own, and the gender's files of each group.
		internal void bmh(string a, bool b)
		{
			this.Files[0] = a;
			for (int i = 1; i < this.Files.Length; i++)
			{
				this.Files[i] = (b ? "Female" : "Male") + FileGroups[i];
			}
		}
	}
}
