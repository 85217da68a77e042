using UnityEngine;
using Xunit;

/// <summary>The first run's guide: the triggers on mission 0's road, while the save's guide step is 0.</summary>
public class GuideTests
{
	const string Fish = "GameUI/Camera/Panel/Fish/";

	/// <summary>The pointing hands on the hall's and the stage map's start buttons.</summary>
	static bool[] Hands()
	{
		bool hall = GameObject.Find("HallUI/Camera/Panel/Anchor_Bottom/Sprite/StartButton/Hand") != null;
		TheRun.OpenStageMap();
		bool map = GameObject.Find("StageSelectUI/Camera/Panel/Anchor_Bottom/StartButton/Hand") != null;
		TheRun.LeaveStageMap();
		return new[] { hall, map };
	}

	[Fact]
	public void TheGuideWaitsForTheShownSwipe_TravelSavesTheStep_ThenTheTriggersAndHandsAreGone()
	{
		GameHost.Boot();
		// A fresh save's guide (an earlier test's run may have played it).
		Master.Instance().GuideStep = 0;
		// A player who leaves at the guide finds the hall still pointing at the start.
		using (TheRun run = TheRun.Start(true))
		{
			Assert.True(run.Until(() => GameObject.Find(Fish + "Up") != null, 60), "no guide");
		}
		Assert.Equal(new[] { true, true }, Hands());

		using (TheRun run = TheRun.Start(true))
		{
			Assert.True(run.Until(() => GameObject.Find(Fish + "Up") != null, 60), "no guide");
			Assert.True(run.Until(() => Time.timeScale < 1e-3f, 300), "time never stopped");
			Vector3 stopped = run.Runner.position;
			run.Swipe(-200, 0);
			run.Frames(30);
			Assert.True(Vector3.Distance(stopped, run.Runner.position) < 0.01f && Time.timeScale < 1e-3f);
			Assert.Equal(RoadChannel.Middle, run.Action.Channel);
			Assert.NotNull(GameObject.Find(Fish + "Up"));

			run.Swipe(0, 200);
			Assert.Equal(1, Time.timeScale);
			Assert.Null(GameObject.Find(Fish + "Up"));
			Assert.True(run.Action.IsJumping());
			Assert.True(run.Until(() => GameObject.Find(Fish + "End") != null, 60), "no travel step");
			Assert.Equal("1", LocalDataBaseHandle.LoadMasterPropertiesFromDB()["GuideStep"]);
			// The travel step waits for no swipe: a pause gives time back.
			TheRun.Click("GameUI/Camera/Panel/Anchor_TopLeft/PauseButton");
			Assert.True(run.Until(() => Time.timeScale == 0));
			TheRun.Click("PauseUI/Camera/Panel/Ok");
			Assert.True(run.Until(() => Time.timeScale == 1, 300), "time stays stopped");
		}
		Assert.Equal(new[] { false, false }, Hands());

		using (TheRun run = TheRun.Start(true))
		{
			run.Frames(60);
			Assert.True(run.Master.transform.position.z > 10 && Time.timeScale == 1);
			Assert.Null(GameObject.Find(Fish + "Up"));
			Assert.Null(GameObject.Find(Fish + "End"));
		}
	}
}
