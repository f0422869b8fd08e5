// PlayerController.StrikeReactions, in StrokeNames order (Front = forehand).
internal enum Reaction
{
	/// <summary>
	/// Numbered 0 to 6 by position, so the order stated above must be kept.
	/// </summary>
	Front, Backhand, VolleyFH, VolleyBH, Serve, Smash, Other,
}
