internal abstract partial class CGame
{
	/// <summary>
	/// Default is the only start mode, with the value 0.
	/// </summary>
	internal enum StartMode { Default }
}
