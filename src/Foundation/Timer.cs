using System.Diagnostics;

internal static partial class Telemetry
{
	// Stopwatch of timed sections (ms).
	internal class Timer
	{
		private readonly Stopwatch watch = new Stopwatch();

		// Starts it when stopped; true when this call started it.
		internal bool StartIfStopped()
		{
			if (this.watch.IsRunning)
				return false;
			this.watch.Restart();
			return true;
		}

		internal double dol() { return this.watch.Elapsed.TotalMilliseconds; }
		internal void Stop() { this.watch.Stop(); }
	}
}
