// The price bands of a staff record (the coach's own, set by CoachData.Reset/ApplyCoachSettings).
internal partial class PlayerRecord
{
	internal PriceBand dqt;

	internal PriceBand dqu;
}
