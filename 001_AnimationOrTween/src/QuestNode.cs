/*
 * Drives one row of a quest list: it finds its child labels, sprite and buttons, shows one quest's
 * data in them, and sends the row's button clicks to the quest progress code. InitMem has to run
 * before SetData. It fills the UI references by child path, hooks the click handlers and sets
 * mInit so that OnDestroy can unhook them. SetData stores the quest ID, main-quest flag and
 * position for later clicks, and picks which button the row shows. After a successful claim or
 * gold completion, the whole quest UI is refreshed through Master.OnQuestFlush.
 */
using UnityEngine;

/// <summary>
/// 任务列表的单个条目
/// </summary>
public class QuestNode : MonoBehaviour {
    private UILabel mDes;
    private UILabel mFinishNumber;
    private UISprite mRewardIcon;
    private UILabel mRewardNumber;

    private GameObject mGetRewardButton;
    private GameObject mGetRewardButtonGrey;
    // 完成按钮，只有随机任务有
    private GameObject mMoneyFinishButton;
    private UILabel mMoneyFinishDes;

    /// <summary>
    /// SetData sets these, and both click handlers pass them back to ReceiveReward along with the
    /// constant 4.
    /// </summary>
    private int QmuestID;
    private bool mBmain;
    public byte mUIPos = 0;

    /// <summary>
    /// This becomes true only at the end of InitMem, so OnDestroy unhooks handlers only from
    /// buttons that InitMem actually found and hooked.
    /// </summary>
    private bool mInit = false;

    public void SetData(QuestProgress.QuestShowInfo data, byte nPos){
        // Any missing reference means InitMem was not called or a child path did not resolve, so
        // SetData logs an error and changes nothing.
        if (null == mDes
            || null == mFinishNumber
            || null == mRewardNumber
            || null == mRewardIcon
            || null == mGetRewardButton
            || null == mGetRewardButtonGrey
            || null == mMoneyFinishButton
            || null == mMoneyFinishDes
            ) {
            Debug.LogError("quest 程序 bug");
            return;
        }

        // Both reward buttons are hidden first, so an early return for a missing item template
        // leaves neither one visible.
        mGetRewardButtonGrey.SetActive(false);
        mGetRewardButton.SetActive(false);

        QmuestID = data.nQuestID;
        mBmain = data.bMainTask;
        mUIPos = nPos;

        mDes.text = data.desc;
        // The string with ID 1 gets the current quest value and the configured value as its two
        // format arguments.
        mFinishNumber.text = string.Format(StringManager.Instance().GetStringData(1), data.iQuestValue, data.iQuestValueConfig);

        TemplateData td = ItemMgr.Instance().GetItemTemplateData(data.nQuestItemID);
        // On this return, the icon and reward count keep whatever they showed before.
        if(td == null) {
			Debug.LogError("templateData null,ID:" + data.nQuestItemID);
			return;
        }
        mRewardIcon.spriteName = td.m_strImgID;
        mRewardNumber.text = data.nQuestItemCount.ToString();

        // A finished main quest shows the greyed reward button. A finished random quest shows the
        // gold completion button with its price. Any other state shows the claim button.
        if (data.nState == (int)QuestProgress.QuestNodeState.eAllFinish) {
            mGetRewardButton.SetActive(false);
            if (mBmain) {
                mGetRewardButtonGrey.SetActive(true);
                mMoneyFinishButton.SetActive(false);
            } else {
                mGetRewardButtonGrey.SetActive(false);
                mMoneyFinishButton.SetActive(true);
                mMoneyFinishDes.text = QuestManager.Instance().GetFinishRandQuestMoney().ToString();
            }
        } else {
            mMoneyFinishButton.SetActive(false);
            mGetRewardButtonGrey.SetActive(false);
            mGetRewardButton.SetActive(true);
        }
    }

    // 任务完成，领取奖励按钮
    void OnButtonReceive(GameObject obj) {
        // The UI is refreshed only when ReceiveReward returns true.
        if (Master.Instance().GetQuestProgress().ReceiveReward(QmuestID, mBmain, 4, mUIPos)) {
            // 更新整个界面
            Master.Instance().OnQuestFlush();
        }
    }

    #region 日常任务，金钱完成

    void OnFinishRandQuest(GameObject obj) {
        // 金币不足
        if (Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_GOLD) < QuestManager.Instance().GetFinishRandQuestMoney()) {
            OpenPayUI(EItemType.IT_MONEY_GOLD, QuestManager.Instance().GetFinishRandQuestMoney());
            return;
        } 

        // 向服务器发送请求
        if (Master.Instance().GetQuestProgress().FinishQuest(QmuestID) == true) {
            // 扣金钱
            Master.Instance().UpdateItemCount(EItemType.IT_MONEY_GOLD, -QuestManager.Instance().GetFinishRandQuestMoney());
            // 埋点
            StatisticManager.Instance().ReportEvent_items(EItemType.IT_MONEY_GOLD, -QuestManager.Instance().GetFinishRandQuestMoney(), EStatGetWay.FinishQuestWithGold);

            // 领取奖励
            Master.Instance().GetQuestProgress().ReceiveReward(QmuestID, mBmain, 4, mUIPos);
            // 更新界面
            Master.Instance().OnQuestFlush();
        }
    }
    void OpenPayUI(EItemType priceType, int nPrice) {
        PayMgr.Instance().OpenPayUI();
    }

    void DialogButtonOnClickEventHandler(DialogResult dialogResult, GameObject obj) {
        if (dialogResult == DialogResult.OK) {
            PayMgr.Instance().OpenPayUI();
        }
    }
    #endregion

    #region mono
    void OnDestroy() {
        if (mInit == true) {
            UIEventListener.Get(mGetRewardButton).onClick -= OnButtonReceive;
            UIEventListener.Get(mMoneyFinishButton).onClick -= OnFinishRandQuest;            
        }
    }
    #endregion
    public void InitMem()
    {
        // The paths are resolved under this row's own transform.
        Utility.InitComponent<UILabel>("QuestText", transform, ref mDes);
        Utility.InitComponent<UILabel>("ProgressText/Label", transform, ref mFinishNumber);
        Utility.InitComponent<UILabel>("AwardText/Label", transform, ref mRewardNumber);
        Utility.InitComponent<UISprite>("AwardText/Icon", transform, ref mRewardIcon);

        Utility.InitGameObject("GetAwardButton", transform, ref mGetRewardButton);
        Utility.InitGameObject("CannotGetAwardButton", transform, ref mGetRewardButtonGrey);

        Utility.InitGameObject("DirectCompleteButton", transform, ref mMoneyFinishButton);
        Utility.InitComponent<UILabel>("DirectCompleteButton/Sprite/Label", transform, ref mMoneyFinishDes);

        UIEventListener.Get(mGetRewardButton).onClick += OnButtonReceive;
        UIEventListener.Get(mMoneyFinishButton).onClick += OnFinishRandQuest;

        mInit = true;
    }
}
