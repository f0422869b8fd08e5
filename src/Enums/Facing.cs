// Stroke family of an animation (PlayerController.StrikeFacings), in StrokeNames order.
internal enum Facing
{
	Forehand, Backhand, VolleyFH, VolleyBH, Service, Smash,
}
