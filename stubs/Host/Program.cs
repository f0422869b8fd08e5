// Stand-in for the Unity player (not the engine): creates the scene's main GameObject (Camera, AudioListener,
// the CGameTe component) and calls its lifecycle as Unity does: Awake, Start, then each frame the fixed steps
// (FixedUpdate), Update, LateUpdate and the coroutines; OnApplicationQuit at the end. Runs in the current directory
// (the game's data folder). Usage: Host [frames] [the game's own arguments]
using System;
using System.Reflection;
using UnityEngine;

internal static class Host
{
	internal static int Errors;

	internal static int Main(string[] args)
	{
		int frames;
		if (args.Length == 0 || !int.TryParse(args[0], out frames))
		{
			frames = 100;
		}
		Run(typeof(CGameSys).Assembly.GetType("CGameTe"), frames);
		Console.WriteLine("Host: {0} frames, {1} exception(s)", frames, Errors);
		return Errors == 0 ? 0 : 1;
	}

	// type: the game's component (CGameTe, taken by name as a scene names its scripts).
	internal static MonoBehaviour Run(Type type, int frames)
	{
		Errors = 0;
		MonoBehaviour.CoroutineErrors = 0;
		GameObject main = new GameObject("Main Camera");
		main.AddComponent<Camera>();
		main.AddComponent<AudioListener>();
		if (type == null || type.IsAbstract || !typeof(MonoBehaviour).IsAssignableFrom(type))
		{
			Console.Error.WriteLine("Host: {0} is not a component of this build", type);
			Errors++;
			return null;
		}
		MonoBehaviour game = (MonoBehaviour)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(main, null);
		// The scene's other cameras, which the component's serialized fields point at.
		foreach (string name in new string[] { "m_SplitCam", "m_CameraMenu3D" })
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null)
			{
				field.SetValue(game, new GameObject(name).AddComponent<Camera>());
			}
		}
		Call(game, "Awake");
		Call(game, "Start");
		int fixedSteps = 0;
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		for (int frame = 0; frame < frames; frame++)
		{
			Time.time = (frame + 1) * Time.deltaTime;
			// Frames in real time, as the player runs them.
			System.Threading.Thread.Sleep(Math.Max(0, (int)(Time.time * 1000 - clock.ElapsedMilliseconds)));
			for (; (fixedSteps + 1) * Time.fixedDeltaTime <= Time.time + 1e-5f; fixedSteps++)
			{
				Call(game, "FixedUpdate");
			}
			Call(game, "Update");
			Call(game, "LateUpdate");
			MonoBehaviour.StepCoroutines();
			Input.EndFrame();
		}
		Call(game, "OnApplicationQuit");
		Errors += MonoBehaviour.CoroutineErrors;
		return game;
	}

	// Unity's messages: the most derived method of that name, public or not, on an enabled component.
	static void Call(MonoBehaviour target, string name)
	{
		if (!target.enabled)
		{
			return;
		}
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m == null)
			{
				continue;
			}
			try
			{
				m.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				Errors++;
				Debug.LogError(name + ": " + e.InnerException);
			}
			return;
		}
	}
}
