/// <summary>
/// Three values: Idle 0, Slide 1, Leap 2, in order.
/// </summary>
internal enum RallyPhase
{
	Idle, Slide, Leap,
}
