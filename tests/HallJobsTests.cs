using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The hall's jobs on the booted program: each test calls the managers the way the job's button
/// handler does (the hall UI has no art, so it never builds) and reads the result back from the
/// save database.
/// </summary>
public class HallJobsTests
{
	public HallJobsTests() { GameHost.Boot(); }

	static Master M { get { return Master.Instance(); } }
	static Package Bag { get { return Master.Instance().GetPackage(); } }

	[Fact]
	public void PickingACharacterSavesItAsTheLastUsedRole()
	{
		int start = M.CurRoleID;
		int right = Pick(SelectType.SELECT_RIGHT);
		Assert.NotEqual(start, right);
		Assert.Equal(right.ToString(), Saved.Property("LastUseItem"));
		Assert.Equal(start, Pick(SelectType.SELECT_LEFT));
		Assert.Equal(start.ToString(), Saved.Property("LastUseItem"));
	}

	// Hall.ShowMasterAnmation, then DelayShowMatser saves the role.
	static int Pick(SelectType direction)
	{
		int next = M.GetNextRoleID(M.CurRoleID, direction);
		M.CurRoleID = next;
		M.GetPerpetualQuality().LastUseRoleID = new SafeInt(next);
		return next;
	}

	[Fact]
	public void UnlockingACharacterForDiamondsAddsTheRoleAndItsQuestAchievementAndEgg()
	{
		int start = M.CurRoleID, role = 2;
		SalePrice price = M.GetUniqueAttribute(role).RolePriceList_Android[0];
		Bag.UpdateItemCount(price.iMoneyID, price.iPrice);
		int held = Saved.Count(price.iMoneyID);
		M.CurRoleID = role;
		// HallUI.BuyChar, first price
		Assert.True(price.iPrice <= Bag.GetItemCount(price.iMoneyID));
		Bag.UpdateItemCount(price.iMoneyID, -1 * price.iPrice);
		M.GetRoleList().UnLockRole(M.CurRoleID);
		M.CurRoleID = start;

		Assert.Equal(EItemType.IT_MONEY_DIAMOND, ItemMgr.Instance().GetItemTemplateData(price.iMoneyID).m_EType);
		Assert.Equal(held - price.iPrice, Saved.Count(price.iMoneyID));
		Assert.Contains(LocalDataBaseHandle.LoadRoleDataFromDB(), r => r.iRoleID == role);
		Assert.Contains(LocalDataBaseHandle.LoadMainQuestDoingFromDB(), q => q.nQuestID == 5 && q.nState == 2);
		Assert.Equal(AchievementsData.RewardState.REWARD_TYPE_FINISH, Saved.Achievement(AchievementsMgr.AchievementsType.ACH_TYPE_ROLE).IsFinish);
		Assert.Equal(PetManager.Instance().GetPetData(1).m_nGetNum, Saved.Pet(1).iCollect.Value);
	}

	[Fact]
	public void UpgradingStarsTakesThePriceAndSavesTheNextStar()
	{
		// CharUpgradeUI.OnBtnOneUp
		StarData star = M.RoleCurStarData();
		SalePrice price = star.mNoSMSOnePrice;
		Bag.UpdateItemCount(price.iMoneyID, price.iPrice);
		int held = Saved.Count(price.iMoneyID);
		Assert.True(Bag.GetItemCount(price.iMoneyID) >= price.iPrice);
		Bag.UpdateItemCount(price.iMoneyID, price.iPrice * -1);
		M.UpdataRoleStarLevel(star.iNextStarLv);

		Assert.Equal(held - price.iPrice, Saved.Count(price.iMoneyID));
		Assert.Equal(star.iNextStarLv, LocalDataBaseHandle.LoadRoleDataFromDB().Find(r => r.iRoleID == M.CurRoleID).iStar.Value);
		Assert.Equal(star.iNextStarLv, M.RoleCurStarData().iStarLevel);
	}

	[Fact]
	public void BuyingAMountForDiamondsThenRidingAndSendingItBack()
	{
		MountManager mounts = MountManager.Instance();
		int cart = 2, price = mounts.GetTemplate(cart).iBuyPrice.Value;
		M.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, price);
		int held = Saved.Count(1);
		// MountItemUI.OnBuyMountBtnClick, a mount that is not made from shards
		M.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, -price);
		mounts.BuyMount(cart);
		Assert.Equal(held - price, Saved.Count(1));
		Assert.Equal(1, Saved.Mount(cart).currentLevel.Value);

		// MountItemUI.OnUseBtnClick, twice
		mounts.SetCurrentMount(cart);
		Assert.Equal("2", Saved.Property("CurKartID"));
		mounts.CancelCurrentMount();
		Assert.Equal("0", Saved.Property("CurKartID"));
	}

	[Fact]
	public void APonyIsMadeFromShardsAndLevelledUpToItsCap()
	{
		MountManager mounts = MountManager.Instance();
		MountConfig_EX pony = mounts.GetTemplate(1);
		Assert.Null(mounts.Compound(1));
		// A shard item goes to its mount.
		Bag.UpdateItemCount(2001, pony.upLevelNeedDebris[0].Value);
		Assert.Equal(pony.upLevelNeedDebris[0].Value, Saved.Mount(1).debrisNum.Value);
		// MountItemUI.OnBuyMountBtnClick with enough shards
		mounts.Compound(1);
		Assert.Equal(1, Saved.Mount(1).currentLevel.Value);
		Assert.Equal(0, Saved.Mount(1).debrisNum.Value);
		// MountItemUI.OnUpBtnClick without the shards: nothing changes.
		mounts.MountLevelUp(1);
		Assert.Equal(1, Saved.Mount(1).currentLevel.Value);

		// MounMaintUI.OnBuyDebrisClose, then MountItemUI.OnUpBtnClick
		int need = pony.upLevelNeedDebris[1].Value, price = need * pony.iDebrisPrice.Value;
		M.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, price);
		int held = Saved.Count(1);
		M.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, -price);
		mounts.AddDebris(1, need);
		mounts.MountLevelUp(1);
		Assert.Equal(held - price, Saved.Count(1));
		Assert.Equal(2, Saved.Mount(1).currentLevel.Value);

		// MountItemUI.OnUpBtnClick short of shards, then MounMaintUI.OnNotEnoughUIClose pays for them
		mounts.AddDebris(1, 1);
		price = (pony.upLevelNeedDebris[2].Value - 1) * pony.iDebrisPrice.Value;
		M.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, price);
		held = Saved.Count(1);
		M.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, -price);
		mounts.MountNotDebrisLevelUp(1);
		Assert.Equal(held - price, Saved.Count(1));
		Assert.Equal(3, Saved.Mount(1).currentLevel.Value);
		Assert.Equal(0, Saved.Mount(1).debrisNum.Value);

		// The level stops at the cap.
		for (int i = 0; i < pony.iMaxLevel.Value; i++)
			mounts.MountNotDebrisLevelUp(1);
		Assert.Equal(pony.iMaxLevel.Value, Saved.Mount(1).currentLevel.Value);
	}

	[Fact]
	public void AnEggHatchesAndIsFedUntilItLevelsUp()
	{
		PetData data = PetManager.Instance().GetPetData(1);
		PetManager.Instance().CollectPetOfType(EPetGetType.FromOwnCharacterNum, data.m_nGetNum);
		Assert.Equal(data.m_nGetNum, Saved.Pet(1).iCollect.Value);
		PetInstanceData pet = M.GetPetList().GetPetInstanceData(1);

		// PetItemUI.onFuhuaButton
		pet.iBornTime.Value = Utility.GetUnixTimeStamp() + data.m_nBornSecond;
		LocalDataBaseHandle.HandlePetDataItem(pet, SQLHandle.Update);
		Assert.Equal(pet.iBornTime.Value, Saved.Pet(1).iBornTime.Value);
		// The born time passes: PetItemUI.PetLevelUP
		LevelUp(pet);
		Assert.Equal(1, Saved.Pet(1).iLevel.Value);

		// PetItemUI.onFeedButton and FeedProcess, until the food reaches the level's maximum
		PetLevelData level = data.m_LevelList[1];
		Bag.UpdateItemCount(level.m_nItemFoodId, level.m_nItemMax);
		int food = Saved.Count(level.m_nItemFoodId);
		while (pet.iLevel.Value == 1)
		{
			Assert.True(Bag.GetItemCount(level.m_nItemFoodId) >= level.m_nFoodNum);
			Bag.UpdateItemCount(level.m_nItemFoodId, -1 * level.m_nFoodNum);
			pet.iFood.Value += level.m_nFoodNum;
			LocalDataBaseHandle.HandlePetDataItem(pet, SQLHandle.Update);
			if (pet.iFood.Value == level.m_nItemMax)
				LevelUp(pet);
		}
		Assert.Equal(food - level.m_nItemMax, Saved.Count(level.m_nItemFoodId));
		Assert.Equal(2, Saved.Pet(1).iLevel.Value);
		Assert.Equal(0, Saved.Pet(1).iFood.Value);
		Assert.NotEqual(AchievementsData.RewardState.REWARD_TYPE_NOT_FINISH, Saved.Achievement(AchievementsMgr.AchievementsType.ACH_TYPE_PETS).IsFinish);
	}

	static void LevelUp(PetInstanceData pet)
	{
		pet.iLevel.Value++;
		pet.iFood.Value = 0;
		LocalDataBaseHandle.HandlePetDataItem(pet, SQLHandle.Update);
		M.GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_PET_LEVEL, pet.iPetID, pet.iLevel.Value);
		if (pet.iLevel.Value == 2)
		{
			AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_PETS, M.GetPetList().GetPetCollectedCount());
			M.GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_HATCH_EGG, pet.iPetID, 0);
		}
	}

	[Fact]
	public void CarryingAPetAndPuttingItBackIsSaved()
	{
		// PetItemUI.onCarryButton, then onCarryBackButton
		M.CurrentPetID = 1;
		LocalDataBaseHandle.HandleMasterItem("CurrentUsePetId", M.CurrentPetID.ToString());
		Assert.Equal("1", Saved.Property("CurrentUsePetId"));
		M.CurrentPetID = 0;
		LocalDataBaseHandle.HandleMasterItem("CurrentUsePetId", "0");
		Assert.Equal("0", Saved.Property("CurrentUsePetId"));
	}

	[Fact]
	public void BuyingPetFoodTakesThePriceAndAddsTheFood()
	{
		// BuyPetItemsUI lists the pet shop; ShopPetItem.OnBtnBuy
		ShopData entry = ItemMgr.Instance().GetPetShopDataList()[0];
		int[] item = Saved.Pair(entry.m_strShopList), price = Saved.Pair(entry.m_strPriceList);
		EItemType money = ItemMgr.Instance().GetItemTemplateData(price[0]).m_EType;
		Bag.UpdateItemCount(money, price[1]);
		int held = Saved.Count(price[0]), food = Saved.Count(item[0]);
		Assert.True(Bag.CanBuy(item[0], item[1]));
		Assert.False(price[1] > Bag.GetItemCount(money));
		Bag.UpdateItemCount(money, -1 * price[1]);
		Bag.UpdateItemCount(item[0], item[1]);

		Assert.Equal(held - price[1], Saved.Count(price[0]));
		Assert.Equal(food + item[1], Saved.Count(item[0]));
	}

	[Fact]
	public void BuyingAGiftPackTakesThePriceAndAddsBothItems()
	{
		// BuyItemsUI lists the shop; ShopItem.OnBtnBuy on the gift entry
		ShopData gift = ItemMgr.Instance().GetShopDataList().Find(s => s.m_ShopType == ShopData.ShopType.SHOP_GIFT);
		string[] items = gift.m_strShopList.Split(',');
		int[] first = Saved.Pair(items[0]), second = Saved.Pair(items[1]), price = Saved.Pair(gift.m_strPriceList);
		EItemType money = ItemMgr.Instance().GetItemTemplateData(price[0]).m_EType;
		Bag.UpdateItemCount(money, price[1]);
		int held = Saved.Count(price[0]), had1 = Saved.Count(first[0]), had2 = Saved.Count(second[0]);
		Assert.True(Bag.CanBuy(first[0], first[1]) && Bag.CanBuy(second[0], second[1]));
		Assert.False(price[1] > Bag.GetItemCount(money));
		Bag.UpdateItemCount(money, (-1) * price[1]);
		Bag.UpdateItemCount(first[0], first[1]);
		Bag.UpdateItemCount(second[0], second[1]);

		Assert.Equal(held - price[1], Saved.Count(price[0]));
		Assert.Equal(had1 + first[1], Saved.Count(first[0]));
		Assert.Equal(had2 + second[1], Saved.Count(second[0]));
	}

	[Fact]
	public void ADoneMainQuestIsClaimedAndTheNextOneStarts()
	{
		QuestProgress quests = M.GetQuestProgress();
		// "Get the Pony" (quest 3) is done when mount 1 is owned: MountManager reports it.
		quests.CompleteQuest(QuestManager.QuestType.QUEST_TYPE_VEHICLE, 1, 0);
		Assert.Contains(LocalDataBaseHandle.LoadMainQuestDoingFromDB(), q => q.nQuestID == 3 && q.nState == 2);
		// QuestNode.OnButtonReceive
		Assert.True(quests.ReceiveReward(3, true, 4, QuestManager.Instance().GetMainIndex(3)));

		Assert.Contains(3, LocalDataBaseHandle.LoadMainQuestOverFromDB());
		List<QuestProgress.MainDoingQuest> doing = LocalDataBaseHandle.LoadMainQuestDoingFromDB();
		Assert.DoesNotContain(doing, q => q.nQuestID == 3);
		Assert.Contains(doing, q => q.nQuestID == QuestManager.Instance().GetNextQuest(3));
	}

	[Fact]
	public void ARandomQuestIsFinishedForGoldAndHandedIn()
	{
		QuestProgress quests = M.GetQuestProgress();
		QuestProgress.RandDoingQuest quest = quests.RandDoingList.Find(q => q.nState == 1);
		int fee = QuestManager.Instance().GetFinishRandQuestMoney();
		M.UpdateItemCount(EItemType.IT_MONEY_GOLD, fee);
		int gold = Saved.Count(2);
		// QuestNode.OnFinishRandQuest
		Assert.False(Bag.GetItemCount(EItemType.IT_MONEY_GOLD) < fee);
		Assert.True(quests.FinishQuest(quest.nQuestID));
		Assert.Contains(LocalDataBaseHandle.LoadRandQuestDoingFromDB(), q => q.nQuestID == quest.nQuestID && q.nState == 2);
		M.UpdateItemCount(EItemType.IT_MONEY_GOLD, -fee);
		Assert.True(quests.ReceiveReward(quest.nQuestID, false, 4, quest.nUIPos));

		Assert.Equal(gold - fee, Saved.Count(2));
		Assert.DoesNotContain(LocalDataBaseHandle.LoadRandQuestDoingFromDB(), q => q.nQuestID == quest.nQuestID);
	}

	[Fact]
	public void TheDailyRefreshStartsTheRandomQuestCountAgain()
	{
		Master.PerpetualQuality saved = M.GetPerpetualQuality();
		int limit = M.GetCommonAttribute().iRandQueueFlushCount;
		saved.RandQuestDoingCount = (byte)limit;
		saved.NextRandQuestFlushTime = Utility.GetUnixTimeStamp() - 1;
		// QuestManager.Update checks once a second.
		GameHost.RunFrames(2 * Application.targetFrameRate);

		Assert.True(int.Parse(Saved.Property("NextRandQuestFlushTime")) > Utility.GetUnixTimeStamp());
		Assert.True(int.Parse(Saved.Property("RandQuestDoingCount")) < limit);
	}

	[Fact]
	public void AnAchievementReachedIsClaimedForItsReward()
	{
		AchievementsMgr.AchievementsType type = AchievementsMgr.AchievementsType.ACH_TYPE_WEEKBATTLE;
		AchievementsData ach = AchievementsMgr.Instance().m_AchievementData[type][0];
		AchievementsMgr.Instance().UpdateData(type, ach.iNumber.Value);
		Assert.Equal(AchievementsData.RewardState.REWARD_TYPE_FINISH, Saved.Achievement(type).IsFinish);
		int held = Saved.Count(ach.RewardItemID.Value);
		// AchievementsNode.OnButtonReceive
		Assert.True(AchievementsMgr.Instance().ReceiveReward(type, ach.AchievementsID));

		Assert.Equal(AchievementsData.RewardState.REWARD_TYPE_RECEIVE, Saved.Achievement(type).IsFinish);
		Assert.Equal(held + ach.RewardNum.Value, Saved.Count(ach.RewardItemID.Value));
	}

	[Fact]
	public void ARunRecordOpensTheNextCityAndTheOneKeyUnlockOpensAStarCity()
	{
		MissionRecords records = M.GetMissionRecords();
		int stars = Math.Max(records.GetMissionRecord(0).iStars, 2), distance = Math.Max(records.GetMissionRecord(0).iDistance, 800);
		// A run of city 0 ends.
		records.UpdateRecord(0, 2, 800, true, false, false);
		List<MissionRecords.Record> saved = LocalDataBaseHandle.LoadRecordFromDB();
		Assert.Contains(saved, r => r.iIndex == 0 && r.iStars == stars && r.iDistance == distance && r.bIsFirstTaskDone);
		Assert.Contains(saved, r => r.iIndex == 1);

		// StageSelectUI.UnlockStage on city 2
		MissionOnekeyUnlock_EX unlock = MissionManager.Instance().GetMissionOnekeyUnlock(2);
		Bag.UpdateItemCount(unlock.iUnlockItemID.Value, unlock.iUnlockItemNM.Value);
		int held = Saved.Count(unlock.iUnlockItemID.Value);
		Assert.True(Bag.GetItemCount(unlock.iUnlockItemID.Value) >= unlock.iUnlockItemNM.Value);
		Bag.UpdateItemCount(unlock.iUnlockItemID.Value, -1 * unlock.iUnlockItemNM.Value);
		records.UnlockNewMission();

		Assert.Equal(held - unlock.iUnlockItemNM.Value, Saved.Count(unlock.iUnlockItemID.Value));
		Assert.Contains(LocalDataBaseHandle.LoadRecordFromDB(), r => r.iIndex == 2);
		Assert.Equal("2", Saved.Property("UnlockMission"));
	}

	[Fact]
	public void TheDailyGiftIsClaimedOncePerServerDay()
	{
		Master.PerpetualQuality saved = M.GetPerpetualQuality();
		saved.ServerTime = DateTime.Today.AddHours(10);
		Assert.Equal(1, CanGetDailyGift(saved.LastGetDailyGiftTime, saved.NextGetDailyGiftTime, saved.ServerTime));

		GiftData gift = GiftDataManager.Instance().GiftDataBase.Daily1GiftList[0];
		int held = Saved.Count(gift.DataBaseID);
		string[] nodes = { "Camera/Panel/GetButton:UIButton", "Camera/Panel/CloseButton:UIButton" };
		for (int day = 1; day <= 7; day++)
			nodes = nodes.Concat(new[] { "AlreadyGet:UISprite", "Icon:UISprite", "Current", "NumText:UILabel", "NameText:UILabel", ":DailyGiftItem" }.Select(n => "Camera/Panel/Day" + day + (n.StartsWith(":") ? n : "/" + n))).ToArray();
		DailyGiftUI popup = GameHost.Prefab<DailyGiftUI>(nodes);
		GameHost.RunFrames(1);
		GameObject get = popup.transform.Find("Camera/Panel/GetButton").gameObject;
		UIEventListener.Get(get).onClick(get);
		Assert.True(GameHost.RunUntil(() => popup == null, 300));

		Assert.Equal(held + gift.Count, Saved.Count(gift.DataBaseID));
		Assert.Equal("1", Saved.Property("GetDailyGiftCount"));
		Assert.Equal("1", Saved.Property("CycleDailyGiftCount"));
		Assert.Equal(saved.ServerTime, DateTime.Parse(Saved.Property("LastGetDailyGiftTime")));
		Assert.Equal(saved.ServerTime.Date.AddDays(1), DateTime.Parse(Saved.Property("NextGetDailyGiftTime")));
		Assert.Equal(0, CanGetDailyGift(Saved.Property("LastGetDailyGiftTime"), Saved.Property("NextGetDailyGiftTime"), saved.ServerTime));
		// Closing counts the day's login toward the login pet.
		Assert.Equal(Utility.GetUnixTimeStampOfDays().ToString(), Saved.Property("CurrentLoginDay"));
		Assert.Equal(1, Saved.Pet(2).iCollect.Value);
	}

	/// <summary>Hall.CanGetDailyGift, which the hall runs as it loads.</summary>
	public static int CanGetDailyGift(string last, string next, DateTime server)
	{
		MethodInfo check = typeof(Hall).GetMethod("CanGetDailyGift", BindingFlags.Instance | BindingFlags.NonPublic);
		return (int)check.Invoke(GameObject.Find("Hall").GetComponent<Hall>(), new object[] { last, next, server });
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

	public static MountInstance Mount(int id) { return LocalDataBaseHandle.LoadMountDataFromDB().Find(m => m.iMountID == id); }
	public static PetInstanceData Pet(int id) { return LocalDataBaseHandle.LoadPetDataFromDB().Find(p => p.iPetID == id); }
	public static AchievementsData Achievement(AchievementsMgr.AchievementsType type) { return LocalDataBaseHandle.LoadAchievementsDB()[type][0]; }
	/// <summary>"id:count" as the shop strings hold it.</summary>
	public static int[] Pair(string text) { return Array.ConvertAll(text.Split(':'), int.Parse); }
}
