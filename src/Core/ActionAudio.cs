using System.Collections.Generic;

// The action sounds started (CGameTe.PlayAction): no sound device, so the last ones are kept with where and when they play.
internal class ActionAudio
{
	internal struct Sound
	{
		internal ActionCode Action;
		internal string Name;
		internal int Pan, Start, Delay, Variant, Channel;
		internal bool Positional;
		internal float Volume;
	}

	internal const int MaxSounds = 32;
	internal readonly List<Sound> Playing = new List<Sound>();

	internal ActionCode Play(Sound sound)
	{
		if (sound.Action == ActionCode.None || sound.Action == ActionCode.Blocked)
		{
			return sound.Action;
		}
		if (Playing.Count == MaxSounds)
		{
			Playing.RemoveAt(0);
		}
		Playing.Add(sound);
		return sound.Action;
	}

	// Plays action a again from step start (a linked court asked for it once more), at pan b and volume c.
	internal void Retrigger(ActionCode a, int b, int start, float c)
	{
		int index = Playing.FindLastIndex(s => s.Action == a);
		Sound sound = index >= 0 ? Playing[index] : new Sound { Action = a, Variant = -1, Channel = -1, Positional = true };
		if (index >= 0)
		{
			Playing.RemoveAt(index);
		}
		sound.Pan = b;
		sound.Start = start;
		sound.Volume = c;
		Play(sound);
	}
}
