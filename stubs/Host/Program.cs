// Stand-in for the Unity player (not the engine): creates the scene's main GameObject (Camera, AudioListener,
// the CGameTe component) and calls its lifecycle as Unity does: Awake, Start, then each frame the fixed steps
// (FixedUpdate), Update, LateUpdate and the coroutines; OnApplicationQuit at the end, or once the game quits. Runs in
// the current directory (the game's data folder). Usage: Host [frames] [-capture] [the game's own arguments]
// -capture: the frames run without waiting for real time (as Unity's Time.captureFramerate does).
// Each line typed on the standard input reaches the game as typed keys, one character a frame, then Return;
// the lines ":blur" and ":focus" send Unity's focus message instead.
using System;
using System.Reflection;
using UnityEngine;

internal static class Host
{
	internal static int Errors;
	internal static bool Capture;
	internal static int FramesRun;
	static readonly System.Collections.Concurrent.ConcurrentQueue<string> typed = new System.Collections.Concurrent.ConcurrentQueue<string>();

	static void ReadInput()
	{
		for (string line; (line = Console.In.ReadLine()) != null;)
		{
			typed.Enqueue(line);
		}
	}

	internal static int Main(string[] args)
	{
		int frames;
		if (args.Length == 0 || !int.TryParse(args[0], out frames))
		{
			frames = 100;
		}
		Capture = Array.IndexOf(args, "-capture") >= 0;
		System.Threading.Thread reader = new System.Threading.Thread(ReadInput) { IsBackground = true };
		reader.Start();
		Run(typeof(CGameSys).Assembly.GetType("CGameTe"), frames);
		Console.WriteLine("Host: {0} frames, {1} exception(s)", FramesRun, Errors);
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
		// The scene's career hub object (CCoachCenter, which registers itself in its Awake).
		Type coachCenter = type.Assembly.GetType("CCoachCenter");
		if (coachCenter != null)
		{
			Call((MonoBehaviour)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(coachCenter).Invoke(new GameObject("CoachCenter"), null), "Awake");
		}
		Call(game, "Awake");
		Call(game, "Start");
		int fixedSteps = 0;
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		string line = null;
		int next = 0;
		KeyCode pressed = KeyCode.None;
		Application.quitRequested = false;
		for (int frame = 0; frame < frames; frame++)
		{
			FramesRun = frame + 1;
			Time.time = (frame + 1) * Time.deltaTime;
			// Frames in real time, as the player runs them.
			if (!Capture)
			{
				System.Threading.Thread.Sleep(Math.Max(0, (int)(Time.time * 1000 - clock.ElapsedMilliseconds)));
			}
			Input.Release(pressed);
			pressed = KeyCode.None;
			if (line == null && typed.TryDequeue(out line))
			{
				next = 0;
				if (line == ":blur" || line == ":focus")
				{
					CallWith(game, "OnApplicationFocus", line == ":focus");
					line = null;
				}
			}
			if (line != null)
			{
				char c = next < line.Length ? char.ToLowerInvariant(line[next]) : '\n';
				pressed = c == '\n' ? KeyCode.Return : (KeyCode)c;
				Input.Press(pressed);
				Input.inputString = c.ToString();
				if (++next > line.Length)
				{
					line = null;
				}
			}
			for (; (fixedSteps + 1) * Time.fixedDeltaTime <= Time.time + 1e-5f; fixedSteps++)
			{
				Call(game, "FixedUpdate");
			}
			Call(game, "Update");
			Call(game, "LateUpdate");
			MonoBehaviour.StepCoroutines();
			Input.EndFrame();
			if (Application.quitRequested)
			{
				Application.quitRequested = Application.quitCancelled = false;
				Call(game, "OnApplicationQuit");
				if (!Application.quitCancelled)
				{
					Errors += MonoBehaviour.CoroutineErrors;
					return game;
				}
				Application.quitCancelled = false;
			}
		}
		Call(game, "OnApplicationQuit");
		Errors += MonoBehaviour.CoroutineErrors;
		return game;
	}

	// Unity's messages: the most derived method of that name, public or not, on an enabled component.
	static void Call(MonoBehaviour target, string name)
	{
		CallWith(target, name);
	}

	static void CallWith(MonoBehaviour target, string name, params object[] args)
	{
		if (!target.enabled)
		{
			return;
		}
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Array.ConvertAll(args, a => a.GetType()), null);
			if (m == null)
			{
				continue;
			}
			try
			{
				m.Invoke(target, args);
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
