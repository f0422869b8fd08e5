internal class CheatInput
{
	internal class Binding
	{
		internal string hcr;
		internal int hcs;
	}

	internal static Binding[] hcr = new Binding[32];
	internal static int hdo;

	static CheatInput()
	{
		for (int i = 0; i < hcr.Length; i++)
		{
			hcr[i] = new Binding();
		}
	}
}
