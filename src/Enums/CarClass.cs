// Reaction state of a player (PlayerController.bhz = ReactState = PlanClass).
internal enum CarClass
{
	None, Locked, Active, Braking, Planned,
}
