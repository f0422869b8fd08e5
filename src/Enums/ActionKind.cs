/// <summary>
/// Values count up from None = 0, skip 6, and continue from daz = 7.
/// </summary>
internal enum ActionKind
{
	None, hq, dau, dav, daw, dax, daz = 7, dba,
	Charge, Cut, Default, Dive, Drive, Idle, Lift, Lob, Lunge, Push, Ready, Smash, Volley,
}
