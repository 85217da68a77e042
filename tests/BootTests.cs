using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void StartupBootsToTheHallWithTheDefaultSave()
	{
		GameHost.Boot();

		Assert.True(LoadAssetManager.Instance().IsInitialized());
		Assert.True(RoadManager.Instance().IsRoadTemplateConfigLoaded());
		Assert.True(Master.Instance().IsInitialized() && ItemMgr.Instance().IsInitialized() && AudioMgr.Instance().IsInitialized());
		Assert.True(SkillManger.Instance().IsInitialized() && StringManager.Instance().IsInitialized() && PetManager.Instance().IsInitialized());
		Assert.True(MissionManager.Instance().IsInitialized() && GiftDataManager.Instance().IsInitialized() && TaskManager.Instance().IsInitialized());
		Assert.True(WeekBattleMgr.Instance().IsInitialized() && QuestManager.Instance().IsInitialized() && MountManager.Instance().IsInitialized());
		Assert.True(MessageBox.Instance().IsInitialized() && LocalDataBaseHandle.IsDataBaseOK);

		// The hall loaded to its end: HallUI initialised and shown, the master with its avatar at
		// the first start point, the loading screens gone once the bar was full.
		Hall hall = GameObject.Find("Hall").GetComponent<Hall>();
		Assert.Same(GameObject.Find("HallUI").GetComponent<HallUI>(), hall.GetHallUIScript());
		GameObject master = GameObject.Find("Master");
		Assert.Equal(GameObject.Find("HallMap/StartLocation01").transform.position, master.transform.position);
		Assert.Equal("Avatar", master.transform.Find("Avatar").tag);
		Assert.Null(GameObject.Find("LoadingUI"));
		Assert.Equal(1f, GameHost.StartProgress.value);
		Assert.True(GameHost.StartProgress == null);

		// The save's tables, read back through the game's own loads (a missing table throws).
		Assert.NotEmpty(LocalDataBaseHandle.LoadPackageFromDB());
		Assert.NotEmpty(LocalDataBaseHandle.LoadRoleDataFromDB());
		Assert.NotEmpty(LocalDataBaseHandle.LoadPetDataFromDB());
		Assert.NotEmpty(LocalDataBaseHandle.LoadMountDataFromDB());
		Assert.NotEmpty(LocalDataBaseHandle.LoadMasterPropertiesFromDB());
		Assert.NotEmpty(LocalDataBaseHandle.LoadRecordFromDB());
		Assert.NotEmpty(LocalDataBaseHandle.LoadMainQuestDoingFromDB());
		LocalDataBaseHandle.LoadRandQuestDoingFromDB();
		LocalDataBaseHandle.LoadMainQuestOverFromDB();
		LocalDataBaseHandle.LoadAchievementsDB();
	}
}
