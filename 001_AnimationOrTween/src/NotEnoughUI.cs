/*
 * Shows a popup when there are not enough mount debris, offering to pay diamonds instead. The
 * caller sets the mount id, debris count and diamond cost through InitData before Start runs, and
 * Start then wires the buttons, fills the labels and icon, and reports entering the page. Each
 * button raises CloseNotEnoughUI and destroys the popup, except OK when the player holds too few
 * diamonds, which opens payment and leaves the popup open.
 */
using System;
using UnityEngine;

/// <summary>
/// Not enough debris ui.
/// </summary>
public class NotEnoughUI : MonoBehaviour 
{
	private GameObject m_ok;
	private GameObject m_close;
    private GameObject m_closeMountMainUI;
	private UILabel m_debrisLabel;
    private UILabel m_diamondlabel;
	public delegate void Delegate<T, K, J>(T t,K k, J j); 
	/// <summary>
	/// Arguments are (confirmed, mount id, diamond cost); confirmed is true only when OK is pressed
	/// with enough diamonds.
	/// </summary>
	public event Delegate<bool, int, int> CloseNotEnoughUI;
	
	private int m_id = 0;
	private int m_number = 0;
    private int m_needDiamondNum = 0;
	private UISprite m_DebrisIcon;
	private StatisticManager m_StatisticManager;
	
	/// <summary>
	/// Finds the child objects by path under this transform and returns false if any is missing, in
	/// which case no click handlers are attached.
	/// </summary>
	private bool Init()
	{
		Utility.InitGameObject("Camera/Panel/OkButton", transform, ref m_ok);
		Utility.InitGameObject("Camera/Panel/CloseButton", transform, ref m_close);
        Utility.InitGameObject("Camera/Panel/GoButton", transform, ref m_closeMountMainUI);
		Utility.InitComponent("Camera/Panel/Icon/Label", transform, ref m_debrisLabel);
		Utility.InitComponent("Camera/Panel/Icon", transform, ref m_DebrisIcon);
        Utility.InitComponent("Camera/Panel/OkButton/Sprite/Label", transform, ref m_diamondlabel);

		if (m_ok == null || m_close == null || m_debrisLabel == null  || m_DebrisIcon == null || m_closeMountMainUI == null || m_diamondlabel == null)
		{
			return false;
		}
		
		UIEventListener.Get(m_ok).onClick += OnOK;
		UIEventListener.Get(m_close).onClick += OnClose;
        UIEventListener.Get(m_closeMountMainUI).onClick += OnGoCollectDebris;

        return true;
	}

	void OnOK(GameObject obj)
	{
        // For example, holding 30 diamonds with a cost of 50 opens payment and raises false;
        // holding 50 raises true and closes.
        if (Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND) < m_needDiamondNum)
        {
            OpenPayUI(EItemType.IT_MONEY_DIAMOND, m_needDiamondNum);
            if (CloseNotEnoughUI != null)
            {
                CloseNotEnoughUI(false, m_id, m_needDiamondNum);
            }
        }
        else
        {
            if (CloseNotEnoughUI != null)
            {
                CloseNotEnoughUI(true, m_id, m_needDiamondNum);
            }

            gameObject.SetActive(false);
            Destroy(gameObject);
        }
	}

    /// <summary>
    /// 消耗型道具不足，提示购买
    /// </summary>
    private void OpenPayUI(EItemType priceType, int nPrice)
    {
        // Only the RMB price type just logs; any other type opens the pay UI, so the diamond call
        // from OnOK always opens it.
        if (priceType == EItemType.IT_MONEY_RMB)
        {
            Debug.Log(string.Format("碎片价格配置有误2"));
        }
        else
        {
            // 钻石价格充值
            PayMgr.Instance().OpenPayUI();
        }
    }

    private void DialogButtonOnClickEventHandler(DialogResult dialogResult, GameObject obj)
    {
        if (dialogResult == DialogResult.OK)
        {
            PayMgr.Instance().OpenPayUI();
        }
    }
	
	void OnClose(GameObject obj)
	{
		if(CloseNotEnoughUI != null)
		{
			CloseNotEnoughUI(false, m_id, 0);
		}
		else
		{
			Debug.LogError("CloseNotEnoughUI is null");
		}
		
		gameObject.SetActive(false);
		Destroy(gameObject);
	}
	
    void OnGoCollectDebris(GameObject obj)
    {
        if (CloseNotEnoughUI != null)
        {
            // Passes 0 as the id, unlike OnClose, which passes the stored id.
            CloseNotEnoughUI(false, 0, 0);
        }
        else
        {
            Debug.LogError("CloseNotEnoughUI is null");
        }

        gameObject.SetActive(false);
        Destroy(gameObject);
    }

	/// <summary>
	/// Must run before Start, because Start writes these values into the labels and looks up the
	/// template by id.
	/// </summary>
	public void InitData(int id, int number,int needDiamondNum)
	{
		m_id = id;
		m_number = number;
        m_needDiamondNum = needDiamondNum;
	}
	
	// Use this for initialization
	void Start () 
	{
		Init();
		m_debrisLabel.text = m_number.ToString();
        m_diamondlabel.text = m_needDiamondNum.ToString();
		
		MountConfig_EX mountConfig = MountManager.Instance().GetTemplate(m_id);
		// With no template for the id, the icon keeps its existing sprite.
		if (mountConfig != null)
		{
			m_DebrisIcon.spriteName = mountConfig.sPrefabName;
		}

		m_StatisticManager = StatisticManager.Instance();
		if (m_StatisticManager != null)
		{
			m_StatisticManager.ReportEvent_EnterPage(EStatPage.MountDebrisNotEnough);
		}
	}

	void OnDestroy()
	{
		// Reports the exit only if Start obtained the manager, pairing it with the enter report.
		if (m_StatisticManager != null)
		{
			m_StatisticManager.ReportEvent_ExitPage(EStatPage.MountDebrisNotEnough);
		}
	}
}
