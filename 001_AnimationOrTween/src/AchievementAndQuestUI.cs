/*
 * Builds and drives a two-tab panel of achievements and quests. Awake looks up child objects by
 * path, fills an achievement grid from three sorted lists, subscribes FlushUI to the Master's
 * quest refresh event, and then lays out the quest slots through InitQuest. FlushUI fits main and
 * random quests into numbered quest slots, using preset positions first, then the lowest free
 * slot, and it hides any slot left empty. Update copies the gold and diamond counts into their
 * labels every frame. Start and OnDestroy report entering and leaving the page, and OnDestroy
 * removes the quest refresh and close subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementAndQuestUI : MonoBehaviour {

    /// <summary>
    /// Number of quest slots. It sizes the path array in InitQuest, whose initializer must list
    /// exactly this many paths, and InitQuest logs an error when a different number of slots is
    /// found.
    /// </summary>
    public const byte mQuestUICount = 4;

    private GameObject              mBtnClose;
    private UIToggle                mQuestButton;
    private GameObject              mQuestUI;
    private UIToggle                mAchievementsButton;
    private GameObject              mAchievementsUI;
    private GameObject              mAchievementUIRoot;
    private UIGrid                  mGrid;
    private UILabel                 mGold;
    private UILabel                 mDiamond;
    private GameObject              mDiamondAddButton;
    private GameObject              mGoldAddButton;
    private GameObject              mScrollBars;
    [HideInInspector]
    public GameObject mAchievementsTips;
    private GameObject              mQuestUIRoot;
    private Master m_Master;

    private GameObject              mQuestTips;
    private StatisticManager        m_StatisticManager;

    /// <summary>
    /// Quest slot objects in the order InitQuest found them. Slot number n (one-based) is mQuest[n
    /// - 1], so slot numbers are positions in this list, not in the path array.
    /// </summary>
    public List<GameObject> mQuest = new List<GameObject>();

    //任务排布空闲位置
    private List<byte> sparePos = new List<byte>();

    /// <summary>
    /// One entry per UI slot while FlushUI runs: the quest ID placed there, and whether it is a
    /// main quest (true) or a random one (false).
    /// </summary>
    class QuestSort
    {
        public int nQuestID;
        public bool bMain;
    }

    /// <summary>
    /// Keyed by preset slot number, and rebuilt on each FlushUI. A key of 0 means the quest has no
    /// preset position.
    /// </summary>
    private Dictionary<byte, QuestSort> questSort = new Dictionary<byte, QuestSort>();
    
    /// <summary>
    /// Turns off the hall's swipe listening while this panel is open, and OnButtonClose turns it
    /// back on. The HallUI argument is not used.
    /// </summary>
    public void InitData(HallUI data)
    {
        HallUI.ISListenerFingerSwipe(false);

    }

    /// <summary>
    /// Destroys the whole panel, which runs OnDestroy, and restores hall swipe listening.
    /// </summary>
    void OnButtonClose(GameObject obj)
    {
        GameObject.DestroyObject(gameObject);
        HallUI.ISListenerFingerSwipe(true);
    }

    /// <summary>
    /// A toggle's onChange runs both when it turns on and when it turns off, so each handler acts
    /// only on the turn-on. The quest tab hides the achievement list and its scroll bars.
    /// </summary>
    void OnQuestButton()
    {
        if (mQuestButton.value == true)
        {
            mQuestUI.SetActive(true);
            mAchievementsUI.SetActive(false);
            mScrollBars.SetActive(false);
        }
    }

    void OnAchievements()
    {
        if (mAchievementsButton.value == true)
        {
            mQuestUI.SetActive(false);
            mAchievementsUI.SetActive(true);
            mScrollBars.SetActive(true);
        }
        
    }

    /// <summary>
    /// Both currency add buttons open the same pay screen.
    /// </summary>
    void OnAddGoldButton(GameObject go)
    {
        PayMgr.Instance().OpenPayUI();
    }
	
	void OnAddDiamondButton(GameObject go)
    {
        PayMgr.Instance().OpenPayUI();
    }

    /// <summary>
    /// Reports entering the page, and OnDestroy reports the matching exit.
    /// </summary>
    void Start ()
    {
        m_StatisticManager = StatisticManager.Instance();
        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.AchievementAndQuest);
        }
    }
    void OnDestroy()
    {
        if (m_Master != null)
        {
            // Unsubscribing stops the Master's quest refresh from calling FlushUI on this
            // destroyed panel.
            m_Master.OnQuestFlushEvent -= FlushUI;
        }
        UIEventListener.Get(mBtnClose).onClick -= OnButtonClose;

        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.AchievementAndQuest);
        }
    }

    /// <summary>
    /// Order matters. InitAchieve must fill mBtnClose and the add button fields before the click
    /// handlers are attached to them, and FlushUI is subscribed before InitQuest runs the first
    /// layout.
    /// </summary>
    void Awake()
    {
        m_Master = Master.Instance();

        InitAchieve();
        UIEventListener.Get(mBtnClose).onClick += OnButtonClose;
        UIEventListener.Get(mDiamondAddButton).onClick += OnAddDiamondButton;
        UIEventListener.Get(mGoldAddButton).onClick += OnAddGoldButton;
        
        Master.Instance().OnQuestFlushEvent += FlushUI;
        InitQuest();
    }

    /// <summary>
    /// Clones the achievement template once per entry into the grid and resets the clone's local
    /// position and scale. It then attaches an AchievementsNode, gives it the entry and a reference
    /// to this panel. Clone names restart at 0 on each call, so the same names repeat across the
    /// three lists.
    /// </summary>
    void AddData(List<AchievementsData> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            GameObject newAchievements = Instantiate(mAchievementUIRoot) as GameObject;
            if (null == newAchievements)
            {
                Debug.LogError("newAchievements == null");
                continue;
            }
            newAchievements.gameObject.name = i.ToString();
            mGrid.AddChild(newAchievements.transform);
            newAchievements.transform.localPosition = Vector3.zero;
            newAchievements.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
            newAchievements.SetActive(true);

            newAchievements.AddComponent<AchievementsNode>();
            AchievementsNode tempNode = newAchievements.GetComponent<AchievementsNode>();

            if (null == tempNode)
            {
                Debug.LogError("tempNode == null");
                continue;
            }
            tempNode.SetData(list[i]);
            tempNode.InitData(this);
        }
    }

    /// <summary>
    /// If any required child is missing, one error is logged and the method stops before the
    /// toggles are hooked up or any achievement is listed. The scroll bars and the tip dot are not
    /// part of this check.
    /// </summary>
    private void InitAchieve()
    {
        #region Init Components
        Utility.InitGameObject("AchievementUI/Camera/Panel/Close", transform, ref mBtnClose);
        Utility.InitComponent<UIToggle>("AchievementUI/Camera/Panel/QuestButton", transform, ref mQuestButton);
        Utility.InitGameObject("AchievementUI/Camera/Panel/Quest", transform, ref mQuestUI);
        Utility.InitComponent<UIToggle>("AchievementUI/Camera/Panel/AchievementButton", transform, ref mAchievementsButton);
        Utility.InitGameObject("AchievementUI/Camera/AchievementScrollView", transform, ref mAchievementsUI);
        Utility.InitGameObject("AchievementUI/Camera/AchievementScrollView/AchievementItem", transform, ref mAchievementUIRoot);
        Utility.InitComponent<UIGrid>("AchievementUI/Camera/AchievementScrollView/Grid", transform, ref mGrid);
        Utility.InitGameObject("AchievementUI/Camera/Panel/Quest", transform, ref mQuestUIRoot);
        Utility.InitComponent<UILabel>("AchievementUI/Camera/Panel/Resource/Gold/Text", transform, ref mGold);
        Utility.InitComponent<UILabel>("AchievementUI/Camera/Panel/Resource/Diamond/Text", transform, ref mDiamond);
        Utility.InitGameObject("AchievementUI/Camera/Panel/Resource/Diamond/AddButton", transform, ref mDiamondAddButton);
        Utility.InitGameObject("AchievementUI/Camera/Panel/Resource/Gold/AddButton", transform, ref mGoldAddButton);
        Utility.InitGameObject("AchievementUI/Camera/Panel/Bar", transform, ref mScrollBars);
        Utility.InitGameObject("AchievementUI/Camera/Panel/AchievementButton/Dot", transform, ref mAchievementsTips);
        
        if (null == mBtnClose
            || null == mQuestButton
            || null == mQuestUI
            || null == mAchievementsButton
            || null == mAchievementsUI 
            || null == mAchievementUIRoot
            || null == mGrid
            || null == mQuestUIRoot
            || null == mGold
            || null == mDiamond
            || null == mDiamondAddButton
            || null == mGoldAddButton)
        {
            Debug.LogError("AchievementAndQuestUI error");
            return;
        }
        #endregion
        EventDelegate.Add(mQuestButton.onChange, OnQuestButton);
        EventDelegate.Add(mAchievementsButton.onChange,OnAchievements);

        // The finish list is fetched before SortList runs, and the other two lists after it. Lists
        // are added in the order m_SortListFinish, m_SortList, m_SortListReceive. A null list
        // stops the method, so the later lists, the grid reposition and the hiding of the template
        // are all skipped.
        List<AchievementsData> finishList = AchievementsMgr.Instance().m_SortListFinish;
        if (null == finishList)
        {
            return;
        }
        AchievementsMgr.Instance().SortList();
        AddData(finishList);

        List<AchievementsData> dataList = AchievementsMgr.Instance().m_SortList;
        if (null == dataList)
        {
            return;
        }

        AddData(dataList);

        List<AchievementsData> rewardList = AchievementsMgr.Instance().m_SortListReceive;
        if (null == rewardList)
        {
            return;
        }
        AddData(rewardList);

        // Asks the grid to lay out the new children. The template is hidden only after every clone
        // is made, and AddData activates each clone explicitly.
        mGrid.repositionNow = true;
        mAchievementUIRoot.SetActive(false);

        if (AchievementsMgr.Instance().GetReceiveNum() != 0)
        {
            mAchievementsTips.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds the quest layout from scratch on each call: every slot is reactivated and the free
    /// list is refilled. This lets the method run again on each quest refresh.
    /// </summary>
    private void FlushUI()
    {
        if (null != mQuestTips)
        {
            // Shows the quest tab dot when GetQuestCanRewardCount is nonzero and hides it
            // otherwise.
            if (Master.Instance().GetQuestProgress().GetQuestCanRewardCount() != 0)
            {
                mQuestTips.SetActive(true);
            }
            else
            {
                mQuestTips.SetActive(false);
            }
        }
        foreach (GameObject item in mQuest)
        {
            item.SetActive(true);
        }
        sparePos.Clear();
        // Free slots are one-based. With 4 slots, sparePos becomes 1, 2, 3, 4, and it stays in
        // ascending order because later steps only remove from it.
        for (byte i = 0; i < mQuest.Count; i++)
        {
            byte j = i;
            j++;
            sparePos.Add(j);
        }

        //任务排布
        List<QuestProgress.QuestShowInfo> randList = Master.Instance().GetQuestProgress().GetShowRandInfo();
        List<QuestProgress.QuestShowInfo> mainList = Master.Instance().GetQuestProgress().GetShowMainInfo();

        // Example with 4 slots: main quest A is preset at 2, random quest R is preset at 2 and
        // random quest S at 0. questSort then holds only {2: R}, so the first pass places nothing.
        // R takes slot 1, S takes slot 2, A takes slot 3, and slot 4 is hidden.
        questSort.Clear();
        foreach (QuestProgress.QuestShowInfo item in mainList)
        {
            //按照预设
            
            QuestSort sortInfo = new QuestSort();
            sortInfo.bMain = true;
            sortInfo.nQuestID = item.nQuestID;
            // Main quests are keyed by their preset slot, so two main quests with the same nUIPos
            // make Dictionary.Add throw.
            questSort.Add(item.nUIPos, sortInfo);
        }


        // A random quest whose slot is already used replaces the main quest there. That main quest
        // keeps its nonzero nUIPos and is placed in the last pass.
        foreach (QuestProgress.QuestShowInfo item in randList)
        {
            //优先按照预设排布日常
            if (questSort.ContainsKey(item.nUIPos))
            {
                //预设和主线有冲突选取预设
                questSort[item.nUIPos].bMain = false;
                questSort[item.nUIPos].nQuestID = item.nQuestID;
            }
            else
            {
                QuestSort sortInfo = new QuestSort();
                sortInfo.bMain = false;
                sortInfo.nQuestID = item.nQuestID;
                byte pos = item.nUIPos;
                questSort.Add(pos, sortInfo);
            }
        }

        // First pass: place the main quests that still own their preset slot. Key 0, random
        // entries and slots beyond the slot count are skipped, and the main quests among them stay
        // unplaced until the final pass.
        foreach (KeyValuePair<byte, QuestSort> item in questSort)
        {
            //遍历主线
            byte nPushPos = item.Key;
            if (0 == nPushPos)
            {
                //预设没有超时
                continue;
            }
            if (false == item.Value.bMain)
            {
                //这是随机任务
                continue;
            }
            if (nPushPos > mQuest.Count)
            {
                Debug.LogError("策划配的主线过多");
                continue;
            }

            if (0 == sparePos.Count)
            {
                break;
            }

            


            foreach (QuestProgress.QuestShowInfo it in mainList)
            {
                //在主线里找到这个任务并填数据
                if (item.Value.nQuestID == it.nQuestID)
                {
                    // Slot numbers are one-based, hence the minus one.
                    QuestNode node = mQuest[nPushPos - 1].GetComponent<QuestNode>();
                    if (null != node)
                    {
                        node.SetData(it, nPushPos);
                    }
                    else
                    {
                        Debug.Log("QuestNode null");
                    }


                    sparePos.RemoveAll((byte a) => { return a == nPushPos; });

                    // An nUIPos of 0 marks this main quest as placed, so the final pass skips it.
                    it.nUIPos = 0;
                    break;
                }
            }

            

            
        }

        // Second pass: each random quest with a nonzero nUIPos takes the lowest free slot, not
        // necessarily its preset one, and the chosen slot is saved through SetRandQuestPos. When
        // no slot is free, the saved position is 0.
        foreach (QuestProgress.QuestShowInfo item in randList)
        {
            if (0 == item.nUIPos)
            {
                //预设没有超时
                continue;
            }
            bool flag = false;//是否空余位置可用

            foreach (byte pos in sparePos)
            {
                byte nPos = pos;
                item.nUIPos = nPos;
                QuestNode node = mQuest[nPos - 1].GetComponent<QuestNode>();
                if (null != node)
                {
                    node.SetData(item, nPos);
                }
                else
                {
                    Debug.Log("QuestNode null");
                }
                //填写ui对应位置
                Master.Instance().GetQuestProgress().SetRandQuestPos(item.nQuestID, nPos);
                sparePos.RemoveAll((byte a) => { return a == nPos; });

                flag = true;

                // The break must follow RemoveAll right away, because continuing the foreach over
                // a changed sparePos would throw.
                break;
            }

            if (flag == false)
            {
                item.nUIPos = 0;
                Master.Instance().GetQuestProgress().SetRandQuestPos(item.nQuestID, item.nUIPos);
            }
        }

        //起初玩家ui位置为0来区分日常预设是否超时或者还没刷新

        

        foreach (QuestProgress.QuestShowInfo item in randList)
        {
            //没有给zero号位置填写过任务
            if (0 != item.nUIPos)
            {
                continue;
            }

            // Third pass: random quests with nUIPos 0 take the lowest remaining free slot and save
            // it. A quest that got 0 in the second pass finds sparePos empty here and stays
            // unplaced.
            foreach (byte pos in sparePos)
            {
                byte nPos = pos;
                item.nUIPos = nPos;
                QuestNode node = mQuest[nPos - 1].GetComponent<QuestNode>();
                if (null != node)
                {
                    node.SetData(item, nPos);
                }
                else
                {
                    Debug.Log("QuestNode null");
                }
                //填写ui对应位置
                Master.Instance().GetQuestProgress().SetRandQuestPos(item.nQuestID, nPos);
                sparePos.RemoveAll((byte a) => { return a == nPos; });
                
                break;
            }
        }

        // Last pass: main quests not placed in the first pass take the lowest remaining free
        // slots. If sparePos is empty, the inner loop does nothing and they are left out.
        foreach (QuestProgress.QuestShowInfo it in mainList)
        {
            if (0 == it.nUIPos)
            {
                //按预设就够了
                continue;
            }
            //之前一定剩过空余的任务位置，所以不判断sparePos的为0
            
            foreach(byte pos in sparePos)
            {
                byte nPos = pos;
                QuestNode node = mQuest[nPos - 1].GetComponent<QuestNode>();
                if (null != node)
                {
                    node.SetData(it, nPos);
                }
                else
                {
                    Debug.Log("QuestNode null");
                }


                sparePos.RemoveAll((byte a) => { return a == nPos; });

                break;
            }
        }

        // Slots still free hold no quest this time, so they are hidden. The next FlushUI
        // reactivates them.
        foreach(byte item in sparePos)
        {
            //屏蔽没有填过数据的任务ui
            mQuest[item - 1].SetActive(false);
        }
        

    }

    /// <summary>
    /// Looks up the fixed slot paths and calls InitMem on each slot's QuestNode. It then checks the
    /// counts against the configured main quest queue and the slot constant, and runs the first
    /// layout.
    /// </summary>
    private void InitQuest()
    {
        GameObject quest = null;
        string[] questPath = new string[mQuestUICount] { "AchievementUI/Camera/Panel/Quest/Quest1",
                                                        "AchievementUI/Camera/Panel/Quest/Quest2",
                                                        "AchievementUI/Camera/Panel/Quest/Quest3",
                                                        "AchievementUI/Camera/Panel/Quest/Quest4"
                                                          };

        Utility.InitGameObject("AchievementUI/Camera/Panel/QuestButton/Dot", transform, ref mQuestTips);

        if (null == mQuestTips)
        {
            Debug.LogError("quest tips null");
        }

        for (int i = 0; i < questPath.Length; ++i)
        {
            Utility.InitGameObject(questPath[i], transform, ref quest);
            if (null != quest)
            {
                mQuest.Add(quest);

                QuestNode it = quest.GetComponent<QuestNode>();
                if (null != it)
                {
                    it.InitMem();
                }
                else
                {
                    Debug.Log("QuestNode init null");
                }
            }
            else
            {
                Debug.Log("QuestNode Quest1 null");
            }
        }

        // These checks only log errors, and the layout continues with whatever slots were found.
        if (QuestManager.Instance().GetQueueOriginConfig().Count > mQuest.Count)
        {
            Debug.LogError(string.Format("任务主线的数量超过ui数量{0}, {1}", QuestManager.Instance().GetQueueOriginConfig().Count, mQuest.Count));
        }
        if (mQuest.Count != mQuestUICount)
        {
            Debug.LogError(string.Format("任务ui数量{0}不={1}", mQuest.Count, mQuestUICount));
        }
        
        FlushUI();
    }

    /// <summary>
    /// Polls the package every frame instead of waiting for change events, and does nothing if
    /// either label was not found.
    /// </summary>
    void Update()
    {
        if (null == mGold || null == mDiamond)
        {
            return;
        }

        mGold.text = Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_GOLD).ToString();
        mDiamond.text = Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND).ToString();
    }

}
