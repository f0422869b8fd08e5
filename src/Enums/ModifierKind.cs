// The 18 strategy sliders (PlayerController.Strategy[side][kind]).
internal enum ModifierKind
{
	None = -1, bcg, eba, ebb, Effort, ebd, EnergySaving, FirstSided, ebg, ebh,
	NetApproach, Reach, ebk, Reaction, Reserved, SidePreference, LastSided, ebq = 17,
}
