/// <summary>
/// Four values in order: hq 0, Body 1, Spot 2, fld 3.
/// </summary>
internal enum CameraTarget
{
	hq, Body, Spot, fld,
}
