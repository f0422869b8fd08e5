// Index into PlayerController.AnimationNames (82 states): 0-24 strokes, 25-49 their _Acc variants (+25),
// 50-68 waiting/moves/reactions, 69-79 judges, 80-81 crowd (AnimationTrack.ClampStateIndex).
internal enum AnimState
{
	None = -1, yx = -2,
	Default = 0, HeadDuck, GuardLow, Backhand, HalfTurn, GuardHigh, Dodge, SideStep, ya, TurnBack, TurnForward,
	SlideForehand, JumpRise, JumpPeak, SlideBackhand, zh, JumpLand,
	StretchForehand, za, yw, StretchBackhand, yy = 22, StretchVolleyForehand, yz,
	bar = 49, Stand, bat, bay, Flip, LeanLeft, LeanRight, Rise, Duck, Idle,
	Bounce, Recoil, Land, Hold, Neutral, Lob,
	yu = 69, bbn, bbo, bby, yv, bbq,
	// 80 CrowdApplause, 81 CrowdIdle: _Main/CCourt.cs:590 idles the crowd (bbi) once the applause deadline is near.
	bbf = 80, bbi, TPose,
}
