/// <summary>
/// A static uint seed and an enabled flag, shared by the whole process.
/// </summary>
internal static class GameConfig
{
	internal static uint Seed;
	internal static bool IsEnabled;
}
