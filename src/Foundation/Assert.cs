/*
 * Reports a failed condition by writing its message, or "(no message)", and the current stack
 * trace to standard error, then lets execution go on.
 */
using System;

internal static class Assert
{
	internal static void IsTrue(bool condition, string message = null)
	{
		if (!condition)
		{
			Console.Error.WriteLine("Assert failed: " + (string.IsNullOrEmpty(message) ? "(no message)" : message) + Environment.NewLine + Environment.StackTrace);
		}
	}
}
