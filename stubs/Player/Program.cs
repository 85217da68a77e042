// Stand-in for the Unity player (the host program): builds the first scene with the Startup
// script, runs frames at Application.targetFrameRate and builds each scene the scripts load.
// Scenes.json holds each scene's root objects (the prefab format: nodes, components, links), the
// ones that the scripts find in the scene and that no script creates; art is not part of this build.
using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Points the engine at the data under root and builds the "Startup" scene; the save database
	/// goes under Database/ in the current directory, as on the desktop.
	/// </summary>
	public static void Boot(string root)
	{
		s_Scenes = Path.Combine(root, "stubs", "Player", "Scenes.json");
		// The scripts' assembly, as the Unity player loads it; scenes name their types.
		System.Reflection.Assembly.Load("Assembly-CSharp");
		Application.streamingAssetsPath = Path.Combine(root, "Assets", "StreamingAssets");
		Application.persistentDataPath = Path.GetFullPath("Database");
		Directory.CreateDirectory(Application.persistentDataPath);
		Engine.SceneBuilder = BuildScene;
		Engine.LoadScene("Startup");
	}

	static string s_Scenes;

	// A scene's objects wake once all of them are in place, as in Unity.
	public static void BuildScene(string name)
	{
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(s_Scenes)))
		{
			JsonElement scene;
			if (doc.RootElement.TryGetProperty(name, out scene)) Engine.BuildScene(scene.GetRawText());
			else UnityEngine.Debug.LogError("Scene '" + name + "' is not in the build");
		}
	}

	// Usage: Player [--frames N] [--seconds S]; runs until Application.Quit or the process is stopped.
	public static int Main(string[] args)
	{
		int frames = int.MaxValue;
		double seconds = double.MaxValue;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
			else if (args[i] == "--seconds") seconds = double.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
		}
		Boot(Directory.GetCurrentDirectory());
		Stopwatch clock = Stopwatch.StartNew();
		for (int frame = 0; frame < frames && clock.Elapsed.TotalSeconds < seconds && !Engine.QuitRequested; frame++)
		{
			long start = clock.ElapsedMilliseconds;
			Engine.Frame();
			int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
			int wait = (int)(1000 / rate - (clock.ElapsedMilliseconds - start));
			if (wait > 0) Thread.Sleep(wait);
		}
		return 0;
	}
}
