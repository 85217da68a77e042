using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine is one per process, so the tests run one at a time on one booted program.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the program once, from the Startup script the way the Player does.</summary>
static class GameHost
{
	static bool s_Booted;

	/// <summary>The game server stand-in, on the port the data names (iSeverPort).</summary>
	public static GameServer Server;
	/// <summary>The Startup scene's loading bar, kept to read after the hall loads.</summary>
	public static UIProgressBar StartProgress;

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
		// A device whose locale writes decimals with a comma, as many players' do.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// A fresh save for each test run, in its own folder.
		string work = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(work);
		Directory.SetCurrentDirectory(work);
		Server = new GameServer(20000);
		Server.Start();
		Program.Boot(Root);
		StartProgress = GameObject.Find("StartLoadingUI/Camera/Panel/Progressbar").GetComponent<UIProgressBar>();
		Assert.True(RunUntil(() => Engine.LoadedLevelName == "Hall"), "the hall never loaded");
		RunFrames(30);
	}

	// Frames advance the game's clock by 1/targetFrameRate each; a millisecond of real time per
	// frame lets the sockets' replies arrive before the game's timeouts run out.
	public static bool RunUntil(Func<bool> done, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (done()) return true;
			Frame();
		}
		return done();
	}

	public static void RunFrames(int frames)
	{
		for (int i = 0; i < frames; i++) Frame();
	}

	static void Frame()
	{
		Engine.Frame();
		Thread.Sleep(1);
	}

	/// <summary>A player's tap on a shown node (path from root, "" = root): the OnClick message NGUI sends it.</summary>
	public static void Click(GameObject root, string path)
	{
		Transform node = root.transform.Find(path);
		Assert.True(node != null && node.gameObject.activeInHierarchy, root.name + "/" + path + " is not shown");
		node.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
