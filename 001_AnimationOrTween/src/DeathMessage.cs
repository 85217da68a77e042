/*
 * Runs the death window: it finds its buttons and labels by child path, fills in diamonds, revive
 * price, score and rank, and wires four click handlers. Each handler is ignored while a two-second
 * click lock is on, and each starts that lock itself. Play again and close both hand off to the UI
 * manager's game report and destroy the window. Revive spends diamonds and asks the action
 * controller to relive, or falls through to the diamond-buy step, and upgrade loads and shows the
 * upgrade UI. Update keeps the diamond label in step with the package.
 */
using UnityEngine;
using System.Collections;

public class DeathMessage : MonoBehaviour
{
	// 游戏窗口相关控件
    private GameObject mBtnPlayAgain = null;
    private GameObject mBtnClose = null;
    private GameObject mBtnRebone = null;
    private GameObject mBtnUpgrade = null;
    private UILabel mULScore = null;
    private UILabel mULDiamond = null;
    private UILabel mULPercent = null;
    private UILabel mULPrice = null;

    private GameSceneUIMgr mUIMgr = null;
    private Master mMaster = null;
    private ActionController mActionCon = null;

    private string mstrScoreDesc = string.Empty;

    private bool mbCanClick = true;

    /// <summary>
    /// OpenGameReportUI calls the UI manager stored here. If no master-tagged object exists,
    /// mActionCon stays null and a revive skips the Relive call.
    /// </summary>
    public void InitData(Game model, GameSceneUIMgr uimgr)
    {
        mUIMgr = uimgr;

        GameObject master = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
        if (master != null)
        {
            mActionCon = master.GetComponent<ActionController>();
        }
    }

    // DeathWindow, 2秒之后，按钮再能点击
    private IEnumerator DelayShowAllBtnCanClick()
    {
        mbCanClick = false;

        yield return new WaitForSeconds(2);

        mbCanClick = true;
    }

    //play again
    void OnBtnPlayAgain(GameObject obj)
    {
        if (!mbCanClick)
        {
            return;
        }
        // The lock starts after the check, so a second click within two seconds returns at the
        // check above.
        StartCoroutine("DelayShowAllBtnCanClick");

        OpenGameReportUI();
    }

    //close
    void OnBtnClose(GameObject obj)
    {
        if (!mbCanClick)
        {
            return;
        }
        StartCoroutine("DelayShowAllBtnCanClick");

        OpenGameReportUI();
    }

    //reborn
    void OnBtnRebone(GameObject obj)
    {
        if (!mbCanClick)
        {
            return;
        }
        StartCoroutine("DelayShowAllBtnCanClick");
        
        // Example: with a cost of 3 and 5 diamonds, 3 are removed and 2 remain, the change is
        // reported as -3, the player relives and the window is destroyed. With 2 diamonds, the buy
        // step runs instead.
        int iConsDiamond = mMaster.GetCommonAttribute().iReviveCost;

        if (mMaster.GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND) >= iConsDiamond)
        {
            mMaster.GetPackage().UpdateItemCount(EItemType.IT_MONEY_DIAMOND, -1 * iConsDiamond);
            StatisticManager.Instance().ReportEvent_items(EItemType.IT_MONEY_DIAMOND, -1 * iConsDiamond, EStatGetWay.Relive);
 
            if (null != mActionCon)
            {
                mActionCon.Relive((int)EReviveType.eRT_Diamond);
            }

            Destroy(gameObject);
            return;
        }

        // 打开购买砖石的界面
        OpenDiamondBuyUI();
    }

    private void OpenDiamondBuyUI()
    {
        Debug.Log(string.Format("-----Open Diamond Exchange UI"));
    }

    //upgrate
    void OnBtnUpgrade(GameObject obj)
    {
        if (!mbCanClick)
        {
            return;
        }
        StartCoroutine("DelayShowAllBtnCanClick");

        StartCoroutine("DelayOpenUpgradeUI");

    }

    IEnumerator DelayOpenUpgradeUI()
    {
        // Yielding on the nested load coroutine waits for the asset to finish loading before
        // GetGameObj is asked for it by the same key.
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("CharUpgradeUI"));

        GameObject TCharUpgradeUI = LoadAssetManager.Instance().GetGameObj("CharUpgradeUI");
        if (TCharUpgradeUI != null)
        {
            CharUpgradeUI model = TCharUpgradeUI.GetComponent<CharUpgradeUI>();
            if (null != model)
            {
                model.InitData(null);
            }

            TCharUpgradeUI.transform.position = new Vector3(0, 20, -15);
        }
    }

    private void OpenGameReportUI()
    {
        if (mUIMgr != null)
        {
            mUIMgr.OpenGameReport();
        }

        // The window is destroyed even when no UI manager was given, so play again and close
        // always end the death screen.
        Destroy(gameObject);
    }

    private void UpdateDiamond(int nDiamond)
    {
        if (null == mULDiamond)
            return;
        mULDiamond.text = nDiamond.ToString();
    }

    private void UpdateScore(int nScore)
    {
        if (null != mULScore)
        {
            // The score label's original text, saved in Start, is the format string, so its {0}
            // placeholder receives the score.
            mULScore.text = string.Format(mstrScoreDesc, nScore);
        }
    }

    private void UpdateWorldRank(int nWorldRank)
    {
        if (null != mULPercent)
        {
            // The argument is divided by 100, so the value 10000 passed from Start shows as
            // "100%".
            mULPercent.text = string.Format("{0}%", nWorldRank / 100.0f);
        }
    }


    // Use this for initialization
    void Start()
    {
        Utility.InitGameObject("Camera/Panel/PlayAgain", transform, ref mBtnPlayAgain);
        Utility.InitGameObject("Camera/Panel/CloseButton", transform, ref mBtnClose);
        Utility.InitGameObject("Camera/Panel/RebornButton", transform, ref mBtnRebone);
        Utility.InitGameObject("Camera/Panel/UpgradeButton", transform, ref mBtnUpgrade);
        Utility.InitComponent<UILabel>("Camera/Panel/Sprite/Score", transform, ref mULScore);
        Utility.InitComponent<UILabel>("Camera/Panel/RMB/Label", transform, ref mULDiamond);
        Utility.InitComponent<UILabel>("Camera/Panel/Percent", transform, ref mULPercent);
        Utility.InitComponent<UILabel>("Camera/Panel/RebornButton/Price", transform, ref mULPrice);

        // If any child is missing the method stops here. No click handlers are hooked and mMaster
        // stays null, which also keeps Update from touching the diamond label.
        if (null == mBtnPlayAgain || null == mBtnClose 
            || null == mBtnRebone || null == mBtnUpgrade 
            || null == mULScore || null == mULDiamond 
            || null == mULPercent || null == mULPrice)
        {
            Debug.LogError(string.Format("-----DeathMessage init obj fail"));
            return;
        }

        // Keeps the label's design-time text as the score format and blanks the label until
        // UpdateScore fills it.
        mstrScoreDesc = mULScore.text;
        mULScore.text = string.Empty;

        UIEventListener.Get(mBtnPlayAgain).onClick += OnBtnPlayAgain;
        UIEventListener.Get(mBtnClose).onClick += OnBtnClose;
        UIEventListener.Get(mBtnRebone).onClick += OnBtnRebone;
        UIEventListener.Get(mBtnUpgrade).onClick += OnBtnUpgrade;

        mMaster = Master.Instance();

        UpdateDiamond(mMaster.GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND));
        UpdateWorldRank(10000);
        mULPrice.text = mMaster.GetCommonAttribute().iReviveCost.ToString();

        UpdateScore(Master.Instance().CurScore);
    }

    // Update is called once per frame
    void Update()
    {
        if (null != mMaster)
        {
            // Polled every frame, so diamonds spent or gained elsewhere show without any event.
            UpdateDiamond(mMaster.GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND));
        }
    }
}
