/*
 * A singleton component, created through KernelManager, that copies pay tiers from the PayDatabase
 * asset into a lookup list on Start. It also opens the pay UI, forwards SMS billing results to
 * event subscribers and keeps store purchases from overlapping. StartPay sets a paying flag that
 * blocks further calls until EndPay clears it or Update times it out after five seconds. SDK
 * preparation and config loading are tracked by separate flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PayMgr : MonoBehaviour
{
	private static PayMgr s_Instance;
	private GameObject mPayObject;
	private bool m_bIsPrepared = false;

	private bool m_bIsInitialized = false;

	private List<PayInfo_Ex> mPayInfoList = new List<PayInfo_Ex>();
	private bool mIsPaying = false;
	private float mPayPassTime = 0f;
	private string mAppUrl = "https://buy.itunes.apple.com/verifyReceipt";//正式站验证
	private string mSanBoxAppUrl = "https://sandbox.itunes.apple.com/verifyReceipt";//测试站验证
	private bool mBSanbox = true;
	public PayMgr()
	{
	}

	/// <summary>
	/// The first call creates the component through KernelManager and caches it, and later calls
	/// return the same instance.
	/// </summary>
	public static PayMgr Instance()
	{
		if (s_Instance == null)
		{
			s_Instance = KernelManager.Instance().AddKernel<PayMgr>();
		}
		return s_Instance;
	}

	/// <summary>
	/// Reports the SDK preparation flag set by InitPaySDKOnce, not whether the pay config has
	/// loaded; IsInitialized reports that.
	/// </summary>
	public bool GetIsInitialized()
	{
		return m_bIsPrepared;
	}

	public event SMSPayMessage<SMSPayResult> SMSPayMessageEvent;

	//----------------------------------------
	//通知支付结果
	public void NoticeShortLendPayResult(SMSPayResult result)
	{
		// With no subscribers the event is null, and invoking it would throw.
		if (SMSPayMessageEvent != null)
		{
			SMSPayMessageEvent(result);
		}
	}

	/// <summary>
	///  初始化支付SDK 只调用一次
	/// </summary>
	public int InitPaySDKOnce()
	{
		// Returns 0 without re-running InitSDK once a call has succeeded; a nonzero result leaves
		// the flag false, so a later call tries again.
		if (m_bIsPrepared)
		{
			return 0;
		}
		int nRet = InitSDK();
		if (nRet == 0)
		{
			m_bIsPrepared = true;
		}
		return nRet;
	}

	private int InitSDK()
	{
		return 0;
	}
	public List<PayInfo_Ex> GetPayInfo()
	{
		return mPayInfoList;
	}
	/// <summary>
	/// Linear search by nID that returns null when nothing matches and the first entry when IDs
	/// repeat.
	/// </summary>
	public PayInfo_Ex GetPayInfoNode(int id)
	{
		return mPayInfoList.Find(
			delegate(PayInfo_Ex a)
			{
				return a.nID == id;
			});
	}

	public void OpenPayUI()
	{
		StartCoroutine(CreareGamePayUI());
	}

	/// <summary>
	/// 是否开启短代支付SDK
	/// </summary>
	public void OpenSMSPay(SMS_PAY_TYPE payType)
	{
		Debug.Log(string.Format("开启短贷支付SDK Rmb Type[{0}]", payType));
		// The billing callback's bool maps true to SHORTLEND_OK and false to SHORTLEND_FAIL before
		// it reaches subscribers.
		BillingSDK.PaySMS((int)payType, paid => NoticeShortLendPayResult(paid ? SMSPayResult.SHORTLEND_OK : SMSPayResult.SHORTLEND_FAIL));
	}

	IEnumerator CreareGamePayUI()
	{
		// Waits for the asynchronous load to finish before fetching the object; if it is missing,
		// nothing is shown.
		yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("PayUI"));
		GameObject payUI = LoadAssetManager.Instance().GetGameObj("PayUI");
		Debug.Log("-----CreareGamePayUI_1-----");
		if (payUI != null)
		{
			Debug.Log("-----CreareGamePayUI_2-----");
			payUI.transform.position = new Vector3(0f, 100f, 0f);
			PayUIModel model = payUI.GetComponent<PayUIModel>();
			if (model != null)
			{
				Debug.Log("-----CreareGamePayUI_3-----");
				model.OnInitUI();
			}
		}
	}
	///<summary>
	///是否初始化了支付配置
	///</summary>
	public bool IsInitialized()
	{
		return m_bIsInitialized;
	}

	///<summary>
	///初始化充值配置
	///</summary>
	private void Start()
	{
		if (!m_bIsInitialized)
		{
			//加载数据库
			PayDatabase database = LoadAssetManager.Instance().GetDataBaseObj("PayDatabase") as PayDatabase;
			if (null == database)
			{
				Debug.LogError("pay null");
			}
			LoadPayConfig(database);
			// The asset is released right after copying, so later code must read mPayInfoList, not
			// the asset.
			LoadAssetManager.Instance().ReleaseDBObj("PayDatabase");
		}
	}

	private void LoadPayConfig(PayDatabase database)
	{
		//清空列表
		mPayInfoList.Clear();
		//加载Pay配置
		List<PayInfo> infoArr = null;
		// The Android platform list wins. payInfo is used only when that list is null, not when it
		// is empty, and payInfo_Appstore is not read here.
		infoArr = database.payAndroidPlatformInfo;
		if (infoArr == null)
		{
			infoArr = database.payInfo;
		}
		if (infoArr.Count > 0)
		{
			for (int i = 0; i < infoArr.Count; ++i)
			{
				PayInfo info = infoArr[i];
				PayInfo_Ex newInfo = new PayInfo_Ex();
				newInfo.iGiveRole.Value = info.iGiveRole;
				newInfo.nDiamond.Value = info.nDiamond;
				newInfo.nDiamond_add.Value = info.nDiamond_add;
				newInfo.nGold.Value = info.nGold;
				newInfo.nGold_add.Value = info.nGold_add;
				newInfo.nRMBPrice.Value = info.nRMBPrice;
				newInfo.sRebate = info.sRebate;
				newInfo.shopGoodsName = info.shopGoodsName;
				newInfo.nID = info.nID;
				mPayInfoList.Add(newInfo);
			}
		}
		// Set even when the chosen list is empty, so IsInitialized can be true with no tiers.
		m_bIsInitialized = true;	//充值配置初始化完成
	}

	public void StartPay(string goodsName, int number, int goodsID)
	{
		Debug.Log("StartPay is run");

		// A request made while a purchase is pending is dropped, and the caller gets no signal.
		if (mIsPaying)
		{
			return;
		}
		Debug.Log("StartPay is begin pay");

		mIsPaying = true;
		PlatformIOManager.Instance().OnBuyGoods(goodsName, 1, goodsID);
	}

	/// <summary>
	/// Also resets the timer, so the next purchase gets a full five seconds.
	/// </summary>
	public void EndPay()
	{
		mIsPaying = false;
		mPayPassTime = 0f;
	}

	void Update()
	{
		if (mIsPaying)
		{
			mPayPassTime += Time.deltaTime;
			// Accumulated frame time ends the guard after 5 seconds, about 300 frames at 60 fps,
			// letting StartPay run again even if no result has arrived.
			if (mPayPassTime >= 5f)//超时结束支付
			{
				EndPay();
			}
		}
	}

	public delegate void SMSPayMessage<T>(T v);  //声明一个delegate

}
