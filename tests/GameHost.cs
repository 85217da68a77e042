using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is one per process, so the tests run one at a time on one booted program.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the program once, from the Startup script the way the Player does.</summary>
static class GameHost
{
	static bool s_Booted;

	public static string Root
	{
		get
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj"))) dir = Path.GetDirectoryName(dir);
			return dir;
		}
	}

	public static void Boot()
	{
		if (s_Booted) return;
		s_Booted = true;
		// A fresh save for each test run, in its own folder.
		string work = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(work);
		Directory.SetCurrentDirectory(work);
		Program.Boot(Root);
		Assert.True(RunUntil(() => Engine.LoadedLevelName == "Hall"), "the hall never loaded");
		RunFrames(30);
	}

	public static bool RunUntil(Func<bool> done, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (done()) return true;
			Engine.Frame();
		}
		return done();
	}

	public static void RunFrames(int frames)
	{
		for (int i = 0; i < frames; i++) Engine.Frame();
	}
}
