using UnityEngine;
using Xunit;

/// <summary>The rules the run's jobs rest on, on a run started as in RunTests.</summary>
public class RunRulesTests
{
	[Fact]
	public void SwipeRules_TapIgnored_ShortSwipeOnLift_ReversedHorizontal_WallBouncesBack()
	{
		using (TheRun run = TheRun.Start())
		{
			run.Swipe(10, 0);
			Assert.Equal(RoadChannel.Middle, run.Action.Channel);

			// Past the minimum and short of the maximum: it counts when the finger lifts.
			run.Swipe(-40, 0);
			GameHost.RunFrames(20);
			Assert.Equal(RoadChannel.Left, run.Action.Channel);

			// Reversed, a swipe to the right goes left: into the wall lane and back.
			run.Action.IsReverseFingerHorizontal = true;
			run.Swipe(200, 0);
			GameHost.RunFrames(20);
			Assert.Equal(RoadChannel.Left, run.Action.Channel);
			Assert.Equal(-global::Master.Instance().GetCommonAttribute().fChannelSpace, run.Master.transform.localPosition.x, 3);
		}
	}

	[Fact]
	public void PickupRules_DoubleGoldMagnetCountAndStarScore()
	{
		using (TheRun run = TheRun.Start())
		{
			Master master = global::Master.Instance();
			run.Buffers.AddBuffer(BufferType.BUF_DOUBLEGOLD).InitBuffer(new Buffer.BufferInitData(5));
			run.Buffers.AddBuffer(BufferType.BUF_MAGNET).InitBuffer(new Buffer.BufferInitData(5));
			int gold = master.CurGold, magnetGold = master.CurMangetGold, score = master.CurScore, stars = master.CurStarNum;
			run.Touch("RoadGold");
			run.Touch("Star");
			Assert.Equal(gold + 2, master.CurGold);
			Assert.Equal(magnetGold + 2, master.CurMangetGold);
			Assert.Equal(stars + 1, master.CurStarNum);
			Assert.Equal(score + master.GetCommonAttribute().iFruitScore * master.CurPetScoreMultiple, master.CurScore);
		}
	}

	[Fact]
	public void HitRules_ShieldAbsorbs_LifeLostThenInvincible_LastLifeDies()
	{
		using (TheRun run = TheRun.Start())
		{
			Master master = global::Master.Instance();
			master.CurLife = 2;
			run.Buffers.AddBuffer(BufferType.BUF_SHIELD).InitBuffer(new Buffer.BufferInitData(5));
			run.Touch("Block");
			GameHost.RunFrames(2);
			Assert.Equal(2, master.CurLife);
			Assert.Null(run.Buffers.GetBuffer(BufferType.BUF_SHIELD));

			run.Touch("Block");
			run.Touch("Block");
			Assert.Equal(1, master.CurLife);
			Assert.NotNull(run.Buffers.GetBuffer(BufferType.BUF_GOD));

			run.Buffers.DeleteBuffer(BufferType.BUF_GOD);
			GameHost.RunFrames(2);
			run.Touch("Block");
			GameHost.RunFrames(3);
			Assert.Equal(0, master.CurLife);
			Assert.True(run.Action.IsDying() && master.GetTemporaryQuality().bIsDead);
			Assert.Null(run.Buffers.AddBuffer(BufferType.BUF_MAGNET));
		}
	}

	[Fact]
	public void BufferRules_AddingAgainRestartsTheTime()
	{
		using (TheRun run = TheRun.Start())
		{
			run.Buffers.AddBuffer(BufferType.BUF_MAGNET).InitBuffer(new Buffer.BufferInitData(0.5f));
			GameHost.RunFrames(18);
			run.Buffers.AddBuffer(BufferType.BUF_MAGNET);
			GameHost.RunFrames(18);
			Assert.True(global::Master.Instance().HasMagnetBuff);
			GameHost.RunFrames(10);
			Assert.False(global::Master.Instance().HasMagnetBuff);
		}
	}

	[Fact]
	public void ItemRules_OneUsePerBuffer_NoneLeftUsesNothing()
	{
		using (TheRun run = TheRun.Start())
		{
			Package package = global::Master.Instance().GetPackage();
			int owned = package.GetItemCount(1004);
			package.UpdateItemCount(1004, 2 - owned);
			GameItem button = TheRun.ItemButton(1004);

			button.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			button.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			Assert.Equal(1, package.GetItemCount(1004));

			run.Buffers.DeleteBuffer(BufferType.BUF_DOUBLEGOLD);
			package.UpdateItemCount(1004, -1);
			GameHost.RunFrames(2);
			button.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			GameHost.RunFrames(1);
			Assert.Null(run.Buffers.GetBuffer(BufferType.BUF_DOUBLEGOLD));
			Assert.Equal(0, package.GetItemCount(1004));
			package.UpdateItemCount(1004, owned);
		}
	}

	[Fact]
	public void ReviveRules_TooFewDiamondsLeavesTheRunnerDead()
	{
		using (TheRun run = TheRun.Start())
		{
			Package package = global::Master.Instance().GetPackage();
			int owned = package.GetItemCount(EItemType.IT_MONEY_DIAMOND);
			package.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, 1 - owned);
			run.Touch("Stone");
			GameHost.RunFrames(2);
			GameLevelOverUI over = run.DeathScreen();
			TheRun.Click(over, "Camera/Panel/RebornButton");
			GameHost.RunFrames(2);

			Assert.Equal(1, package.GetItemCount(EItemType.IT_MONEY_DIAMOND));
			Assert.True(run.Action.IsDying() && over != null);
			package.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, owned - 1);
		}
	}

	[Fact]
	public void PauseRules_BackgroundFreezesTime_QuitFromPauseStopsTheRun()
	{
		using (TheRun run = TheRun.Start())
		{
			run.Game.SendMessage("OnApplicationPause", true, SendMessageOptions.DontRequireReceiver);
			Assert.Equal(0, Time.timeScale);
			Time.timeScale = 1;

			GamePauseUI pause = GameHost.Prefab<GamePauseUI>("Camera/Panel/Ok", "Camera/Panel/Quit", "Camera/Panel/CountDown:UILabel", "Camera/Panel/Background");
			GameHost.RunFrames(1);
			TheRun.Click(pause, "Camera/Panel/Quit");
			GameHost.RunFrames(2);
			Assert.Equal(1, Time.timeScale);
			Assert.False(run.Action.IsRunning());
		}
	}

	[Fact]
	public void RoadRules_ArrangeMarkerLoadsTheNextRoadAndDropsTheOldest_EndMarkerBrakesToAStop()
	{
		using (TheRun run = TheRun.Start())
		{
			Spline path = RoadManager.Instance().GetPathSpline();
			double length = path.GetSplineLength();
			run.Touch("RoadArrange");
			GameHost.RunFrames(10);
			Transform road = GameObject.Find("Road").transform;
			Assert.Equal(new[] { "2", "1", "2" }, new[] { road.GetChild(0).name, road.GetChild(1).name, road.GetChild(2).name });
			Assert.Equal(length + 20, path.GetSplineLength(), 3);

			run.Touch("RoadEnd");
			Run runner = run.Master.GetComponent<Run>();
			Assert.True(runner.ForceSpeed > 0);
			Assert.True(GameHost.RunUntil(() => runner.ForceSpeed == 0, 400));
			Vector3 stopped = run.Master.transform.parent.position;
			GameHost.RunFrames(5);
			Assert.Equal(stopped, run.Master.transform.parent.position);
			Assert.Equal(0, global::Master.Instance().CurSpeed);
		}
	}

	[Fact]
	public void CameraRules_RollerCoasterTriggerTweensTheCameraOutAndBack()
	{
		using (TheRun run = TheRun.Start())
		{
			run.Master.AddComponent<BoxCollider>();
			GameObject trigger = new GameObject("CameraTrigger");
			GameHost.Node(trigger, "Middle").transform.position = new Vector3(5, 20, 10);
			CameraTrigger camera = trigger.AddComponent<CameraTrigger>();
			camera.actionType = CameraTrigger.ActionType.RollerCaster;
			camera.actionOnOff = true;
			trigger.SendMessage("OnTriggerEnter", run.Master.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
			GameHost.RunFrames(30);
			Transform cameraRoot = GameObject.Find("CameraRoot").transform;
			// Tweened out to the trigger's node, then following the runner (who runs along z).
			Assert.Null(cameraRoot.parent);
			Assert.Equal(5, cameraRoot.position.x, 3);

			camera.actionOnOff = false;
			trigger.SendMessage("OnTriggerEnter", run.Master.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
			GameHost.RunFrames(30);
			Assert.Equal(run.Master.transform, cameraRoot.parent);
			Assert.Equal(Vector3.zero, cameraRoot.localPosition);
			Assert.Null(cameraRoot.GetComponent<CameraRollerCaster>());
		}
	}

	[Fact]
	public void StageResultRules_UpgradeCarriesExperienceAndStopsAtTheTop()
	{
		MasterCommonAttribute common = global::Master.Instance().GetCommonAttribute();
		int level = 0, exp = 0;
		common.UpgradeLevel(1, 50, 300, ref level, ref exp);
		Assert.Equal(new[] { 3, 50 }, new[] { level, exp });
		common.UpgradeLevel(4, 0, 100000, ref level, ref exp);
		Assert.Equal(new[] { 5, 1600 }, new[] { level, exp });
	}

	[Fact]
	public void StageResultRules_StarsComeOneTargetAtATimeAndRecordsNeverGoDown()
	{
		GameHost.Boot();
		TaskProgress progress = new TaskProgress();
		progress.InitData(0);
		int stars = 0, value = 0;
		float rate = 0;
		progress.OnValueChange(1500);
		progress.GetCurTaskProgress(ref stars, ref value, ref rate);
		Assert.Equal(1, stars);
		progress.OnValueChange(1600);
		progress.OnValueChange(5000);
		progress.OnValueChange(5001);
		progress.GetCurTaskProgress(ref stars, ref value, ref rate);
		Assert.Equal(new[] { 3, 2000 }, new[] { stars, value });

		MissionRecords records = global::Master.Instance().GetMissionRecords();
		MissionRecords.Record record = records.GetMissionRecord(0);
		int best = record.iStars, far = record.iDistance;
		records.UpdateRecord(0, 0, 0, false, false, false);
		Assert.Equal(new[] { best, far }, new[] { record.iStars, record.iDistance });
	}

	[Fact]
	public void InputRules_DraggingTheStageMapScrollsIt()
	{
		GameHost.Boot();
		GameObject map = new GameObject("map01_F");
		HallStageDragView view = map.AddComponent<HallStageDragView>();
		view.allowUserInput = true;
		GameHost.RunFrames(1);
		Input.mousePosition = new Vector3(640, 360, 0);
		Input.SetMouseButton(0, true);
		for (int i = 1; i <= 5; i++)
		{
			GameHost.RunFrames(1);
			Input.mousePosition = new Vector3(640, 360 - 20 * i, 0);
		}
		GameHost.RunFrames(1);
		Assert.True(view.Dragging && map.transform.localPosition.z > 0);
		Input.SetMouseButton(0, false);
		GameHost.RunFrames(1);
		Assert.False(view.Dragging);
		Object.Destroy(map);
	}
}
