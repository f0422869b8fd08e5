// Index into ActorBase.BoneTransforms; 1-3 are the spine bones rotated together.
internal enum BoneSlot
{
	fmr = 0, eku = 4, ehr, fmw,
}
