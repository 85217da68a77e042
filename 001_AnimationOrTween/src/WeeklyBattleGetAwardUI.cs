/*
 * Popup that lets the player claim the reward for last week's battle rank. Start binds the
 * widgets, reads the stored rank, wires the buttons and shows the rank, reward icon and amount.
 * The Get button sends a reward request; its send callback keeps the wait indicator up until the
 * reply arrives. The reply handler grants the items, clears the stored rank in memory and in the
 * local database, refreshes the hall model given to InitData, and closes the popup.
 */
using System.Net.Sockets;
using UnityEngine;

public class WeeklyBattleGetAwardUI : MonoBehaviour
{
	private GameObject mBtnClose;
    private GameObject mBtnGet;
    private UISprite mUSIcon;
    private UILabel mULRank;
    private UILabel mULAward;

    private int mWeekBattleRank = 0;
    private RankRewardData mAwardData = null;
    HallWeekBattleModel mWeekBattleModel = null;

    public void InitData(HallWeekBattleModel model)
    {
        mWeekBattleModel = model;
        if (mWeekBattleModel == null)
        {
            // A null model only logs here; claiming still works but skips the hall refresh.
            Debug.LogError(string.Format("-----HallWeekBattleModel is null"));
        }
    }


    void OnBtnClose(GameObject obj)
    {
		Destroy(this.gameObject);
    }

    void OnBtnGet(GameObject obj)
    {
        SocketMessageSendCenter.SendCS_SC_WEEKBATTLE_REWARD_GET(SendCallBack_SendCS_SC_WEEKBATTLE_REWARD_GET, ReceiveCallBack_SendCS_SC_WEEKBATTLE_REWARD_GET);
        ShowWaitUI.Instance().ShowUI(true);
    }

    void SendCallBack_SendCS_SC_WEEKBATTLE_REWARD_GET(object sender, SendCallBackEventArgs e)
    {
        ShowWaitUI.Instance().ShowUI(false);

        // Any socket error, not only a time-out, shows message 16 and leaves the popup open for
        // another try.
        if (e.SocketError != SocketError.Success)
        {
            //time out
            MessageBox.Instance().Show(StringManager.Instance().GetStringData(16));
            return;
        }
        else
        { 
            
            // The send succeeded and the reply is still pending, so the wait indicator is raised
            // again; the receive callback hides it.
            ShowWaitUI.Instance().ShowUI(true);
        }
    }

    void ReceiveCallBack_SendCS_SC_WEEKBATTLE_REWARD_GET(object sender, ReceiveCallBackEventArgs e)
    {
        ShowWaitUI.Instance().ShowUI(false);

        if (e.SocketError != SocketError.Success)
        {
            //time out
            MessageBox.Instance().Show(StringManager.Instance().GetStringData(16));
            return;
        }
        else
        {
            RankRewardData rankReward = WeekBattleMgr.Instance().GetWeekBattleWorldRankReward(mWeekBattleRank);
            if (rankReward != null)
            {
                // 玩家排名数据清空
                Master.Instance().GetPerpetualQuality().LastWeekBattleRank = 0;

                Master.Instance().GetPackage().UpdateItemCount(rankReward.iAwardID, rankReward.iAwardNM);

                // 发送统计
                StatisticManager.Instance().ReportEvent_items(rankReward.iAwardID, rankReward.iAwardNM, EStatGetWay.WeeklyStageAward);

                // The local database copy is reset too, so the cleared rank persists.
                LocalDataBaseHandle.HandleMasterItem("WeekBattleRank", "0");

                if (mWeekBattleModel != null)
                {
                    // 隐藏领取排名奖励
                    mWeekBattleModel.HideRewardTips();
                    mWeekBattleModel.AskWeekBattleInfo();
                }

                Destroy(this.gameObject);
            }
            else
            {
                // If no reward matches the rank, nothing is granted and the popup stays open.
                Debug.LogError(string.Format("-----Get Rank[{0}] RankRewardData fail", mWeekBattleRank));
            }
        }
    }

    void ShowMessage()
    {
        mAwardData = WeekBattleMgr.Instance().GetWeekBattleWorldRankReward(mWeekBattleRank);
        if (mAwardData == null)
        {
            Debug.LogError(string.Format("-----RankRewardData is null Rabk[{0}]", mWeekBattleRank));
            return;
        }

        mULRank.text = mWeekBattleRank.ToString();
        TemplateData itemTemplateData = ItemMgr.Instance().GetItemTemplateData(mAwardData.iAwardID);
        if (itemTemplateData != null)
        {
            // Without a template the icon keeps its prefab sprite; GetItemTemplateData has already
            // logged the error.
            mUSIcon.spriteName = itemTemplateData.m_strImgID;    
        }
        mULAward.text = mAwardData.iAwardNM.ToString();
    }
    // Use this for initialization
    void Start()
    {
        Utility.InitGameObject("Camera/Panel/CloseButton", this.transform, ref mBtnClose);
        Utility.InitGameObject("Camera/Panel/OkButton", this.transform, ref mBtnGet);
        Utility.InitComponent<UISprite>("Camera/Panel/Icon", this.transform, ref mUSIcon);
        Utility.InitComponent<UILabel>("Camera/Panel/Rank", this.transform, ref mULRank);
        Utility.InitComponent<UILabel>("Camera/Panel/AwardNum", this.transform, ref mULAward);

        // If any widget is missing, setup stops before the buttons are wired, so the popup cannot
        // be closed or claimed through them.
        if (null == mBtnClose || null == mBtnGet || null == mUSIcon || null == mULRank || null == mULAward)
        {
            Debug.LogError(string.Format("-----WeeklyBattleGetAwardUI Init data Fail, obj is null!"));
            return;
        }

        // The rank is read only here, so ShowMessage and the reply handler both use the value from
        // when the popup started.
        mWeekBattleRank = Master.Instance().GetPerpetualQuality().LastWeekBattleRank;

        UIEventListener.Get(mBtnClose).onClick += OnBtnClose;
        UIEventListener.Get(mBtnGet).onClick += OnBtnGet;

		ShowMessage();
    }

    void OnDestroy()
    {
        SocketMessageSendCenter.UnregisterCallBack_CS_SC_WEEKBATTLE_REWARD_GET();
    }
}
