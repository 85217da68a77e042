/*
 * Drives one entry in a mount list, where the GameObject's name is parsed as the mount ID on every
 * action. Start first binds child widgets and click handlers through Init, then InitData reads the
 * mount instance and config from MountManager and switches the panel between an owned layout
 * (upgrade and use/recall) and an unowned layout (buy or compound). Button handlers check debris,
 * diamonds and max level, then either call MountManager, raise an event carrying ID, debris
 * shortfall and price, or open the pay UI, and refresh through InitData. A coroutine loads the
 * mount prefab separately and shows it through a render texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MountItemUI : MonoBehaviour
{
    private GameObject m_upBtn = null;
    private GameObject m_useBtn = null;
    private GameObject m_buyMountBtn = null;
    private GameObject m_buyDebris = null;
    private GameObject m_isSelectObj = null;
    private GameObject m_useWordObj = null;
    private GameObject m_callbackWordObj = null;
    private GameObject m_buyWordObj = null;
    private GameObject m_makeWordObj = null;
    private GameObject m_aboutDebris = null;
    private GameObject m_notGetTip = null;
    private GameObject m_upLevelTip = null;

    private UILabel m_attribute1 = null;
    private UILabel m_attribute2 = null;
    private UILabel m_attribute2Next = null;
    private UILabel m_level = null;
    private UILabel m_debrisNum = null;
    private UILabel m_mountName = null;
    private UILabel m_diamondPrice = null;
    private UIProgressBar m_rateBar = null;
    private UITexture m_modelView = null;
    private UISprite m_debrisIcon = null;

    /// <summary>
    /// True while the use button shows "use" (this mount is not the current one); false while it
    /// shows "recall". ShowUseOrCallBack sets it and OnUseBtnClick flips it.
    /// </summary>
    private bool m_isUse = false;
    public delegate void MountItemNote<T>(T v);
    public delegate void MountItemNote<T, K, H>(T v, K k, H h);
    public event MountItemNote<int> OnSelectMount = null;//传出当前选中模型的ID
    /// <summary>
    /// Raised only from the upgrade button when debris is short.
    /// </summary>
    public event MountItemNote<int, int, int> OnOpenNotEnoughUI = null;//传出ID、碎片不足数、价格
    /// <summary>
    /// Raised only from the add-debris button when debris is short; if nothing subscribes, an error
    /// is logged.
    /// </summary>
    public event MountItemNote<int, int, int> NoteOpenDebrisUI = null;//传出ID、碎片不足数、价格
    /// <summary>
    /// Set by ShowBuyOrCompound and read by OnBuyMountBtnClick: true means the buy button compounds
    /// from debris, false means it spends diamonds.
    /// </summary>
    private bool m_isCompound = false;

    /// <summary>
    /// Prefab instance created by LoadModel and destroyed in OnDestroy.
    /// </summary>
    private GameObject m_model = null;

    /// <summary>
    /// 取消选中状态
    /// </summary>
    public void CancelSelect()
    {
        //拥有坐骑时，取消该选择
        if (m_useBtn.activeSelf && !m_isUse)
        {
            InitData();
        }
    }

    private bool Init()
    {

        // Each lookup is a path relative to this item, so the prefab hierarchy must match these
        // names for Init to succeed.
        Utility.InitGameObject("UpgradeButton", transform, ref m_upBtn);
        Utility.InitGameObject("UseCallBackButton", transform, ref m_useBtn);
        Utility.InitGameObject("DirectBuyButton", transform, ref m_buyMountBtn);
        Utility.InitGameObject("Icon/AddButton", transform, ref m_buyDebris);
        Utility.InitGameObject("Used", transform, ref m_isSelectObj);
        Utility.InitGameObject("UseCallBackButton/Use", transform, ref m_useWordObj);
        Utility.InitGameObject("UseCallBackButton/Callback", transform, ref m_callbackWordObj);
        Utility.InitGameObject("DirectBuyButton/Buy", transform, ref m_buyWordObj);
        Utility.InitGameObject("DirectBuyButton/Make", transform, ref m_makeWordObj);
        Utility.InitGameObject("Icon", transform, ref m_aboutDebris);
        Utility.InitGameObject("NotGetTip", transform, ref m_notGetTip);
        Utility.InitGameObject("GetTip", transform, ref m_upLevelTip);
        
        Utility.InitComponent<UILabel>("Attr/Att1", transform, ref m_attribute1);
        Utility.InitComponent<UILabel>("Attr/Att2", transform, ref m_attribute2);
        Utility.InitComponent<UILabel>("Attr/Att2_upgrade", transform, ref m_attribute2Next);
        Utility.InitComponent<UILabel>("Icon/ProgressBar/LV", transform, ref m_level);
        Utility.InitComponent<UILabel>("Icon/ProgressBar/Num", transform, ref m_debrisNum);
        Utility.InitComponent<UILabel>("Name", transform, ref m_mountName);
        Utility.InitComponent<UILabel>("DirectBuyButton/Buy/Label", transform, ref m_diamondPrice);
        Utility.InitComponent<UIProgressBar>("Icon/ProgressBar", transform, ref m_rateBar);
        Utility.InitComponent<UITexture>("ModelView", transform, ref m_modelView);
        Utility.InitComponent<UISprite>("Icon", transform, ref m_debrisIcon);

        // If any widget is missing, Init returns false before any click handler is attached, and
        // Start skips InitData.
        if (m_upBtn == null || m_useBtn == null || m_buyMountBtn == null
          || m_buyDebris == null
          || m_attribute1 == null || m_attribute2 == null || m_attribute2Next == null
          || m_level == null || m_debrisNum == null || m_mountName == null || m_rateBar == null
          || m_useWordObj == null || m_callbackWordObj == null
          || m_buyWordObj == null || m_makeWordObj == null
          || m_diamondPrice == null || m_isSelectObj == null || m_modelView == null || m_aboutDebris == null
          || m_debrisIcon == null || m_notGetTip == null || m_upLevelTip == null)
        {
            return false;
        }
        UIEventListener.Get(m_upBtn).onClick += OnUpBtnClick;
        UIEventListener.Get(m_useBtn).onClick += OnUseBtnClick;
        UIEventListener.Get(m_buyMountBtn).onClick += OnBuyMountBtnClick;
        UIEventListener.Get(m_buyDebris).onClick += OnBuyDebrisBtnClick;

        return true;
    }

    private void OnUpBtnClick(GameObject obj)//升级
    {
        // The object name must be a plain integer, or int.Parse throws.
        int id = int.Parse(this.gameObject.name);
        MountInstance mi = MountManager.Instance().GetInstance(id);
        if (mi == null)
        {
            Debug.LogError("can not find instance");
            return;
        }
        MountConfig_EX mc = MountManager.Instance().GetTemplate(id);
        if (mc == null)
        {
            Debug.LogError("can not find template");
            return;
        }
        // The equality test means the upgrade happens only below the max level; at max a message
        // is shown instead.
        if (mi.currentLevel.Value == mc.iMaxLevel.Value)
        {
            MessageBox.Instance().Show("已经是最高级了");
            return;
        }
        int existNum = mi.debrisNum.Value;
        // The need table is indexed by current level, so it must hold an entry for each level
        // below max. Example: level 2, need 10, have 4 gives a shortfall of 6, and with a debris
        // price of 5 the event gets (id, 6, 30).
        int needNum = mc.upLevelNeedDebris[mi.currentLevel.Value].Value;
        if (existNum < needNum)
        {
            //碎片不足，打开UI
            //碎片数量、价格
            if (OnOpenNotEnoughUI != null)
                OnOpenNotEnoughUI(id, needNum - existNum, (needNum - existNum) * mc.iDebrisPrice.Value);
            return;
        }
        MountManager.Instance().MountLevelUp(id);
        // Refreshes level, attributes and progress after the manager has changed the instance.
        InitData();
    }

    private void OnUseBtnClick(GameObject obj)//激活
    {
        int id = int.Parse(this.gameObject.name);
        if (m_isUse)
        {
            // Selecting: marks this item as current in MountManager, tells listeners the ID, and
            // switches the text to "recall".
            m_isSelectObj.SetActive(true);
            MountManager.Instance().SetCurrentMount(id);
            if (OnSelectMount != null)
                OnSelectMount(id);
            m_useWordObj.SetActive(false);
            m_callbackWordObj.SetActive(true);
            m_isUse = false;
        }
        else
        {
            // Recalling: clears the current mount and switches back to "use" without raising
            // OnSelectMount.
            m_isSelectObj.SetActive(false);
            MountManager.Instance().CancelCurrentMount();
            m_useWordObj.SetActive(true);
            m_callbackWordObj.SetActive(false);
            m_isUse = true;
        }        
    }

    private void OnBuyMountBtnClick(GameObject obj)//购买或合成
    {
        int id = int.Parse(this.gameObject.name);
        MountInstance mi = MountManager.Instance().GetInstance(id);
        if (mi == null)
        {
            Debug.LogError("can not find instance or template");
            return;
        }
        MountConfig_EX mc = MountManager.Instance().GetTemplate(id);
        if (mc == null)
        {
            Debug.LogError("can not find instance or template");
            return;
        }

        if (!m_isCompound)
        {
            int haveNum = Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND);
            // The price is read back from the label text that ShowBuyOrCompound wrote, so InitData
            // must have run first; a non-numeric label makes int.Parse throw.
            int needNum = int.Parse(m_diamondPrice.text);
            if (haveNum < needNum)
            {
                OpenPayUI(EItemType.IT_MONEY_DIAMOND, needNum);
                return;
            }
            // Diamonds are deducted and the change is reported before BuyMount is called.
            Master.Instance().UpdateItemCount(EItemType.IT_MONEY_DIAMOND, -needNum);
            StatisticManager.Instance().ReportEvent_items(EItemType.IT_MONEY_DIAMOND, -needNum, EStatGetWay.BuyWholeMount);
            MountManager.Instance().BuyMount(id);
        }
        else
        {
            int _haveNum = mi.debrisNum.Value;
            // At level 0 this reads the first table entry, the debris needed to compound the
            // mount.
            int _needNum = mc.upLevelNeedDebris[mi.currentLevel.Value].Value;
            if (_haveNum < _needNum)
            {
                MessageBox.Instance().Show("没有足够的碎片，不能合成");
                return;
            }
            MountManager.Instance().Compound(id);
        }        
        // Refreshes the panel so it switches to the owned layout once the instance level changes.
        InitData();
    }

    private void OpenPayUI(EItemType priceType, int nPrice)
    {
        // RMB is refused with an error log; every other currency opens the same pay UI, and the
        // price argument is not used.
        if (priceType == EItemType.IT_MONEY_RMB)
        {
            Debug.LogError(string.Format("碎片升级价格有误!"));
            return;
        }
        PayMgr.Instance().OpenPayUI();
    }

    /// <summary>
    /// Only an OK result opens the pay UI; any other result does nothing.
    /// </summary>
    void DialogButtonOnClickEventHandler(DialogResult dialogResult, GameObject obj)
    {
        if (dialogResult == DialogResult.OK)
        {
            // 打开充值UI
            PayMgr.Instance().OpenPayUI();
        }
    }

    private void OnBuyDebrisBtnClick(GameObject obj)//购买
    {
        int id = int.Parse(this.gameObject.name);
        MountInstance mi = MountManager.Instance().GetInstance(id);
        if (mi == null)
        {
            Debug.LogError("can not find instance or template");
            return;
        }
        MountConfig_EX mc = MountManager.Instance().GetTemplate(id);
        if (mc == null)
        {
            Debug.LogError("can not find instance or template");
            return;
        }       
        // Same max-level and shortfall checks as the upgrade path, but here the shortfall goes to
        // NoteOpenDebrisUI and sufficient debris only shows a message.
        if (mi.currentLevel.Value == mc.iMaxLevel.Value)
        {
            MessageBox.Instance().Show("已达最高等级！");
            return;
        }
        int existNum = mi.debrisNum.Value;
        int needNum = mc.upLevelNeedDebris[mi.currentLevel.Value].Value;
        if (existNum >= needNum)
        {
            MessageBox.Instance().Show("碎片足够，无需购买");
            return;
        }
        int _needNum = needNum - existNum;
        int price = _needNum * mc.iDebrisPrice.Value;
        //打开UI
        if (NoteOpenDebrisUI != null)
            NoteOpenDebrisUI(id, _needNum, price);
        else
            Debug.LogError(" NoteOpenDebrisUI is null");
    }

	/// <summary>
	/// Rebuilds the whole panel from manager data; it returns early with an error log if the
	/// instance, the config or either attribute config is missing, leaving earlier text in place.
	/// </summary>
	public void InitData()
	{
        int id = int.Parse(this.gameObject.name);
        MountInstance mi = MountManager.Instance().GetInstance(id);
		if( mi == null)
		{
			Debug.LogError("can not find instance or template");
			return;
		}
		MountConfig_EX mc = MountManager.Instance().GetTemplate(id);
		if( mc == null)
		{
			Debug.LogError("can not find instance or template");
			return;
		}
        MountAttributeConfig attributeconfig = MountManager.Instance().GetAttributeTemplate(mc.iAttributeOneID);
        if (attributeconfig == null)
        {
            Debug.LogError("can not find instance or template");
            return;
        }
        MountAttributeConfig attribute2config = MountManager.Instance().GetAttributeTemplate(mc.iAttributeTwoID);
        if (attribute2config == null)
        {
            Debug.LogError("can not find instance or template");
            return;
        }
        m_mountName.text = mc.sName;
        m_level.text = "LV." + mi.currentLevel.Value.ToString();
        // The debris icon uses the prefab name as its sprite name.
        m_debrisIcon.spriteName = mc.sPrefabName;
        // Level 0 means not owned; any higher level counts as owned.
        if (mi.currentLevel.Value > 0)
        {
            m_notGetTip.SetActive(false);
            m_upLevelTip.SetActive(true);
            m_upBtn.SetActive(true);
            m_useBtn.SetActive(true);
            m_buyMountBtn.SetActive(false);
            ShowUseOrCallBack(id);
            m_aboutDebris.SetActive(true);
        }
        else
        {
            m_notGetTip.SetActive(true);
            m_upLevelTip.SetActive(false);
            m_upBtn.SetActive(false);
            m_useBtn.SetActive(false);
            m_buyMountBtn.SetActive(true);
            // The level-0 table entry is passed as the debris needed to compound.
            ShowBuyOrCompound(mc.canCompoundByDebris, mc.iBuyPrice.Value,
                mi.debrisNum.Value, mc.upLevelNeedDebris[mi.currentLevel.Value].Value, mc.iDebrisPrice.Value);
            // A mount that cannot be compounded hides the debris section; nothing in the else
            // branch turns it back on, but the owned layout does.
            if (!mc.canCompoundByDebris)
            {  
                m_aboutDebris.SetActive(false);
            }
        }        
        //更新属性信息
        m_attribute1.text = GetAttributeWord(attributeconfig, mi.currentLevel.Value);        
        m_attribute2.text = GetAttributeWord(attribute2config, mi.currentLevel.Value);
        // Level 0 shows no next-level text, levels below max preview level + 1, and max shows a
        // fixed "max level" text.
        if (mi.currentLevel.Value == 0)
        {
            m_attribute2Next.text = string.Empty;
        }
        else if (mi.currentLevel.Value < mc.iMaxLevel.Value)
        {
            // Example: fValue 2, fBaseValue 10 at level 3 previews 4 * 2 + 10 = 18, while the
            // current-level line shows 16.
            m_attribute2Next.text = string.Format(attribute2config.strNextDescribe, (mi.currentLevel.Value + 1) * attribute2config.fValue + attribute2config.fBaseValue);
        }
        else
        {
            m_attribute2Next.text = "已达最高等级";
        }
        // A -1 sentinel tells ShowDebrisAndProgressBar to show "max" instead of a count.
        if (mi.currentLevel.Value >= mc.iMaxLevel.Value)
        {
            ShowDebrisAndProgressBar(-1, -1);
        }
        else
        {
            int existNum = mi.debrisNum.Value;
            int needNum = mc.upLevelNeedDebris[mi.currentLevel.Value].Value;
            ShowDebrisAndProgressBar(existNum, needNum);
        }
	}

    /// <summary>
    /// Any negative debrisNum selects the max display with a full bar.
    /// </summary>
    private void ShowDebrisAndProgressBar(int debrisNum, int needNum)
    {
        if (debrisNum >= 0)
        {
            m_debrisNum.text = debrisNum.ToString() + "/" + needNum.ToString();
            // Example: 4 of 10 gives 0.4; 12 of 10 gives 1.2, clamped to 1 so extra debris still
            // shows a full bar.
            float rate = debrisNum / (float)needNum;
            if (rate > 1f)
                rate = 1f;
            m_rateBar.value = rate;
        }
        else
        {
            m_debrisNum.text = "max";
            m_rateBar.value = 1f;
        }
    }

    private void ShowUseOrCallBack(int id)
    {
        // Compares with the manager's current mount ID and sets the highlight, button text and
        // m_isUse to match.
        if (MountManager.Instance().GetCurrentMountID() != id)
        {
            m_isSelectObj.SetActive(false);
            m_useWordObj.SetActive(true);
            m_callbackWordObj.SetActive(false);
            m_isUse = true;
        }
        else
        {
            m_isSelectObj.SetActive(true);
            m_useWordObj.SetActive(false);
            m_callbackWordObj.SetActive(true);
            m_isUse = false;
        }
    }

    /// <summary>
    /// Chooses what the buy button does and shows. If compounding is allowed and debris is short,
    /// it shows the diamond cost of the missing pieces and buying spends diamonds. If debris is
    /// enough, it shows "make" and compounds. If compounding is not allowed, it shows the
    /// whole-mount price.
    /// </summary>
    private void ShowBuyOrCompound(bool canCompound, int mountprice, int debrisNum, int needNum,int debrisPrice)
    {
        if (canCompound)
        {            
            if (debrisNum < needNum)
            {
                //碎片不足时显示补齐碎片的价格
                m_buyWordObj.SetActive(true);
                // Example: debris price 5, need 10, have 7 gives a label of 15.
                m_diamondPrice.text = (debrisPrice * (needNum - debrisNum)).ToString();
                m_makeWordObj.SetActive(false);
                m_isCompound = false;
            }
            else
            {
                m_buyWordObj.SetActive(false);
                m_makeWordObj.SetActive(true);
                m_isCompound = true;
            }
        }
        else
        {
            m_buyWordObj.SetActive(true);
            m_diamondPrice.text = mountprice.ToString();
            m_makeWordObj.SetActive(false);
            m_isCompound = false;
        }
    }

    /// <summary>
    /// Levelable attributes scale linearly as fValue * level + fBaseValue; others always show
    /// fBaseValue. Either way, strDescribe supplies the format.
    /// </summary>
    private string GetAttributeWord(MountAttributeConfig config , int level)
    {
        if (config.canLevelUp)
        {
            return string.Format(config.strDescribe, config.fValue * level + config.fBaseValue);
        }
        else
        {
            return string.Format(config.strDescribe, config.fBaseValue);
        }
    }

    /// <summary>
    /// Waits for the asset to finish loading before fetching the instance, then moves every
    /// renderer to the MountUI layer.
    /// </summary>
    private IEnumerator LoadModel()
    {
        int id = int.Parse(this.gameObject.name);
        MountConfig_EX cfg = MountManager.Instance().GetTemplate(id);
        string name = cfg.sPrefabName;
        
        // 加载模型
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(name));
        m_model = LoadAssetManager.Instance().GetGameObj(name);
        Renderer[] rers = m_model.GetComponentsInChildren<Renderer>();
        if (rers != null)
        {
            int i = 0;
            for (; i < rers.Length; i++)
            {
                rers[i].gameObject.layer = LayerMask.NameToLayer("MountUI");
            }
        }
        // Each ID gets its own x offset, 1000 + id * 100, so ID 3 sits at x 1300, y 1000.
        m_model.transform.localPosition = new Vector3(1000 + id * 100, 1000, 0);
        if (m_model != null)
        {

            // Turns on the rotation component on the child named Model, if both exist.
            Transform t = m_model.transform.FindChild("Model");
            if (t != null)
            {
                CommonRotation cr = t.GetComponent<CommonRotation>();
                if (cr != null)
                {
                    cr.enabled = true;
                }
            }
            t = m_model.transform.FindChild("ShowCamera");
            if (t != null)
            {
                t.gameObject.SetActive(true);
                Camera ca = t.GetComponent<Camera>();
                if (ca != null)
                {
                    // The 200x200 render texture is stored on the config and created only once, so
                    // items and reloads with the same ID share it.
                    if (cfg.modelView == null)
                    {
                        cfg.modelView = new RenderTexture(200, 200, 1, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
                    }
                    ca.targetTexture = cfg.modelView;
                    m_modelView.mainTexture = cfg.modelView;
                }
            }
        }

    }

    /// <summary>
    /// Returns the model from LoadModel or SetModel; it is null until one of them sets it.
    /// </summary>
    public GameObject GetModel()
    {
        return m_model;
    }

    /// <summary>
    /// Replaces the reference only; the previous object is not destroyed, and OnDestroy destroys
    /// whatever object is held here.
    /// </summary>
    public void SetModel(GameObject obj)
    {
        m_model = obj;
    }

    // Use this for initialization
    void Start()
    {
        // LoadModel starts whether or not Init succeeded.
        if (Init())
        {
            InitData();
        }
        StartCoroutine(LoadModel());
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        // Destroys the loaded prefab instance along with this item, since it is not parented under
        // it.
        if (m_model != null)
        {
            GameObject.Destroy(m_model);
        }
    }
}
