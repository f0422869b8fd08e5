using UnityEngine;

internal class CheatInput
{
	internal class Binding
	{
		internal string hcr;
		internal int hcs;
	}

	internal static Binding[] hcr = new Binding[32];
	internal static int hdo;

	internal static bool cty()
	{
		for (KeyCode key = KeyCode.A; key <= KeyCode.Z; key++)
		{
			if (Input.GetKeyDown(key))
			{
				return true;
			}
		}
		return false;
	}

	static CheatInput()
	{
		for (int i = 0; i < hcr.Length; i++)
		{
			hcr[i] = new Binding();
		}
	}
}
