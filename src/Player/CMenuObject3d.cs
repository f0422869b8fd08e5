// The 3D object a player shows in the menus (PlayerController.ftd); nothing in the match uses it.
internal class CMenuObject3d
{
}
