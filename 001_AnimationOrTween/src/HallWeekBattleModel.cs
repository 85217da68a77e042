/*
 * Runs the hall button that opens the biweekly battle screens. OnClick allows one click per
 * second, then OpenWeekBattleModel checks the hall and picks a path. If the stored last rank earns
 * a reward, it loads the award UI. Otherwise it sends a week-battle info request, shows a wait UI
 * and turns off finger swipes. The send and receive callbacks each handle one reply per request,
 * and a successful reply loads the weekly battle UI. Start sets the reward-tip sprite from the
 * stored rank, or asks the server for reward data; OnDestroy removes the callbacks for both
 * requests.
 */
using UnityEngine;
using System.Collections;
using System.Net.Sockets;

public class HallWeekBattleModel : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before clicks. OpenWeekBattleModel returns at once while it is null, and it
    /// is passed to WeeklyBattleUI.InitData.
    /// </summary>
    public HallUI mHallui;
    /// <summary>
    /// Found in Start under the child "Sprite"; it is the reward-tip object that HideRewardTips and
    /// ShowRewardTips toggle.
    /// </summary>
    private GameObject mSprite;
    private UILabel mULAwardNm;

    /// <summary>
    /// 发送回调是否被调用
    /// </summary>
    private bool mSendCallBackTag;

    /// <summary>
    /// 接收回调是否被调用
    /// </summary>
    private bool mReceiveCallBackTag;

    /// <summary>
    /// Click lock. OnClick clears it, and DelayedCanClick sets it again one second later.
    /// </summary>
    private bool mIsCanClick = true;

    /// <summary>
    /// WaitForSeconds counts scaled game time, so the lock lasts one second at Time.timeScale 1 and
    /// two seconds at 0.5.
    /// </summary>
    private IEnumerator DelayedCanClick()
    {
        mIsCanClick = false;
        yield return new WaitForSeconds(1.0f);
        mIsCanClick = true;
    }

    /// <summary>
    /// Deactivating the GameObject stops its coroutines, so a pending DelayedCanClick could leave
    /// the lock cleared for good; re-enabling lifts it.
    /// </summary>
    private void OnEnable()
    {
        mIsCanClick = true;
    }

    void OnClick()
    {
        if (!mIsCanClick)
        {
            Debug.Log(string.Format("-----Can not Click"));
            return;
        }
        mIsCanClick = false;
        // StopCoroutine by name only stops coroutines started by the same name, so both calls use
        // the string form to keep a single timer running.
        StopCoroutine("DelayedCanClick");
        StartCoroutine("DelayedCanClick");

        OpenWeekBattleModel();
    }

    /// <summary>
    /// 打开双周赛挑战赛界面
    /// </summary>
    private void OpenWeekBattleModel()
    {
        if (mHallui == null)
        {
            return;
        }

        if (!mHallui.CanJoinGame())
        {
            return;
        }

        // A rewardable last rank goes straight to the award screen and skips the server request.
        if (WeekBattleMgr.Instance().IsWeekBattleWorldRankReward(Master.Instance().GetPerpetualQuality().LastWeekBattleRank))
        {
            StopCoroutine("DelayShowWeeklyBattleGetAwardUI");
            StartCoroutine("DelayShowWeeklyBattleGetAwardUI");
        }
        else
        {
            AskWeekBattleInfo();
        }
    }

    /// <summary>
    /// The prefab is used only after the async load finishes; a missing object or component is
    /// skipped without error.
    /// </summary>
    private IEnumerator DelayShowWeeklyBattleUI()
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("WeeklyBattleUI"));

        GameObject weekui = LoadAssetManager.Instance().GetGameObj("WeeklyBattleUI");
        if (weekui != null)
        {
            WeeklyBattleUI model = weekui.GetComponent<WeeklyBattleUI>();
            if (null != model)
            {
                model.InitData(mHallui);
            }

            weekui.transform.position = new Vector3(0.0f, 10.0f, 0.0f);
        }
    }

    private IEnumerator DelayShowWeeklyBattleGetAwardUI()
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("WeeklyBattleGetAward"));

        GameObject awardui = LoadAssetManager.Instance().GetGameObj("WeeklyBattleGetAward");
        if (awardui != null)
        {
            WeeklyBattleGetAwardUI model = awardui.GetComponent<WeeklyBattleGetAwardUI>();
            if (model != null)
            {
                model.InitData(this);
            }

            awardui.transform.position = new Vector3(0.0f, 10.0f, 0.0f);
        }
    }

    public void HideRewardTips()
    {
        if (mSprite != null)
        {
            mSprite.SetActive(false);
        }
    }

    public void ShowRewardTips()
    {
        mSprite.SetActive(true);
        mULAwardNm.text = "1";
    }

    public void AskWeekBattleInfo()
    {
        //---向服务器发送双周赛信息请求
        SocketMessageSendCenter.SendCS_SC_WEEKBATTLE_INFO(new System.EventHandler<SendCallBackEventArgs>(SendCallBack_CS_SC_WEEKBATTLE_INFO),
            new System.EventHandler<ReceiveCallBackEventArgs>(ReceiveCallBack_CS_SC_WEEKBATTLE_INFO));

        Debug.Log(string.Format("-----Begin WeekBattleInfo [{0}]", Time.time));
        // The flags are reset per request so that each callback runs once; any later call for the
        // same request is logged and ignored.
        mSendCallBackTag = false;
        mReceiveCallBackTag = false;
        // The wait UI and the swipe block stay on until a callback clears them.
        ShowWaitUI.Instance().ShowUI(true);

        ISListenerFingerSwipe(false);
    }

    private void ISListenerFingerSwipe(bool bListener)
    {
        HallUI.ISListenerFingerSwipe(bListener);
    }

    private void SendCallBack_CS_SC_WEEKBATTLE_INFO(object sender, SendCallBackEventArgs e)
    {
        if (mSendCallBackTag)
        {
            Debug.LogError(string.Format("SendCallBack_CS_SC_WEEKBATTLE_INFO Repeated CallBack!"));
            return;
        }

        if (mSendCallBackTag == false)
        {
            mSendCallBackTag = true;
        }
        ISListenerFingerSwipe(true);

        // On a send failure a message box appears, and its button handler turns swipes back on.
        if (e.SocketError != SocketError.Success)
        {
            ISListenerFingerSwipe(false);
            MessageBox.Instance().Show(StringManager.Instance().GetStringData(9), MessageBoxBtnOnClickEventHandler);
            ShowWaitUI.Instance().ShowUI(false);
        }
        else
        {
            ShowWaitUI.Instance().ShowUI(true);
            ISListenerFingerSwipe(false);
        }
    }

    private void ReceiveCallBack_CS_SC_WEEKBATTLE_INFO(object sender, ReceiveCallBackEventArgs e)
    {
        //---等服务器返回后
        Debug.Log(string.Format("-----End WeekBattleInfo [{0}] Reason[{1}]", Time.time, e.SocketError));

        if (mReceiveCallBackTag)
        {
            Debug.LogError(string.Format("ReceiveCallBack_CS_SC_WEEKBATTLE_INFO Repeated CallBack!"));
            return;
        }

        if (mReceiveCallBackTag == false)
        {
            mReceiveCallBackTag = true;
        }
        // The wait UI is hidden first, whatever the result.
        ShowWaitUI.Instance().ShowUI(false);

        if (e.SocketError != SocketError.Success)
        {
            MessageBox.Instance().Show(StringManager.Instance().GetStringData(9), MessageBoxBtnOnClickEventHandler);
        }
        else
        {
            ISListenerFingerSwipe(false);
            StopCoroutine("DelayShowWeeklyBattleUI");
            StartCoroutine("DelayShowWeeklyBattleUI");
        }
    }

    private void MessageBoxBtnOnClickEventHandler(DialogResult dialogResult, GameObject obj)
    {
        ISListenerFingerSwipe(true);
    }

    private void SendCallBack_WeekBattleReward(object sender, SendCallBackEventArgs e)
    {
        if (e.SocketError != SocketError.Success)
        {
            HideRewardTips();
        }
        else
        {
        }
    }

    private void ReceiveCallBack_WeekBattleReward(object sender, ReceiveCallBackEventArgs e)
    {
        if (e.SocketError == SocketError.Success)
        {
            // present checks the locally stored rank and lastr checks the rank held by
            // WeekBattleMgr. When lastr is true, the manager's rank is copied into local storage.
            // When only present is true, the stored rank is kept. In both cases the tip is shown.
            bool present = WeekBattleMgr.Instance().IsWeekBattleWorldRankReward(Master.Instance().GetPerpetualQuality().LastWeekBattleRank);
            bool lastr = WeekBattleMgr.Instance().IsWeekBattleWorldRankReward(WeekBattleMgr.Instance().LastWeekBattleRank);
            if (present || lastr)
            {
                if (present == true && lastr == true)
                {
                    Master.Instance().GetPerpetualQuality().LastWeekBattleRank = WeekBattleMgr.Instance().LastWeekBattleRank;
                }
                if (present == false && lastr == true)
                {
                    //---更新玩家本身宠双周赛排名
                    Master.Instance().GetPerpetualQuality().LastWeekBattleRank = WeekBattleMgr.Instance().LastWeekBattleRank;
                }
                ShowRewardTips();
            }
            else
            {
                HideRewardTips();
            }
        }
    }

    void Start()
    {
        // Child lookups must succeed before HideRewardTips and ShowRewardTips are used.
        // ShowRewardTips does not check for null.
        Utility.InitGameObject("Sprite", transform, ref mSprite);
        Utility.InitComponent<UILabel>("Sprite/Label", transform, ref mULAwardNm);
        if (mHallui == null || null == mSprite || null == mULAwardNm)
        {
            Debug.LogError(string.Format("-----HallWeekBattleModel InitData fail, HallUI is null!"));
        }

        HideRewardTips();

        // If the stored rank already earns a reward, no reward request is sent.
        if (WeekBattleMgr.Instance().IsWeekBattleWorldRankReward(Master.Instance().GetPerpetualQuality().LastWeekBattleRank))
        {
            ShowRewardTips();
        }
        else
        {
            SocketMessageSendCenter.SendCS_SC_WEEKBATTLE_REWARD(new System.EventHandler<SendCallBackEventArgs>(SendCallBack_WeekBattleReward),
            new System.EventHandler<ReceiveCallBackEventArgs>(ReceiveCallBack_WeekBattleReward));
        }
    }

    void OnDestroy()
    {
        // Removes the callbacks registered for both requests when this component is destroyed.
        SocketMessageSendCenter.UnregisterCallBack_CS_SC_WEEKBATTLE_REWARD();
        SocketMessageSendCenter.UnregisterCallBack_CS_SC_WEEKBATTLE_INFO();
    }
}
