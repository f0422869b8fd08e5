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

	// The keyboard is the first controller (m_pAttachedInput[0]); the others have no device. Read into a human
	// player's input as the network and demos carry it (PeerSync.PackedInput): W/A/S/D run (W toward the net), at full
	// amplitude in one of the 64 directions; Space hits (ActionCode 1), K slices (2: IsReadyToAct), L hits an
	// accelerated shot (3: IsInRecovery).
	internal void Read(PlayerController player)
	{
		if (this != CGameSys.m_pAttachedInput[0])
		{
			return;
		}
		int x = (Input.GetKey(KeyCode.D) ? 1 : 0) - (Input.GetKey(KeyCode.A) ? 1 : 0);
		int y = (Input.GetKey(KeyCode.W) ? 1 : 0) - (Input.GetKey(KeyCode.S) ? 1 : 0);
		player.ActionCode = Input.GetKey(KeyCode.Space) ? 1 : Input.GetKey(KeyCode.K) ? 2 : Input.GetKey(KeyCode.L) ? 3 : 0;
		player.InputAmplitude = x != 0 || y != 0 ? 7 : 0;
		player.InputDirection = Mathf.RoundToInt(Mathf.Atan2(-player.Circuit * y, -player.Circuit * x) * 32f / Mathf.PI) & 63;
	}

	static CheatInput()
	{
		for (int i = 0; i < hcr.Length; i++)
		{
			hcr[i] = new Binding();
		}
	}
}
