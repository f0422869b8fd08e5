// Officials: (ActorRole)(slot % 5); roles <= 2 have a mirrored slot (+5).
// 0-2 behind the baseline; 3, 4 on the side: bcg = 3 at the baseline (1189), 4 at the service line (640), the judge
// that CCourt plays on the receiver's side only (Decompiled_Assembly-CSharp/CCourt.cs:302).
internal enum ActorRole
{
	bcg = 3,
}
