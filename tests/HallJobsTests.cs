using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The hall's jobs on the booted program, clicked as a player does: the hall's button opens the
/// screen from the data, the job's own button is clicked, and the result is read back from the
/// save database. Each test starts in the hall's title view and leaves it there.
/// </summary>
public class HallJobsTests
{
	public HallJobsTests()
	{
		GameHost.Boot();
		// The hall shows its UI once loaded (after a run it loads again).
		Assert.True(GameHost.RunUntil(() => GameObject.Find("HallUI") != null));
		GameHost.RunFrames(1);
	}

	static Master M { get { return Master.Instance(); } }
	static Package Bag { get { return Master.Instance().GetPackage(); } }
	static Hall TheHall { get { return GameObject.Find("Hall").GetComponent<Hall>(); } }

	const string Start = "Camera/Panel/Anchor_Bottom/Sprite/StartButton", Back = "Camera/Panel/Anchor_Bottom/Sprite/BackButton";
	const string Right = "Camera/Panel/Anchor_Right/RightButton", Left = "Camera/Panel/Anchor_Left/LeftButton";

	/// <summary>The title view's Start: the character view, where the hall's buttons show.</summary>
	static GameObject Characters()
	{
		GameObject hall = GameObject.Find("HallUI");
		GameHost.Click(hall, Start);
		return hall;
	}

	/// <summary>A role switch button, then the walk out and back in.</summary>
	static void Switch(GameObject hall, string button)
	{
		GameHost.Click(hall, button);
		Assert.True(GameHost.RunUntil(() => TheHall.CanJoinOtherUI(), 300));
	}

	/// <summary>The screen a button loads, once its Start has run.</summary>
	static GameObject Screen(string name)
	{
		Assert.True(GameHost.RunUntil(() => GameObject.Find(name) != null, 300), name + " never opened");
		GameHost.RunFrames(1);
		return GameObject.Find(name);
	}

	static void Closed(string name)
	{
		Assert.True(GameHost.RunUntil(() => GameObject.Find(name) == null, 300), name + " never closed");
	}

	[Fact]
	public void PickingACharacterSavesItAsTheLastUsedRole()
	{
		int start = M.CurRoleID, right = M.GetNextRoleID(start, SelectType.SELECT_RIGHT);
		GameObject hall = Characters();
		Switch(hall, Right);
		Assert.Equal(right, M.CurRoleID);
		Assert.Equal(right.ToString(), Saved.Property("LastUseItem"));
		Switch(hall, Left);
		Assert.Equal(start, M.CurRoleID);
		Assert.Equal(start.ToString(), Saved.Property("LastUseItem"));
		GameHost.Click(hall, Back);
	}

	// Role 2 is the data's only locked role: 60 diamonds, or else 20000 gold.
	[Fact]
	public void ALockedCharacterShortOfDiamondsShowsThePayScreenThenUnlocksForDiamonds()
	{
		int role = 2;
		Assert.False(M.GetRoleList().HasRole(role));
		Bag.UpdateItemCount(1, 59 - Saved.Count(1));
		Bag.UpdateItemCount(2, 19999 - Saved.Count(2));
		GameObject hall = Characters();
		Switch(hall, Right);
		Assert.Equal(role, M.CurRoleID);

		// Start on a locked role opens the unlock panel; too little of both prices: the pay screen.
		GameHost.Click(hall, Start);
		GameHost.Click(hall, "Camera/UnlockPanel/Sprite/UnlockButton");
		GameHost.Click(Screen("PayUI"), "Camera/Panel/CloseButton");
		Closed("PayUI");
		Assert.Equal(59, Saved.Count(1));
		Assert.Equal(19999, Saved.Count(2));
		Assert.DoesNotContain(LocalDataBaseHandle.LoadRoleDataFromDB(), r => r.iRoleID == role);

		Bag.UpdateItemCount(1, 1);
		GameHost.Click(hall, "Camera/Panel/Anchor_Center/BtnBuyChar");
		Assert.Equal(0, Saved.Count(1));
		Assert.Contains(LocalDataBaseHandle.LoadRoleDataFromDB(), r => r.iRoleID == role);
		Assert.Contains(LocalDataBaseHandle.LoadMainQuestDoingFromDB(), q => q.nQuestID == 5 && q.nState == 2);
		Assert.Equal(AchievementsData.RewardState.REWARD_TYPE_FINISH, Saved.Achievement(AchievementsMgr.AchievementsType.ACH_TYPE_ROLE).IsFinish);
		Assert.Equal(PetManager.Instance().GetPetData(1).m_nGetNum, Saved.Pet(1).iCollect.Value);
		Assert.True(hall.transform.Find("Camera/Panel/Anchor_Center/BtnUpgradeChar").gameObject.activeSelf);
		// A second role completes the first pet's egg (unless a pet test did): its report's Check
		// opens the pet screen, closed in turn.
		if (GameHost.RunUntil(() => GameObject.Find("GetPetUI") != null, 10))
		{
			GameObject egg = GameObject.Find("GetPetUI");
			Assert.True(GameHost.RunUntil(() => egg.transform.Find("Camera/Panel/CheckButton").gameObject.activeSelf, 300));
			GameHost.Click(egg, "Camera/Panel/CheckButton");
			GameObject pets = Screen("PetUI");
			Assert.True(GameHost.RunUntil(() => pets.transform.Find("Camera/ScrollView/Grid/PetGrid").childCount > 0, 100));
			GameHost.Click(pets, "Camera/Panel/CloseButton");
			Closed("PetUI");
		}
		Switch(hall, Left);
		GameHost.Click(hall, Back);
	}

	[Fact]
	public void UpgradingStarsTakesThePriceAndSavesTheNextStar()
	{
		StarData star = M.RoleCurStarData();
		Bag.UpdateItemCount(star.mNoSMSOnePrice.iMoneyID, star.mNoSMSOnePrice.iPrice);
		int held = Saved.Count(star.mNoSMSOnePrice.iMoneyID);
		GameObject hall = Characters();
		GameHost.Click(hall, "Camera/Panel/Anchor_Center/BtnUpgradeChar");
		GameObject screen = Screen("CharUpgradeUI");
		GameHost.Click(screen, "Camera/Panel/UpButton");

		Assert.Equal(held - star.mNoSMSOnePrice.iPrice, Saved.Count(star.mNoSMSOnePrice.iMoneyID));
		Assert.Equal(star.iNextStarLv, LocalDataBaseHandle.LoadRoleDataFromDB().Find(r => r.iRoleID == M.CurRoleID).iStar.Value);
		GameHost.Click(screen, "Camera/Panel/CloseButton");
		Closed("CharUpgradeUI");
		GameHost.Click(hall, Back);
	}

	/// <summary>The screens listening for an SMS pay answer (PayMgr's event), null when none.</summary>
	static Delegate SmsListeners()
	{
		return (Delegate)typeof(PayMgr).GetField("SMSPayMessageEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(PayMgr.Instance());
	}

	// Shop entry 1: a shield for 500 gold; entry 5, the gift: 5 shields and 5 magnets for 30 diamonds
	// or 4 yuan by SMS pay.
	[Fact]
	public void TheItemShopSellsAnItemForGoldAndTheGiftPackForDiamondsOrBySmsPay()
	{
		Bag.UpdateItemCount(2, 500);
		Bag.UpdateItemCount(1, 30);
		int gold = Saved.Count(2), diamonds = Saved.Count(1), shields = Saved.Count(1002), magnets = Saved.Count(1003);
		GameObject hall = Characters();
		GameHost.Click(hall, "Camera/Panel/Anchor_Bottom/Sprite/ItemButton");
		GameObject shop = Screen("BuyItemsUI");
		GameHost.Click(shop, "Camera/Panel/Item1/BuyButton");
		GameHost.Click(shop, "Camera/Panel/Item5/BuyButton");

		Assert.Equal(gold - 500, Saved.Count(2));
		Assert.Equal(diamonds - 30, Saved.Count(1));
		Assert.Equal(shields + 6, Saved.Count(1002));
		Assert.Equal(magnets + 5, Saved.Count(1003));

		// Short of diamonds the gift's Buy opens SMS pay for its price in yuan: unpaid, then paid.
		Bag.UpdateItemCount(1, -Saved.Count(1));
		GameHost.Click(shop, "Camera/Panel/Item5/BuyButton");
		GameHost.RunFrames(2);
		Assert.Equal(0, Saved.Count(1));
		Assert.Equal(shields + 6, Saved.Count(1002));
		Assert.Null(SmsListeners());
		BillingSDK.AnswerNextOrderPaid();
		GameHost.Click(shop, "Camera/Panel/Item5/BuyButton");
		GameHost.RunFrames(2);
		Assert.Equal(shields + 11, Saved.Count(1002));
		Assert.Equal(magnets + 10, Saved.Count(1003));
		Assert.Null(SmsListeners());
		GameHost.Click(shop, "Camera/Panel/CloseButton");
		Closed("BuyItemsUI");
		GameHost.Click(hall, Back);
	}

	[Fact]
	public void TheDailyGiftShowsWhenDueAndItsGetButtonGrantsTheDayAndSavesTheNext()
	{
		// The boot's gift, if still shown, is closed first; then the last claim is made yesterday's,
		// as the Get button saves it, and the hall runs its check again.
		if (GameObject.Find("DailyGift") != null)
		{
			GameHost.Click(GameObject.Find("DailyGift"), "Camera/Panel/CloseButton");
			Closed("DailyGift");
		}
		Master.PerpetualQuality saved = M.GetPerpetualQuality();
		saved.LastGetDailyGiftTime = saved.ServerTime.AddDays(-1).ToString();
		saved.NextGetDailyGiftTime = saved.ServerTime.ToShortDateString();
		TheHall.StartCoroutine("LoadDailyGiftUI");
		int day = saved.GetDailyGiftCount;
		GiftDataBase gifts = GiftDataManager.Instance().GiftDataBase;
		GiftData gift = new[] { gifts.Daily1GiftList, gifts.Daily2GiftList, gifts.Daily3GiftList, gifts.Daily4GiftList, gifts.Daily5GiftList, gifts.Daily6GiftList, gifts.Daily7GiftList }[day][0];
		int held = Saved.Count(gift.DataBaseID);
		GameHost.Click(Screen("DailyGift"), "Camera/Panel/GetButton");
		Closed("DailyGift");

		Assert.Equal(held + gift.Count, Saved.Count(gift.DataBaseID));
		Assert.Equal(((day + 1) % 7).ToString(), Saved.Property("GetDailyGiftCount"));
		Assert.Equal(saved.ServerTime.ToString(), Saved.Property("LastGetDailyGiftTime"));
		Assert.Equal(saved.ServerTime.Date.AddDays(1), DateTime.Parse(Saved.Property("NextGetDailyGiftTime")));
		// Closing counts the day's login; the same day the hall shows no gift again.
		Assert.Equal(Utility.GetUnixTimeStampOfDays().ToString(), Saved.Property("CurrentLoginDay"));
		TheHall.StartCoroutine("LoadDailyGiftUI");
		GameHost.RunFrames(10);
		Assert.Null(GameObject.Find("DailyGift"));
	}

	/// <summary>The quest button's screen, once QAGet has loaded before it.</summary>
	static GameObject Quests(GameObject hall)
	{
		GameHost.Click(hall, "Camera/Panel/Anchor_Bottom/QuestButton");
		return Screen("AchievementAndQuestUI");
	}

	/// <summary>The quest slot showing a description.</summary>
	static GameObject Slot(GameObject screen, string desc)
	{
		return screen.transform.Find("AchievementUI/Camera/Panel/Quest").Cast<Transform>().First(q => q.gameObject.activeSelf && q.Find("QuestText").GetComponent<UILabel>().text == desc).gameObject;
	}

	/// <summary>The reward popup's OK, then the screen's Close and the title view.</summary>
	static void CloseQuests(GameObject hall, GameObject screen, bool reward)
	{
		if (reward) GameHost.Click(GameObject.Find("QAGet"), "Camera/Panel/OkButton");
		GameHost.Click(screen, "AchievementUI/Camera/Panel/Close");
		Closed("AchievementAndQuestUI");
		GameHost.Click(hall, Back);
	}

	[Fact]
	public void ADoneMainQuestIsClaimedAndTheNextOneStarts()
	{
		QuestProgress.MainDoingQuest doing = M.GetQuestProgress().MainDoingList[0];
		QuestConfig_EX quest = QuestManager.Instance().GetQuestConfig(doing.nQuestID);
		// The event that finishes it, as its mount, role or level reports it.
		M.GetQuestProgress().CompleteQuest(quest.eQuestType, quest.iQuestValue_1.Value, quest.iQuestValue_2.Value);
		int held = Saved.Count(quest.nQuestItemID), next = QuestManager.Instance().GetNextQuest(quest.nQuestID);
		GameObject hall = Characters(), screen = Quests(hall);
		GameHost.Click(Slot(screen, quest.sQuestDescribe), "GetAwardButton");

		Assert.Equal(held + quest.nQuestItemCount.Value, Saved.Count(quest.nQuestItemID));
		Assert.Contains(quest.nQuestID, LocalDataBaseHandle.LoadMainQuestOverFromDB());
		Assert.DoesNotContain(LocalDataBaseHandle.LoadMainQuestDoingFromDB(), q => q.nQuestID == quest.nQuestID);
		Assert.True(next == 0 || LocalDataBaseHandle.LoadMainQuestDoingFromDB().Any(q => q.nQuestID == next));
		CloseQuests(hall, screen, true);
	}

	[Fact]
	public void ARandomQuestIsFinishedForGoldAndHandedIn()
	{
		QuestProgress.RandDoingQuest doing = M.GetQuestProgress().RandDoingList.Find(q => q.nState == 1);
		QuestRandConfig_EX quest = QuestManager.Instance().GetRandQuestConfig(doing.nQuestID);
		int fee = QuestManager.Instance().GetFinishRandQuestMoney();
		Bag.UpdateItemCount(2, fee);
		int gold = Saved.Count(2), held = Saved.Count(quest.nQuestItemID);
		GameObject hall = Characters(), screen = Quests(hall);
		GameHost.Click(Slot(screen, quest.sQuestDescribe), "DirectCompleteButton");

		Assert.Equal(gold - fee + (quest.nQuestItemID == 2 ? quest.nQuestItemCount.Value : 0), Saved.Count(2));
		if (quest.nQuestItemID != 2) Assert.Equal(held + quest.nQuestItemCount.Value, Saved.Count(quest.nQuestItemID));
		Assert.DoesNotContain(LocalDataBaseHandle.LoadRandQuestDoingFromDB(), q => q.nQuestID == quest.nQuestID);
		CloseQuests(hall, screen, true);
	}

	[Fact]
	public void AnAchievementReachedIsClaimedForItsReward()
	{
		AchievementsMgr.AchievementsType type = AchievementsMgr.AchievementsType.ACH_TYPE_WEEKBATTLE;
		AchievementsData ach = AchievementsMgr.Instance().m_AchievementData[type][0];
		// The weekly battle reports its entries.
		AchievementsMgr.Instance().UpdateData(type, ach.iNumber.Value);
		int held = Saved.Count(ach.RewardItemID.Value);
		GameObject hall = Characters(), screen = Quests(hall);
		GameHost.Click(screen, "AchievementUI/Camera/Panel/AchievementButton");
		Transform row = screen.transform.Find("AchievementUI/Camera/AchievementScrollView/Grid").Cast<Transform>().First(r => r.Find("AchievemenText").GetComponent<UILabel>().text == ach.AchievementsDesc);
		// Reached, not yet claimed: no claimed mark on its row.
		Assert.False(row.Find("Got").gameObject.activeSelf);
		GameHost.Click(row.gameObject, "GetAwardButton");

		Assert.Equal(AchievementsData.RewardState.REWARD_TYPE_RECEIVE, Saved.Achievement(type).IsFinish);
		Assert.Equal(held + ach.RewardNum.Value, Saved.Count(ach.RewardItemID.Value));
		CloseQuests(hall, screen, false);
	}

	// City 2 needs 5 stars, or 30 diamonds at one key once city 1 is open.
	[Fact]
	public void TheStageScreenUnlocksACityForDiamondsAndPicksAStage()
	{
		// A run with a star in city 0 opens city 1.
		M.GetMissionRecords().UpdateRecord(0, 1, 0, false, false, false);
		Assert.False(M.GetMissionRecords().IsMissionUnlocked(2));
		Bag.UpdateItemCount(1, 30);
		int diamonds = Saved.Count(1);
		GameObject hall = Characters();
		GameHost.Click(hall, Start);
		GameHost.RunFrames(2);
		GameObject stages = GameObject.Find("StageSelectUI");
		Transform[] markers = stages.transform.Find("Camera/Panel").Cast<Transform>().Where(t => t.name == "Stage(Clone)").ToArray();
		GameHost.Click(markers[2].gameObject, "");
		GameHost.Click(stages, "Camera/Panel/LockTip/UnlockButton");

		Assert.Equal(diamonds - 30, Saved.Count(1));
		Assert.Contains(LocalDataBaseHandle.LoadRecordFromDB(), r => r.iIndex == 2);
		Assert.Equal("2", Saved.Property("UnlockMission"));

		GameHost.Click(markers[0].gameObject, "");
		Assert.Equal(0, M.CurMissionID);
		Assert.True(GameHost.RunUntil(() => stages.transform.Find("Camera/StageDetailPanel").gameObject.activeSelf, 100));
		// The screen ignores clicks for 0.5 s after each one it takes.
		GameHost.RunFrames(30);
		GameHost.Click(stages, "Camera/StageDetailPanel/CloseButton");
		GameHost.RunFrames(30);
		GameHost.Click(stages, "Camera/Panel/Anchor_Bottom/BackButton");
		GameHost.Click(hall, Back);
	}

	[Fact]
	public void ATopUpAnsweredUnpaidGivesNothingAndOnePaidGivesItsGold()
	{
		int diamonds = Saved.Count(1), gold = Saved.Count(2), roles = LocalDataBaseHandle.LoadRoleDataFromDB().Count;
		GameObject hall = Characters();
		GameHost.Click(hall, "Camera/Panel/Anchor_TopRight/RMB/AddButton");
		GameObject pay = Screen("PayUI");
		// Item 4: 50 + 5 diamonds, 5000 + 500 gold and every role.
		GameHost.Click(pay, "Camera/Panel/Item4/ItemButton");
		// The billing answers on a following frame.
		GameHost.RunFrames(2);
		Assert.Equal(diamonds, Saved.Count(1));
		Assert.Equal(gold, Saved.Count(2));
		Assert.Equal(roles, LocalDataBaseHandle.LoadRoleDataFromDB().Count);

		// Item 5: 5000 + 500 gold.
		BillingSDK.AnswerNextOrderPaid();
		GameHost.Click(pay, "Camera/Panel/Item5/ItemButton");
		GameHost.RunFrames(2);
		Assert.Equal(gold + 5500, Saved.Count(2));
		GameHost.Click(pay, "Camera/Panel/CloseButton");
		Closed("PayUI");
		GameHost.Click(hall, Back);
	}
}

/// <summary>Reads back what the save database holds.</summary>
static class Saved
{
	public static int Count(int itemId)
	{
		Item item = LocalDataBaseHandle.LoadPackageFromDB().Find(i => i.UID == itemId);
		return item == null ? 0 : item.Count;
	}

	public static string Property(string name)
	{
		string value;
		return LocalDataBaseHandle.LoadMasterPropertiesFromDB().TryGetValue(name, out value) ? value : null;
	}

	public static PetInstanceData Pet(int id) { return LocalDataBaseHandle.LoadPetDataFromDB().Find(p => p.iPetID == id); }
	public static AchievementsData Achievement(AchievementsMgr.AchievementsType type) { return LocalDataBaseHandle.LoadAchievementsDB()[type][0]; }
}
