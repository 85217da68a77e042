/*
 * Shows a shop popup with up to five item slots filled from the shop data list, and refreshes the
 * gold and diamond labels every frame. InitData, called by whoever opens the popup, turns off hall
 * swipe and stage finger movement, and closing turns them back on. When ISPauseGame is set before
 * Start runs, Start freezes time and blocks the player's four swipe directions, and OnBtnClose
 * undoes both. Start and OnDestroy report entering and leaving the page.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyItemsUI : MonoBehaviour
{
    ActionController m_action = null;
    GameObject mBbnClose = null;
    GameObject mItem1 = null;
    GameObject mItem2 = null;
    GameObject mItem3 = null;
    GameObject mItem4 = null;
    GameObject mItem5 = null;
    UILabel mULGold = null;
    UILabel mULRmb = null;
    Master mMaster = null;
    /// <summary>
    /// Start reads this once, so it must be set before Start runs for the game to pause.
    /// </summary>
    bool m_bISPauseGame = false;
    StageSelectUI mStageUI = null;

    StatisticManager        m_StatisticManager;

    List<GameObject> mItemsList = new List<GameObject>();

    public bool ISPauseGame
    {
        get { return m_bISPauseGame; }
        set { m_bISPauseGame = value; }
    }

    public void InitData(StageSelectUI stageui)
    {
        mStageUI = stageui;
        HallUI.ISListenerFingerSwipe(false);
        if (mStageUI != null)
        {
            mStageUI.ISListenerFingerMove(false);
        }
    }

    /// <summary>
    /// Restores time and player swipe input only when this popup paused them. Destroying the object
    /// then runs OnDestroy.
    /// </summary>
    void OnBtnClose(GameObject obj)
    {
        if (ISPauseGame)
        {
            Time.timeScale = 1f;
            if (m_action != null)
            {
                m_action.IsAcceptFingerUp = true;
                m_action.IsAcceptFingerDown = true;
                m_action.IsAcceptFingerLeft = true;
                m_action.IsAcceptFingerRight = true;
            }
        }

        HallUI.ISListenerFingerSwipe(true);
        if (mStageUI != null)
        {
            mStageUI.ISListenerFingerMove(true);
        }

        Destroy(gameObject);
    }

	void Start () 
    {
        Utility.InitGameObject("Camera/Panel/CloseButton", transform, ref mBbnClose);
        Utility.InitGameObject("Camera/Panel/Item1", transform, ref mItem1);
        Utility.InitGameObject("Camera/Panel/Item2", transform, ref mItem2);
        Utility.InitGameObject("Camera/Panel/Item3", transform, ref mItem3);
        Utility.InitGameObject("Camera/Panel/Item4", transform, ref mItem4);
        Utility.InitGameObject("Camera/Panel/Item5", transform, ref mItem5);
        Utility.InitComponent<UILabel>("Camera/Panel/RMB/Text", transform, ref mULRmb);
        Utility.InitComponent<UILabel>("Camera/Panel/Gold/Text", transform, ref mULGold);

        // A missing child stops Start before the close handler, items, pause, master and
        // statistics are set up. Update then shows nothing, because mMaster stays null.
        if (null == mBbnClose
            || null == mItem1
            || null == mItem2
            || null == mItem3
            || null == mItem4
            || null == mItem5
            || null == mULGold
            || null == mULRmb)
        {
            Debug.LogError(string.Format("-----BuyItemsUI init data fail, obj is null"));
            return;
        }

        UIEventListener.Get(mBbnClose).onClick += OnBtnClose;

        mItemsList.Add(mItem1);
        mItemsList.Add(mItem2);
        mItemsList.Add(mItem3);
        mItemsList.Add(mItem4);
        mItemsList.Add(mItem5);

        List<ShopData> shopItemDataList = ItemMgr.Instance().GetShopDataList();
        // Fills slots in order up to the shorter of the two lists. For example, with 3 shop
        // entries, Item4 and Item5 get no ShopItem.
        for (int i = 0; i < shopItemDataList.Count && i < mItemsList.Count;i++ )
        {
            ShopItem item = mItemsList[i].AddComponent<ShopItem>();
            item.InitData(shopItemDataList[i]);
        }

        if (ISPauseGame)
        {
            Time.timeScale = 0f;
            // The player object is found by the Master's tag. If it or its ActionController is
            // missing, only time is frozen.
            GameObject playgo = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
            if (playgo != null)
            {
                m_action = playgo.GetComponent<ActionController>();
                if (m_action != null)
                {
                    m_action.IsAcceptFingerUp = false;
                    m_action.IsAcceptFingerDown = false;
                    m_action.IsAcceptFingerLeft = false;
                    m_action.IsAcceptFingerRight = false;
                }
            }
        }

        mMaster = Master.Instance();

        m_StatisticManager = StatisticManager.Instance();
        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.BuyItem);
        }
    }
    
    // Update is called once per frame
	void Update () 
    {
        if (null == mULGold || null == mULRmb || null == mMaster)
        {
            return;
        }

        mULGold.text = mMaster.GetPackage().GetItemCount(EItemType.IT_MONEY_GOLD).ToString();
        mULRmb.text = mMaster.GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND).ToString();
    }

    void OnDestroy()
    {
        // Resets a frozen time scale on any destruction path, including ones that skip OnBtnClose.
        if (Time.timeScale == 0f)
        {
            Time.timeScale = 1f;
        }
        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.BuyItem);
        }
    }
}
