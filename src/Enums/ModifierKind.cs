// The 18 strategy sliders (PlayerController.Strategy[side][kind]); eba = EnergySaving, ebq = Reserved (the XP boost slot).
internal enum ModifierKind
{
	None = -1, bcg, EnergySaving, ebb, Effort, ebd, Reach, Reaction, ebg, ebh,
	NetApproach, SidePreference, ebk, FirstSided, LastSided = 16, Reserved,
}
