/*
 * Tracks which roles the player owns, keyed by role ID, holding level, experience and star values
 * in SafeInt wrappers that are saved to the local database. LoadingRoleList runs once: saved roles
 * are loaded and the first becomes the current role, or, if none are saved, the configured default
 * role is created from its MasterUniqueAttribute. Unlocking, star upgrades and saves write the
 * record back. They also notify the quest, achievement, pet and statistics managers as each case
 * needs. Star data lookups match the role's current star level against entries in its attribute's
 * StarDataList.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoleData
{
    public int iRoleID;
    public SafeInt iLevel = new SafeInt(0);
    public SafeInt iExp = new SafeInt(0);
    public SafeInt iStar = new SafeInt(0);
}

public class RoleList
{
    private Dictionary<int, RoleData> mRoleList = new Dictionary<int,RoleData>();//默认角色列表
    private bool mISLoadRoleList;
    public bool HasRole(int nRoleID)
    {
        if (mRoleList.ContainsKey(nRoleID))
        {
            return true;
        }
        return false;
    }
    public RoleData GetRoleData(int nRoleID)
    {
        if (mRoleList.ContainsKey(nRoleID))
        {
            return mRoleList[nRoleID];
        }
        return null;
    }
    /// <summary>
    /// 解锁角色
    /// </summary>
    /// <param name="nRoleID"></param>
    public void UnLockRole(int nRoleID)
    {
        // A new role starts from its MasterUniqueAttribute values and is inserted into the
        // database. Owned roles and IDs with no attribute skip creation, but the quest and
        // achievement reports below still run on every call, using the count of owned roles.
        if (!mRoleList.ContainsKey(nRoleID))
        { 
            MasterUniqueAttribute ua = Master.Instance().GetUniqueAttribute(nRoleID);
            if(null != ua)
            {
                RoleData rd = new RoleData();
                rd.iRoleID = nRoleID;
                rd.iLevel.Value = ua.iLevel;
                rd.iExp.Value = ua.iExp;
                rd.iStar.Value = ua.iStar;
                mRoleList.Add(rd.iRoleID, rd);
                LocalDataBaseHandle.HandleRoleItem(rd, SQLHandle.Insert);
                PetManager.Instance().CollectPetOfType(EPetGetType.FromOwnCharacterNum, 1);
                //解锁角色
                StatisticManager.Instance().ReportEvent_char_get(nRoleID);
            }
        }
        Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_GET_ROLE, nRoleID, 0);
        //上报成就系统
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_ROLE, mRoleList.Count);
    }
    //初始化本地默认角色
    public void ParseDefaultRole(int nRoleID)
    {
        // The caller must pass a role not already in the list, since Add throws on a duplicate.
        // CurExp is not set here, unlike in ParseHasRoleList.
        MasterUniqueAttribute ua = Master.Instance().GetUniqueAttribute(nRoleID); 
        if (null != ua)
        {
            RoleData rd = new RoleData();
            rd.iRoleID = nRoleID;
            rd.iLevel.Value = ua.iLevel;
            rd.iExp.Value = ua.iExp;
            rd.iStar.Value = ua.iStar;

            mRoleList.Add(nRoleID, rd);

            LocalDataBaseHandle.HandleRoleItem(rd, SQLHandle.Insert);

            Master.Instance().CurRoleID = nRoleID;
            // The star value also sets the run's lives. For example, 3 stars give CurLife 3, which
            // each unprotected block in MasterCollision lowers by one.
            Master.Instance().CurLife = rd.iStar.Value;
            Master.Instance().CurLevel = rd.iLevel.Value;

            PetManager.Instance().CollectPetOfType(EPetGetType.FromOwnCharacterNum, 1);
        }
        //上报成就系统
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_ROLE, mRoleList.Count); 
    }
    //解析数据库角色列表
    public void ParseHasRoleList(List<RoleData> roleList)
    {
        // roleList must be non-empty, because its first element becomes the current role. A
        // repeated role ID would make Add throw.
        foreach(var item in roleList)
        {
            mRoleList.Add(item.iRoleID, item);
        }
        Master.Instance().CurRoleID = roleList[0].iRoleID;
        Master.Instance().CurLife = roleList[0].iStar.Value;
        Master.Instance().CurLevel = roleList[0].iLevel.Value;
        Master.Instance().CurExp = roleList[0].iExp.Value;
    }
	public void UpdateRoleStarData(int nRoleID, int nStarLevel)
	{
        if (mRoleList.ContainsKey(nRoleID))
        {
            int iOldStarLevel = mRoleList[nRoleID].iStar.Value;
            // The star level never drops: old 3 with new 2 stays 3. The database update and the
            // statistics report still run, with the old and resulting values.
            mRoleList[nRoleID].iStar.Value = Mathf.Max(iOldStarLevel, nStarLevel);
            LocalDataBaseHandle.HandleRoleItem(mRoleList[nRoleID], SQLHandle.Update);

            //升星类型
            StatisticManager.Instance().ReportEvent_char_star(nRoleID, EStatGetWay.UpdateRoleStar, iOldStarLevel, mRoleList[nRoleID].iStar.Value);
        }
	}
    public void SaveData(int iRoleid)
    {
        if (mRoleList.ContainsKey(iRoleid) )
        {
            // Reports the level quest and saves the role. An unknown ID does nothing.
            Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_LEVEL, iRoleid, mRoleList[iRoleid].iLevel.Value);
            LocalDataBaseHandle.HandleRoleItem(mRoleList[iRoleid], SQLHandle.Update);
        }
    }
    /// <summary>
    /// 获取当前星级的星级数据
    /// </summary>
    /// <returns></returns>
    public StarData GetRoleCurStarData(int nRoleID)
    {
        // Every failure path logs an error and returns null. A role found with no matching star
        // level logs twice, here and in the final message.
        if (mRoleList.ContainsKey(nRoleID))
        {
            RoleData rd = mRoleList[nRoleID];
            if (null != rd)
            {
                MasterUniqueAttribute ua = Master.Instance().GetUniqueAttribute(nRoleID);
                if(null != ua)
                {
                    foreach(var item in ua.StarDataList)
                    {
                        if(item.iStarLevel == rd.iStar.Value)
                        {
                            return item;
                        }
                    }
                    Debug.LogError(string.Format("--1---Get StarData Fail,Role[{0}] Star[{1}]", nRoleID, rd.iStar.Value));
                }
            }
            else
            {
                Debug.LogError(string.Format("--2---Get StarData Fail,Role[{0}] RoleData is null", nRoleID));
            }
        }
        Debug.LogError(string.Format("GetRoleStarData ID[{0}] fail!", nRoleID));
        return null;
    }
    
    /// <summary>
    /// 获取下一等级星级数据
    /// </summary>
    /// <param name="nRoleID"></param>
    /// <returns></returns>
    public StarData GetRoleNextStarData(int nRoleID)
    {
        StarData nowStarData = GetRoleCurStarData(nRoleID);
        // A next level of 0 marks the top star level, so the current data is returned as the next.
        if (nowStarData.iNextStarLv == 0)
        {
            return nowStarData;
        }

        if (mRoleList.ContainsKey(nRoleID))
        {
            MasterUniqueAttribute ua = Master.Instance().GetUniqueAttribute(nRoleID);
            if (null != ua )
            {
                foreach(var item in ua.StarDataList)
                {
                    if (item.iStarLevel == nowStarData.iNextStarLv)
                    {
                        return item;
                    }
                }
            }
        }
        Debug.LogError(string.Format("-----GetRoleNextStarData ID[{0}] fail!", nRoleID));
        return null;
    }
    //载入角色列表
    public void LoadingRoleList()
    {
        // After the first successful load, later calls return at once.
        if (mISLoadRoleList)
        {
            return;
        }
        List<RoleData> localRoleList = LocalDataBaseHandle.LoadRoleDataFromDB();
        if (localRoleList.Count > 0)
        {
            ParseHasRoleList(localRoleList);
        }
        else
        {
            ParseDefaultRole(Master.Instance().GetCommonAttribute().iDefaultRoleID);
        }
        mISLoadRoleList = true;
    }
}
