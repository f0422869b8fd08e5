// Camera/FollowMode ini value; 0 has no name at the call sites.
internal enum CameraFollowMode
{
	fd = 1, fe, ff,
}
