using System;
using System.Globalization;
using System.Reflection;

internal partial class Localizer
{
	// Runs a menu-script command by its name: the menus' own (RunMenuCommand), else the career's (CGame.Saves) method
	// of that name taking the command's arguments, else the game's (CGameSys.m_pCurrent, then the career's) method of
	// that name, its parameters read from the arguments. False when there is no such command.
	internal static bool RunCommand(ResourceHandle.CommandArgs args)
	{
		if (Localizer.RunMenuCommand(args))
			return true;
		// Only a career method taking exactly one CommandArgs matches here; it runs on
		// CGame.Saves, so with no career loaded the name falls through to the game's methods.
		MethodInfo method = typeof(TournamentData).GetMethod(args.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(ResourceHandle.CommandArgs) }, null);
		if (method == null || CGame.Saves == null)
			return Localizer.RunGameCommand(args);
		method.Invoke(CGame.Saves, new object[] { args });
		Localizer.StoreResult(args);
		return true;
	}

	private static bool RunGameCommand(ResourceHandle.CommandArgs args)
	{
		// The game object is searched before the career, and the first method that fits wins;
		// later overloads of the same name are never tried.
		foreach (object target in new object[] { CGameSys.m_pCurrent, CGame.Saves })
		{
			if (target == null)
				continue;
			foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				ParameterInfo[] parameters = method.GetParameters();
				// Such a method gets the whole argument object rather than its words parsed one by
				// one.
				bool takesArgs = parameters.Length == 1 && parameters[0].ParameterType == typeof(ResourceHandle.CommandArgs);
				// A locked career stays locked: no menu reaches its lock.
				if (method.Name != args.Name || method.Name == "SetLocked" || parameters.Length < args.hsj.joe && !takesArgs || Array.Exists(parameters, p => p.ParameterType.IsByRef && !p.IsOut))
					continue;
				object[] values = new object[parameters.Length];
				int i;
				for (i = 0; i < parameters.Length; i++)
				{
					Type type = parameters[i].ParameterType;
					string text = args.hsj.fpn(i);
					if (parameters[i].IsOut)
						continue;
					if (takesArgs)
						values[i] = args;
					else if (i >= args.hsj.joe && !parameters[i].HasDefaultValue)
						break;
					else if (i >= args.hsj.joe)
						values[i] = parameters[i].DefaultValue;
					else if (type.IsEnum)
						values[i] = Enum.Parse(type, text, true);
					else
						values[i] = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
				}
				// A required parameter with no word to fill it ends the loop early, so this
				// overload is skipped and the search goes on.
				if (i < parameters.Length)
					continue;
				object result = method.Invoke(method.IsStatic ? null : target, values);
				// An enumerator result runs as a coroutine on CGameSys.m_pCurrent; any other
				// non-null result is handed back to the arguments as invariant text.
				if (result != null && !(result is System.Collections.IEnumerator))
					args.hsj.fpo(Convert.ToString(result, CultureInfo.InvariantCulture), -1, false);
				else if (result != null)
					CGameSys.m_pCurrent.StartCoroutine((System.Collections.IEnumerator)result);
				Localizer.StoreResult(args);
				return true;
			}
		}
		return false;
	}

	private static void StoreResult(ResourceHandle.CommandArgs args)
	{
		if (args.Target != null)
			Telemetry.SaveStore.SetString(args.Target[0], args.Target[1], args.hsj.fpn(args.Target.Length > 2 ? int.Parse(args.Target[2]) : -1));
	}
}
