/// <summary>
/// No named members, so its values come only from casts or default.
/// </summary>
internal enum SurfaceKind
{
}
