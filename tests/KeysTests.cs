/*
 * Steps the game frame by frame with simulated keys to check the back key in the hall and in a
 * run, the A key in a run, and the splash screen's fade order. Press holds a key for one frame,
 * then waits thirty frames for the game to react. Hall tests boot the game host; run tests use a
 * disposed TheRun.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class KeysTests
{
	/// <summary>A key pressed for a frame, then let go.</summary>
	static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		GameHost.RunFrames(1);
		Input.SetKey(key, false);
		GameHost.RunFrames(30);
	}

	[Fact]
	public void TheBackKeyInTheHallAsksToQuitAndItsOkQuits()
	{
		GameHost.Boot();
		Press(KeyCode.Escape);
		GameObject box = GameObject.Find("GeneralDialogBox");
		Assert.Equal("是否退出游戏", box.transform.Find("Camera/Panel/Label").GetComponent<UILabel>().text);
		// A second back press while the dialog is up closes it without quitting.
		Press(KeyCode.Escape);
		Assert.Null(GameObject.Find("GeneralDialogBox"));

		Press(KeyCode.Escape);
		GameObject.Find("GeneralDialogBox/Camera/Panel/OkButton").SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameHost.RunFrames(2);
		Assert.True(Engine.QuitRequested);
		Assert.Null(GameObject.Find("GeneralDialogBox"));
		// The program would end here; the tests' one goes on, so the back key is handed back.
		typeof(PlatformIOManager).GetField("m_isQuit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(PlatformIOManager.Instance(), false);
	}

	[Fact]
	public void TheBackKeyPausesARun()
	{
		using (TheRun run = TheRun.Start())
		{
			Input.SetKey(KeyCode.Escape, true);
			run.Frames(1);
			Input.SetKey(KeyCode.Escape, false);
			// Until polls for up to 30 frames.
			Assert.True(run.Until(() => GameObject.Find("PauseUI") != null && Time.timeScale == 0, 30), "the run never paused");
		}
	}

	[Fact]
	public void KeyAStartsThePlaneInARun()
	{
		using (TheRun run = TheRun.Start())
		{
			Input.SetKey(KeyCode.A, true);
			run.Frames(1);
			Input.SetKey(KeyCode.A, false);
			Assert.NotNull(run.Buffers.GetBuffer(BufferType.BUF_AIRPLANE));
			float y = run.Master.transform.position.y;
			run.Frames(45);
			// The runner must rise more than one unit above its height right after the press.
			Assert.True(run.Master.transform.position.y > y + 1, "the runner never took off");
		}
	}

	[Fact]
	public void TheSplashScreenFadesInWaitsAndFadesOut()
	{
		GameHost.Boot();
		SplashScreen splash = new GameObject("Splash").AddComponent<SplashScreen>();
		splash.splashLogo = new Texture2D();
		bool waiting = false, finished = false;
		splash.FadeWaitingEvent += (s, e) => waiting = true;
		// Checking waiting here fails the test if the splash fades out without waiting first.
		splash.FadeFinishEvent += (s, e) => { Assert.True(waiting); finished = true; };

		Assert.True(GameHost.RunUntil(() => waiting, 400), "it never faded in");
		Assert.False(finished);
		Assert.True(GameHost.RunUntil(() => finished, 400), "it never faded out");
		GameHost.RunFrames(1);
		// Unity's == reports a destroyed component as null, so this checks that the splash removed
		// itself.
		Assert.True(splash == null);
	}
}
