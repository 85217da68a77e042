/*
 * Drives one in-game item button. It shows how many of item mnID the player holds, and on click
 * spends one to start the matching magnet, shield, double-gold or airplane buffer on the player
 * object. Start resolves the template data, package count, UI manager and BufferController. Update
 * re-reads the count each frame, retries the controller lookups and hides an airplane item after
 * fMaxTime seconds. The controller's add, delete and delete-all events drive ShowCD, which runs
 * DelayShowCD to drain the mTimeCD bar and keeps bCanClick false while the buffer lasts.
 */
using UnityEngine;
using System.Collections;

public class GameItem : MonoBehaviour {

	/// <summary>
	/// Item template ID; Start uses it both to fetch the template data and to read the owned count
	/// from the package.
	/// </summary>
	public int mnID;
	/// <summary>
	/// Last count read from the package; Update compares it with the package each frame and only
	/// rewrites the label and tweens when it changes.
	/// </summary>
	int mnItemCount = 0;
	public UISprite mIcon;
	public UILabel mCount;
	public TweenWidth mTwWidth;
	public TweenHeight mTwHeight;
	Master mMaster;
	public UIProgressBar mTimeCD;

	/// <summary>
	/// Seconds after which an airplane item hides itself, measured against fPassTime in Update.
	/// </summary>
	float fMaxTime = 5f;

	/// <summary>
	/// Cleared while a buffer of this item's type is running or permanent, and set again when its
	/// countdown ends, so OnClick ignores presses in that window.
	/// </summary>
	bool bCanClick = true;

	/// <summary>
	/// Seconds accumulated by Update since the component started; only the airplane type compares
	/// it with fMaxTime. DelayShowCD uses its own local of the same name.
	/// </summary>
	float fPassTime = 0f;

	/// <summary>
	/// Controller used by OnClick to add buffers; looked up in Start and again in Update while
	/// null.
	/// </summary>
	BufferController mBuffCon;

	/// <summary>
	/// Second reference to a BufferController found the same way, used for event subscription and
	/// unsubscription and for the buffer lookups in ShowCD and DelayShowCD.
	/// </summary>
	BufferController mBufCon;

	TemplateData mTemplateData;

	GameSceneUIMgr mUIMgr;

	/// <summary>
	/// 单击道具
	/// </summary>
	void OnClick()
	{
		if (!bCanClick)
		{
			return;
		}
		Debug.Log(string.Format("-----OnClick---TM[{0}]", Time.time));
		// Null when ItemMgr has no template for mnID, in which case clicks do nothing.
		if (mTemplateData == null)
		{
			Debug.Log(string.Format("-----ID[{0}] Template Data is null", mnID)) ;
			return;
		}
		//人物已死亡，无法使用道具
		if (Master.Instance().GetTemporaryQuality().bIsDead)
			return;
		if (mTemplateData.m_EType == EItemType.IT_BUF_MAGNET ||
			mTemplateData.m_EType == EItemType.IT_BUF_SHIELD ||
			mTemplateData.m_EType == EItemType.IT_BUF_DOUBLEGOLD ||
			mTemplateData.m_EType == EItemType.IT_BUF_AIRPLANE)
		{
			if (mTemplateData.m_nDuration == -1)
			{
				mTemplateData.m_nDuration = mTemplateData.m_nDuration * 1000;
			}
			//不够数量
			if (mnItemCount <= 0)
			{
				OpenBuyItemUI();
			}
			else
			{
				//可用道具

				//设置不可点击,直到buff结束
				bCanClick = false;
				//减少道具
				mMaster.GetPackage().UpdateItemCount(mTemplateData.m_EType, -1);
				//使用道具
				if (mTemplateData.m_EType == EItemType.IT_BUF_MAGNET)
				{
					// The item count has already been reduced and clicks blocked at this point,
					// whether or not the controller is found.
					if (mBuffCon != null)
					{
						BufferType type = BufferType.BUF_MAGNET;
						MagnetBuffer buffer = mBuffCon.AddBuffer(type) as MagnetBuffer;
						if (buffer != null)
						{
							//增加吸铁石的距离
							float nMagnetTime = mTemplateData.m_nDuration / 1000.0f;
							// nMagnetTime holds the template duration in seconds (8000 ms gives 8
							// s); if the current kart's second mount attribute adds magnet time,
							// its value is added, so 2 gives 10 s. Kart ID 0 skips this.
							int nKartID = Master.Instance().GetPerpetualQuality().CurKartID;
							if (nKartID != 0)
							{
								if (MountManager.Instance().GetMountAttributeTwoType(nKartID) == MountAttributeType.MOUNT_ATTRIBUTE_ADD_MAGNET_TIME)
								{
									nMagnetTime = nMagnetTime + MountManager.Instance().GetMountAttributeTwoValue(nKartID);
								}
							}
							buffer.InitBuffer(new Buffer.BufferInitData(nMagnetTime));
						}

						//根据使用量进行累计任务处理(蛋定的吸金石Lv2 IT_USE_BUF_MAGNET)
						Master.Instance().GetTemporaryQuality().iUseBUF_MAGNET += 1;
						// The running magnet use count is passed as progress for the use-item
						// quest of this template ID.
						Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_USE_ITEM_ONCE, mTemplateData.m_nID, Master.Instance().GetTemporaryQuality().iUseBUF_MAGNET.Value);
					}
				}
				else if (mTemplateData.m_EType == EItemType.IT_BUF_AIRPLANE)
				{
					if (mBuffCon != null)
					{
						BufferType type = BufferType.BUF_AIRPLANE;
						AirPlaneBuffer buffer = mBuffCon.AddBuffer(type) as AirPlaneBuffer;
						if (buffer != null)
						{
							// The airplane buffer also receives the template's two numeric values
							// and string value; afterwards the item hides itself, which stops its
							// Update.
							buffer.InitBuffer(new AirPlaneBuffer.AirPlaneInitData(mTemplateData.m_nDuration / 1000f, mTemplateData.m_nValue1, mTemplateData.m_nValue2, mTemplateData.m_strValue));
						}
					}
					//隐藏此道具
					gameObject.SetActive(false);
				}
				else if (mTemplateData.m_EType == EItemType.IT_BUF_SHIELD)
				{
					if (mBuffCon != null)
					{
						BufferType type = BufferType.BUF_SHIELD;
						ShieldBuffer buffer = mBuffCon.AddBuffer(type) as ShieldBuffer;
						if (buffer != null)
						{
							if (buffer != null)
							{
								buffer.InitBuffer(new Buffer.BufferInitData(mTemplateData.m_nDuration / 1000.0f));
							}
							//根据使用量进行累计任务处理(保卫狗剩 Lv2 IT_USE_BUF_SHILED)
							Master.Instance().GetTemporaryQuality().iUseBUF_SHIELD += 1;
							Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_USE_ITEM_ONCE, mTemplateData.m_nID, Master.Instance().GetTemporaryQuality().iUseBUF_SHIELD.Value);

						}
					}
				}
				else if (mTemplateData.m_EType == EItemType.IT_BUF_DOUBLEGOLD)
				{
					if (mBuffCon != null)
					{
						BufferType type = BufferType.BUF_DOUBLEGOLD;
						DoubleCoinBuffer buffer = mBuffCon.AddBuffer(type) as DoubleCoinBuffer;
						if (buffer != null)
						{
							if (buffer != null)
							{
								buffer.InitBuffer(new Buffer.BufferInitData(mTemplateData.m_nDuration / 1000.0f));
							}
							//根据使用量进行累计任务处理(随手捡硬币 Lv2 IT_USE_BUF_DOUBLEGOLD)
							Master.Instance().GetTemporaryQuality().iUseBUF_DOUBLEGOLD += 1;
							Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_USE_ITEM_ONCE, mTemplateData.m_nID, Master.Instance().GetTemporaryQuality().iUseBUF_DOUBLEGOLD.Value);


						}
					}
				}

				//上报统计道具使用量
				Master.Instance().GetPerpetualQuality().TotalUseItem += 1;
				// Runs for every use that got past the count check, counting one use and reporting
				// a -1 change for this item type.
				StatisticManager.Instance().ReportEvent_items(mTemplateData.m_EType, -1, EStatGetWay.UseInGame);
			}
		}
	}

	/// <summary>
	/// 购买道具界面
	/// </summary>
	void OpenBuyItemUI()
	{
		if (mUIMgr != null)
		{
			mUIMgr.OpenBuyItemsUI();
		}
	}

	/// <summary>
	/// 没有车时隐藏，有车时刷新动画
	/// </summary>
	/// <param name="bShow"></param>
	void ShowAnimation(bool bShow)
	{
		// Both tweens must be assigned; with bShow true they are enabled and restarted so the icon
		// animates while the player owns some, otherwise they stop.
		if (null != mTwWidth && null != mTwHeight)
		{
			mTwWidth.enabled = bShow;
			mTwHeight.enabled = bShow;
			if (bShow) 
			{
				mTwWidth.ResetToBeginning ();
				mTwHeight.ResetToBeginning ();
			}
		}
	}

	void InitBufferController()
	{
		// Looks up and subscribes only once; Update calls this every frame until the object with
		// Master's tag is found.
		if (mBufCon != null)
		{
			return;
		}
		GameObject mMasterObj = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
		if (mMasterObj != null)
		{
			mBufCon = mMasterObj.GetComponent<BufferController>();
		}

		if (mBufCon != null)
		{
			mBufCon.OnBuffAddEvent += new BufferController.BuffValueChange<BufferType>(OnBuffAddEvent);
			mBufCon.OnBuffDelEvent += new BufferController.BuffValueChange<BufferType>(OnBuffDelEvent);
			mBufCon.OnBuffDelAllEvent += new BufferController.BuffValueChange<bool>(OnBuffDelAllEvent);
		}
	}

	/// <summary>
	/// Maps the item type to its buffer type; any other type yields BUF_MAX, which the event
	/// handlers then never match.
	/// </summary>
	BufferType GetBufferType()
	{
		if (mTemplateData.m_EType == EItemType.IT_BUF_MAGNET)
		{
			return BufferType.BUF_MAGNET;
		}
		else if (mTemplateData.m_EType == EItemType.IT_BUF_SHIELD)
		{
			return BufferType.BUF_SHIELD;
		}
		else if (mTemplateData.m_EType == EItemType.IT_BUF_DOUBLEGOLD)
		{
			return BufferType.BUF_DOUBLEGOLD;
		}
		else if (mTemplateData.m_EType == EItemType.IT_BUF_AIRPLANE)
		{
			return BufferType.BUF_AIRPLANE;
		}
		return BufferType.BUF_MAX;
	}

	void OnBuffAddEvent(BufferType buffer)
	{
		// Events are ignored while this item is hidden, for example after an airplane item
		// deactivated itself.
		if (!gameObject.activeSelf)
		{
			return;
		}
		if (buffer != GetBufferType())
		{
			return;
		}

		ShowCD(true);
	}

	void OnBuffDelEvent(BufferType buffer)
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		if (buffer != GetBufferType())
		{
			return;
		}
		ShowCD(false);
	}

	void OnBuffDelAllEvent(bool bResult)
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		// Clearing all buffers resets the countdown whatever this item's type.
		ShowCD(false);
	}

	void ShowCD(bool bShow)
	{
		//相应的buffer类型add事件
		if (bShow)
		{
			bCanClick = false;
			// Restarting the coroutine by name drops any earlier countdown so only one runs at a
			// time.
			StopCoroutine("DelayShowCD");
			StartCoroutine("DelayShowCD");
		}
		else
		{
			bCanClick = true;
			mTimeCD.value = 0f;
			StopCoroutine("DelayShowCD");
			// A permanent buffer of the same type keeps the bar full and clicks blocked even after
			// a delete event.
			Buffer buf = mBufCon.GetBuffer(GetBufferType());
			if (buf!=null && buf.ISForever())
			{
				mTimeCD.value = 1f;
				bCanClick = false;
			}
		}
	}

	IEnumerator DelayShowCD()
	{
		// Waits one frame so the buffer just added can be read.
		yield return 1;
		if (mBufCon == null || mTemplateData == null)
		{
			bCanClick = true;
			yield break;
		}
		Buffer buf = mBufCon.GetBuffer(GetBufferType());
		if (buf != null)
		{
			//永久buffer，显示CD
			if (buf.ISForever())
			{
				mTimeCD.value = 1f;
				bCanClick = false;
			}
			else
			{
				//1秒减少cd量
				float fTime = buf.GetTime();
				// Example: with a 10 s buffer, after 2.5 s the bar shows 1 - 2.5/10 = 0.75; once
				// elapsed time passes the buffer time the bar is emptied and clicks re-enabled.
				float fPassTime = 0f;
				while (fPassTime <= fTime)
				{
					mTimeCD.value = 1f - fPassTime / fTime;
					yield return (1);
					fPassTime += Time.smoothDeltaTime;
				}
				mTimeCD.value = 0f;
				bCanClick = true;
			}
		}
	}

	void Start () 
	{
		// Without these three widgets the component stops here, leaving mMaster and mTemplateData
		// null so Update does nothing.
		if (null == mIcon || null == mCount || null == mTimeCD)
		{
			Debug.LogError(string.Format("-----GameItem obj is null----"));
			return;
		}
		mTimeCD.gameObject.SetActive(true);
		mTimeCD.value = 0f;
		mMaster = Master.Instance();
		GameObject mMasterObj = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
		if (mMasterObj != null)
		{
			mBuffCon = mMasterObj.GetComponent<BufferController>();
		}
		mTemplateData = ItemMgr.Instance().GetItemTemplateData(mnID);
		mnItemCount = mMaster.GetPackage().GetItemCount(mnID);
		mCount.text = mnItemCount.ToString();
		if (mnItemCount > 0)
		{
			ShowAnimation(true);
		}
		else
		{
			ShowAnimation(false);
		}
		// The UI manager used by OpenBuyItemUI comes from the object named Game.
		GameObject canvasObj = GameObject.Find("Game");
		if (null != canvasObj)
		{
			mUIMgr = canvasObj.GetComponent<GameSceneUIMgr>();
		}
		InitBufferController();
		if (mUIMgr == null)
		{
			Debug.LogError(string.Format("-----GameItem Find GameSceneUIMgr fail!"));
		}
	}

	void Update () 
	{
		if (mCount == null || null == mMaster || mTemplateData == null)
		{
			return;
		}
		//重新查找一下BufCon
		if (mBufCon == null)
		{
			InitBufferController();
		}
		if (mBuffCon == null)
		{
			GameObject mMasterObj = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
			if (mMasterObj != null)
			{
				mBuffCon = mMasterObj.GetComponent<BufferController>();
			}
		}

		//刷新个数
		if (mMaster.GetPackage().GetItemCount(mnID) != mnItemCount)
		{
			mnItemCount = mMaster.GetPackage().GetItemCount(mnID);
			mCount.text = mnItemCount.ToString();
			if (mnItemCount == 0)
			{
				ShowAnimation(false);
			}
			else
			{
				ShowAnimation(true);
			}
		}
		//飞机遗弃处理
		if (fPassTime >= fMaxTime && mTemplateData.m_EType == EItemType.IT_BUF_AIRPLANE)
		{
			gameObject.SetActive(false);
			return;
		}
		fPassTime += Time.deltaTime;	
	}

	void OnDestroy()
	{
		// Removing delegates built from the same methods and target detaches the handlers added in
		// InitBufferController.
		if (mBufCon != null)
		{
			mBufCon.OnBuffAddEvent -= new BufferController.BuffValueChange<BufferType>(OnBuffAddEvent);
			mBufCon.OnBuffDelEvent -= new BufferController.BuffValueChange<BufferType>(OnBuffDelEvent);
			mBufCon.OnBuffDelAllEvent -= new BufferController.BuffValueChange<bool>(OnBuffDelAllEvent);
		}
	}
}
