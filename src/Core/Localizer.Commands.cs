using System.Reflection;

internal partial class Localizer
{
	// Runs a menu-script command by its name: the career's (CGame.Saves) method of that name taking the command's
	// arguments. False when the career has no such command.
	internal static bool RunCommand(ResourceHandle.CommandArgs args)
	{
		MethodInfo method = typeof(TournamentData).GetMethod(args.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(ResourceHandle.CommandArgs) }, null);
		if (method == null || CGame.Saves == null)
			return false;
		method.Invoke(CGame.Saves, new object[] { args });
		return true;
	}
}
