// Menu ids (CGameSys.m_Menu).
internal enum gp
{
	/// <summary>
	/// None is 0, so a default menu id reads as None. Main is 1.
	/// </summary>
	None, Main,
}
