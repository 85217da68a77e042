using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The run's skills on mission 1's road, whose segments 14 and 15 hold a speed pad, a treasure box,
/// a pig and two fences in the right lane and a fence in the left: the HUD's plane, the road's
/// pickups, the ridden cart, the carried pets and the role's skill. Each run starts from the
/// stage screen; what a setup changes in the save is set back at the end.
/// </summary>
public class RunSkillsTests
{
	public RunSkillsTests()
	{
		GameHost.Boot();
		// A run with a star in city 0 opens mission 1.
		M.GetMissionRecords().UpdateRecord(0, 1, 0, false, false, false);
	}

	static Master M { get { return Master.Instance(); } }
	static int Fps { get { return Application.targetFrameRate; } }
	const string Start = "Camera/Panel/Anchor_Bottom/Sprite/StartButton", Back = "Camera/Panel/Anchor_Bottom/Sprite/BackButton";

	[Fact]
	public void ThePlaneButtonFliesTheRunnerOverTheRoadForTheItemsTimeThenLandsIt()
	{
		TemplateData plane = ItemMgr.Instance().GetItemTemplateData(1001);
		M.GetPackage().UpdateItemCount(1001, 1);
		int planes = Saved.Count(1001);
		using (TheRun run = TheRun.Start(mission: 1))
		{
			Transform avatar = run.Master.transform.Find("Avatar"), cameraRoot = GameObject.Find("CameraRoot").transform;
			TheRun.Click("GameUI/Camera/Panel/Anchor_BottomRight/Airplane");
			float start = Time.time;
			Assert.Equal(planes - 1, Saved.Count(1001));
			Assert.Null(GameObject.Find("GameUI/Camera/Panel/Anchor_BottomRight/Airplane"));
			// The item's plane carries the avatar on its seat up to the item's height, at its speed (up to the role's top speed).
			Assert.True(run.Until(() => avatar.parent.name == "Bone005", 30));
			Assert.Same(run.Master.transform, avatar.parent.parent.parent);
			Assert.True(run.Until(() => run.Master.transform.localPosition.y == plane.m_nValue2, 2 * Fps));
			Assert.NotNull(cameraRoot.GetComponent<CameraFly>());
			float distance = M.CurDistance;
			run.Frames(Fps);
			float speed = Mathf.Min(plane.m_nValue1, M.GetUniqueAttribute().fMaxRunSpeed);
			Assert.InRange(M.CurDistance - distance, speed - 4, speed + 4);

			// The road goes on loading under the plane, and the flight ends on time; the buffer (and
			// the camera's flight) lasts the role's star bonus longer.
			GameObject oldest = GameObject.Find("Road").transform.GetChild(0).gameObject;
			float seconds = plane.m_nDuration / 1000f;
			Assert.True(run.Until(() => !run.Action.IsFlying(), 5 * Fps));
			Assert.InRange(Time.time - start, seconds - 0.1f, seconds + 0.1f);
			Assert.True(oldest == null);
			Assert.Same(run.Master.transform, avatar.parent);
			Assert.Null(run.Master.transform.Find("Horse"));
			Assert.True(run.Until(() => run.Buffers.GetBuffer(BufferType.BUF_AIRPLANE) == null, Fps));
			Assert.InRange(Time.time - start, seconds * (1 + M.RoleCurStarData().iAddTime / 100f) - 0.1f, seconds * (1 + M.RoleCurStarData().iAddTime / 100f) + 0.1f);
			Assert.Null(cameraRoot.GetComponent<CameraFly>());
			Assert.True(run.Until(() => run.Master.transform.localPosition.y == 0, 2 * Fps), "the runner never landed");
			Assert.True(run.Action.IsRunning());
		}
	}

	[Fact]
	public void TheRightLanesSpeedPadPigAndTreasureBoxEachStartWorkAndEnd()
	{
		int rides = int.Parse(Saved.Property("TotalRideTimes") ?? "0");
		using (TheRun run = TheRun.Start(mission: 1))
		{
			Run runner = run.Master.GetComponent<Run>();
			run.Swipe(200, 0);
			float speed = M.CurSpeed;
			// The speed pad: 6 m/s more for 1 s, with the speed-up effects.
			Assert.True(run.Until(() => run.Buffers.GetBuffer(BufferType.BUF_ADD_SPEED) != null, 4 * Fps));
			float start = Time.time;
			Vector3 from = run.Runner.position;
			run.Frames(9);
			Assert.Equal((speed + 6) * 9 / Fps, Vector3.Distance(from, run.Runner.position), 2);
			Assert.True(SpeedUp(run));
			Assert.True(run.Until(() => run.Buffers.GetBuffer(BufferType.BUF_ADD_SPEED) == null, Fps));
			Assert.InRange(Time.time - start, 1, 1.1f);
			Assert.Equal(speed, M.CurSpeed);
			Assert.False(SpeedUp(run));

			// The treasure box flies from the road to the HUD's box counter, then counts.
			GameObject box = null;
			Assert.True(run.Until(() => (box = GameObject.Find("GameUI/Camera/Panel/Anchor_Top/TreasureBox")) != null, 2 * Fps));
			Vector3 counter = GameObject.Find("GameUI/Camera/Panel/Anchor_Top/Sprite").transform.localPosition;
			float gap = Vector3.Distance(counter, box.transform.localPosition);
			run.Frames(Fps / 3);
			Assert.True(Vector3.Distance(counter, box.transform.localPosition) < gap);
			int score = M.CurScore;
			Assert.True(run.Until(() => box == null, Fps));
			Assert.Equal(1, M.CurTreasureBoxNum);
			Assert.Equal("1", GameObject.Find("GameUI/Camera/Panel/Anchor_Top/Sprite/Boxcount").GetComponent<UILabel>().text);
			Assert.True(M.CurScore >= score + M.GetCommonAttribute().iTreasureBoxScore);

			// The pig: the avatar rides it at 15 m/s for 2 s, and the fences in its way fly off.
			Transform avatar = run.Master.transform.Find("Avatar");
			Assert.True(run.Until(() => run.Buffers.GetBuffer(BufferType.BUF_ABNORMAL) != null, Fps));
			start = Time.time;
			Assert.True(run.Until(() => avatar.parent.name == "Bip001", 10));
			Assert.Same(run.Master.transform, avatar.parent.parent.parent);
			Assert.True(avatar.GetComponent<Animator>().GetBool("Ride"));
			Assert.Equal(15f, runner.ForceSpeed);
			int life = M.CurLife;
			score = M.CurScore;
			Assert.True(run.Until(() => M.CurAbnormalCollideNum == 2, 2 * Fps));
			CollideFly[] fences = GameObject.Find("Road").GetComponentsInChildren<CollideFly>();
			Assert.Equal(2, fences.Length);
			Assert.True(M.CurScore >= score + 2 * M.GetCommonAttribute().iCollisionScore);
			Vector3 fence = fences[0].transform.position;
			run.Frames(1);
			Assert.True(Vector3.Distance(fence, fences[0].transform.position) > 0.5f);
			Assert.True(run.Until(() => !run.Action.IsRiding(), 2 * Fps));
			Assert.InRange(Time.time - start, 2, 2.1f);
			Assert.Same(run.Master.transform, avatar.parent);
			Assert.False(avatar.GetComponent<Animator>().GetBool("Ride"));
			Assert.Equal(0f, runner.ForceSpeed);
			Assert.Equal(life, M.CurLife);
			Assert.True(run.Until(() => run.Buffers.GetBuffer(BufferType.BUF_ABNORMAL) == null && fences[1] == null, 2 * Fps));
			Assert.Null(run.Master.transform.Find("Horse"));
		}
		Assert.Equal((rides + 1).ToString(), Saved.Property("TotalRideTimes"));
	}

	[Fact]
	public void ARiddenCartAndACarriedKittyComeIntoTheRun()
	{
		// The cart owned, and ridden as the hall's vehicle screen sets it; the kitty carried.
		MountInstance cart = MountManager.Instance().GetInstance(2);
		cart.currentLevel.Value = 1;
		UseCart();
		Assert.Equal("2", Saved.Property("CurKartID"));
		M.CurrentPetID = 3;
		PetData kitty = PetManager.Instance().GetPetData(3);
		using (TheRun run = TheRun.Start(mission: 1))
		{
			// The cart: under the runner and shown once it runs, with its life and its score for each coin.
			int lives = M.GetRoleList().GetRoleData(M.CurRoleID).iStar.Value + (int)MountManager.Instance().GetMountAttributeOneValue(2);
			Assert.True(run.Master.transform.Find("Kart").gameObject.activeSelf);
			Assert.Equal(lives, M.CurLife);
			int gold = M.CurGold;
			int[] from = Settled(run);
			Assert.True(run.Until(() => M.CurDistance > 31));
			int[] to = Settled(run);
			Assert.True(M.CurGold > gold);
			Assert.Equal(to[1] - from[1] + (M.CurGold - gold) * (int)MountManager.Instance().GetMountAttributeTwoValue(2), to[0] - from[0]);

			// The kitty: a life lost on the left lane's fence comes back after its time.
			run.Swipe(-200, 0);
			Assert.True(run.Until(() => M.CurLife == lives - 1, 2 * Fps));
			float hit = Time.time;
			run.Swipe(200, 0);
			GameObject timer = GameObject.Find("GameUI/Camera/Panel/Anchor_Center/Skill/PetAddLife");
			Assert.Equal(string.Format("00:{0:00}", kitty.m_nSkillConditionNum - 1), timer.GetComponent<UILabel>().text);
			Assert.True(run.Until(() => M.CurLife == lives, (kitty.m_nSkillConditionNum + 1) * Fps));
			Assert.InRange(Time.time - hit, kitty.m_nSkillConditionNum - 0.01f, kitty.m_nSkillConditionNum + 0.2f);
			Assert.False(timer.activeSelf);
		}
		M.CurrentPetID = 0;
		UseCart();
		cart.currentLevel.Value = 0;
		Assert.Equal("0", Saved.Property("CurKartID"));
		Assert.Null(GameObject.FindGameObjectWithTag("Kart"));
	}

	[Fact]
	public void ACarriedBunnyDoublesTheScoreForItsTimeAfterItsHalfMinute()
	{
		PetData bunny = PetManager.Instance().GetPetData(2);
		M.CurrentPetID = 2;
		using (TheRun run = TheRun.Start(mission: 1))
		{
			float start = Time.time;
			Assert.True(run.Until(() => run.Buffers.GetBuffer(BufferType.BUF_PET_ADD_SCORE) != null, (bunny.m_nSkillConditionNum + 1) * Fps));
			Assert.InRange(Time.time - start, bunny.m_nSkillConditionNum - 0.1f, bunny.m_nSkillConditionNum + 0.1f);
			start = Time.time;
			run.Frames(1);
			GameObject skill = GameObject.FindGameObjectWithTag("Pet").transform.Find("Skill").gameObject;
			Assert.True(skill.activeSelf);
			Assert.NotNull(GameObject.Find("GameUI/Camera/Panel/Anchor_Center/Skill/DoubleScore"));
			// Each metre run scores the pet's times.
			int[] from = Settled(run);
			run.Frames(2 * Fps);
			int[] to = Settled(run);
			Assert.Equal(bunny.m_nSkillNum * (to[1] - from[1]), to[0] - from[0]);
			Assert.True(run.Until(() => run.Buffers.GetBuffer(BufferType.BUF_PET_ADD_SCORE) == null, (int)bunny.m_nSkillLastTime * Fps));
			Assert.InRange(Time.time - start, bunny.m_nSkillLastTime - 0.1f, bunny.m_nSkillLastTime + 0.1f);
			Assert.Equal(1, M.CurPetScoreMultiple);
			Assert.False(skill.activeSelf);
			Assert.Null(GameObject.Find("GameUI/Camera/Panel/Anchor_Center/Skill/DoubleScore"));
		}
		M.CurrentPetID = 0;
	}

	[Fact]
	public void TheSprintersSkillAtThreeStarsSpurtsOnceAfterADeath()
	{
		// The sprinter owned at 3 stars (in memory: the save's roles come back at the end), picked in the hall.
		Master.PerpetualQuality save = M.GetPerpetualQuality();
		RoleList roles = save.RoleList;
		save.RoleList = new RoleList();
		save.RoleList.LoadingRoleList();
		if (!save.RoleList.HasRole(2)) save.RoleList.ParseHasRoleList(new List<RoleData> { new RoleData { iRoleID = 2 } });
		save.RoleList.GetRoleData(2).iStar.Value = 3;
		SwitchRole("Camera/Panel/Anchor_Right/RightButton");
		int seconds = Array.Find(SkillManger.Instance().GetSkillData(SkillType.SKILL_SPURT).mSkillLevel, l => l.iStar == 3).iValue;
		using (TheRun run = TheRun.Start(mission: 1))
		{
			Assert.Equal(2, M.CurRoleID);
			// Into the stones of the left lane: the death ends in the spurt, invincible for the skill's time.
			run.Swipe(-200, 0);
			Assert.True(run.Until(() => run.Action.IsDying(), 4 * Fps));
			Assert.True(run.Until(() => run.Buffers.GetBuffer(BufferType.BUF_SKILL_SPURT) != null, 2 * Fps));
			float start = Time.time;
			Assert.False(run.Action.IsDying());
			Assert.Equal((float)seconds, run.Buffers.GetBuffer(BufferType.BUF_GOD).GetTime());
			run.Frames(1);
			Assert.Equal(seconds.ToString(), GameObject.Find("GameUI/Camera/Panel/Anchor_Center/Skill/Spurt").GetComponent<UILabel>().text);
			Assert.True(SpeedUp(run));
			Assert.Null(GameObject.Find("GameLevelOverUI/Camera/Panel"));

			// Then the runner dies after all, and the skill, once a run, leaves the death screen.
			Assert.True(run.Until(() => run.Action.IsDying(), (seconds + 1) * Fps));
			Assert.InRange(Time.time - start, seconds, seconds + 0.15f);
			Assert.True(run.Until(() => GameObject.Find("GameLevelOverUI/Camera/Panel") != null, 3 * Fps));
			Assert.Null(run.Buffers.GetBuffer(BufferType.BUF_SKILL_SPURT));
			Assert.False(SpeedUp(run));
			Assert.Null(GameObject.Find("GameUI/Camera/Panel/Anchor_Center/Skill/Spurt"));
		}
		SwitchRole("Camera/Panel/Anchor_Left/LeftButton");
		save.RoleList = roles;
		if (roles.HasRole(2)) LocalDataBaseHandle.HandleRoleItem(roles.GetRoleData(2), SQLHandle.Update);
		Assert.Equal("1", Saved.Property("LastUseItem"));
	}

	/// <summary>The speed-up effects of the runner and of the camera.</summary>
	static bool SpeedUp(TheRun run)
	{
		return run.Master.transform.Find("Effect/BufferSpeedUp").gameObject.activeSelf && GameObject.Find("CameraRoot").transform.Find("Main Camera/SpeedUp").gameObject.activeSelf;
	}

	/// <summary>The score and the whole metres run, once the HUD has scored the last metres counted.</summary>
	static int[] Settled(TheRun run)
	{
		float distance = M.CurDistance;
		Assert.True(run.Until(() => M.CurDistance != distance, 10));
		run.Frames(1);
		return new[] { M.CurScore, (int)M.CurDistance };
	}

	/// <summary>The hall's character view, a role switch button and the walk, then back.</summary>
	static void SwitchRole(string button)
	{
		GameObject hall = GameObject.Find("HallUI");
		GameHost.Click(hall, Start);
		GameHost.Click(hall, button);
		Assert.True(GameHost.RunUntil(() => GameObject.Find("Hall").GetComponent<Hall>().CanJoinOtherUI(), 300));
		GameHost.Click(hall, Back);
	}

	/// <summary>The hall's vehicle screen: the cart's use button (ride it, or stop riding it), then close: the hall takes or drops it.</summary>
	static void UseCart()
	{
		GameObject hall = GameObject.Find("HallUI"), cart = null;
		GameHost.Click(hall, Start);
		GameHost.Click(hall, "Camera/Panel/Anchor_TopLeft/VehicleButton");
		Assert.True(GameHost.RunUntil(() => (cart = GameObject.Find("VehicleUI/Camera/ScrollView/PetUIGrid/2")) != null, 600));
		GameHost.RunFrames(2);
		GameHost.Click(cart, "UseCallBackButton");
		GameHost.RunFrames(1);
		GameHost.Click(GameObject.Find("VehicleUI"), "Camera/Panel/Close");
		Assert.True(GameHost.RunUntil(() => GameObject.Find("VehicleUI") == null, 60));
		GameHost.Click(hall, Back);
		GameHost.RunFrames(2);
	}
}
