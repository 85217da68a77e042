using UnityEngine;
using System.Collections.Generic;
using Loader;


public delegate void UnLockFlushUIEventHandle();
public class PlatformIOManager : MonoBehaviour
{
    GameObject m_IOobject;
    public enum PlatformType
    {
        PLATFORM_WIN = 1,
        PLATFORM_ANDROID = 2,
        PLATFORM_IOS = 3,
    }

    static PlatformIOManager m_Instance = null;
    public static PlatformIOManager Instance()
    {
        if (m_Instance == null)
        {
            m_Instance = CreateInstance();
        }
        return m_Instance;
    }



    private static PlatformIOManager CreateInstance()
    {
        GameObject obj = GameObject.Find("IOManager");
        if (obj == null)
        {
            obj = new GameObject("IOManager");
            DontDestroyOnLoad(obj);
        }

        PlatformIOManager instance = obj.GetComponent<PlatformIOManager>();
        if (instance == null)
        {
            instance = obj.AddComponent<PlatformIOManager>();
        }

        if (instance == null)
        {
            Debug.LogError("add PlatformIOManager fail");
            return null;
        }
        return instance;
    }

    private bool m_isEscing = false;  //防止返回键被按十几次
    private bool m_isQuit = false;
    public bool m_isShowMsgBox = false;
    private float m_passTIme = 0f;  

    public event UnLockFlushUIEventHandle OnUnlockFlushEvent;
    /// <summary>
    /// OnEscResult - 退出Dialog的返回值
    /// </summary>
    /// <param name="dialogResult"></param>DialogResult.OK为退出
    /// <param name="obj"></param>放置按钮的对象
    void OnEscResult(DialogResult dialogResult, GameObject obj)
    {
        Debug.Log("rrrrrrrrr");
        if (dialogResult == DialogResult.OK)
        {
            Debug.Log("玩家主动退出游戏");
            m_isQuit = true;
            StatisticManager.Instance().ReportGameEvent_OnGameLogout();
            Application.Quit();
        }
        m_isShowMsgBox = false;
    }

    public string OnAndroidXGToken()
    {
        string tokenstr =string.Empty;

        Debug.Log(string.Format("RequestNewToken-----------------3"));
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        Debug.Log(string.Format("RequestNewToken-----------------4"));
        AndroidJavaObject _androidObj = jc.GetStatic<AndroidJavaObject>("currentActivity");
        Debug.Log(string.Format("RequestNewToken-----------------5"));
        tokenstr = _androidObj.Call<string>("GetToken");
        Debug.Log(string.Format("token = " + tokenstr));
        return tokenstr;
    }


    public string OnIOSXGToken()
    {
        string tokenstr = string.Empty;
        
        return tokenstr;
    }

    //获取推送TOKEN并发送给服务器,有请求返回协议，有返回协议生成新token
    public void SendPushTokenToServer()
    {
        Debug.Log("SendPushTokenToServer 11111111111");
        string strToken = string.Empty;
        PlatformType pType = PlatformType.PLATFORM_WIN;

        strToken = OnAndroidXGToken();
        pType = PlatformType.PLATFORM_ANDROID;
        Debug.Log("SendPushTokenToServer token = " + strToken);
        if (strToken != null && pType != PlatformType.PLATFORM_WIN)
        {
            Debug.Log("SendPushTokenToServer 2222222222222");
            SocketMessageSendCenter.SendCS_PUSH_TOKEN(strToken, (byte)pType);
        }
    }

    /// <summary>
    /// 充值赠送内容处理
    /// </summary>
    /// <param name="data"></param>
    public void AddPayGiveInfo(PayInfo_Ex data)
    {
        //通过充值增加金币
        int totalGold = data.nGold.Value + data.nGold_add.Value; 
        int totalDiamond = data.nDiamond.Value + data.nDiamond_add.Value;
        Master.Instance().UpdateItemCount(EItemType.IT_MONEY_GOLD, totalGold);
        StatisticManager.Instance().ReportEvent_items(EItemType.IT_MONEY_GOLD, totalGold, EStatGetWay.BuyGoldDiamondUseRMB);
        Master.Instance().UpdateItemCount(EItemType.IT_MONEY_DIAMOND, totalDiamond);
        StatisticManager.Instance().ReportEvent_items(EItemType.IT_MONEY_DIAMOND, totalDiamond, EStatGetWay.BuyGoldDiamondUseRMB);
        //通过充值赠送美女
        if (data.iGiveRole.Value != 0)
        {
            List<int> roleAllList = Master.Instance().GetAllRoleIDList();
            for (int i = 0; i < roleAllList.Count; i++)
            {
                Master.Instance().GetRoleList().UnLockRole(roleAllList[i]);
            }
            if (OnUnlockFlushEvent != null)
                OnUnlockFlushEvent.Invoke();
        } 
        #region 记录渠道充值统计
        StaticPayGoods(data);
        #endregion
    }

    ////记录渠道充值统计
    void StaticPayGoods(PayInfo_Ex node)
    {  
       
        if (node.nID == 1)
        {
            StatisticManager.Instance().ReportEvent_pay(node.nRMBPrice.Value, SMS_PAY_TYPE.DIAMOND20);
        }
        else if (node.nID == 2)
        {
            StatisticManager.Instance().ReportEvent_pay(node.nRMBPrice.Value, SMS_PAY_TYPE.DIAMOND70);
        }
        else if (node.nID == 3)
        {
            StatisticManager.Instance().ReportEvent_pay(node.nRMBPrice.Value, SMS_PAY_TYPE.DIAMOND140);
        }
        else if (node.nID == 4)
        {
            StatisticManager.Instance().ReportEvent_pay(node.nRMBPrice.Value, SMS_PAY_TYPE.DIAMOND50GOLD5000);
        }
        else if (node.nID == 5)
        {
            StatisticManager.Instance().ReportEvent_pay(node.nRMBPrice.Value, SMS_PAY_TYPE.GOLD5000);
        }
    }

    public void ShowExitUI()
    {
        if (m_isShowMsgBox) return;
        m_isShowMsgBox = true;
        MessageBox.Instance().Show("是否退出游戏", OnEscResult, MessageBoxType.MESSAGE_BOX_TWO);
    }

    void Update()
    {

        if (m_isQuit) return;
        if (m_isEscing)
        {
            m_passTIme += Time.deltaTime;
            if (m_passTIme >= 0.5)
            {
                m_passTIme = 0f;
                m_isEscing = false;
            }
        }
        else if (Input.GetKey(KeyCode.Escape))
        {
            m_isEscing = true;
            Debug.Log("返回键被点击");
            if (m_isShowMsgBox)
            {
                MessageBox.Instance().DelTop();
                m_isShowMsgBox = false;
                return;
            }
            GameObject gameObj = GameObject.Find("Game");
            if (gameObj != null)
            {
                Game play = gameObj.GetComponent<Game>();
                if (play!=null)
                    play.OnEscClick();
            }
            else
                ShowExitUI();
        }
    }

    public void OnBuyGoods(string goodsName, int number, int goodsID)
    {
        Debug.Log("PlatformIOManager -> OnBuyGoods is run");
        BillingSDK.Pay(goodsName, AppPayCallBack);
    }
    //*******************************************
    public void InitAppStoreSDK()
    {
        Debug.Log("InitAppStoreSDK");
    }
    public void ReleaseAppStoreSDK()
    {
        Debug.Log("ReleaseAppStoreSDK");
    }
    public void OnBuyStoreShop(string goodsName, int number)
    {
    }
    //******************************************
    public void AppPayCallBack(string productID)
    {
        PayMgr.Instance().EndPay();
        if (string.Empty == productID)
        {
            return;
        }

        List<PayInfo_Ex> lst = PayMgr.Instance().GetPayInfo();
        for (int i = 0; i < lst.Count; i++)
        {
            PayInfo_Ex info_Ex = lst[i];
            if (productID != info_Ex.shopGoodsName)
            {
                continue;
            }
            AddPayGiveInfo(info_Ex);
            return;
        }

        Debug.LogError(string.Format("productid={0} can not find", productID));
    }
    /***********以下为小米支付部分*******/
   
    public void StartXiaoMiPay(string goodName, int goodsID)
    {
        Debug.Log("PlatformIOManager -> StartXiaoMiPay is run");
#if UNITY_ANDROID
        Debug.LogError("call android xiaomi pay interface but there is not this platform");
#endif
    }
    /// <summary>
    /// 小米支付返回结果
    /// </summary>
    /// <param name="jsonstr">成功（200）或失败（200以外）时的返回数据（JSONString）</param>
    public void XiaoMiPayResult(string jsonstr)
    {
        Debug.Log("XiaoMiPayResult is run");
#if UNITY_ANDROID
        Debug.LogError("call android xiaomi pay interface but there is not this platform");
#endif
    	// 结束支付，清除界面上的转圈
	    PayMgr.Instance().EndPay();
    }
}
