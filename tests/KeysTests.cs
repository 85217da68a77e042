using UnityEngine;
using Xunit;

public class KeysTests
{
	[Fact]
	public void TheSplashScreenFadesInWaitsAndFadesOut()
	{
		GameHost.Boot();
		SplashScreen splash = new GameObject("Splash").AddComponent<SplashScreen>();
		splash.splashLogo = new Texture2D();
		bool waiting = false, finished = false;
		splash.FadeWaitingEvent += (s, e) => waiting = true;
		splash.FadeFinishEvent += (s, e) => { Assert.True(waiting); finished = true; };

		Assert.True(GameHost.RunUntil(() => waiting, 400), "it never faded in");
		Assert.False(finished);
		Assert.True(GameHost.RunUntil(() => finished, 400), "it never faded out");
		GameHost.RunFrames(1);
		Assert.True(splash == null);
	}
}
