using System;
using System.IO;
using Xunit;

// The game reads and writes relative to its current directory (its install folder, data/), a process-wide
// state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class DataFolder
{
	// A fresh copy of data/ in a temporary folder, made the current directory.
	internal static string Enter()
	{
		string dir = AppContext.BaseDirectory;
		// Walks up from the test binaries to the folder holding Game.slnx; its data/ is the
		// source.
		while (!File.Exists(Path.Combine(dir, "Game.slnx")))
			dir = Path.GetDirectoryName(dir);
		string source = Path.Combine(dir, "data");
		// A new Guid per call gives each test its own folder.
		string target = Path.Combine(Path.GetTempPath(), "tem-data-" + Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(target, Path.GetRelativePath(source, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		// Also makes the folder when data/ holds no files.
		Directory.CreateDirectory(target);
		Directory.SetCurrentDirectory(target);
		return target;
	}
}
