/*
 * Holds weekly-battle state for one player: reward tables loaded from a ScriptableObject database,
 * world ranking lists pushed in from outside, rank-percent thresholds, and a forbidden-word
 * dictionary for filtering text. Start loads the reward database, then starts a coroutine that
 * reads the forbidden-word XML from streaming assets. IsInitialized turns true only when that
 * parse finishes. Ranking updates replace the stored list and raise
 * UpdateWeekBattleWorldRankEvent, while MsgFilter and HasForbiddenWord look words up by their
 * lowercased first character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reward table for one week: three task ids, and for one, two and three stars an item id plus the
/// NM value passed to UpdateItemCount.
/// </summary>
[System.Serializable]
public class WeekBattleRewardData
{
    public int iFirstTaskID;
    public int iOneStarRewardID;
    public int iOneStarRewardNM;

    public int iSecondTaskID;
    public int iTwoStarRewardID;
    public int iTwoStarRewardNM;

    public int iThirdTaskID;
    public int iThreeStarRewardID;
    public int iThreeStarRewardNM;
};

/// <summary>
/// One rank-reward row: the exact world rank it applies to, and the award item id and NM value.
/// </summary>
[System.Serializable]
public class RankRewardData
{
    public int iWorldRank;
    public int iAwardID;
    public int iAwardNM;
};

/// <summary>
/// Asset form of the tables; LoadWeekBattleDataBase takes its reward data and appends its rank
/// rows.
/// </summary>
public class WeekBattleDataBase : ScriptableObject
{
    public WeekBattleRewardData mWeekBattleRewardData;
    public List<RankRewardData> mRankRewardDataList;
};

public class WorldRankData
{
    public string sName = string.Empty;
    public int iRank;
    public int iScore;
};

public class WeekBattleMgr : MonoBehaviour
{
    private static WeekBattleMgr sInstance = null;
    /// <summary>
    /// Set only at the end of LoadSensitivityDictionary, so it also gates the database load in
    /// Start.
    /// </summary>
    private bool mbIsInitialized = false;
    private int mCurWeekBattleMissionID;
    private int mWeekID = 0;
    private WeekBattleRewardData mWeekBattleRewardData = new WeekBattleRewardData();
    private List<RankRewardData> mRankRewardDataList = new List<RankRewardData>();
    
    private int mLastWeekBattleRank = 0;        //上周依赖世界排名次

	// 屏蔽字
    private Dictionary<string, List<string>> mSensitivityDictionary = new Dictionary<string, List<string>>();

    // 世界排名
    private List<WorldRankData> mWorldRankList = new List<WorldRankData>();
    public delegate void UpdateWeekBattleWorldRank(List<WorldRankData> datas);
    /// <summary>
    /// Raised by UpdateWorldRankDatas with the stored list itself, not a copy.
    /// </summary>
    public event UpdateWeekBattleWorldRank UpdateWeekBattleWorldRankEvent;
    private WorldRankData mRoleRankData = null;     // 当前角色排名
    private string strRoleName = string.Empty;

    // 当前的排名优于百分之多少的人
    private List<int> mWorldRankLevelList = new List<int>();

    /// <summary>
    /// The first call creates the component through KernelManager.AddKernel and caches it; later
    /// calls return the cached one.
    /// </summary>
    public static WeekBattleMgr Instance()
    {
        if (sInstance == null)
        {
            sInstance = KernelManager.Instance().AddKernel<WeekBattleMgr>();
        }
        return sInstance;
    }

    public bool IsInitialized()
    {
        return this.mbIsInitialized;
    }

    /// <summary>
    /// Scans the thresholds in stored order and stops at the first one the score reaches, returning
    /// 100 - i*10 for its index i. With thresholds 900, 800 and so on, a score of 850 fails 900,
    /// reaches 800 at i = 1 and returns 90. A score below every threshold, or an empty list,
    /// returns 1.
    /// </summary>
    public int GetWorldRankPercent(int nCurScore)
    {
        int nCurPercent = 100;
        bool bReachedLevel = false;
        for (int i = 0; i < mWorldRankLevelList.Count; i++ )
        {
            if (nCurScore >= mWorldRankLevelList[i])
            {
                nCurPercent -= i * 10;
                bReachedLevel = true;
                break;
            }
        }
        if (!bReachedLevel)
        {
            nCurPercent = 1;
        }
        return nCurPercent;
    }

    public void UpdateWorldRankLevel(List<int> datas)
    {
        mWorldRankLevelList.Clear();
        mWorldRankLevelList.AddRange(datas);

        // A size other than 10 is only logged; the list is kept as given.
        if (mWorldRankLevelList.Count != 10)
        {
            Debug.LogError(string.Format("WorldRankLevel err size[{0}] != 10", mWorldRankLevelList.Count));
        }
    }

    #region 排名
    public List<WorldRankData> GetWorldRankDatas()
    {
        return mWorldRankList;
    }
    public int WeekID
    {
        set 
        {
            mWeekID = value;
        }
        get
        {
            return mWeekID;
        }
    }

    public string RoleName
    {
        set
        {
            strRoleName = value;
        }
        get
        {
            return strRoleName;
        }
    }

    public WorldRankData RoleWorldRankData()
    {
        return mRoleRankData;
    }

    public int LastWeekBattleRank
    {
        set
        {
            mLastWeekBattleRank = value;
        }
        get
        {
            return mLastWeekBattleRank;
        }
    }

    public int CurWeekBattleMissionID
    {
        set { mCurWeekBattleMissionID = value; }
        get { return mCurWeekBattleMissionID; }
    }

    public WeekBattleRewardData GetWeekBattleRewardData()
    {
        return mWeekBattleRewardData;
    }

    public void UpdateWorldRankDatas(List<WorldRankData> datas)
    {
        mWorldRankList.Clear();
        mRoleRankData = null;

        if (datas.Count > 0)
        {
            // The last entry is taken as this player's own rank.
            mRoleRankData = datas[datas.Count - 1];
            Debug.Log(string.Format("-----Self Rank[{0}] Score[{1}] Name[{2}]",
                    mRoleRankData.iRank, mRoleRankData.iScore, mRoleRankData.sName));

            // The last entry is dropped from the shown list when any entry, itself included,
            // carries RoleName and the same rank. RemoveAt changes the caller's list in place,
            // before it is copied.
            List<WorldRankData> finds = datas.FindAll(a=>a.sName.Equals(RoleName) && a.iRank == mRoleRankData.iRank);
            if (finds.Count > 0)
            {
                datas.RemoveAt(datas.Count - 1);
            }
        }
        else
        {
            // With no data the list stays empty and mRoleRankData null, yet the event below still
            // fires.
            Debug.LogError(string.Format("WorldRankData is err!"));
        }

        mWorldRankList.AddRange(datas);

        if (UpdateWeekBattleWorldRankEvent != null)
        {
            UpdateWeekBattleWorldRankEvent(mWorldRankList);
        }
    }
    #endregion

	// 周战结束的时候，奖励物品
    public void WeekBattleReport(int iStar)
    {
        // Only the tier matching iStar is granted: 2 stars gives the two-star item alone, not the
        // one-star item too. Any value other than 1 to 3 grants nothing. The star count is also
        // passed to CompleteQuest.
        if (iStar == 1)
        {
            Master.Instance().GetPackage().UpdateItemCount(mWeekBattleRewardData.iOneStarRewardID, mWeekBattleRewardData.iOneStarRewardNM);
            StatisticManager.Instance().ReportEvent_items(mWeekBattleRewardData.iOneStarRewardID, mWeekBattleRewardData.iOneStarRewardNM, EStatGetWay.WeeklyStageAwardOneStar);
			Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_WEEKACTIVE_STAR, 1, 0);  
        }
        else if (iStar == 2)
        {
            Master.Instance().GetPackage().UpdateItemCount(mWeekBattleRewardData.iTwoStarRewardID, mWeekBattleRewardData.iTwoStarRewardNM);
            StatisticManager.Instance().ReportEvent_items(mWeekBattleRewardData.iTwoStarRewardID, mWeekBattleRewardData.iTwoStarRewardNM, EStatGetWay.WeeklyStageAwardTwoStar);
			Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_WEEKACTIVE_STAR, 2, 0);  
        }
        else if (iStar == 3)
        {
            Master.Instance().GetPackage().UpdateItemCount(mWeekBattleRewardData.iThreeStarRewardID, mWeekBattleRewardData.iThreeStarRewardNM);
            StatisticManager.Instance().ReportEvent_items(mWeekBattleRewardData.iThreeStarRewardID, mWeekBattleRewardData.iThreeStarRewardNM, EStatGetWay.WeeklyStageAwardThreeStar);
			Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_WEEKACTIVE_STAR, 3, 0);  
        }
    }

    // 是否是排名获奖
    public bool IsWeekBattleWorldRankReward(int nRank)
    {
        // Find matches the rank exactly and returns null when no row exists; if ranks repeat, the
        // first row wins.
        RankRewardData data = mRankRewardDataList.Find(db => db.iWorldRank == nRank);
        if (data != null)
            return true;
        else
            return false;
    }

    // 获得排名奖励
    public RankRewardData GetWeekBattleWorldRankReward(int nRank)
    {
        return mRankRewardDataList.Find(db => db.iWorldRank == nRank);
    }

	// 屏蔽字检查
    public int MsgFilter(ref string str)
    {
        // Returns 0 in every case; the masked text comes back through ref str.
        if (str.Length <= 0)
            return 0;

        int nMsgLen = str.Length;
        byte Key = 1;
        int index = 0;

        string strKey = string.Empty;
        string strDest = string.Empty;

        // Scans one character at a time. A character whose lowercased form is a dictionary key is
        // tested against each word listed under it, in list order, and the first full
        // case-insensitive match is masked.
        while (index < nMsgLen)
        {
            strKey = str.Substring(index, Key);
            strKey = strKey.ToLower();
            if (mSensitivityDictionary.ContainsKey(strKey))
            {
                int i = 0;
                List<string> filterWords = mSensitivityDictionary[strKey];
                for (; i < filterWords.Count; i++)
                {
                    if (string.IsNullOrEmpty(filterWords[i]))
                        continue;
                    string filterWord = filterWords[i];
                    filterWord = filterWord.ToLower();
                    int strRestLength = nMsgLen - index;
                    if (strRestLength < filterWord.Length)
                        continue;
                    string strCmp = str.Substring(index, filterWord.Length);
                    string temp  = strCmp;
                    strCmp = strCmp.ToLower();
                    if (strCmp == filterWord)
                    {
                        strDest = string.Empty;
                        for (int j = 0; j < strCmp.Length; j++)
                            strDest += '*';

                        // Replace masks every occurrence of the matched text in its original
                        // casing, not just this position. The length stays the same, since the
                        // mask has one star per character. Example: with key b holding bad, "a bad
                        // day" becomes "a *** day".
                        str = str.Replace(temp, strDest);
                        break;
                    }
                }
                // After a match the scan skips past the stars (in the example, index 2 moves to
                // 5); otherwise it moves on by one character.
                if (i != filterWords.Count)
                    index = index + strDest.Length;
                else
                    index = index + Key;
            }
            else
                index = index + Key;
        }

        return 0;
    }

    public bool HasForbiddenWord(string strMes)
    {
        // Same first-character lookup as MsgFilter, but the text is left unchanged: it returns
        // true at the first match and false for an empty string.
        if (strMes.Length <= 0)
            return false;

        int nMsgLen = strMes.Length;

        for (int index = 0; index < nMsgLen; index ++)
        {
            string strKey = strMes.Substring(index, 1);
            strKey = strKey.ToLower();
            if (mSensitivityDictionary.ContainsKey(strKey))
            {
                int i = 0;
                List<string> filterWords = mSensitivityDictionary[strKey];
                for (; i < filterWords.Count; i++)
                {
                    if (string.IsNullOrEmpty(filterWords[i]))
                        continue;
                    string filterWord = filterWords[i];
                    filterWord = filterWord.ToLower();
                    int strRestLength = nMsgLen - index;
                    if (strRestLength < filterWord.Length)
                        continue;

                    string strCmp = strMes.Substring(index, filterWord.Length);
                    strCmp = strCmp.ToLower();
                    
                    if (strCmp == filterWord)
                    {
                        return true;
                    }
                }
                               
            }            
        }

        return false;
    }

    public void LoadWeekBattleDataBase(WeekBattleDataBase data)
    {
        // The reward data is taken by reference from the asset, while rank rows are appended to
        // the existing list, so a second call adds duplicate rows.
        mWeekBattleRewardData = data.mWeekBattleRewardData;
        mRankRewardDataList.AddRange(data.mRankRewardDataList);
    }

    IEnumerator LoadSensitivityDictionary()
    {
        mSensitivityDictionary.Clear();

        string filePath = Utility.GetStreamingAssetPath("cfg_forbiddenword.xml"); 

        string result = string.Empty;
        // A path containing :// is read through WWW and the coroutine waits for it; a plain file
        // path is read synchronously with File.ReadAllText.
        if (filePath.Contains("://"))
        {
            WWW www = new WWW(filePath);
            yield return www;
            result = www.text;
        }
        else
        {
            result = File.ReadAllText(filePath);
        }


        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        // A null XmlResolver stops the loader from fetching external DTDs or entities.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(result);
        // Expects a RECORDS root whose children each hold a cfg_Word element; an empty word is
        // skipped.
        System.Xml.XmlNodeList nodel = xmlDoc.SelectSingleNode("RECORDS").ChildNodes;
        string strWorld = string.Empty;
        string strKey = string.Empty;

        foreach (System.Xml.XmlElement data in nodel)
        {
            strWorld = data.SelectSingleNode("cfg_Word").InnerText;
            if (string.IsNullOrEmpty(strWorld))
            {
                continue;
            }

            // Words are grouped under their lowercased first character, the key both filter
            // methods look up. The word keeps its casing and is lowercased only at comparison
            // time.
            strKey = strWorld.Substring(0,1);
            strKey = strKey.ToLower();
            if (mSensitivityDictionary.ContainsKey(strKey))
            {
                mSensitivityDictionary[strKey].Add(strWorld);
            }
            else
            {
                List<string> filterWords = new List<string>();
                filterWords.Add(strWorld);
                mSensitivityDictionary.Add(strKey, filterWords);
            }
        }
        mbIsInitialized = true;
    }

	// Use this for initialization
	void Start () {
        // The database load is skipped once the word list has finished loading, but the word list
        // itself is reloaded on every Start, after the dictionary is cleared.
        if (!mbIsInitialized)
        {
            WeekBattleDataBase data = LoadAssetManager.Instance().GetDataBaseObj("WeekBattleDatabase") as WeekBattleDataBase;
            LoadWeekBattleDataBase(data);
            LoadAssetManager.Instance().ReleaseDBObj("WeekBattleDatabase");
        }
        StartCoroutine("LoadSensitivityDictionary");
	}

}
