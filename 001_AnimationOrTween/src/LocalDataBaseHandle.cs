/*
 * Saves and restores the game's progress in a local SQLite database whose table names, column
 * names and cell values are all stored AES-encrypted. Each table has a loader and a writer. The
 * loader builds a SELECT, decrypts the row's key column first, and then uses that plain key to
 * decrypt the row's other columns. The writer encrypts the same parts to build an INSERT, UPDATE,
 * DELETE or REPLACE and runs it through the shared SqliteHelper. The key text is layered: the
 * table name uses the base key, a column name adds the table, a key value adds the column and
 * table, and a normal value adds the plain key value as well. ValidDataBase checks every table
 * against its expected columns and reports the result through IsDataBaseOK.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// All members are static and share one helper and one key and IV pair, so every caller reads and
/// writes through one set of encrypted names.
/// </summary>
public class LocalDataBaseHandle {
	
	/// <summary>
	/// This is the single helper for every query and statement. The SQL reaches it as finished
	/// strings, with encrypted names and values already written into the text.
	/// </summary>
	private static SqliteHelper sqliteHelper = new SqliteHelper();
	
	/// <summary>
	/// This base key text comes last in every key string built below. Changing it changes every
	/// encrypted name this class produces, so the class would no longer find tables written under
	/// the old value.
	/// </summary>
	private static string defaultKey = "YOUR_DB_KEY";
	
	/// <summary>
	/// This IV is passed to every encrypt and decrypt call in the class. It appends the device's
	/// unique identifier from Unity's SystemInfo to a fixed prefix, so the stored forms depend on
	/// that identifier.
	/// </summary>
	private static string defaultIV = "galrinixIV" + SystemInfo.deviceUniqueIdentifier;
	
	//数据库验证状态
	public static bool IsDataBaseOK
	{
		// The flag is set false when ValidDataBase starts and true only after every table check
		// returns. If any check throws, it stays false.
		get ; private set;
	}

	//数据库验证
	public static void ValidDataBase ()
	{
		// The flag is reset first, so a failure partway through leaves it false instead of keeping
		// the result of an earlier run.
		IsDataBaseOK = false;
		// Each call gives a plain table name, its key column and the other columns the table must
		// have. ValidTableIntegrity encrypts all of these before the helper checks them.
		ValidTableIntegrity ("gd_package", "ID", new string[]{ "Amount", "Position" });
		ValidTableIntegrity ("gd_pet", "PetID", new string[]{ "Level", "Collect", "BornTime", "Food" });
		ValidTableIntegrity ("gd_mount", "MountID", new string[]{ "Name", "Level", "DebrisNumber" });
		ValidTableIntegrity ("gd_role", "RoleID", new string[]{ "Level", "Experience", "Star" });
		//gd_master表从现在开始应该有的字段
		ValidTableIntegrity ("gd_master", "pName", new string[]{ "pValue" });
		ValidTableIntegrity ("gd_record", "id", new string[]{ "Stars", "First", "Second", "Third", "Distance" });
		ValidTableIntegrity ("gd_Achievements", "ID", new string[]{ "IsFinish", "iFinishNumber" });
		ValidTableIntegrity ("gd_mainquestdoing", "id", new string[]{ "value_1", "value_2", "state" });
		ValidTableIntegrity ("gd_randquestdoing", "id", new string[] { "value_1", "value_2", "state", "pos"});
		// gd_mainquestover stores only its key column, so the list of other columns is empty.
		ValidTableIntegrity ("gd_mainquestover", "id", new string[]{  });
		// This line runs only when none of the checks above threw.
		IsDataBaseOK = true;
	}

	//验证表的完整性（存在且完整）
	private static void ValidTableIntegrity (string tableName, string keyColumnName, string[] columnNameArray)
	{
		// The names are encrypted exactly the way the query builders do it: the table with the
		// base key, and each column with the table name added. The check therefore looks for the
		// same names the builders write.
		sqliteHelper.ValidTableIntegrity (GetEncryptTableName (tableName), GetEncryptColumnName (keyColumnName, tableName), GetEncryptColumnNameArray (columnNameArray, tableName));
	}
	
	// server data 加载
	public static void LoadServerData ()
	{
		// All master properties are read into one dictionary in a single query. Each field below
		// then takes its stored text, or a default when that property has never been saved, as on
		// a fresh database.
		Dictionary<string, string> dictMasterProperty = LoadMasterPropertiesFromDB ();
		Master master = Master.Instance ();
		// The two gift times stay as strings. Only the integer, byte and float fields below are
		// parsed.
		master.GetPerpetualQuality ().LastGetDailyGiftTime = GetValueFromDict ("LastGetDailyGiftTime", dictMasterProperty, "1970-1-1 8:00:00");
		master.GetPerpetualQuality ().NextGetDailyGiftTime = GetValueFromDict ("NextGetDailyGiftTime", dictMasterProperty, "1970-1-2 0:00:00");
		// Convert.ToInt32 throws FormatException when the stored text is not a whole number, so
		// one bad value stops loading at that field. The fields after it are not set.
		master.GetPerpetualQuality ().GetDailyGiftCount = Convert.ToInt32 (GetValueFromDict("GetDailyGiftCount",dictMasterProperty , "0"));
		master.GetPerpetualQuality ().CycleDailyGiftCount = Convert.ToInt32 (GetValueFromDict("CycleDailyGiftCount", dictMasterProperty, "1"));
		master.GetPerpetualQuality ().CurrentUsePetId = Convert.ToInt32 (GetValueFromDict("CurrentUsePetId", dictMasterProperty, "0"));
		master.GetPerpetualQuality ().CurrentLoginDay = Convert.ToInt32 (GetValueFromDict("CurrentLoginDay", dictMasterProperty, "0"));
		// The property named Version fills DBAppVersion, and a missing value becomes "-".
		master.GetPerpetualQuality ().DBAppVersion = GetValueFromDict("Version", dictMasterProperty, "-");	
		master.GetPerpetualQuality ().GuideStep = Convert.ToInt32 (GetValueFromDict("GuideStep", dictMasterProperty, "0"));
		master.GetPerpetualQuality ().iRenameCount = Convert.ToInt32 (GetValueFromDict("RenameCount", dictMasterProperty, "0"));
		master.GetPerpetualQuality ().iWeekBattleRank = Convert.ToInt32 (GetValueFromDict("WeekBattleRank", dictMasterProperty, "0"));
		master.GetPerpetualQuality ().UnlockMissionID = Convert.ToInt32 (GetValueFromDict("UnlockMission", dictMasterProperty, "0"));
		master.GetPerpetualQuality ().NextRandQuestFlushTime = Convert.ToInt32 (GetValueFromDict("NextRandQuestFlushTime", dictMasterProperty, "0"));
		// Convert.ToByte throws OverflowException for stored numbers above 255 or below 0.
		master.GetPerpetualQuality ().RandQuestDoingCount = Convert.ToByte (GetValueFromDict("RandQuestDoingCount", dictMasterProperty, "0"));
		master.GetPerpetualQuality ().CurKartID = Convert.ToInt32 (GetValueFromDict("CurKartID", dictMasterProperty, "0"));
		
		//统计项目
		master.GetPerpetualQuality ().TotalGolds.Value = Convert.ToInt32 (GetValueFromDict("TotalGolds", dictMasterProperty, "0"));
		// These counters, like TotalGolds just above, are set through their Value property and
		// default to 0 when absent.
		master.GetPerpetualQuality ().TotalEnterMissionTimes.Value = Convert.ToInt32 (GetValueFromDict("TotalEnterMissionTimes", dictMasterProperty, "0"));
		master.GetPerpetualQuality ().TotalEnterWeekBattleTimes.Value = Convert.ToInt32 (GetValueFromDict("TotalEnterWeekBattleTimes", dictMasterProperty, "0"));
		master.GetPerpetualQuality ().TotalMonsters.Value = Convert.ToInt32 (GetValueFromDict("TotalMonsters", dictMasterProperty, "0"));
		master.GetPerpetualQuality ().TotalRideTimes.Value = Convert.ToInt32 (GetValueFromDict("TotalRideTimes", dictMasterProperty, "0"));
		// TotalRunDistance is parsed as a float with Convert.ToSingle, which reads the decimal
		// separator of the current culture.
		master.GetPerpetualQuality ().TotalRunDistance.Value = Convert.ToSingle (GetValueFromDict("TotalRunDistance", dictMasterProperty, "0"));
		master.GetPerpetualQuality ().TotalSpringTimes.Value = Convert.ToInt32 (GetValueFromDict("TotalSpringTimes", dictMasterProperty, "0"));
		master.GetPerpetualQuality ().TotalStars.Value = Convert.ToInt32 (GetValueFromDict("TotalStars", dictMasterProperty, "0"));
		master.GetPerpetualQuality ().TotalUseItem.Value = Convert.ToInt32 (GetValueFromDict("TotalUseItem", dictMasterProperty, "0"));
		// LastUseRoleID is filled from the property stored under the name LastUseItem.
		master.GetPerpetualQuality ().LastUseRoleID.Value = Convert.ToInt32 (GetValueFromDict("LastUseItem", dictMasterProperty, "0"));
	}

	/// <summary>
	/// Returns the stored text for key, or defaultValue when the key is absent. A key that is
	/// present always wins, whatever its text.
	/// </summary>
	private static string GetValueFromDict(string key,Dictionary<string,string> dict,string defaultValue)
	{
		if(dict.ContainsKey(key))
		{
			return dict[key];
		}
		else
		{
			return defaultValue;
		}
	}
	
	//成就数据加载
	public static Dictionary<AchievementsMgr.AchievementsType, List<AchievementsData>> LoadAchievementsDB()
	{
		//初始化
		Dictionary<AchievementsMgr.AchievementsType, List<AchievementsData>> dicAchievementsData = new Dictionary<AchievementsMgr.AchievementsType, List<AchievementsData>>();
		// Creates an empty list for each type from 1 up to ACH_TYPE_MAX minus one. Callers
		// therefore find every such key even when the table has no rows, while value 0 and
		// ACH_TYPE_MAX itself get no entry.
		for( int i=1; i<(int)AchievementsMgr.AchievementsType.ACH_TYPE_MAX; i++ )
		{
			List<AchievementsData> listAchievementsData = new List<AchievementsData>();
			dicAchievementsData.Add( (AchievementsMgr.AchievementsType)i, listAchievementsData );
		}

		string tableName = "gd_Achievements";
		
		// The aliases in the built SELECT let the rows be read by the plain names ID, IsFinish and
		// iFinishNumber.
		string selectCommandText = GetSelectCommandText( tableName, new string[]{ "ID", "IsFinish", "iFinishNumber" } );

		DataTable dataTable = sqliteHelper.QueryDataTable(selectCommandText);
		
		foreach (DataRow row in dataTable.Rows)
		{
			AchievementsData newAchievements = new AchievementsData();
			
			// The key column holds type and ID joined with '|'; for example, type 3 with ID 12 is
			// stored as "3|12". It must be decrypted first, because that whole text is part of the
			// decryption key for the other two columns.
			string strKey = GetDecoryptKeyColumnValue(row["ID"].ToString(), "ID", tableName);
			string[] strArr = strKey.Split('|');
			// A key that does not split into exactly two parts ends loading. The dictionary is
			// returned as built so far, and the remaining rows are never read.
			if( strArr.Length != 2 )
			{
				Debug.LogError( "strArr.Length != 2 length:" + strArr.Length );
				return dicAchievementsData;
			}
			// The first part is cast to the enum without a range check. The second part becomes
			// the achievement ID.
			newAchievements.eAchievementsType = (AchievementsMgr.AchievementsType)Convert.ToInt32( strArr[0] );
			newAchievements.AchievementsID = Convert.ToInt32( strArr[1] );
			// This is decrypted with strKey, the full "3|12" style text, which matches the
			// strKeyColumn that the writers pass when encrypting. IsFinish is stored as the enum's
			// integer value.
			int iIsFinish = Convert.ToInt32( GetDecoryptNormalColumnValue( row["IsFinish"].ToString(), "IsFinish", strKey, tableName ) );
			newAchievements.IsFinish = (AchievementsData.RewardState)iIsFinish;
			string strFinishNum = GetDecoryptNormalColumnValue( row["iFinishNumber"].ToString(), "iFinishNumber", strKey, tableName );
			int iFinishNum = Convert.ToInt32( strFinishNum );
			newAchievements.iFinishNumber.Value = iFinishNum;
			
			// A stored type outside 1 to ACH_TYPE_MAX minus one has no list, so this indexer
			// throws KeyNotFoundException.
			dicAchievementsData[newAchievements.eAchievementsType].Add( newAchievements );
		}
		
		return dicAchievementsData;
	}
	
	//成就数据逻辑处理
	public static void HandleAchievementsDB( AchievementsData Data, SQLHandle handle )
	{
		string sql = string.Empty;
		string tableName = "gd_Achievements";
		// Builds the same type|ID key that LoadAchievementsDB splits. The same plain text later
		// also prefixes the keys for IsFinish and iFinishNumber.
		string strKeyColumn = ((int)Data.eAchievementsType).ToString() + '|' + Data.AchievementsID.ToString();
		
		// Only Insert, Delete and Update build SQL. Any other handle leaves sql empty, and the
		// empty string is still passed to ExecuteNonQuery.
		if( handle == SQLHandle.Insert )
			sql = GetInsertCommandText( tableName, "ID", strKeyColumn, new string[]{ "IsFinish" , "iFinishNumber" }, 
		                           new string[]{ ((int)Data.IsFinish).ToString(), Data.iFinishNumber.Value.ToString() } );
		else if( handle == SQLHandle.Delete )
			sql = GetDeleteCommandText( tableName, "ID", strKeyColumn );
		else if( handle == SQLHandle.Update )
			sql = GetUpdateCommandText( tableName, "ID", strKeyColumn, new string[]{ "IsFinish" , "iFinishNumber" }, 
		                           new string[]{ ((int)Data.IsFinish).ToString(), Data.iFinishNumber.Value.ToString() } );

		sqliteHelper.ExecuteNonQuery( sql );
	}
	
	//成就数据逻辑处理(批量存储)
	public static void HandleAchievementsInsert( List<KeyValuePair<AchievementsMgr.DBCommond, AchievementsData>> achievementsDataList )
	{
		// This log and the one at the end both print Time.realtimeSinceStartup, so together they
		// measure the cost of building and running the whole batch.
		Debug.Log( "TestTime HandleAchievementsInsert 1 " + Time.realtimeSinceStartup );
		
		List<string> commandList = new List<string>();
		string tableName = "gd_Achievements";
		
		string sql = string.Empty;
		
		// Each entry pairs a command with its data. An entry whose command matches none of the
		// three branches adds no statement.
		foreach( KeyValuePair<AchievementsMgr.DBCommond, AchievementsData> item in achievementsDataList )
		{
			AchievementsData data = item.Value;

			if( item.Key == AchievementsMgr.DBCommond.DB_INSERT_ACHIEVEMENTS )
			{
				// The key is rebuilt in every branch in the same type|ID form, so inserts, deletes
				// and updates all target the same encrypted key text.
				string strKeyColumn = ((int)data.eAchievementsType).ToString() + '|' + data.AchievementsID.ToString();
				sql = GetInsertCommandText( tableName, "ID", strKeyColumn, new string[]{ "IsFinish" , "iFinishNumber" }, 
		                           new string[]{ ((int)data.IsFinish).ToString(), data.iFinishNumber.Value.ToString() } );
				commandList.Add( sql );
			}
			else if( item.Key == AchievementsMgr.DBCommond.DB_DELET_ACHIEVEMENTS )
			{
				string strKeyColumn = ((int)data.eAchievementsType).ToString() + '|' + data.AchievementsID.ToString();
				sql = GetDeleteCommandText( tableName, "ID", strKeyColumn );
				commandList.Add( sql );
			}
			else if( item.Key == AchievementsMgr.DBCommond.DB_UPDATE_ACHIEVEMENTS )
			{
				string strKeyColumn = ((int)data.eAchievementsType).ToString() + '|' + data.AchievementsID.ToString();
				sql = GetUpdateCommandText( tableName, "ID", strKeyColumn, new string[]{ "IsFinish" , "iFinishNumber" }, 
		                           new string[]{ ((int)data.IsFinish).ToString(), data.iFinishNumber.Value.ToString() } );
				commandList.Add( sql );
			}
		}
		
		// All statements are handed to the helper in one call, in list order, instead of one
		// ExecuteNonQuery per entry. An empty input list sends an empty array.
		sqliteHelper.ExecuteNonQueryByTrans( commandList.ToArray() );
		
		Debug.Log( "TestTime HandleAchievementsInsert 2 " + Time.realtimeSinceStartup );
	}
	
	//物品包数据加载
	public static List<Item> LoadPackageFromDB ()
	{
		string tableName = "gd_package";
		
		string selectCommandText = GetSelectCommandText (tableName, new string[]{ "ID", "Amount", "Position" });

		// Each row comes back with plain column names because of the aliases in the SELECT.
		DataTable dataTable = sqliteHelper.QueryDataTable (selectCommandText);

		List<Item> packageList = new List<Item> ();

		foreach (DataRow row in dataTable.Rows) {
			Item item = new Item ();
			// UID is the key. Its text is also part of the decryption key for Amount and Position,
			// so it has to be parsed before those two columns can be read.
			item.UID = Convert.ToInt32 (GetDecoryptKeyColumnValue (row ["ID"].ToString (), "ID", tableName));
			
			item.Count = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["Amount"].ToString (), "Amount", item.UID.ToString (), tableName));
				
			item.Location = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["Position"].ToString (), "Position", item.UID.ToString (), tableName));

			packageList.Add (item);
		}

		return packageList;
	}

	//物品包数据逻辑处理DB
	public static void HandlePackageItem (Item packageItem, SQLHandle handle)
	{
		string sql = string.Empty;
		string tableName = "gd_package";
		// Insert and Update write the same two columns, Amount and Position. Delete needs only the
		// UID, which the WHERE clause matches after encryption.
		if (handle == SQLHandle.Insert) {
			sql = GetInsertCommandText (tableName, "ID", packageItem.UID.ToString (), new string[]{ "Amount", "Position" }, 
		                           new string[]{ packageItem.Count.ToString (), packageItem.Location.ToString () });
		} else if (handle == SQLHandle.Update) {
			sql = GetUpdateCommandText (tableName, "ID", packageItem.UID.ToString (), new string[]{ "Amount", "Position" }, 
		                           new string[]{ packageItem.Count.ToString (), packageItem.Location.ToString () });
		} else if (handle == SQLHandle.Delete) {
			sql = GetDeleteCommandText (tableName, "ID", packageItem.UID.ToString ());
		}
		
		// When handle is none of the three values, sql is still empty at this point.
		sqliteHelper.ExecuteNonQuery (sql);
	}

	//物品包数据逻辑处理DB(批量存储)
	public static void UpdatePackageItems (List<Item> packageItemList, SQLHandle handle)
	{
		// Only Insert and Update produce statements. For any other handle the list stays empty,
		// and an empty batch is sent.
		List<string> sqlCmdLst = new List<string>();
		string sql = string.Empty;
		if (handle == SQLHandle.Insert) {
			foreach(Item item in packageItemList)
			{
				sql = GetInsertCommandText("gd_package", "ID",item.UID.ToString(), new string[]{ "Amount", "Position" }, 
		                           new string[]{ item.Count.ToString (), item.Location.ToString () });
				sqlCmdLst.Add(sql);
			}
		} else if (handle == SQLHandle.Update) {
			foreach(Item item in packageItemList)
			{
				sql = GetUpdateCommandText("gd_package", "ID",item.UID.ToString(), new string[]{ "Amount", "Position" }, 
		                           new string[]{ item.Count.ToString (), item.Location.ToString () });
				sqlCmdLst.Add(sql);
			}
		}
		
		// The whole list goes through ExecuteNonQueryByTrans in a single call, just as in
		// HandleAchievementsInsert.
		sqliteHelper.ExecuteNonQueryByTrans(sqlCmdLst.ToArray() );
	}
	
	// mount data 加载
	public static List<MountInstance> LoadMountDataFromDB()
	{
		string tableName = "gd_mount";
		
		string selectCommandText = GetSelectCommandText (tableName, new string[]{ "MountID", "Name", "Level", "DebrisNumber"});

		DataTable dataTable = sqliteHelper.QueryDataTable (selectCommandText);

		List<MountInstance> mountList = new List<MountInstance> ();

		foreach (DataRow row in dataTable.Rows) {
			MountInstance item = new MountInstance ();
			// MountID is decrypted first, because its plain text prefixes the keys of the three
			// columns after it.
			item.iMountID = Convert.ToInt32 (GetDecoryptKeyColumnValue (row ["MountID"].ToString (), "MountID", tableName));
			
			// Name is kept as the decrypted text. Level and DebrisNumber are parsed with
			// Convert.ToInt32, which throws on text that is not a number.
			item.sName = GetDecoryptNormalColumnValue (row ["Name"].ToString (), "Name", item.iMountID.ToString (), tableName);
			item.currentLevel.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["Level"].ToString (), "Level", item.iMountID.ToString (), tableName));
			item.debrisNum.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["DebrisNumber"].ToString (), "DebrisNumber", item.iMountID.ToString (), tableName));
			
			mountList.Add (item);
		}
		return mountList;
	}

	//唯一数据逻辑处理 gd_mount
	public static void HanderMountDataItem (MountInstance mountData, SQLHandle handle)
	{
		string sql = string.Empty;
		string tableName = "gd_mount";
		if (handle == SQLHandle.Insert) {
			// sName is encrypted the same way as the numeric fields. All three value keys begin
			// with the plain MountID text.
			sql = GetInsertCommandText (tableName, "MountID", mountData.iMountID.ToString (), new string[]{ "Name", "Level", "DebrisNumber" }, 
		                           new string[]{ mountData.sName, mountData.currentLevel.Value.ToString (), mountData.debrisNum.Value.ToString () });
		} else if (handle == SQLHandle.Update) {
			sql = GetUpdateCommandText (tableName, "MountID", mountData.iMountID.ToString (), new string[]{ "Name", "Level", "DebrisNumber" }, 
		                           new string[]{ mountData.sName, mountData.currentLevel.Value.ToString (), mountData.debrisNum.Value.ToString () });
		} else if (handle == SQLHandle.Delete) {
			sql = GetDeleteCommandText (tableName, "MountID", mountData.iMountID.ToString ());
		}
		
		sqliteHelper.ExecuteNonQuery (sql);
	}
	
	//删除gd_mount 全部数据 调试
	public static void DelAllMount()
	{
		string tableName =  GetEncryptTableName("gd_mount");
		// WHERE 1 = 1 matches every row, so this empties the table. Only the table name needs
		// encrypting here, because no key or value is compared.
		string sql = string.Format("DELETE FROM {0} WHERE 1 = 1",tableName);
		sqliteHelper.ExecuteNonQuery (sql);
	}
	

	//宠物数据获取
	public static List<PetInstanceData> LoadPetDataFromDB ()
	{
		string tableName = "gd_pet";
		
		string selectCommandText = GetSelectCommandText (tableName, new string[]{ "PetID", "Level", "Collect", "BornTime", "Food" });

		DataTable dataTable = sqliteHelper.QueryDataTable (selectCommandText);
		
		List<PetInstanceData> PetDataList = new List<PetInstanceData> ();

		foreach (DataRow row in dataTable.Rows) {
			PetInstanceData item = new PetInstanceData ();
			// PetID is decrypted first because its plain text prefixes the keys of the other four
			// columns. For example, pet 7's Level uses "7" + "Level" + "gd_pet" + defaultKey.
			item.iPetID = Convert.ToInt32 (GetDecoryptKeyColumnValue (row ["PetID"].ToString (), "PetID", tableName));
			
			item.iLevel.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["Level"].ToString (), "Level", item.iPetID.ToString (), tableName));
			item.iCollect.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["Collect"].ToString (), "Collect", item.iPetID.ToString (), tableName));
			item.iBornTime.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["BornTime"].ToString (), "BornTime", item.iPetID.ToString (), tableName));
			item.iFood.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["Food"].ToString (), "Food", item.iPetID.ToString (), tableName));
			
			PetDataList.Add (item);
		}

		return PetDataList;
	}

	//宠物数据逻辑处理
	public static void HandlePetDataItem (PetInstanceData petData, SQLHandle handle)
	{
		string sql = string.Empty;
		string tableName = "gd_pet";
		if (handle == SQLHandle.Insert) {
			// The column order here, Level, Collect, BornTime and Food, must match the order of
			// the value array, because values are paired with names by index.
			sql = GetInsertCommandText (tableName, "PetID", petData.iPetID.ToString (), new string[]{ "Level", "Collect", "BornTime", "Food" }, 
		                           new string[]{ petData.iLevel.Value.ToString (), petData.iCollect.Value.ToString (), petData.iBornTime.Value.ToString (), petData.iFood.Value.ToString () });
		} else if (handle == SQLHandle.Update) {
			sql = GetUpdateCommandText (tableName, "PetID", petData.iPetID.ToString (), new string[]{ "Level", "Collect", "BornTime", "Food" }, 
		                           new string[]{ petData.iLevel.Value.ToString (), petData.iCollect.Value.ToString (), petData.iBornTime.Value.ToString (), petData.iFood.Value.ToString () });
		} else if (handle == SQLHandle.Delete) {
			sql = GetDeleteCommandText (tableName, "PetID", petData.iPetID.ToString ());
		}
		
		sqliteHelper.ExecuteNonQuery (sql);
	}
	
	//英雄数据获取
	public static List<RoleData> LoadRoleDataFromDB ()
	{
		string tableName = "gd_role";
		
		string selectCommandText = GetSelectCommandText (tableName, new string[]{ "RoleID", "Level", "Experience", "Star" });

		DataTable dataTable = sqliteHelper.QueryDataTable (selectCommandText);
		
		List<RoleData> roleDataList = new List<RoleData> ();

		foreach (DataRow row in dataTable.Rows) {
			RoleData item = new RoleData ();
			// RoleID plays the same part as PetID above: it is parsed first, and its text keys
			// Level, Experience and Star.
			item.iRoleID = Convert.ToInt32 (GetDecoryptKeyColumnValue (row ["RoleID"].ToString (), "RoleID", tableName));
			
			item.iLevel.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["Level"].ToString (), "Level", item.iRoleID.ToString (), tableName));
			// The Experience column fills iExp, and Star fills iStar.
			item.iExp.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["Experience"].ToString (), "Experience", item.iRoleID.ToString (), tableName));
			item.iStar.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["Star"].ToString (), "Star", item.iRoleID.ToString (), tableName));
				
			roleDataList.Add (item);
		}
		
		return roleDataList;
	}

	//英雄逻辑处理
	public static void HandleRoleItem (RoleData roleItem, SQLHandle handle)
	{
		string tableName = "gd_role";
		
		string sql = string.Empty;
		
		if (handle == SQLHandle.Insert) {
			// Insert and Update pair the names Level, Experience and Star with iLevel, iExp and
			// iStar in that order.
			sql = GetInsertCommandText (tableName, "RoleID", roleItem.iRoleID.ToString (), new string[]{ "Level", "Experience", "Star" }, 
		                           new string[]{ roleItem.iLevel.Value.ToString (), roleItem.iExp.Value.ToString (), roleItem.iStar.Value.ToString () });
		} else if (handle == SQLHandle.Update) {
			sql = GetUpdateCommandText (tableName, "RoleID", roleItem.iRoleID.ToString (), new string[]{ "Level", "Experience", "Star" }, 
			                           	new string[]{ roleItem.iLevel.Value.ToString (), roleItem.iExp.Value.ToString (), roleItem.iStar.Value.ToString () });
		} else if (handle == SQLHandle.Delete) {
			sql = GetDeleteCommandText (tableName, "RoleID", roleItem.iRoleID.ToString ());
		}
		
		sqliteHelper.ExecuteNonQuery (sql);
	}

	//gd_master表数据获取
	public static Dictionary<string, string> LoadMasterPropertiesFromDB ()
	{
		string tableName = "gd_master";
		
		string selectCommandText = GetSelectCommandText (tableName, new string[]{ "pName", "pValue" });

		DataTable dataTable = sqliteHelper.QueryDataTable (selectCommandText);

		Dictionary<string, string> dictProperty = new Dictionary<string, string> ();

		foreach (DataRow row in dataTable.Rows) {
			// Property names are the key column, so each value's key starts with its name; for
			// example, "GuideStep" + "pValue" + "gd_master" + defaultKey.
			string strPropertyKey = GetDecoryptKeyColumnValue (row ["pName"].ToString (), "pName", tableName);
			
			string strPropertyValue = GetDecoryptNormalColumnValue (row ["pValue"].ToString (), "pValue", strPropertyKey, tableName);

			// Dictionary.Add throws ArgumentException if two rows decrypt to the same property
			// name.
			dictProperty.Add (strPropertyKey, strPropertyValue);
		}

		return dictProperty;
	}

	//gd_master表数据逻辑处理(仅限单条记录的，比如每日奖励领取次数的记录)
	public static void HandleMasterItem (string propertyName, string propertyValue, SQLHandle handle)
	{
		string sql = string.Empty;
		string tableName = "gd_master";
		// Insert expects the property to be absent and Update expects it to be present. An Update
		// for a name that is not stored changes no rows.
		if (handle == SQLHandle.Insert) {
			sql = GetInsertCommandText (tableName, "pName", propertyName, new string[]{ "pValue" }, 
		                           new string[]{ propertyValue });
		} else if (handle == SQLHandle.Update) {
			sql = GetUpdateCommandText (tableName, "pName", propertyName, new string[]{ "pValue" }, 
		                           new string[]{ propertyValue });
		} else if (handle == SQLHandle.Delete) {
			sql = GetDeleteCommandText (tableName, "pName", propertyName);
		}

		sqliteHelper.ExecuteNonQuery (sql);
	}
    //替换，没有就存储,可多次执行，优先使用HandleMasterItem
	public static void HandleMasterItem(string propertyName, string propertyValue)
	{
		// SQLite's REPLACE INTO deletes any row that conflicts on a unique or primary key and
		// inserts the new one. It therefore acts as insert-or-overwrite when pName carries such a
		// constraint.
		string sql = GetReplaceCommandText("gd_master", "pName", propertyName, new string[]{ "pValue" }, 
		                           new string[]{ propertyValue });
		sqliteHelper.ExecuteNonQuery (sql);
	}
	
	//record数据记录获取
	public static List<MissionRecords.Record> LoadRecordFromDB ()
	{
		string tableName = "gd_record";
		
		string selectCommandText = GetSelectCommandText (tableName, new string[]{ "id", "Stars", "First", "Second", "Third", "Distance" });

		DataTable dataTable = sqliteHelper.QueryDataTable (selectCommandText);

		List<MissionRecords.Record> recordDataList = new List<MissionRecords.Record> ();
		
		foreach (DataRow row in dataTable.Rows) {
			MissionRecords.Record item = new MissionRecords.Record ();
			
			// id becomes iIndex, and its text keys the other five columns.
			item.iIndex = Convert.ToInt32 (GetDecoryptKeyColumnValue (row ["id"].ToString (), "id", tableName));
			item.iStars = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["Stars"].ToString (), "Stars", item.iIndex.ToString (), tableName));
			// Booleans are written with bool.ToString() as "True" or "False", which
			// Convert.ToBoolean parses back.
			item.bIsFirstTaskDone = Convert.ToBoolean (GetDecoryptNormalColumnValue (row ["First"].ToString (), "First", item.iIndex.ToString (), tableName));
			item.bIsSecondTaskDone = Convert.ToBoolean (GetDecoryptNormalColumnValue (row ["Second"].ToString (), "Second", item.iIndex.ToString (), tableName));
			item.bIsThirdTaskDone = Convert.ToBoolean (GetDecoryptNormalColumnValue (row ["Third"].ToString (), "Third", item.iIndex.ToString (), tableName));
			
			string strDistance = GetDecoryptNormalColumnValue (row ["Distance"].ToString (), "Distance", item.iIndex.ToString (), tableName);
			// An empty decrypted Distance leaves iDistance at the value the new Record already
			// holds, instead of passing an empty string to Convert.ToInt32.
			if (!string.IsNullOrEmpty (strDistance)) {
				item.iDistance = Convert.ToInt32 (strDistance);
			}
			recordDataList.Add (item);
		}
		
		return recordDataList;
	}
	
	//record数据逻辑处理
	public static void HandleRecordItem (MissionRecords.Record recordItem, SQLHandle handle)
	{
		string tableName = "gd_record";
		
		string sql = string.Empty;
		
		if (handle == SQLHandle.Insert) {
			// The five values must follow the order Stars, First, Second, Third, Distance, because
			// they are paired with the column names by index.
			sql = GetInsertCommandText (tableName, "id", recordItem.iIndex.ToString (), new string[]{ "Stars", "First", "Second", "Third", "Distance" }, 
		                           new string[]{ recordItem.iStars.ToString (), recordItem.bIsFirstTaskDone.ToString (), recordItem.bIsSecondTaskDone.ToString (), recordItem.bIsThirdTaskDone.ToString (), recordItem.iDistance.ToString () });
		} else if (handle == SQLHandle.Update) {
			sql = GetUpdateCommandText (tableName, "id", recordItem.iIndex.ToString (), new string[]{ "Stars", "First", "Second", "Third", "Distance" }, 
		                           new string[]{ recordItem.iStars.ToString (), recordItem.bIsFirstTaskDone.ToString (), recordItem.bIsSecondTaskDone.ToString (), recordItem.bIsThirdTaskDone.ToString (), recordItem.iDistance.ToString () });
		} else if (handle == SQLHandle.Delete) {
			sql = GetDeleteCommandText (tableName, "id", recordItem.iIndex.ToString ());
		}

		sqliteHelper.ExecuteNonQuery (sql);
	}

	//主线任务加载
	public static List<QuestProgress.MainDoingQuest> LoadMainQuestDoingFromDB ()
	{
		string tableName = "gd_mainquestdoing";
		
		string selectCommandText = GetSelectCommandText (tableName, new string[]{ "id", "value_1", "value_2", "state" });

		DataTable dataTable = sqliteHelper.QueryDataTable (selectCommandText);

		List<QuestProgress.MainDoingQuest> DoingQuestList = new List<QuestProgress.MainDoingQuest> ();
		
		foreach (DataRow row in dataTable.Rows) {
			QuestProgress.MainDoingQuest item = new QuestProgress.MainDoingQuest ();
			
			// The quest ID is parsed first, since its text keys value_1, value_2 and state.
			item.nQuestID = Convert.ToInt32 (GetDecoryptKeyColumnValue (row ["id"].ToString (), "id", tableName));
			item.iQuestValue_1.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["value_1"].ToString (), "value_1", item.nQuestID.ToString (), tableName));
			item.iQuestValue_2.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["value_2"].ToString (), "value_2", item.nQuestID.ToString (), tableName));
			// state is read with Convert.ToByte, so stored numbers outside 0 to 255 throw
			// OverflowException.
			item.nState = Convert.ToByte (GetDecoryptNormalColumnValue (row ["state"].ToString (), "state", item.nQuestID.ToString (), tableName));
			
			DoingQuestList.Add (item);
		}
		
		return DoingQuestList;
	}
	
	//主线任务逻辑处理
	public static void HandleMainQuestDoing (QuestProgress.MainDoingQuest recordItem, SQLHandle handle)
	{
		string tableName = "gd_mainquestdoing";
		
		string sql = string.Empty;
		
		if (handle == SQLHandle.Insert) {
			// nState is written with ToString(), and the loader reads that text back as a byte.
			sql = GetInsertCommandText (tableName, "id", recordItem.nQuestID.ToString (), new string[]{ "value_1", "value_2", "state" }, 
		                           new string[]{ recordItem.iQuestValue_1.Value.ToString (), recordItem.iQuestValue_2.Value.ToString (), recordItem.nState.ToString ()});
		} else if (handle == SQLHandle.Update) {
			sql = GetUpdateCommandText (tableName, "id", recordItem.nQuestID.ToString (), new string[]{ "value_1", "value_2", "state" }, 
		                           new string[]{ recordItem.iQuestValue_1.Value.ToString (), recordItem.iQuestValue_2.Value.ToString (), recordItem.nState.ToString ()});
		} else if (handle == SQLHandle.Delete) {
			sql = GetDeleteCommandText (tableName, "id", recordItem.nQuestID.ToString ());
		}

		sqliteHelper.ExecuteNonQuery (sql);
	}
	
	//日常任务加载
	public static List<QuestProgress.RandDoingQuest> LoadRandQuestDoingFromDB ()
	{
		string tableName = "gd_randquestdoing";
		
		string selectCommandText = GetSelectCommandText (tableName, new string[]{ "id", "value_1", "value_2", "state", "pos"});

		DataTable dataTable = sqliteHelper.QueryDataTable (selectCommandText);

		List<QuestProgress.RandDoingQuest> DoingQuestList = new List<QuestProgress.RandDoingQuest> ();
		
		foreach (DataRow row in dataTable.Rows) {
			QuestProgress.RandDoingQuest item = new QuestProgress.RandDoingQuest ();
			
			// This table uses the same key rule as gd_mainquestdoing. Both tables have an id
			// column, but their encrypted names differ because the table name is part of the key.
			item.nQuestID = Convert.ToInt32 (GetDecoryptKeyColumnValue (row ["id"].ToString (), "id", tableName));
			item.iQuestValue_1.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["value_1"].ToString (), "value_1", item.nQuestID.ToString (), tableName));
			item.iQuestValue_2.Value = Convert.ToInt32 (GetDecoryptNormalColumnValue (row ["value_2"].ToString (), "value_2", item.nQuestID.ToString (), tableName));
			item.nState = Convert.ToByte (GetDecoryptNormalColumnValue (row ["state"].ToString (), "state", item.nQuestID.ToString (), tableName));
			// pos is the extra column that gd_randquestdoing has over gd_mainquestdoing, and it is
			// also read as a byte.
			item.nUIPos = Convert.ToByte (GetDecoryptNormalColumnValue (row ["pos"].ToString (), "pos", item.nQuestID.ToString (), tableName));
			
			DoingQuestList.Add (item);
		}
		
		return DoingQuestList;
	}
	
	//日常任务逻辑处理
	public static void HandleRandQuestDoing (QuestProgress.RandDoingQuest recordItem, SQLHandle handle)
	{
		string tableName = "gd_randquestdoing";
		
		string sql = string.Empty;
		
		if (handle == SQLHandle.Insert) {
			sql = GetInsertCommandText (tableName, "id", recordItem.nQuestID.ToString (), new string[]{ "value_1", "value_2", "state", "pos" }, 
		                           new string[]{ recordItem.iQuestValue_1.Value.ToString (), recordItem.iQuestValue_2.Value.ToString (), recordItem.nState.ToString (), recordItem.nUIPos.ToString()});
		} else if (handle == SQLHandle.Update) {
			sql = GetUpdateCommandText (tableName, "id", recordItem.nQuestID.ToString (), new string[]{ "value_1", "value_2", "state", "pos"}, 
		                           new string[]{ recordItem.iQuestValue_1.Value.ToString (), recordItem.iQuestValue_2.Value.ToString (), recordItem.nState.ToString (), recordItem.nUIPos.ToString()});
		} else if (handle == SQLHandle.Delete) {
			sql = GetDeleteCommandText (tableName, "id", recordItem.nQuestID.ToString ());
		}
		
		// Logs the SQL text, which already contains the encrypted names and values.
		Debug.Log (sql);
		sqliteHelper.ExecuteNonQuery (sql);
	}
	
	//主线Quest完成信息加载
	public static List<int> LoadMainQuestOverFromDB ()
	{
		string tableName = "gd_mainquestover";
		
		string selectCommandText = GetSelectCommandText (tableName, new string[]{"id"});

		DataTable dataTable = sqliteHelper.QueryDataTable (selectCommandText);

		List<int> QuestList = new List<int> ();
		
		foreach (DataRow row in dataTable.Rows) {
			// These rows hold only the key, so only the key column is decrypted.
			int iValue = Convert.ToInt32 (GetDecoryptKeyColumnValue (row ["id"].ToString (), "id", tableName));
			
			QuestList.Add (iValue);
		}
		
		return QuestList;
	}
	
	//主线Quest完成信息逻辑处理
	public static void HandleMainQuestOverFromDB (int recordItem, SQLHandle handle)
	{
		string tableName = "gd_mainquestover";
		
		string sql = string.Empty;
		
		// Only Insert and Delete apply to this table. Update, or any other handle, leaves sql
		// empty.
		if (handle == SQLHandle.Insert) {
			// Empty name and value arrays produce an INSERT that names just the encrypted id
			// column.
			sql = GetInsertCommandText (tableName, "id", recordItem.ToString(), new string[]{ }, 
		                           new string[]{ });
		} else if (handle == SQLHandle.Delete) {
			sql = GetDeleteCommandText (tableName, "id", recordItem.ToString());
		}

		sqliteHelper.ExecuteNonQuery (sql);
	}
	
	/// <summary>
	/// 获取查询语句
	/// </summary>
	/// <param name="tableName">Table name.</param>
	/// <param name="columnNameArray">Column name array.</param>
	private static string GetSelectCommandText (string tableName, string[] columnNameArray)
	{
		// Each encrypted column is aliased back to its plain name, which lets callers index rows
		// by plain names. For example, pName and pValue on gd_master give "Select E(pName) as
		// 'pName', E(pValue) as 'pValue' from E(gd_master)".
		List<string> column = new List<string> ();
		foreach (string columnName in columnNameArray) {
			column.Add (string.Format ("{0} as '{1}'", GetEncryptColumnName (columnName, tableName), columnName));
		}
		// An empty column array selects * instead of leaving the column list blank.
		return string.Format ("Select {0} from {1}", columnNameArray.Length > 0 ? string.Join (", ", column.ToArray ()) : "*", GetEncryptTableName (tableName));
	}
	
	private static string GetInsertCommandText (string tableName, string keyColumnName, string keyColumnValue, string[] normalColumnNameArray, string[] normalColumnValueArray)
	{
		//特殊处理:关键字与关键字所在列都用于存储密钥，加密方式如下：逆向加密，生成建议密钥，加密唯一项值(key)，并存储密钥和唯一项值(key)至表(table)
		List<string> columnValueList = new List<string> ();
		// The key value is encrypted with its column and table, and goes first so it lines up with
		// keyColumnName at the head of the name list.
		columnValueList.Add (string.Format ("'{0}'", GetEncoryptKeyColumnValue (keyColumnValue, keyColumnName, tableName)));
		// Normal values are encrypted with the plain key text, not its ciphertext, which is why
		// the loaders decrypt the key before the other columns.
		foreach (string columnValue in GetEncoryptNormalColumnValueArray(normalColumnValueArray, normalColumnNameArray, keyColumnValue, tableName))
		{
			columnValueList.Add (string.Format ("'{0}'", columnValue));
		}
		
		List<string> columnNameList = new List<string>();
		// Names follow the same order as the values: the key first, then the normal columns in the
		// order passed.
		columnNameList.Add(keyColumnName);
		columnNameList.AddRange(normalColumnNameArray);
		
		// The names are encrypted only here, after the plain list is complete, so each name is
		// encrypted with its own table.
		return string.Format ("INSERT INTO {0} ({1}) values ({2})", GetEncryptTableName (tableName), string.Join (", ", GetEncryptColumnNameArray (columnNameList.ToArray(), tableName)), string.Join (", ", columnValueList.ToArray ()));
	}

    /// <summary>
    /// Builds the same name and value lists as GetInsertCommandText and differs only in the REPLACE
    /// verb.
    /// </summary>
    private static string GetReplaceCommandText(string tableName, string keyColumnName, string keyColumnValue, string[] normalColumnNameArray, string[] normalColumnValueArray)
    {
        //特殊处理:关键字与关键字所在列都用于存储密钥，加密方式如下：逆向加密，生成建议密钥，加密唯一项值(key)，并存储密钥和唯一项值(key)至表(table)
        List<string> columnValueList = new List<string>();
        columnValueList.Add(string.Format("'{0}'", GetEncoryptKeyColumnValue(keyColumnValue, keyColumnName, tableName)));
        foreach (string columnValue in GetEncoryptNormalColumnValueArray(normalColumnValueArray, normalColumnNameArray, keyColumnValue, tableName))
        {
            columnValueList.Add(string.Format("'{0}'", columnValue));
        }

        List<string> columnNameList = new List<string>();
        columnNameList.Add(keyColumnName);
        columnNameList.AddRange(normalColumnNameArray);

        return string.Format("REPLACE INTO {0} ({1}) values ({2})", GetEncryptTableName(tableName), string.Join(", ", GetEncryptColumnNameArray(columnNameList.ToArray(), tableName)), string.Join(", ", columnValueList.ToArray()));
    }
	
	private static string GetUpdateCommandText (string tableName, string keyColumnName, string keyColumnValue, string[] normalColumnNameArray, string[] normalColumnValueArray)
	{
		// Throws when the name and value counts differ, because the pairs below are matched by
		// index.
		if (normalColumnNameArray.Length != normalColumnValueArray.Length) {
			throw new System.Exception ("更新语句的字段和字段值长度不一致");
		}

		// Values are encrypted with the plain keyColumnValue, while the key for the WHERE clause
		// is encrypted separately with its own column and table.
		string[] encryptKeyValues = GetEncoryptNormalColumnValueArray (normalColumnValueArray, normalColumnNameArray, keyColumnValue, tableName);
		string keyValue = GetEncoryptKeyColumnValue (keyColumnValue, keyColumnName, tableName);

		List<string> list = new List<string> ();
		for (int i = 0; i < encryptKeyValues.Length; i++) {
			list.Add (string.Format (" {0} = '{1}' ", GetEncryptColumnName (normalColumnNameArray [i], tableName), encryptKeyValues [i]));
		}
		// The WHERE clause compares against a freshly encrypted key. It finds the stored row only
		// when encrypting the same key text gives the same result as it did at insert time.
		return string.Format ("UPDATE {0} Set {1} where {2} = '{3}'", GetEncryptTableName (tableName), string.Join (",", list.ToArray ()), GetEncryptColumnName (keyColumnName, tableName), keyValue);
	}

	private static string GetDeleteCommandText (string tableName, string keyColumnName, string keyColumnValue)
	{
		// The same matching rule as in GetUpdateCommandText applies. A key that was never stored
		// deletes nothing.
		string keyValue = GetEncoryptKeyColumnValue (keyColumnValue, keyColumnName, tableName);
		return string.Format ("DELETE FROM {0} WHERE {1} = '{2}'", GetEncryptTableName (tableName), GetEncryptColumnName (keyColumnName, tableName), keyValue);
	}
	
	/// <summary>
	/// 获取加密表名
	/// </summary>
	/// <param name="tableName">Table name.</param>

	public static string GetEncryptTableName (string tableName)
	{
		// Table names are encrypted with the base key and the IV alone. GetDecryptTableName
		// reverses this with the same pair.
		return AESEncryption.AESEncrypt (tableName, defaultKey, defaultIV);
	}

	public static string GetDecryptTableName (string tableName)
	{
		return AESEncryption.AESDecrypt (tableName, defaultKey, defaultIV);
	}
	
	/// <summary>
	/// 获取加密字段名,规则：字段名、表名、密钥(取自该库)一起组合加密，唯一确定字段
	/// </summary>
	/// <param name="columnName">加密字段</param>
	/// <param name="tableName">表名</param>
	/// <returns></returns>
	public static string GetEncryptColumnName (string columnName, string tableName)
	{
		// Adding the table name to the key lets the same column name, such as "id", encrypt under
		// different key text in gd_record and in gd_mainquestdoing.
		return AESEncryption.AESEncrypt (columnName, tableName + defaultKey, defaultIV);
	}

	/// <summary>
	/// 获取加密字段
	/// </summary>
	/// <param name="columnNameArray">Column name array.</param>
	/// <param name="tableName">Table name.</param>
	public static string[] GetEncryptColumnNameArray (string[] columnNameArray, string tableName)
	{
		// Output order follows input order, which the INSERT and REPLACE builders rely on to keep
		// names aligned with values.
		List<string> columnNameList = new List<string> ();
		foreach (string columnName in columnNameArray) {
			columnNameList.Add (GetEncryptColumnName (columnName, tableName));
		}
		return columnNameList.ToArray ();
	}

	/// <summary>
	/// 获取解密字段
	/// </summary>
	/// <param name="columnName">Column name.</param>
	public static string GetDecryptColumnName (string columnName, string tableName)
	{
		// Decryption needs the same table name that was used to encrypt the column name.
		return AESEncryption.AESDecrypt (columnName, tableName + defaultKey, defaultIV);
	}
	
	//规则：正向加密，设定字段名、表名、库密钥一起加密，唯一确定密钥字段，存储该密钥加密唯一项值
	/// <summary>
	/// 获取加密字段值 key
	/// </summary>
	/// <param name="columnValue">Column value.</param>
	/// <param name="columnName">Column name.</param>
	/// <param name="tableName"></param>
	public static string GetEncoryptKeyColumnValue (string columnValue, string columnName, string tableName)
	{
		// The key text is built as column name, then table name, then base key.
		// GetDecoryptKeyColumnValue must build it in the same order.
		return AESEncryption.AESEncrypt (columnValue, columnName + tableName + defaultKey, defaultIV);
	}

	/// <summary>
	/// 获取解密字段值 key
	/// </summary>
	/// <param name="columnValue">Column value.</param>
	/// <param name="columnName">Column name.</param>
	/// <param name="tableName">Table name.</param>
	public static string GetDecoryptKeyColumnValue (string columnValue, string columnName, string tableName)
	{
		// The column and table must match the ones used when writing; otherwise the key is built
		// from different text.
		return AESEncryption.AESDecrypt (columnValue, columnName + tableName + defaultKey, defaultIV);
	}

	//规则：正向加密，设定关键值、字段、表名、密钥(取自该库)一起组合加密，唯一确定字段
	/// <summary>
	/// 获取加密普通属性字段值 normal
	/// </summary>
	/// <param name="columnValue">Column value.</param>
	/// <param name="columnName">Column name.</param>
	/// <param name="keyColumnValue">Key column value.</param>
	/// <param name="tableName">Table name.</param>
	public static string GetEncoryptNormalColumnValue (string columnValue, string columnName, string keyColumnValue, string tableName)
	{
		// The key text is the plain key value, then column, table and base key. For example,
		// package item 5's Amount uses "5" + "Amount" + "gd_package" + defaultKey.
		return AESEncryption.AESEncrypt (columnValue, keyColumnValue + columnName + tableName + defaultKey, defaultIV);
	}

	/// <summary>
	/// 获取加密普通属性字段值 normal array
	/// </summary>
	/// <param name="columnValueArray">Column value array.</param>
	/// <param name="columnNameArray">Column name array.</param>
	/// <param name="keyColumnValue">Key column value.</param>
	/// <param name="tableName">Table name.</param>
	public static string[] GetEncoryptNormalColumnValueArray (string[] columnValueArray, string[] columnNameArray, string keyColumnValue, string tableName)
	{
		List<string> columnValueList = new List<string> ();
		// When the lengths differ, this returns an empty array instead of throwing.
		// GetUpdateCommandText checks the lengths before calling; the insert and replace builders
		// do not.
		if (columnNameArray.Length == columnValueArray.Length) {
			for (int i = 0; i < columnValueArray.Length; i++) {
				// The key text is built as in GetEncoryptNormalColumnValue, once for each name and
				// value pair taken by index.
				columnValueList.Add (AESEncryption.AESEncrypt (columnValueArray [i], keyColumnValue + columnNameArray [i] + tableName + defaultKey, defaultIV));
			}
		}
		return columnValueList.ToArray ();
	}

	/// <summary>
	/// 获取解密普通属性字段值 normal
	/// </summary>
	/// <param name="columnValue">Column value.</param>
	/// <param name="columnName">Column name.</param>
	/// <param name="keyColumnValue">Key column value.</param>
	/// <param name="tableName">Table name.</param>
	public static string GetDecoryptNormalColumnValue (string columnValue, string columnName, string keyColumnValue, string tableName)
	{
		// Needs the plain key value of the same row, so callers decrypt the key column before
		// calling this.
		return AESEncryption.AESDecrypt (columnValue, keyColumnValue + columnName + tableName + defaultKey, defaultIV);
	}
}
