/*
 * These tests check the run's rules by booting the game host and driving it frame by frame. Most
 * start a run from the hall through TheRun, then place tagged trigger objects ahead of the runner,
 * simulate swipes and button clicks, and step frames until a condition holds or a frame budget
 * runs out. The Master singleton holds both the run's counters and the save's package, so item
 * counts seeded before a run are read back through it. Tests that change a count for their setup
 * add back the difference after the run ends.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules the run's jobs rest on, on runs started from the hall as in RunTests.</summary>
public class RunRulesTests
{
	/// <summary>
	/// xUnit builds a new instance for each fact, so the host boots before every test.
	/// </summary>
	public RunRulesTests() { GameHost.Boot(); }

	/// <summary>
	/// A property rather than a field, so each use reads the singleton as it is at that moment.
	/// </summary>
	static Master M { get { return Master.Instance(); } }

	[Fact]
	public void RoadRules_BuiltFromTheXml_ArrangeMarkerLoadsTheNextRoadAndDropsTheOldest_EndMarkerBrakesToTheReport()
	{
		using (TheRun run = TheRun.Start())
		{
			Transform road = GameObject.Find("Road").transform;
			// From the three children's positions, the path turns toward +x at the third road. The
			// point 65 m along, (25, 0, 40), is 15 m along x from that road's start at (10, 0,
			// 40).
			Assert.Equal(new[] { "1", "2", "1" }, new[] { road.GetChild(0).name, road.GetChild(1).name, road.GetChild(2).name });
			Assert.Equal(new Vector3(0, 0, 30), road.GetChild(1).position);
			Assert.Equal(new Vector3(10, 0, 40), road.GetChild(2).position);
			Spline path = RoadManager.Instance().GetPathSpline();
			Assert.Equal(80, path.GetSplineLength(), 3);
			Assert.Equal(new Vector3(25, 0, 40), path.GetPositionOnSpline(65));
			Assert.Equal(Vector3.right, path.GetQuaternionOnSpline(65) * Vector3.forward);

			// The first road's arrange marker, near its end; the runner stands on the road's ground.
			Assert.True(run.Until(() => road.GetChild(0).name == "2"));
			Assert.Equal(new[] { "2", "1", "2" }, new[] { road.GetChild(0).name, road.GetChild(1).name, road.GetChild(2).name });
			// Swapping a "1" for a "2" lengthens the path from 80 to 100 m.
			Assert.Equal(100, path.GetSplineLength(), 3);
			Assert.Equal(0, run.Master.transform.localPosition.y, 3);

			// A RoadEnd trigger 2 m ahead in the runner's lane.
			run.Place("RoadEnd", 2);
			Run runner = run.Master.GetComponent<Run>();
			// ForceSpeed first turns positive while braking, then falls to zero when the runner
			// stops.
			Assert.True(run.Until(() => runner.ForceSpeed > 0, 10));
			Assert.True(run.Until(() => runner.ForceSpeed == 0, 400));
			Vector3 stopped = run.Runner.position;
			Assert.True(run.Until(() => GameObject.Find("GameLevelReportUI") != null, 10));
			// The runner must not move between stopping and the report showing.
			Assert.Equal(stopped, run.Runner.position);
			Assert.Equal(0, M.CurSpeed);
		}
	}

	[Fact]
	public void SwipeRules_TapIgnored_ShortSwipeOnLift_ReversedHorizontal_WallBouncesBack()
	{
		using (TheRun run = TheRun.Start())
		{
			// A 10-pixel move stays below the minimum swipe, so the lane does not change.
			run.Swipe(10, 0);
			Assert.Equal(RoadChannel.Middle, run.Action.Channel);

			// Past the minimum and short of the maximum: it counts when the finger lifts.
			run.Swipe(-40, 0);
			// Twenty frames leave time for the lane change to finish.
			run.Frames(20);
			Assert.Equal(RoadChannel.Left, run.Action.Channel);

			// Reversed (as a boss's attack sets it), a swipe to the right goes left: into the wall
			// lane and back.
			run.Action.IsReverseFingerHorizontal = true;
			run.Swipe(200, 0);
			run.Frames(20);
			Assert.Equal(RoadChannel.Left, run.Action.Channel);
			// A local x of minus one lane spacing shows the runner bounced back to the left lane,
			// not into the wall.
			Assert.Equal(-M.GetCommonAttribute().fChannelSpace, run.Master.transform.localPosition.x, 3);
		}
	}

	[Fact]
	public void PickupRules_DoubleGoldAndMagnetCountEachCoinTwice_AStarScores()
	{
		M.GetPackage().UpdateItemCount(1003, 1);
		M.GetPackage().UpdateItemCount(1004, 1);
		using (TheRun run = TheRun.Start())
		{
			int gold = M.CurGold, magnetGold = M.CurMangetGold, stars = M.CurStarNum;
			TheRun.Click("GameUI/Camera/Panel/Anchor_BottomRight/DoubleGold");
			TheRun.Click("GameUI/Camera/Panel/Anchor_BottomRight/Magnet");
			Assert.True(run.Until(() => M.CurGold > gold));
			// With double gold every coin counts twice, so the gain is even.
			Assert.Equal(0, (M.CurGold - gold) % 2);
			// The magnet's own counter grows by the same amount, so each coin was drawn in by the
			// magnet.
			Assert.Equal(M.CurGold - gold, M.CurMangetGold - magnetGold);

			int score = M.CurScore;
			run.Place("Star", 2);
			Assert.True(run.Until(() => M.CurStarNum > stars, 30));
			// Checked with at least, since distance also scores during the frames waited.
			Assert.True(M.CurScore >= score + M.GetCommonAttribute().iFruitScore * M.CurPetScoreMultiple);
		}
	}

	[Fact]
	public void HitRules_ShieldAbsorbs_LifeLostThenInvincible_LastLifeDies_NoItemWhileDead()
	{
		M.GetPackage().UpdateItemCount(1002, 1);
		M.GetPackage().UpdateItemCount(1003, 1);
		using (TheRun run = TheRun.Start())
		{
			// Two lives, so the first unshielded block leaves one and the next one after
			// invincibility is the last.
			M.CurLife = 2;
			TheRun.Click("GameUI/Camera/Panel/Anchor_BottomRight/Shield");
			GameObject block = run.Place("Block", 2);
			// The block object is gone once the runner hits it.
			Assert.True(run.Until(() => block == null, 30));
			run.Frames(2);
			Assert.Equal(2, M.CurLife);
			// The shield buffer is used up by the hit it absorbed.
			Assert.Null(run.Buffers.GetBuffer(BufferType.BUF_SHIELD));

			// The second block takes a life, the third comes while invincible.
			run.Place("Block", 2);
			// Placed 3 m ahead so it arrives while the first hit's invincibility lasts.
			run.Place("Block", 3);
			Assert.True(run.Until(() => M.CurLife == 1, 30));
			run.Frames(10);
			Assert.Equal(1, M.CurLife);
			// Waiting for the god buffer to end lets the last block count.
			Assert.True(run.Until(() => run.Buffers.GetBuffer(BufferType.BUF_GOD) == null, 200));

			run.Place("Block", 2);
			Assert.True(run.Until(() => M.GetTemporaryQuality().bIsDead, 30));
			Assert.True(M.CurLife == 0 && run.Action.IsDying());
			// While dead, a magnet click neither spends an item nor starts a buffer.
			int magnets = M.GetPackage().GetItemCount(1003);
			TheRun.Click("GameUI/Camera/Panel/Anchor_BottomRight/Magnet");
			Assert.Equal(magnets, M.GetPackage().GetItemCount(1003));
			Assert.Null(run.Buffers.GetBuffer(BufferType.BUF_MAGNET));
		}
	}

	[Fact]
	public void BufferRules_ItemsRunOut_APickupOfTheSameBufferRestartsItsTime()
	{
		M.GetPackage().UpdateItemCount(1003, 1);
		M.GetPackage().UpdateItemCount(1004, 1);
		using (TheRun run = TheRun.Start())
		{
			TheRun.Click("GameUI/Camera/Panel/Anchor_BottomRight/Magnet");
			TheRun.Click("GameUI/Camera/Panel/Anchor_BottomRight/DoubleGold");
			run.Frames(2);
			Assert.True(M.HasMagnetBuff && M.HasDoubleGoldBuff);

			// Both last 10 s; at 6 s the runner meets a magnet lasting 10 s more.
			run.Frames(360);
			// Any object with a MapItem acts as a pickup; this one restarts the magnet at about 6
			// s.
			MapItem magnet = run.Place("Untagged", 2).AddComponent<MapItem>();
			magnet.m_type = MapItemType.MAP_ITEM_MAGNET;
			magnet.m_time = 10;
			// At 660 frames, about 11 s, double gold's 10 s is over, but the magnet runs to about
			// 16 s.
			run.Frames(300);
			Assert.False(M.HasDoubleGoldBuff);
			Assert.True(M.HasMagnetBuff);
			// At 1060 frames, about 17.7 s, the magnet has ended too, and no Buffer component
			// remains.
			run.Frames(400);
			Assert.False(M.HasMagnetBuff);
			Assert.Empty(run.Master.GetComponents<Buffer>());
		}
	}

	[Fact]
	public void ItemRules_OneUsePerBuffer_NoneLeftOpensTheShopAndUsesNothing()
	{
		Package package = M.GetPackage();
		int owned = package.GetItemCount(1004);
		package.UpdateItemCount(1004, 1 - owned);
		using (TheRun run = TheRun.Start())
		{
			TheRun.Click("GameUI/Camera/Panel/Anchor_BottomRight/DoubleGold");
			run.Frames(2);
			UIProgressBar cd = GameObject.Find("GameUI/Camera/Panel/Anchor_BottomRight/DoubleGold/CD").GetComponent<UIProgressBar>();
			// A positive cooldown bar marks the item in use.
			Assert.True(cd.value > 0);
			// A second click during the buffer uses nothing and opens no shop.
			TheRun.Click("GameUI/Camera/Panel/Anchor_BottomRight/DoubleGold");
			run.Frames(2);
			Assert.Equal(0, package.GetItemCount(1004));
			Assert.Null(GameObject.Find("BuyItemsUI"));

			Assert.True(run.Until(() => run.Buffers.GetBuffer(BufferType.BUF_DOUBLEGOLD) == null && cd.value == 0, 700));
			TheRun.Click("GameUI/Camera/Panel/Anchor_BottomRight/DoubleGold");
			// With none left, the click opens the shop, which pauses time.
			Assert.True(run.Until(() => GameObject.Find("BuyItemsUI") != null && Time.timeScale == 0, 30));
			Assert.Null(run.Buffers.GetBuffer(BufferType.BUF_DOUBLEGOLD));
			Assert.Equal(0, package.GetItemCount(1004));
			TheRun.Click("BuyItemsUI/Camera/Panel/CloseButton");
			run.Frames(2);
			// Closing the shop restores normal time.
			Assert.Equal(1, Time.timeScale);
		}
		package.UpdateItemCount(1004, owned);
	}

	[Fact]
	public void ReviveRules_TooFewDiamondsLeavesTheRunnerDead()
	{
		Package package = M.GetPackage();
		int owned = package.GetItemCount(EItemType.IT_MONEY_DIAMOND);
		package.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, 1 - owned);
		using (TheRun run = TheRun.Start())
		{
			// Into the stones of the left lane.
			run.Swipe(-200, 0);
			Assert.True(run.Until(() => run.Action.IsDying()));
			Assert.True(run.Until(() => GameObject.Find("GameLevelOverUI/Camera/Panel") != null, 90));
			TheRun.Click("GameLevelOverUI/Camera/Panel/RebornButton");
			run.Frames(3);

			// The reborn click spends nothing and the death screen stays.
			Assert.Equal(1, package.GetItemCount(EItemType.IT_MONEY_DIAMOND));
			Assert.True(run.Action.IsDying() && GameObject.Find("GameLevelOverUI/Camera/Panel") != null);
		}
		package.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, owned - 1);
	}

	[Fact]
	public void PauseRules_BackgroundFreezesTime_ComingBackPauses_QuitStopsTheRun()
	{
		using (TheRun run = TheRun.Start())
		{
			GameObject game = GameObject.Find("Game");
			// Simulates the app going to the background by sending the engine's pause message to
			// the Game object.
			game.SendMessage("OnApplicationPause", true, SendMessageOptions.DontRequireReceiver);
			Assert.Equal(0, Time.timeScale);
			game.SendMessage("OnApplicationPause", false, SendMessageOptions.DontRequireReceiver);
			// Returning from the background brings up the pause screen instead of resuming.
			Assert.True(run.Until(() => GameObject.Find("PauseUI") != null, 10));
			run.Frames(1);
			Assert.False(run.Action.IsAcceptFingerLeft);

			TheRun.Click("PauseUI/Camera/Panel/Quit");
			run.Frames(2);
			// Quitting restores normal time and ends the run, closing the HUD.
			Assert.Equal(1, Time.timeScale);
			Assert.False(run.Action.IsRunning());
			Assert.Null(GameObject.Find("GameUI"));
		}
	}

	[Fact]
	public void CameraRules_RollerCoasterTriggerTweensTheCameraOutAndBack()
	{
		using (TheRun run = TheRun.Start())
		{
			GameObject trigger = run.Place("Untagged", 2);
			GameObject middle = new GameObject("Middle");
			middle.transform.parent = trigger.transform;
			// The trigger's child named Middle gives the node the camera tweens out to, at x = 5.
			middle.transform.position = new Vector3(5, 20, 10);
			CameraTrigger camera = trigger.AddComponent<CameraTrigger>();
			camera.actionType = CameraTrigger.ActionType.RollerCaster;
			camera.actionOnOff = true;
			run.Frames(40);
			Transform cameraRoot = GameObject.Find("CameraRoot").transform;
			// Tweened out to the trigger's node, then following the runner (who runs along z).
			Assert.Null(cameraRoot.parent);
			// The runner runs along z, so the camera root keeps the node's x.
			Assert.Equal(5, cameraRoot.position.x, 3);

			// A second roller trigger, without actionOnOff set, brings the camera back.
			camera = run.Place("Untagged", 2).AddComponent<CameraTrigger>();
			camera.actionType = CameraTrigger.ActionType.RollerCaster;
			run.Frames(40);
			Assert.Equal(run.Master.transform, cameraRoot.parent);
			Assert.Equal(Vector3.zero, cameraRoot.localPosition);
			// Back under the master at its origin, with the roller component removed.
			Assert.Null(cameraRoot.GetComponent<CameraRollerCaster>());
		}
	}

	[Fact]
	public void StageResultRules_UpgradeCarriesExperienceAndStopsAtTheTop()
	{
		MasterCommonAttribute common = M.GetCommonAttribute();
		int level = 0, exp = 0;
		// These inputs end at level 3 with 50 experience left over.
		common.UpgradeLevel(1, 50, 300, ref level, ref exp);
		Assert.Equal(new[] { 3, 50 }, new[] { level, exp });
		// A huge gain stops at level 5 with 1600 rather than going higher.
		common.UpgradeLevel(4, 0, 100000, ref level, ref exp);
		Assert.Equal(new[] { 5, 1600 }, new[] { level, exp });
	}

	[Fact]
	public void StageResultRules_StarsComeOneTargetAtATime()
	{
		TaskProgress progress = new TaskProgress();
		progress.InitData(0);
		int stars = 0, value = 0;
		float rate = 0;
		// A value of 1500 earns the first star.
		progress.OnValueChange(1500);
		progress.GetCurTaskProgress(ref stars, ref value, ref rate);
		Assert.Equal(1, stars);
		progress.OnValueChange(1600);
		progress.OnValueChange(5000);
		progress.OnValueChange(5001);
		progress.GetCurTaskProgress(ref stars, ref value, ref rate);
		// After three more values the progress shows three stars and a value of 2000.
		Assert.Equal(new[] { 3, 2000 }, new[] { stars, value });
	}

	[Fact]
	public void InputRules_DraggingTheStageMapScrollsIt()
	{
		TheRun.OpenStageMap();
		HallStageDragView view = GameObject.Find("HallMap/map01_F").GetComponent<HallStageDragView>();
		// Waits until the map accepts dragging.
		Assert.True(GameHost.RunUntil(() => view.allowUserInput, 300));
		float z = view.transform.localPosition.z;
		Input.mousePosition = new Vector3(640, 360, 0);
		// Presses at the screen centre, then moves 20 pixels down each frame for five frames, 100
		// pixels in all.
		Input.SetMouseButton(0, true);
		for (int i = 1; i <= 5; i++)
		{
			GameHost.RunFrames(1);
			Input.mousePosition = new Vector3(640, 360 - 20 * i, 0);
		}
		GameHost.RunFrames(1);
		// A downward drag raises the map's local z.
		Assert.True(view.Dragging && view.transform.localPosition.z > z);
		Input.SetMouseButton(0, false);
		GameHost.RunFrames(1);
		Assert.False(view.Dragging);
		TheRun.LeaveStageMap();
	}
}
