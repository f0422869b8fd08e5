// The menu's script objects: a screen's player slot (PlayerScript), whose own parameter list (ick) a command fills.
internal class hs
{
	internal class PlayerScript
	{
		internal ResourceHandle.ParamList ick = new ResourceHandle.ParamList();
	}
}
