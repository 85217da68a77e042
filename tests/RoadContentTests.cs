using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Mission 2's road, run from the stage screen: its camera triggers, the thief, the traps and the
/// boss. The setup records city 2 as unlocked, as the one-key unlock stores it, and its unlock as
/// shown, as the stage map stores it then (the map's chest animation, whose end state the engine
/// never enters, would hold the map's clicks); afterwards it takes back what it stored.
/// </summary>
public class RoadContentTests : IDisposable
{
	readonly bool m_Unlocked;
	readonly int m_UnlockMission;

	public RoadContentTests()
	{
		GameHost.Boot();
		// A show of city 2's unlock that the stage map may still be playing ends first (it stores
		// 0 then): its chest would hold the map's clicks until the map opens again.
		GameHost.RunUntil(() => M.GetPerpetualQuality().UnlockMissionID != 2, 4 * Application.targetFrameRate);
		MissionRecords records = M.GetMissionRecords();
		m_UnlockMission = M.GetPerpetualQuality().UnlockMissionID;
		m_Unlocked = !records.IsMissionUnlocked(2);
		if (m_Unlocked)
		{
			// A star in city 0 opens city 1; city 2 is the next one to unlock.
			records.UpdateRecord(0, 1, 0, false, false, false);
			records.UnlockNewMission();
		}
		M.GetPerpetualQuality().UnlockMissionID = 0;
	}

	public void Dispose()
	{
		if (m_Unlocked)
		{
			LocalDataBaseHandle.HandleRecordItem(M.GetMissionRecords().GetMissionRecord(2), SQLHandle.Delete);
			M.GetPerpetualQuality().missionRecords = new MissionRecords();
		}
		M.GetPerpetualQuality().UnlockMissionID = m_UnlockMission;
	}

	static Master M { get { return Master.Instance(); } }

	static GameObject Dynamic(string path) { return GameObject.Find("Dynamic/" + path); }

	[Fact]
	public void EachCameraTriggerMovesTheCameraAndGivesItBack()
	{
		using (TheRun run = TheRun.Start(mission: 2))
		{
			Assert.Equal(2, M.CurMissionID);
			Animator camera = GameObject.Find("CameraRoot").GetComponent<Animator>();
			foreach (string view in new[] { "Up", "Down", "Left", "Right", "Fly", "Boss1" })
			{
				Assert.True(run.Until(() => camera.GetBool(view), 300), view + " never came");
				Assert.True(run.Until(() => !camera.GetBool(view), 60), view + " never went");
			}
		}
	}

	[Fact]
	public void TheThiefRobsTheCoinsAndPaysThemBackTwiceWhenCaught()
	{
		using (TheRun run = TheRun.Start(mission: 2))
		{
			Transform tips = GameObject.Find("GameUI/Camera/Panel/Anchor_Center/Robber").transform;
			Assert.True(run.Until(() => Dynamic("Thief/Goblin") != null), "no thief");
			int gold = M.CurGold;
			Assert.True(gold > 0 && gold < 100);
			// Under 100 coins it takes them all; the coins fly to it.
			Assert.True(run.Until(() => M.CurGold == 0, 120), "nothing robbed");
			Assert.True(tips.Find("Tip1").gameObject.activeSelf);
			Assert.True(run.Until(() => GameObject.Find("ThiefCoin") != null, 200));
			// It keeps ahead, slower, until the runner comes into it again; the coins fly back.
			Assert.True(run.Until(() => M.CurGold > 0, 600), "never caught");
			Assert.Equal(Math.Max(2 * gold, 20), M.CurGold);
			Assert.True(tips.Find("Tip3").gameObject.activeSelf);
			Assert.NotNull(GameObject.Find("ThiefCoin"));
			Assert.True(run.Until(() => Dynamic("Thief") == null && GameObject.Find("ThiefCoin") == null, 200), "the coins never came back");
		}
	}

	// In the left lane: the first abyss jumped, the second fallen into (revived for diamonds, the
	// abyss terrain bridges it while the revival's god buffer lasts), the animated trap passed by a
	// swipe to the middle lane, the moving trap met (it takes a life).
	[Fact]
	public void TheTrapsAndTheAbyssCostALifeOrArePassedByTheRightSwipe()
	{
		M.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, M.GetCommonAttribute().iReviveCost);
		using (TheRun run = TheRun.Start(mission: 2))
		{
			Transform runner = run.Runner;
			run.Swipe(-200, 0);
			Transform abyss = Dynamic("TrapAbyss/Drop").transform;
			Assert.True(run.Until(() => abyss.position.z - runner.position.z < 4.5f), "no abyss");
			run.Swipe(0, 200);
			Assert.True(run.Until(() => runner.position.z > abyss.position.z + 3, 100));
			Assert.False(run.Action.IsDying());
			Assert.True(abyss.GetComponent<Animator>().GetBool("Down"));

			Assert.True(run.Until(() => run.Action.IsDying()), "the second abyss never took the runner");
			Assert.Equal(0, M.CurLife);
			Assert.True(run.Until(() => GameObject.Find("GameLevelOverUI/Camera/Panel") != null, 90));
			TheRun.Click("GameLevelOverUI/Camera/Panel/RebornButton");
			GameObject bridge = GameObject.Find("Road/7/Terrain/AbyssTerrain").transform.Find("Bridge").gameObject;
			Assert.True(run.Until(() => bridge.activeSelf, 10));
			Assert.True(run.Until(() => !bridge.activeSelf, 200), "the god buffer never ended");

			int lives = M.CurLife;
			Transform trap = Dynamic("MoveTrapHasAnimator").transform.Find("Trap");
			Assert.True(run.Until(() => trap.position.z - runner.position.z < 6), "no animated trap");
			Assert.True(trap.GetComponent<Animator>().GetBool("Run"));
			run.Swipe(200, 0);
			Assert.True(run.Until(() => trap == null || trap.position.z < runner.position.z, 100));
			Assert.Equal(lives, M.CurLife);
			run.Swipe(-200, 0);
			Assert.True(run.Until(() => M.CurLife < lives, 300), "the moving trap never came");
			Assert.Equal(lives - 1, M.CurLife);
			run.Frames(2);
		}
	}

	// The boss comes from behind, its camera on; it runs into the road's send trigger (a monster
	// runs out) and into the axe each weapon on the road throws; its second axe ends it: the camera
	// back, the runner paused while it dies, then a god buffer, and the road leaves its loop.
	[Fact]
	public void TheBossSendsMonstersAndTheWeaponBeatsIt()
	{
		using (TheRun run = TheRun.Start(mission: 2))
		{
			Animator camera = GameObject.Find("CameraRoot").GetComponent<Animator>();
			GameObject boss = null;
			Assert.True(run.Until(() => (boss = Dynamic("RoadBoss/Boss")) != null), "no boss");
			Assert.True(camera.GetBool("Boss1"));
			Assert.True(run.Until(() => GameObject.Find("Pig02Boss") != null, 200), "no monster");
			Assert.True(run.Action.IsReverseFingerHorizontal);
			Assert.True(run.Until(() => M.CurBeatBoss == 1, 200), "no hit");
			Assert.True(run.Until(() => GameObject.Find("Pig02Boss") == null, 200));
			int score = M.CurScore;
			Assert.True(run.Until(() => M.IsKillBoss, 300), "never beaten");
			Assert.True(M.CurScore >= score + M.GetCommonAttribute().iBossScore);
			run.Frames(2);
			Assert.False(camera.GetBool("Boss1"));
			Vector3 paused = run.Runner.position;
			run.Frames(30);
			Assert.Equal(paused, run.Runner.position);
			Assert.True(run.Until(() => boss == null, 200));
			Assert.NotNull(run.Buffers.GetBuffer(BufferType.BUF_GOD));
			Assert.False(run.Action.IsReverseFingerHorizontal);
			Assert.True(run.Until(() => GameObject.Find("Road/4") != null, 600), "the road never left the boss's loop");
		}
	}
}
