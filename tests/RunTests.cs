using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// A run of the first mission, started the way the stage button does (stage mode, mission 0, then
/// Application.LoadLevel("Game")) with what the art would have given: the Master prefab's nodes
/// (ray points, effects, the avatar with its animator, the camera root), the persistent
/// FingerEvent object with its detector, and UI prefabs built node by node. Disposing it ends the
/// run as the report's buttons do (Game.EndGame) and waits for the Hall.
/// </summary>
sealed class TheRun : IDisposable
{
	public readonly GameObject Master;
	public readonly GameSceneUIMgr UIMgr;

	public ActionController Action { get { return Master.GetComponent<ActionController>(); } }
	public BufferController Buffers { get { return Master.GetComponent<BufferController>(); } }
	public Game Game { get { return UIMgr.GetComponent<Game>(); } }

	public static TheRun Start()
	{
		GameHost.Boot();
		if (GameObject.Find("FingerEvent") == null)
		{
			GameObject finger = new GameObject("FingerEvent");
			finger.AddComponent<FingerMotionDetector>();
			Object.DontDestroyOnLoad(finger);
		}
		global::Master.Instance().CurGameMode = GameMode.GAME_MODE_STAGE;
		global::Master.Instance().CurMissionID = 0;
		return new TheRun();
	}

	TheRun()
	{
		// The run gets its own Master: the one the hall placed from the Master resource goes.
		GameObject placed = GameObject.Find("Master");
		if (placed != null) { Object.Destroy(placed); GameHost.RunFrames(1); }
		Master = new GameObject("Master") { tag = "Master" };
		Object.DontDestroyOnLoad(Master);
		GameHost.Node(Master, "Ray");
		GameHost.Node(Master, "Ray1");
		GameHost.Node(Master, "Ray2");
		GameHost.Node(Master, "Effect").AddComponent<MasterEffect>();
		GameObject avatar = GameHost.Node(Master, "Avatar");
		avatar.tag = "Avatar";
		avatar.AddComponent<Animator>();
		GameHost.Node(Master, "CameraRoot").AddComponent<Animator>().gameObject.AddComponent<CameraEffect>();
		Application.LoadLevel("Game");
		GameHost.RunFrames(1);
		UIMgr = GameObject.Find("Game").GetComponent<GameSceneUIMgr>();
		Assert.True(GameHost.RunUntil(() => Action != null && Action.IsRunning()), "the run never started");
	}

	public void Dispose()
	{
		Time.timeScale = 1;
		Input.SetMouseButton(0, false);
		Game.EndGame();
		Assert.True(GameHost.RunUntil(() => Engine.LoadedLevelName == "Hall" && GameObject.Find("Game") == null));
		Object.Destroy(Master);
		// The hall places a Master of its own again and shows its UI once it has loaded.
		Assert.True(GameHost.RunUntil(() => GameObject.Find("HallUI") != null));
		GameHost.RunFrames(2);
	}

	/// <summary>A finger swipe of (dx, dy) pixels over three frames: down, moved, up.</summary>
	public void Swipe(float dx, float dy)
	{
		Input.mousePosition = new Vector3(640, 360, 0);
		Input.SetMouseButton(0, true);
		GameHost.RunFrames(1);
		Input.mousePosition = new Vector3(640 + dx, 360 + dy, 0);
		GameHost.RunFrames(1);
		Input.SetMouseButton(0, false);
		GameHost.RunFrames(1);
	}

	/// <summary>The runner meets an object with this tag: the trigger message physics would send.</summary>
	public GameObject Touch(string tag)
	{
		GameObject thing = new GameObject(tag) { tag = tag };
		Master.SendMessage("OnTriggerEnter", thing.AddComponent<BoxCollider>(), SendMessageOptions.DontRequireReceiver);
		return thing;
	}

	/// <summary>The stage's death screen as GameSceneUIMgr loads it and Game shows it once the death animation ends.</summary>
	public GameLevelOverUI DeathScreen()
	{
		GameLevelOverUI over = GameHost.Prefab<GameLevelOverUI>("Camera/Panel/PlayAgain", "Camera/Panel/CloseButton", "Camera/Panel/RebornButton",
			"Camera/Panel/UpgradeButton", "Camera/Panel/Sprite/Star1/Star", "Camera/Panel/Sprite/Star2/Star", "Camera/Panel/Sprite/Star3/Star",
			"Camera/Panel/RMB/Label:UILabel", "Camera/Panel/Percent:UILabel", "Camera/Panel/RebornButton/Price:UILabel", "Camera/Panel/Star1:UISprite");
		over.InitData(UIMgr);
		GameHost.RunFrames(1);
		over.ShowOverUIMessage(true);
		return over;
	}

	/// <summary>The HUD's button for an item, as the game UI prefab holds it, started.</summary>
	public static GameItem ItemButton(int itemId)
	{
		GameItem button = GameHost.Prefab<GameItem>("Icon:UISprite", "Count:UILabel", "CD:UIProgressBar");
		button.mnID = itemId;
		button.mIcon = button.transform.Find("Icon").GetComponent<UISprite>();
		button.mCount = button.transform.Find("Count").GetComponent<UILabel>();
		button.mTimeCD = button.transform.Find("CD").GetComponent<UIProgressBar>();
		GameHost.RunFrames(1);
		return button;
	}

	/// <summary>NGUI's click on a node of a screen.</summary>
	public static void Click(Component screen, string path)
	{
		screen.transform.Find(path).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}

public class RunTests
{
	[Fact]
	public void RoadIsBuiltFromTheXmlAndTheRunnerFollowsItsPath()
	{
		using (TheRun run = TheRun.Start())
		{
			Transform road = GameObject.Find("Road").transform;
			Assert.Equal(new[] { "1", "2", "1" }, new[] { road.GetChild(0).name, road.GetChild(1).name, road.GetChild(2).name });
			Assert.Equal(new Vector3(0, 0, 30), road.GetChild(1).position);
			Assert.Equal(new Vector3(10, 0, 40), road.GetChild(2).position);
			Assert.NotNull(road.GetChild(0).Find("Terrain/RoadGround"));

			Spline path = RoadManager.Instance().GetPathSpline();
			Assert.Equal(80, path.GetSplineLength(), 3);
			Assert.Equal(new Vector3(0, 0, 35), path.GetPositionOnSpline(35));
			Assert.Equal(new Vector3(25, 0, 40), path.GetPositionOnSpline(65));
			Assert.Equal(Vector3.right, path.GetQuaternionOnSpline(65) * Vector3.forward);

			Transform runner = run.Master.transform.parent;
			float z = runner.position.z;
			GameHost.RunFrames(20);
			Assert.True(runner.position.z > z && runner.position.x == 0);
			Assert.True(global::Master.Instance().CurDistance > 0);
		}
	}

	[Fact]
	public void SwipesChangeLaneRollAndJump()
	{
		using (TheRun run = TheRun.Start())
		{
			run.Swipe(200, 0);
			GameHost.RunFrames(20);
			Assert.Equal(RoadChannel.Right, run.Action.Channel);
			Assert.Equal(global::Master.Instance().GetCommonAttribute().fChannelSpace, run.Master.transform.localPosition.x, 3);

			run.Swipe(0, -200);
			Assert.True(run.Action.IsRolling());

			run.Swipe(0, 200);
			float y = run.Master.transform.localPosition.y;
			GameHost.RunFrames(3);
			Assert.True(run.Action.IsJumping() && !run.Action.IsRolling());
			Assert.True(run.Master.transform.localPosition.y > y);
		}
	}

	[Fact]
	public void PickingUpACoinAddsGold()
	{
		using (TheRun run = TheRun.Start())
		{
			int gold = global::Master.Instance().CurGold;
			GameObject coin = run.Touch("RoadGold");
			GameHost.RunFrames(1);
			Assert.Equal(gold + 1, global::Master.Instance().CurGold);
			Assert.True(coin == null);
		}
	}

	[Fact]
	public void BuffersStartAndEnd()
	{
		using (TheRun run = TheRun.Start())
		{
			foreach (BufferType type in new[] { BufferType.BUF_MAGNET, BufferType.BUF_SHIELD, BufferType.BUF_DOUBLEGOLD })
				run.Buffers.AddBuffer(type).InitBuffer(new Buffer.BufferInitData(0.5f));
			GameHost.RunFrames(2);
			Assert.True(global::Master.Instance().HasMagnetBuff && global::Master.Instance().HasDoubleGoldBuff);
			Assert.NotNull(run.Buffers.GetBuffer(BufferType.BUF_SHIELD));

			GameHost.RunFrames(45);
			Assert.False(global::Master.Instance().HasMagnetBuff || global::Master.Instance().HasDoubleGoldBuff);
			Assert.Empty(run.Master.GetComponents<Buffer>());
		}
	}

	[Fact]
	public void UsingAMagnetFromThePackageStartsItsBuffer()
	{
		using (TheRun run = TheRun.Start())
		{
			Package package = global::Master.Instance().GetPackage();
			package.UpdateItemCount(1003, 1);
			int count = package.GetItemCount(1003);
			GameItem button = TheRun.ItemButton(1003);

			button.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			GameHost.RunFrames(2);
			Assert.Equal(count - 1, package.GetItemCount(1003));
			Assert.NotNull(run.Buffers.GetBuffer(BufferType.BUF_MAGNET));
			Assert.True(button.mTimeCD.value > 0);
		}
	}

	[Fact]
	public void DiamondsReviveTheRunnerInPlace()
	{
		using (TheRun run = TheRun.Start())
		{
			Master master = global::Master.Instance();
			int cost = master.GetCommonAttribute().iReviveCost;
			master.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, cost);
			int diamonds = master.GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND);
			run.Touch("Stone");
			Assert.True(GameHost.RunUntil(() => run.Action.IsDying(), 10));

			GameLevelOverUI over = run.DeathScreen();
			TheRun.Click(over, "Camera/Panel/RebornButton");
			GameHost.RunFrames(3);

			Assert.Equal(diamonds - cost, master.GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND));
			Assert.False(run.Action.IsDying() || master.GetTemporaryQuality().bIsDead);
			Assert.True(master.CurLife > 0 && run.Buffers.GetBuffer(BufferType.BUF_GOD) != null);
			Assert.True(over == null);
		}
	}

	[Fact]
	public void PauseStopsTimeAndResumeRestoresIt()
	{
		using (TheRun run = TheRun.Start())
		{
			GamePauseUI pause = GameHost.Prefab<GamePauseUI>("Camera/Panel/Ok", "Camera/Panel/Quit", "Camera/Panel/CountDown:UILabel", "Camera/Panel/Background");
			GameHost.RunFrames(1);
			Assert.Equal(0, Time.timeScale);
			Assert.False(run.Action.IsAcceptFingerLeft);
			Vector3 position = run.Master.transform.parent.position;
			GameHost.RunFrames(10);
			Assert.Equal(position, run.Master.transform.parent.position);

			TheRun.Click(pause, "Camera/Panel/Ok");
			Assert.True(GameHost.RunUntil(() => Time.timeScale == 1, 200));
			Assert.True(pause == null && run.Action.IsAcceptFingerLeft);
			GameHost.RunFrames(5);
			Assert.NotEqual(position, run.Master.transform.parent.position);
		}
	}

	[Fact]
	public void StageResultWritesTheRecordStarsAndTotals()
	{
		Master master;
		Master.PerpetualQuality totals;
		int runs, goldTotal;
		float distanceTotal;
		using (TheRun run = TheRun.Start())
		{
			master = global::Master.Instance();
			totals = master.GetPerpetualQuality();
			runs = totals.TotalEnterMissionTimes.Value;
			goldTotal = totals.TotalGolds.Value;
			distanceTotal = totals.TotalRunDistance.Value;
			MissionRecords.Record record = master.GetMissionRecords().GetMissionRecord(0);
			bool secondDone = record.bIsSecondTaskDone;
			int gold = master.GetPackage().GetItemCount(EItemType.IT_MONEY_GOLD);
			int level = master.CurLevel, exp = master.CurExp;

			// The run's totals: past the first task's 500 m, short of the second's 1000 m.
			master.CurDistance = 600;
			master.CurGold = 10;
			master.GetTaskProgress().Update();
			GameHost.Prefab<GameLevelReportUI>().InitData(run.Game, run.UIMgr);

			Assert.True(record.iStars >= 1 && record.iDistance >= 600 && record.bIsFirstTaskDone);
			Assert.Equal(secondDone, record.bIsSecondTaskDone);
			Assert.Equal(record.iStars, LocalDataBaseHandle.LoadRecordFromDB()[0].iStars);
			Assert.True(master.GetPackage().GetItemCount(EItemType.IT_MONEY_GOLD) >= gold + 10);
			Assert.True(master.CurLevel > level || master.CurExp > exp);
		}
		Assert.Equal(runs + 1, totals.TotalEnterMissionTimes.Value);
		Assert.Equal(goldTotal + 10, totals.TotalGolds.Value);
		Assert.Equal(distanceTotal + 600, totals.TotalRunDistance.Value, 3);
		Assert.All(AchievementsMgr.Instance().m_AchievementData[AchievementsMgr.AchievementsType.ACH_TYPE_RUNDISTANCE],
			a => Assert.True(a.iFinishNumber.Value >= (int)totals.TotalRunDistance.Value));
		Assert.Equal(0, master.CurGold);
	}

}
