// A localisable text of the database (a category's title): its key and the text shown for it.
internal class CareerState
{
	internal string Id;

	internal CareerState(string id)
	{
		this.Id = id;
	}

	internal string fqa(bool upper)
	{
		string text = this.Id;
		return upper ? text.ToUpperInvariant() : text;
	}
}
