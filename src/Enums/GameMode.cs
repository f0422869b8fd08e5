// Stadium rendering (3dEngine/Stadium3d ini value): bfu = 2D, bfv = 3D, bfx = not set.
internal enum GameMode
{
	ic = -1, bfu, bfv, bfx = 3,
}
