/*
 * Keeps the ik section the code is running in and saves up to 32 outer sections on a stack, so
 * each Enter is undone by one djq. Crash reports go to Unity's error log and are appended to
 * CrashLog.txt.
 */
using System;
using System.IO;
using UnityEngine;

internal static class il
{
	internal static ik Current;
	private static readonly ik[] stack = new ik[32];
	private static int depth;
	private static Exception logged;

	internal static void Enter(ik section)
	{
		if (depth < stack.Length)
		{
			stack[depth] = Current;
		}
		depth++;
		Current = section;
	}

	internal static void djq(ik section)
	{
		if (depth > 0)
		{
			depth--;
		}
		// Past 32 levels, depth still counts, so Enter and djq stay paired, but leaving those
		// levels restores None.
		Current = depth < stack.Length ? stack[depth] : ik.None;
	}

	internal static void djr(ik section, Exception exception)
	{
		// An exception that Log has already written is not written twice.
		if (exception != logged)
		{
			Log("Crashed in section " + section, exception, string.Empty);
		}
		djq(section);
	}

	internal static void Log(string message, Exception exception, string context)
	{
		string text = string.Format("{0:u} {1} [{2}]\n{3}\n{4}\n{5}\n", DateTime.Now, CGameSys.m_AppName, Current, message, exception, context);
		Debug.LogError(text);
		logged = exception;
		File.AppendAllText(CGameSys.clc("CrashLog.txt", null), text);
	}
}
