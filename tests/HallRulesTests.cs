using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules the hall's jobs rest on, on the booted program and its save database.</summary>
public class HallRulesTests
{
	public HallRulesTests() { GameHost.Boot(); }

	// Money (types up to IT_MONEY_PRICE) stacks without a limit, other items stop at the bag's
	// maximum count, and an item the item table lacks is never sold.
	[Theory]
	[InlineData(2, 1000000, true)]
	[InlineData(1002, 100, false)]
	[InlineData(999, 1, false)]
	public void CanBuyStacksMoneyAndCapsOtherItems(int id, int count, bool expected)
	{
		Assert.Equal(expected, Master.Instance().GetPackage().CanBuy(id, count));
	}

	// Money (cheese here) takes no bag slot; any other new item takes the lowest free one.
	[Theory]
	[InlineData(7, true)]
	[InlineData(1004, false)]
	public void ANewItemTakesTheLowestFreeBagSlotUnlessItStacks(int id, bool stacks)
	{
		Package bag = Master.Instance().GetPackage();
		bag.DeleteItem(id);
		int slot = bag.PackageCanUsingMinLocation();
		bag.UpdateItemCount(id, 1);

		List<Item> saved = LocalDataBaseHandle.LoadPackageFromDB();
		Assert.Equal(stacks ? -1 : slot, saved.Find(i => i.UID == id).Location);
		Assert.Equal(stacks ? 0 : 1, saved.FindAll(i => i.Location == slot).Count);
	}

	[Fact]
	public void ALevelQuestIsDoneOnlyForItsRoleAtItsLevelAndOnlyThenClaimed()
	{
		QuestProgress quests = Master.Instance().GetQuestProgress();
		// Quest 1, "Raise Runner to level 2", or the next of its chain once it is handed in.
		QuestConfig_EX quest = QuestManager.Instance().GetQuestConfig(quests.MainDoingList.Find(q => q.nQuestID <= 2).nQuestID);
		int id = quest.nQuestID, role = quest.iQuestValue_1.Value, level = quest.iQuestValue_2.Value;
		quests.CompleteQuest(quest.eQuestType, role + 1, level);
		quests.CompleteQuest(quest.eQuestType, role, level - 1);
		Assert.Contains(LocalDataBaseHandle.LoadMainQuestDoingFromDB(), q => q.nQuestID == id && q.nState == 1);
		Assert.False(quests.ReceiveReward(id, true, 4, QuestManager.Instance().GetMainIndex(id)));

		quests.CompleteQuest(quest.eQuestType, role, level);
		Assert.Contains(LocalDataBaseHandle.LoadMainQuestDoingFromDB(), q => q.nQuestID == id && q.nState == 2);
	}

	[Fact]
	public void AnAchievementBelowItsNumberStaysUnfinishedAndCannotBeClaimed()
	{
		AchievementsMgr.AchievementsType type = AchievementsMgr.AchievementsType.ACH_TYPE_VILLAIN;
		AchievementsData ach = AchievementsMgr.Instance().m_AchievementData[type][0];
		int held = Saved.Count(ach.RewardItemID.Value);
		AchievementsMgr.Instance().UpdateData(type, ach.iNumber.Value - 1);
		AchievementsMgr.Instance().UpdateData(type, 1);
		Assert.False(AchievementsMgr.Instance().ReceiveReward(type, ach.AchievementsID));

		AchievementsData saved = Saved.Achievement(type);
		Assert.Equal(AchievementsData.RewardState.REWARD_TYPE_NOT_FINISH, saved.IsFinish);
		Assert.Equal(ach.iNumber.Value - 1, saved.iFinishNumber.Value);
		Assert.Equal(held, Saved.Count(ach.RewardItemID.Value));
	}

	[Fact]
	public void AWorseRunNeverLowersACityRecord()
	{
		MissionRecords records = Master.Instance().GetMissionRecords();
		records.UpdateRecord(0, 1, 100, true, false, false);
		int stars = records.GetMissionRecord(0).iStars, distance = records.GetMissionRecord(0).iDistance;
		records.UpdateRecord(0, 0, 0, false, false, false);

		List<MissionRecords.Record> saved = LocalDataBaseHandle.LoadRecordFromDB();
		Assert.Contains(saved, r => r.iIndex == 0 && r.iStars == stars && r.iDistance == distance && r.bIsFirstTaskDone);
		// A star in the newest city opens the next city that needs no stars.
		Assert.Contains(saved, r => r.iIndex == 1);
	}

	[Fact]
	public void TheDailyRefreshStartsTheRandomQuestCountAgain()
	{
		Master.PerpetualQuality saved = Master.Instance().GetPerpetualQuality();
		int limit = Master.Instance().GetCommonAttribute().iRandQueueFlushCount;
		saved.RandQuestDoingCount = (byte)limit;
		saved.NextRandQuestFlushTime = Utility.GetUnixTimeStamp() - 1;
		// QuestManager.Update checks once a second.
		GameHost.RunFrames(2 * Application.targetFrameRate);

		Assert.True(int.Parse(Saved.Property("NextRandQuestFlushTime")) > Utility.GetUnixTimeStamp());
		Assert.True(int.Parse(Saved.Property("RandQuestDoingCount")) < limit);
	}

	// Hall.CanGetDailyGift, which the hall runs as it loads: a next claim time before the last
	// claim, or no last claim, never opens the gift (1 opens it).
	[Theory]
	[InlineData("2026-3-2 10:00:00")]
	[InlineData("")]
	public void TheDailyGiftStaysShutWhenTheLastClaimIsMissingOrAfterTheNextClaimTime(string last)
	{
		MethodInfo check = typeof(Hall).GetMethod("CanGetDailyGift", BindingFlags.Instance | BindingFlags.NonPublic);
		Assert.Equal(-1, check.Invoke(GameObject.Find("Hall").GetComponent<Hall>(), new object[] { last, "2026-3-2", DateTime.Parse("2026-3-3 8:00:00") }));
	}
}
