using System;
using System.IO;
using UnityEngine;

internal static class il
{
	internal static ik Current;
	private static readonly ik[] stack = new ik[32];
	private static int depth;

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
		Current = depth < stack.Length ? stack[depth] : ik.None;
	}

	internal static void djr(ik section, Exception exception)
	{
		Debug.LogErrorFormat("Crash in section {0}: {1}", section, exception.Message);
		djq(section);
	}

	internal static void Log(string message, Exception exception, string context)
	{
		string text = string.Format("{0:u} {1} [{2}]\n{3}\n{4}\n{5}\n", DateTime.Now, CGameSys.m_AppName, Current, message, exception, context);
		Debug.LogError(text);
		File.AppendAllText(CGameSys.clc("CrashLog.txt", null), text);
	}
}
