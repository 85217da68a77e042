using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The hall's mount, pet and weekly battle jobs: each screen opened from the hall's button, its own
/// buttons clicked, the result read back from the save database or the game server stand-in.
/// </summary>
public class MountPetWeekJobsTests
{
	public MountPetWeekJobsTests() { GameHost.Boot(); }

	static Package Bag { get { return Master.Instance().GetPackage(); } }

	[Fact]
	public void ACartIsBoughtForDiamondsRiddenAndSentBack()
	{
		Bag.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, MountManager.Instance().GetTemplate(2).iBuyPrice.Value);
		int diamonds = Count(1);
		GameObject cart = OpenMount("2");

		Click(cart, "DirectBuyButton");
		Assert.Equal(diamonds - MountManager.Instance().GetTemplate(2).iBuyPrice.Value, Count(1));
		Assert.Equal(1, Mount(2).currentLevel.Value);
		Click(cart, "UseCallBackButton");
		Assert.Equal("2", Property("CurKartID"));
		Click(cart, "UseCallBackButton");
		Assert.Equal("0", Property("CurKartID"));
		CloseMounts();
	}

	[Fact]
	public void APonyIsMadeFromShardsThenLevelledWithBoughtShardsAndWithDiamonds()
	{
		MountConfig_EX pony = MountManager.Instance().GetTemplate(1);
		int price = pony.iDebrisPrice.Value, shards = pony.upLevelNeedDebris[1].Value, missing = pony.upLevelNeedDebris[2].Value;
		Bag.UpdateItemCount(2001, pony.upLevelNeedDebris[0].Value);
		Bag.UpdateItemCount(EItemType.IT_MONEY_DIAMOND, (shards + missing) * price);
		int diamonds = Count(1);
		GameObject row = OpenMount("1");

		Click(row, "DirectBuyButton");
		Assert.Equal(1, Mount(1).currentLevel.Value);
		Assert.Equal(0, Mount(1).debrisNum.Value);
		// The shards for level 2, bought for diamonds, then the level.
		Click(row, "Icon/AddButton");
		Click(Opened("VehicleBuyPiece"), "Camera/Panel/OkButton");
		Assert.Equal(shards, Mount(1).debrisNum.Value);
		Assert.Equal(diamonds - shards * price, Count(1));
		Click(row, "UpgradeButton");
		Assert.Equal(2, Mount(1).currentLevel.Value);
		// No shards for level 3: the missing ones are paid for in diamonds.
		Click(row, "UpgradeButton");
		Click(Opened("VehicleNotEnoughPiece"), "Camera/Panel/OkButton");
		Assert.Equal(3, Mount(1).currentLevel.Value);
		Assert.Equal(0, Mount(1).debrisNum.Value);
		Assert.Equal(diamonds - (shards + missing) * price, Count(1));
		CloseMounts();
	}

	[Fact]
	public void AnEggHatchesIsFedUpALevelThenCarriedAndPutBack()
	{
		PetData puppy = PetManager.Instance().GetPetData(1);
		PetLevelData level1 = puppy.m_LevelList[1];
		// The egg of a second runner, and the milk for level 2.
		PetManager.Instance().CollectPet(1, puppy.m_nGetNum);
		Bag.UpdateItemCount(level1.m_nItemFoodId, level1.m_nItemMax);
		int milk = Count(level1.m_nItemFoodId);
		GameObject pet = Card(OpenPets(), 0);

		Click(pet, "HatchButton");
		Assert.InRange(Pet(1).iBornTime.Value - Utility.GetUnixTimeStamp(), puppy.m_nBornSecond - 2, puppy.m_nBornSecond);
		Assert.True(GameHost.RunUntil(() => Pet(1).iLevel.Value == 1, (puppy.m_nBornSecond + 3) * Application.targetFrameRate), "the egg never hatched");
		for (int i = 0; i < level1.m_nItemMax / level1.m_nFoodNum; i++)
			Click(pet, "Feed/FeedButton");
		Assert.True(GameHost.RunUntil(() => Pet(1).iLevel.Value == 2, Application.targetFrameRate), "no level up");
		Assert.Equal(milk - level1.m_nItemMax, Count(level1.m_nItemFoodId));
		Assert.Equal(0, Pet(1).iFood.Value);
		Click(pet, "CarryButton");
		Assert.Equal("1", Property("CurrentUsePetId"));
		Click(pet, "CarryBackButton");
		Assert.Equal("0", Property("CurrentUsePetId"));
		ClosePets();
	}

	[Fact]
	public void TenCheeseAreBoughtForDiamondsInThePetShop()
	{
		ShopData tenCheese = ItemMgr.Instance().GetPetShopDataList().FindAll(s => s.m_strShopList.StartsWith("7:"))[1];
		int[] item = Pair(tenCheese.m_strShopList), price = Pair(tenCheese.m_strPriceList);
		Bag.UpdateItemCount(price[0], price[1]);
		int money = Count(price[0]), cheese = Count(item[0]);
		GameObject pets = OpenPets();

		Click(pets, "Camera/Panel/Cheese/AddButton");
		GameObject shop = Opened("BuyPetItemsUI");
		Click(shop, "Camera/Panel/Item2/BuyButton");
		Assert.Equal(money - price[1], Count(price[0]));
		Assert.Equal(cheese + item[1], Count(item[0]));
		Click(shop, "Camera/Panel/CloseButton");
		Assert.True(GameHost.RunUntil(() => shop == null, 60));
		ClosePets();
	}

	[Fact]
	public void ANewPlayerNamesItselfInThePopupTheWeeklyBattleOpens()
	{
		HallStart();
		AsPlayer(NewPlayer("new-player", null), () =>
		{
			int renames = Master.Instance().GetPerpetualQuality().iRenameCount;
			GameObject week = WeeklyBattle("WeeklyBattleUI");
			GameObject popup = Opened("WeeklyBattleNoName");
			Name(popup, "Racer");
			Assert.True(GameHost.RunUntil(() => popup == null, 600), "the popup stays");
			Assert.Equal((renames + 1).ToString(), Property("RenameCount"));
			CloseWeeklyBattle(week);
			// The server holds the name: the next visit has it and asks no more.
			HallStart();
			week = WeeklyBattle("WeeklyBattleUI");
			Assert.Equal("Racer", WeekBattleMgr.Instance().RoleName);
			Assert.Null(GameObject.Find("WeeklyBattleNoName"));
			CloseWeeklyBattle(week);
		});
	}

	// Empty or longer than six, a space or a forbidden word are refused by the popup; a name
	// another player holds, by the server. Each shows its message and keeps the popup up.
	[Fact]
	public void TheNamePopupRefusesBadOrTakenNames()
	{
		NewPlayer("another-device", "Taken");
		HallStart();
		AsPlayer(NewPlayer("unnamed-player", null), () =>
		{
			string renames = Property("RenameCount");
			GameObject week = WeeklyBattle("WeeklyBattleUI");
			GameObject popup = Opened("WeeklyBattleNoName");
			UILabel error = popup.transform.Find("Camera/Panel/Error").GetComponent<UILabel>();
			foreach (var (name, tip) in new[] { ("", 12), ("a b", 13), ("abcdefg", 12), ("Taken", 11), ("xidiot", 13) })
			{
				Name(popup, name);
				string message = StringManager.Instance().GetStringData(tip);
				Assert.True(GameHost.RunUntil(() => error.text == message && error.gameObject.activeSelf, 600), "'" + name + "' was not refused");
			}
			Assert.True(popup != null);
			Assert.Equal(renames, Property("RenameCount"));
			Name(popup, "Fine");
			Assert.True(GameHost.RunUntil(() => popup == null, 600), "the popup stays");
			CloseWeeklyBattle(week);
		});
	}

	[Fact]
	public void TheWeeklyBattleListsTheWeeksBestRuns()
	{
		Named();
		Score(NewPlayer("best-runner", "Ace"), 2000000000, GameServer.CurrentWeek());
		Score(NewPlayer("second-runner", "Deuce"), 1999999999, GameServer.CurrentWeek());
		HallStart();
		GameObject screen = WeeklyBattle("WeeklyBattleUI");

		Transform rows = screen.transform.Find("Camera/ScrollView/Grid");
		Assert.Equal(new[] { "1", "Ace", "2000000000" }, Row(rows.GetChild(0)));
		Assert.Equal(new[] { "2", "Deuce", "1999999999" }, Row(rows.GetChild(1)));
		CloseWeeklyBattle(screen);
	}

	static string[] Row(Transform row)
	{
		return Array.ConvertAll(new[] { "Rank", "Name", "Score" }, label => row.Find(label).GetComponent<UILabel>().text);
	}

	[Fact]
	public void LastWeeksRankEarnsItsReward()
	{
		// The hall asks last week's rank as it shows its buttons; then the player who ran best last
		// week, with that rank (1) in the save.
		HallStart();
		uint champion = NewPlayer("last-weeks-best", "Champ");
		Score(champion, 5000, GameServer.CurrentWeek() - 1);
		Master.Instance().GetPerpetualQuality().LastWeekBattleRank = 1;
		RankRewardData reward = WeekBattleMgr.Instance().GetWeekBattleWorldRankReward(1);
		int held = Count(reward.iAwardID);
		AsPlayer(champion, () =>
		{
			GameObject award = WeeklyBattle("WeeklyBattleGetAward");
			Click(award, "Camera/Panel/OkButton");
			Assert.True(GameHost.RunUntil(() => award == null, 600), "no reward");
			// Then the weekly battle itself opens.
			CloseWeeklyBattle(Opened("WeeklyBattleUI"));
		});
		Assert.Equal(held + reward.iAwardNM, Count(reward.iAwardID));
		Assert.Equal("0", Property("WeekBattleRank"));
	}

	[Fact]
	public void AWeeklyRunOfTheWeeksMissionEndsInAReportThatSubmitsItsScore()
	{
		Named();
		uint me = SocketMessageSendCenter.AccountID;
		int runs = Master.Instance().GetPerpetualQuality().TotalEnterWeekBattleTimes.Value, played = WeeklyQuest().iQuestValue_1.Value;
		HallStart();
		GameObject week = WeeklyBattle("WeeklyBattleUI");
		// The week's score levels, as the server answered the screen.
		uint[] levels = Week(me).levels;
		Click(week, "Camera/Panel/StartButton");
		Assert.True(GameHost.RunUntil(() => Engine.LoadedLevelName == "Game", 600), "no run");
		Assert.Equal(GameMode.GAME_MODE_WEEK, Master.Instance().GetTemporaryQuality().emGameMode);
		Assert.Equal((int)GameHost.Server.Stage, Master.Instance().CurMissionID);
		TheRun run = new TheRun();
		Assert.True(run.Until(() => GameObject.Find("GameUI") != null && run.Action.IsRunning()), "the runner never ran");

		// Into the road's stone in the left lane; the death screen's close opens the report.
		run.Swipe(-200, 0);
		Assert.True(run.Until(() => Master.Instance().GetTemporaryQuality().bIsDead), "the runner never died");
		Assert.True(run.Until(() => GameObject.Find("GameLevelOverUI/Camera/Panel") != null, 300), "no death screen");
		TheRun.Click("GameLevelOverUI/Camera/Panel/CloseButton");
		GameObject report = Opened("GameReportUI"), quit = report.transform.Find("Camera/Panel/QuitButton").gameObject;
		Assert.True(GameHost.RunUntil(() => quit.activeInHierarchy, 600), "the report has no way out");
		GameHost.RunFrames(3 * Application.targetFrameRate);
		int score = int.Parse(report.transform.Find("Camera/Panel/Score").GetComponent<UILabel>().text);
		Assert.True(score > 0);
		// The server keeps it as the account's best of the week; the report ranks it by the first
		// level it reaches (100%, 90%, ... of the week's runners; 1% below them all).
		Assert.Equal((uint)score, Week(me).score);
		int reached = Array.FindIndex(levels, level => score >= level);
		string rank = string.Format(StringManager.Instance().GetStringData(20), reached < 0 ? 1 : 100 - 10 * reached);
		Assert.Equal(rank, report.transform.Find("Camera/Panel/ScoreInEarth").GetComponent<UILabel>().text);

		Click(report, "Camera/Panel/QuitButton");
		Assert.True(GameHost.RunUntil(() => Engine.LoadedLevelName == "Hall", 600), "not back in the hall");
		Assert.Equal((runs + 1).ToString(), Property("TotalEnterWeekBattleTimes"));
		Assert.Equal(played + 1, WeeklyQuest().iQuestValue_1.Value);
		// The hall comes back in its character view.
		Click(HallUI, "Camera/Panel/Anchor_Bottom/Sprite/BackButton");
	}

	// --- clicks on the screens ---

	/// <summary>The hall's screen, once the hall has loaded (a run's end loads it again).</summary>
	static GameObject HallUI
	{
		get
		{
			GameObject hall = null;
			Assert.True(GameHost.RunUntil(() => (hall = GameObject.Find("HallUI")) != null && GameObject.Find("LoadingUI") == null, 600), "the hall is not shown");
			return hall;
		}
	}

	static GameObject Opened(string name)
	{
		GameObject screen = null;
		Assert.True(GameHost.RunUntil(() => (screen = GameObject.Find(name)) != null, 600), name + " never opened");
		GameHost.RunFrames(2);
		return screen;
	}

	static GameObject Child(GameObject screen, string path)
	{
		Transform node = null;
		Assert.True(GameHost.RunUntil(() => (node = screen.transform.Find(path)) != null, 600), path + " never shown");
		GameHost.RunFrames(2);
		return node.gameObject;
	}

	/// <summary>NGUI's click on a shown button of a screen.</summary>
	static void Click(GameObject screen, string path)
	{
		GameHost.Click(screen, path);
		GameHost.RunFrames(1);
	}

	/// <summary>Start (the character view shows the hall's buttons), then the vehicle button; the mount's row.</summary>
	static GameObject OpenMount(string id)
	{
		HallStart();
		Click(HallUI, "Camera/Panel/Anchor_TopLeft/VehicleButton");
		return Child(Opened("VehicleUI"), "Camera/ScrollView/PetUIGrid/" + id);
	}

	static void CloseMounts()
	{
		GameObject screen = GameObject.Find("VehicleUI");
		Click(screen, "Camera/Panel/Close");
		Assert.True(GameHost.RunUntil(() => screen == null, 60));
		Click(HallUI, "Camera/Panel/Anchor_Bottom/Sprite/BackButton");
	}

	/// <summary>
	/// Start, then the pet button, or the button of the new egg's report if the hall shows one (it
	/// leads to the pets too).
	/// </summary>
	static GameObject OpenPets()
	{
		HallStart();
		GameObject report = null;
		if (GameHost.RunUntil(() => (report = GameObject.Find("GetPetUI")) != null, 10))
		{
			GameObject check = report.transform.Find("Camera/Panel/CheckButton").gameObject;
			Assert.True(GameHost.RunUntil(() => check.activeInHierarchy, 300), "the egg's report has no button");
			Click(report, "Camera/Panel/CheckButton");
		}
		else
			Click(HallUI, "Camera/Panel/Anchor_TopLeft/PetButton");
		GameObject pets = Opened("PetUI");
		Assert.True(GameHost.RunUntil(() => pets.transform.Find("Camera/ScrollView/Grid/PetGrid").childCount > 0, 600), "no pet cards");
		GameHost.RunFrames(2);
		return pets;
	}

	static GameObject Card(GameObject pets, int index) { return pets.transform.Find("Camera/ScrollView/Grid/PetGrid").GetChild(index).gameObject; }

	static void ClosePets()
	{
		GameObject screen = GameObject.Find("PetUI");
		Click(screen, "Camera/Panel/CloseButton");
		Assert.True(GameHost.RunUntil(() => screen == null, 60));
		Click(HallUI, "Camera/Panel/Anchor_Bottom/Sprite/BackButton");
	}

	/// <summary>The hall's Start: its character view shows the hall's buttons (and asks last week's rank, 20018, the first time).</summary>
	static void HallStart() { Click(HallUI, "Camera/Panel/Anchor_Bottom/Sprite/StartButton"); }

	/// <summary>The weekly battle button (it takes a click a second after the last one); the screen it opens.</summary>
	static GameObject WeeklyBattle(string screen)
	{
		GameHost.RunFrames(Application.targetFrameRate);
		Click(HallUI, "Camera/Panel/Anchor_TopLeft/WeekBattleBtn");
		return Opened(screen);
	}

	static void CloseWeeklyBattle(GameObject screen)
	{
		GameHost.RunFrames(Application.targetFrameRate / 2);
		Click(screen, "Camera/Panel/CloseButton");
		Assert.True(GameHost.RunUntil(() => screen == null, 60));
		Click(HallUI, "Camera/Panel/Anchor_Bottom/Sprite/BackButton");
	}

	static void Name(GameObject popup, string name)
	{
		popup.transform.Find("Camera/Panel/UIInput").GetComponent<UIInput>().value = name;
		Click(popup, "Camera/Panel/OkButton");
	}

	// --- the game server stand-in, as other players' devices reach it ---

	/// <summary>The clicks made as another player: the device's session under that account, then its own again.</summary>
	static void AsPlayer(uint account, Action clicks)
	{
		uint own = SocketMessageSendCenter.AccountID;
		SocketMessageSendCenter.AccountID = account;
		try { clicks(); }
		finally { SocketMessageSendCenter.AccountID = own; }
	}

	/// <summary>The player has a name on the server (given on an earlier visit), so no popup asks for one.</summary>
	static void Named()
	{
		Assert.True(GameHost.RunUntil(() => SocketMessageSendCenter.AccountID != 0), "no login");
		Rename(SocketMessageSendCenter.AccountID, "Me");
	}

	/// <summary>A device's login and, unless null, its name: its account.</summary>
	static uint NewPlayer(string device, string name)
	{
		byte[] login = Raw(20000, w => RawString(w, device));
		uint account = BitConverter.ToUInt32(login, 8 + 2 + BitConverter.ToUInt16(login, 8) + 2 + 4);
		if (name != null) Rename(account, name);
		return account;
	}

	static void Rename(uint account, string name) { Raw(20017, w => { w.Write(account); RawString(w, name); }); }
	static void Score(uint account, uint score, int week) { Raw(20016, w => { w.Write(account); w.Write(score); w.Write((uint)week); }); }

	/// <summary>The server's week info for an account: its own row's score and the ten score levels.</summary>
	static (uint score, uint[] levels) Week(uint account)
	{
		BinaryReader r = new BinaryReader(new MemoryStream(Raw(20020, w => w.Write(account))));
		r.ReadBytes(16);
		r.ReadBytes(r.ReadUInt16());
		uint score = 0;
		for (int rows = r.ReadInt16(); rows > 0; rows--)
		{
			r.ReadBytes(r.ReadUInt16() + 4);
			score = r.ReadUInt32();
		}
		uint[] levels = new uint[r.ReadInt16()];
		for (int i = 0; i < levels.Length; i++) levels[i] = r.ReadUInt32();
		return (score, levels);
	}

	static void RawString(BinaryWriter w, string value)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(value);
		w.Write((ushort)bytes.Length);
		w.Write(bytes);
	}

	static byte[] Raw(uint opcode, Action<BinaryWriter> body)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write(0u); w.Write(opcode); body(w);
		byte[] frame = ms.ToArray();
		BitConverter.GetBytes((uint)frame.Length).CopyTo(frame, 0);
		using (TcpClient client = new TcpClient(IPAddress.Loopback.ToString(), GameHost.Server.Port))
		{
			NetworkStream stream = client.GetStream();
			stream.Write(frame, 0, frame.Length);
			byte[] head = new byte[8];
			stream.ReadExactly(head, 0, 8);
			byte[] reply = new byte[BitConverter.ToUInt32(head, 0)];
			head.CopyTo(reply, 0);
			stream.ReadExactly(reply, 8, reply.Length - 8);
			return reply;
		}
	}

	// --- the save database ---

	static int Count(int itemId)
	{
		Item item = LocalDataBaseHandle.LoadPackageFromDB().Find(i => i.UID == itemId);
		return item == null ? 0 : item.Count;
	}

	static string Property(string name)
	{
		string value;
		return LocalDataBaseHandle.LoadMasterPropertiesFromDB().TryGetValue(name, out value) ? value : null;
	}

	/// <summary>"id:count" as the shop strings hold it.</summary>
	static int[] Pair(string text) { return Array.ConvertAll(text.Split(':'), int.Parse); }

	/// <summary>The main quest of weekly battles played, as saved.</summary>
	static QuestProgress.MainDoingQuest WeeklyQuest()
	{
		return LocalDataBaseHandle.LoadMainQuestDoingFromDB().Find(q => QuestManager.Instance().GetQuestConfig(q.nQuestID).eQuestType == QuestManager.QuestType.QUEST_TYPE_WEEKACTIVE_COUNT);
	}

	static MountInstance Mount(int id) { return LocalDataBaseHandle.LoadMountDataFromDB().Find(m => m.iMountID == id); }
	static PetInstanceData Pet(int id) { return LocalDataBaseHandle.LoadPetDataFromDB().Find(p => p.iPetID == id); }
}
