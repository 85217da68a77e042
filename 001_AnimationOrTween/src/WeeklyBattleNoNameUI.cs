/*
 * Popup that asks the player for a name and sends it to the server. OnBtnOK checks the text
 * locally and, if it passes, sends a rename request and shows a wait indicator. The reply handler
 * reads a result byte; on success it counts the rename in memory and in the local database, then
 * closes the popup. All feedback goes through one error label, which ShowErrTips shows for two
 * seconds.
 */
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeeklyBattleNoNameUI : MonoBehaviour
{
	private GameObject mBtnOk;
    private UIButton mUBBtnOK;
    private GameObject mErrTips;
    private UILabel mULErrTips;
    private UIInput mUIInput;

    private HallUI mHallUI = null;

    void OnBtnOK(GameObject obj)
    {
        string strName = mUIInput.value;
        // Names must be 1 to 6 characters: an empty text or a 7-character name shows message 12.
        if (strName.Equals(string.Empty) ||
            strName.Equals(null) ||
            strName.Length >= 7 ||
            strName.Length < 1)
        {
            ShowErrTips(StringManager.Instance().GetStringData(12));
            return;
        }
		// Spaces, newlines and words flagged by WeekBattleMgr all show message 13 and stop before
		// any request is sent.
		if (strName.Contains(" ") || strName.Contains("\n"))
        {
            ShowErrTips(StringManager.Instance().GetStringData(13));
            return;
        }
        if (WeekBattleMgr.Instance().HasForbiddenWord(mUIInput.value))
        {
            ShowErrTips(StringManager.Instance().GetStringData(13));
            return;
        }

        SocketMessageSendCenter.SendCS_SC_RENAME(mUIInput.value, SendCallBack_SendCS_SC_RENAME, ReceiveCallBack_SendCS_SC_RENAME);
        ShowWaitUI.Instance().ShowUI(true);
    }

    void SendCallBack_SendCS_SC_RENAME(object sender, SendCallBackEventArgs e)
    {
          
        ShowWaitUI.Instance().ShowUI(false);

		if (e.SocketError != SocketError.Success)
        {
            //time out
            ShowErrTips(StringManager.Instance().GetStringData(14));
            return;
        }
        else
        { 
            // The send went out, so the indicator is shown again until the reply arrives.
            ShowWaitUI.Instance().ShowUI(true);
        }
    }

    void ReceiveCallBack_SendCS_SC_RENAME(object sender, ReceiveCallBackEventArgs e)
    {
        ShowWaitUI.Instance().ShowUI(false);

		if (e.SocketError != SocketError.Success)
        {
            //time out
            ShowErrTips(StringManager.Instance().GetStringData(14));
            return;
        }
        else
        {
            if (e.ReceiveResult != null)
            {
                // The reply result is unboxed as a byte; a value other than 0, 1 or 2 leaves the
                // popup unchanged with no message.
                byte bResult = (byte)e.ReceiveResult;
                if (bResult == 0)
                {
                    // 命名成功
                    ShowErrTips(StringManager.Instance().GetStringData(15));
                    mUBBtnOK.isEnabled = false;

                    // The rename count is raised in memory and written to the local database under
                    // RenameCount, so both stay in step.
                    Master.Instance().GetPerpetualQuality().iRenameCount++;
                    LocalDataBaseHandle.HandleMasterItem("RenameCount", Master.Instance().GetPerpetualQuality().iRenameCount.ToString());
                    Destroy(this.gameObject);
                }
                else if (bResult == 1)
                {
                    // 名字已经存在
                    ShowErrTips(StringManager.Instance().GetStringData(11));
                }
                else if (bResult == 2)
                {
                    // 名字含有敏感词汇
                    ShowErrTips(StringManager.Instance().GetStringData(12));
                }
            } 
        }
    }

    void ShowErrTips(string strMessage)
    {
        mULErrTips.text = strMessage;

        // Stopping the running coroutine first restarts the two-second timer. A new message
        // therefore gets its full time instead of being hidden early by an older one.
        StopCoroutine("DelayShowErrTips");
        StartCoroutine("DelayShowErrTips");
    }

    IEnumerator DelayShowErrTips()
    {
        mErrTips.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        mErrTips.SetActive(false);
    }
    // Use this for initialization
    void Start()
    {
        Utility.InitGameObject("Camera/Panel/OkButton", this.transform, ref mBtnOk);
        Utility.InitComponent<UIButton>("Camera/Panel/OkButton", this.transform, ref mUBBtnOK);

        Utility.InitGameObject("Camera/Panel/Error", this.transform, ref mErrTips);
        Utility.InitComponent<UILabel>("Camera/Panel/Error", this.transform, ref mULErrTips);
        Utility.InitComponent<UIInput>("Camera/Panel/UIInput", this.transform, ref mUIInput);

        // If a widget is missing, OK is never wired and the popup cannot submit.
        if (null == mBtnOk || null == mErrTips || null == mUIInput || null == mULErrTips || null == mUBBtnOK)
        {
            Debug.LogError(string.Format("-----WeeklyBattleNoNameUI Init Data fail, obj is null!"));
            return;
        }

        UIEventListener.Get(mBtnOk).onClick += OnBtnOK;
    }

    void OnDestroy()
    {
        SocketMessageSendCenter.UnregisterCallBack_CS_SC_RENAME();
    }
}
