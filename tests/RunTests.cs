using System;
using UnityEngine;
using Xunit;

/// <summary>
/// A run of the first mission as a player starts it in the hall the program built: the hall's
/// start button twice (the stage map), then the mission's marker and the detail panel's Go,
/// through Hall.LoadGameLevel into the Game scene. Disposing ends the run from where
/// it is (the death screen's close button, or the pause screen's quit while the HUD is up), then
/// the report's stage button and the back buttons lead to the hall's first view.
/// </summary>
sealed class TheRun : IDisposable
{
	public GameObject Master { get { return GameObject.Find("Master"); } }
	public ActionController Action { get { return Master.GetComponent<ActionController>(); } }
	public BufferController Buffers { get { return Master.GetComponent<BufferController>(); } }
	public Transform Runner { get { return Master.transform.parent; } }

	/// <summary>
	/// A mission (0 by default): its marker on the stage map, then the detail panel's Go. The road's
	/// guide stops the first run (the save's guide step 0) for its swipes: unless the caller keeps
	/// it, the save is past it, as a player's after the first run.
	/// </summary>
	public static TheRun Start(bool guide = false, int mission = 0)
	{
		OpenStageMap();
		if (!guide && global::Master.Instance().GuideStep <= 0) global::Master.Instance().GuideStep = 1;
		int i = 0;
		foreach (Transform marker in GameObject.Find("StageSelectUI/Camera/Panel").transform)
			if (marker.name == "Stage(Clone)" && i++ == mission) marker.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Assert.True(GameHost.RunUntil(() => GameObject.Find("StageSelectUI/Camera/StageDetailPanel/GoButton") != null, 60));
		Click("StageSelectUI/Camera/StageDetailPanel/GoButton");
		TheRun run = new TheRun();
		Assert.True(run.Until(() => GameObject.Find("GameUI") != null && run.Action.IsRunning()), "the run never started");
		run.Frames(1);
		return run;
	}

	public void Dispose()
	{
		Input.SetMouseButton(0, false);
		if (GameObject.Find("GameLevelReportUI") == null && Action.IsDying())
		{
			Assert.True(Until(() => GameObject.Find("GameLevelOverUI/Camera/Panel") != null));
			Click("GameLevelOverUI/Camera/Panel/CloseButton");
		}
		else if (GameObject.Find("GameUI") != null)
		{
			Click("GameUI/Camera/Panel/Anchor_TopLeft/PauseButton");
			Assert.True(Until(() => Time.timeScale == 0));
			Click("PauseUI/Camera/Panel/Quit");
		}
		Assert.True(Until(() => GameObject.Find("GameLevelReportUI") != null));
		GameHost.RunFrames(1);
		Click("GameLevelReportUI/Camera/Panel/PlayAgainButton");
		// The hall opens on the stage map again.
		Assert.True(GameHost.RunUntil(() => GameObject.Find("StageSelectUI") != null && GameObject.Find("Game") == null));
		LeaveStageMap();
	}

	/// <summary>The hall's start button twice: the stage map, once it has scrolled to the mission.</summary>
	public static void OpenStageMap()
	{
		GameHost.Boot();
		Click("HallUI/Camera/Panel/Anchor_Bottom/Sprite/StartButton");
		GameHost.RunFrames(2);
		Click("HallUI/Camera/Panel/Anchor_Bottom/Sprite/StartButton");
		GameHost.RunFrames(2 * Application.targetFrameRate);
	}

	/// <summary>The stage map's back button, then the hall's: the hall's first view.</summary>
	public static void LeaveStageMap()
	{
		// The map's scroll to the mission (2 s at most) ends first: it moves the master with it.
		GameHost.RunFrames(2 * Application.targetFrameRate);
		Click("StageSelectUI/Camera/Panel/Anchor_Bottom/BackButton");
		Click("HallUI/Camera/Panel/Anchor_Bottom/Sprite/BackButton");
		GameHost.RunFrames(2);
	}

	/// <summary>Runs frames until done; the engine sends the trigger messages of what the runner runs into.</summary>
	public bool Until(Func<bool> done, int maxFrames = 3000)
	{
		return GameHost.RunUntil(done, maxFrames);
	}

	public void Frames(int frames)
	{
		GameHost.RunFrames(frames);
	}

	/// <summary>A thing on the road (a pickup, a trap, a trigger), metres ahead in the runner's lane.</summary>
	public GameObject Place(string tag, float ahead)
	{
		GameObject thing = new GameObject(tag) { tag = tag };
		thing.transform.parent = GameObject.Find("Road").transform;
		thing.transform.position = Master.transform.position + Runner.forward * ahead;
		BoxCollider box = thing.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.5f, 0);
		box.isTrigger = true;
		return thing;
	}

	/// <summary>A finger swipe of (dx, dy) pixels over three frames: down, moved, up.</summary>
	public void Swipe(float dx, float dy)
	{
		Input.mousePosition = new Vector3(640, 360, 0);
		Input.SetMouseButton(0, true);
		Frames(1);
		Input.mousePosition = new Vector3(640 + dx, 360 + dy, 0);
		Frames(1);
		Input.SetMouseButton(0, false);
		Frames(1);
	}

	/// <summary>NGUI's click on a button that is showing, by its path from the screen's root.</summary>
	public static void Click(string button)
	{
		GameObject node = GameObject.Find(button);
		Assert.True(node != null, button + " is not showing");
		node.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}

public class RunTests
{
	static string Saved(string name)
	{
		string value;
		return LocalDataBaseHandle.LoadMasterPropertiesFromDB().TryGetValue(name, out value) ? value : "0";
	}

	static int SavedCount(int itemId)
	{
		Item item = LocalDataBaseHandle.LoadPackageFromDB().Find(i => i.UID == itemId);
		return item == null ? 0 : item.Count;
	}

	[Fact]
	public void TheFirstMissionIsPlayedFromTheStartButtonBackToTheHall()
	{
		GameHost.Boot();
		Master master = global::Master.Instance();
		int runs = int.Parse(Saved("TotalEnterMissionTimes")), golds = int.Parse(Saved("TotalGolds"));
		float distance = float.Parse(Saved("TotalRunDistance"));
		int cost = master.GetCommonAttribute().iReviveCost;
		master.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, cost);
		master.GetPackage().UpdateItemCount(1003, 1);
		int diamonds = SavedCount(1), magnets = SavedCount(1003), bag = SavedCount(2), gold;
		using (TheRun run = TheRun.Start())
		{
			Assert.Equal(0, master.CurMissionID);
			run.Swipe(200, 0);
			run.Frames(20);
			Assert.Equal(master.GetCommonAttribute().fChannelSpace, run.Master.transform.localPosition.x, 3);
			run.Swipe(0, -200);
			Assert.True(run.Action.IsRolling());
			run.Swipe(0, 200);
			run.Frames(3);
			Assert.True(run.Action.IsJumping() && run.Master.transform.localPosition.y > 0);
			run.Swipe(-200, 0);

			// The HUD's magnet; the coins of the middle lane come in.
			TheRun.Click("GameUI/Camera/Panel/Anchor_BottomRight/Magnet");
			Assert.Equal(magnets - 1, SavedCount(1003));
			Assert.True(master.HasMagnetBuff);
			Assert.True(run.Until(() => master.CurGold > 0), "no coin was picked up");

			TheRun.Click("GameUI/Camera/Panel/Anchor_TopLeft/PauseButton");
			Assert.True(run.Until(() => Time.timeScale == 0));
			Vector3 paused = run.Runner.position;
			run.Frames(10);
			Assert.Equal(paused, run.Runner.position);
			TheRun.Click("PauseUI/Camera/Panel/Ok");
			Assert.True(run.Until(() => Time.timeScale == 1, 300));
			run.Frames(2);
			Assert.NotEqual(paused, run.Runner.position);

			// Into the stones of the left lane: the death screen comes at the end of the death.
			run.Swipe(-200, 0);
			Assert.True(run.Until(() => master.GetTemporaryQuality().bIsDead));
			Assert.True(run.Action.IsDying() && GameObject.Find("GameLevelOverUI/Camera/Panel") == null);
			Assert.True(run.Until(() => GameObject.Find("GameLevelOverUI/Camera/Panel") != null, 90), "no death screen");
			TheRun.Click("GameLevelOverUI/Camera/Panel/RebornButton");
			run.Frames(2);
			Assert.Equal(diamonds - cost, SavedCount(1));
			Assert.False(run.Action.IsDying() || master.GetTemporaryQuality().bIsDead);
			Assert.NotNull(run.Buffers.GetBuffer(BufferType.BUF_GOD));

			// Back to the middle lane and on past the first task's 500 m.
			run.Swipe(200, 0);
			Assert.True(run.Until(() => master.CurDistance > 500, 4000), "the road ended at " + master.CurDistance);
			Assert.True(run.Action.IsRunning());
			gold = master.CurGold;
		}
		Assert.Equal("Hall", Engine.LoadedLevelName);
		MissionRecords.Record record = LocalDataBaseHandle.LoadRecordFromDB()[0];
		Assert.True(record.iStars >= 1 && record.iDistance >= 500);
		// The report saves each task's own flag: the first's 500 m run, not the second's 1000 or the third's 2000.
		Assert.True(record.bIsFirstTaskDone && !record.bIsSecondTaskDone && !record.bIsThirdTaskDone);
		Assert.True(SavedCount(2) >= bag + gold);
		Assert.Equal(runs + 1, int.Parse(Saved("TotalEnterMissionTimes")));
		Assert.Equal(golds + gold, int.Parse(Saved("TotalGolds")));
		Assert.True(float.Parse(Saved("TotalRunDistance")) > distance + 500);
	}
}
