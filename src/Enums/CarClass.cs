// Reaction state of a player (PlayerController.bhz = ReactState = PlanClass).
internal enum CarClass
{
	/// <summary>
	/// None is 0, so an unset field reads as None. Planned is 5.
	/// </summary>
	None, Locked, den, Active, Braking, Planned,
}
