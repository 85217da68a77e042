using System.Collections.Generic;
using System.Data;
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

		List<string> tables = new List<string>();
		foreach (DataRow row in new SqliteHelper().QueryDataTable("SELECT name FROM sqlite_master WHERE type = 'table'").Rows)
			tables.Add(LocalDataBaseHandle.GetDecryptTableName(row["name"].ToString()));
		foreach (string table in new[] { "gd_package", "gd_pet", "gd_mount", "gd_role", "gd_master", "gd_record", "gd_Achievements", "gd_mainquestdoing", "gd_randquestdoing", "gd_mainquestover" })
			Assert.Contains(table, tables);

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
		Assert.NotEmpty(LocalDataBaseHandle.LoadPackageFromDB());
		Assert.NotEmpty(LocalDataBaseHandle.LoadRoleDataFromDB());
		Assert.NotEmpty(LocalDataBaseHandle.LoadPetDataFromDB());
		Assert.NotEmpty(LocalDataBaseHandle.LoadMainQuestDoingFromDB());
	}
}
