// Index into PlayerController.AnimationNames (82 states): 0-24 strokes, 25-49 their _Acc variants (+25),
// 50+ waiting/moves/reactions, 69+ judges and crowd (AnimationTrack.ClampStateIndex).
internal enum AnimState
{
	None = -1, yx = -2,
	Default = 0, HeadDuck, GuardLow, Backhand, HalfTurn, GuardHigh, Dodge, SideStep, ya, xx, za,
	SlideForehand, JumpRise, JumpPeak, SlideBackhand, zh, JumpLand,
	StretchForehand, Duck, xy, StretchBackhand, Rise, yw, StretchVolleyForehand, yy,
	yz = 27, bar = 49, Stand = 50, bat = 51, bay = 52, Flip = 53, LeanLeft = 54, LeanRight, TurnForward, TurnBack, Idle,
	Bounce = 59, Recoil, Land, Hold, Neutral, Lob = 64,
	yu = 69, bbn = 71, bbo = 72, yv = 73, bbq = 74, bbf = 79, bbi = 80, bby = 81,
	TPose = 82,
}
