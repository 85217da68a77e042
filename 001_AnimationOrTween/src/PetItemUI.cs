using UnityEngine;
using System.Collections;
/// <summary>
/// Script on Pet UI to handle Pet UI Events.
/// Pet UI data like pet name,level, description etc
/// will be updated in this script
/// </summary>
public class PetItemUI : MonoBehaviour {
	public GameObject 	m_CollectionState;			//This Object displayed as container in NotCollected State
	public UIButton		m_GotoGetButton;			//Button to goto shop to buy pet egg
	public UISprite		m_FuhuaButton;				//Button to hatch egg
	public UILabel 		m_GetProgressText;  		//Current progress in collecting pet eggs
	public UIProgressBar m_GetProgressBar;			//Collection display in bar
	public UILabel 		m_GetProgreesMaxText;		//Max number of pet eggs needed in current level
	public UILabel		m_HatchTime;				//Hatch time to hatch egg into a pet
	public GameObject	m_DescriptionGroup;			//Description Group container object
	public UISprite 	m_DesTitleText;				//Pet Title	
	public UILabel 		m_GoldAddText;				//Gold add on percent per level
	public UILabel 		m_ScoreAddText;				//Score add on percent per level
	public UILabel 		m_SkillText;				//Pets Skills description
	public GameObject	m_UpgradeDescriptionGroup;	//Description Group for pets which can be upgrade currently have two pet states
													//so use a different container object
	public UILabel 		m_GoldAddText1;				//Description Group2 Gold add on percent per level
	public UILabel 		m_ScoreAddText1;			//Description Group2 Score add on percent per level
	public UILabel 		m_GoldAddText2;				//Description Group2 Gold add on percent per level Next level data
	public UILabel 		m_ScoreAddText2;			//Description Group2 Score add on percent per level Next level data
	public UILabel 		m_SkillText1;				//Description Group2 Pets Skills description
	public UILabel		m_PetNameText;				//Pet Name string
	public UILabel		m_LvText;					//Pet Level
	public TweenScale 	m_LvTextTween;				//Tween effect when level up
	public UIProgressBar m_FeedBar;					//Feeding progress bar
	public UISprite  	m_FoodIcon;					//Food icon of required item for next level
	public UILabel 		m_FeedProgressText;			//Feeding progress text
	public UISprite  	m_CarryNote;				//carry note
	public GameObject	m_FeedGroup;				//Group handling feed logic
	public UIButton 	m_FeedButton;				//Button to buy and feed food
	public UILabel 		m_FeedNum;					//Feed number txt
	public UISprite 	m_FeedOperationIcon;		//Icon for the food
	public UIButton 	m_CarryButton;				//Button to carry pet with Player
	public UIButton 	m_CarryBackButton;			//Button to carry back a pet
	public UISprite		m_LevelMax;					//Max level symbol
	public UIToggle		m_CarryToggle;				//Toggle to carry pet or not
	public Transform	m_topLeft;					//Top left of the viewport for rendering pets
	public Transform	m_bottomRight;				//bottom right of the viewport for rendering pets 


	private int  		m_BornTimeLeft;				//Born time left for the pet egg
	private float 		m_bornTimer;				//Timer for eggs
	private PetInstanceData 	m_petInstanceData;	//Current instance data of a pet in local database
	private PetData  			m_petData;			//data template for this pets
	private GameObject 	m_pet;						//Prefabs for this pet
	private UIViewport m_petUiView;					//Camera viewport to render pets
	private Transform m_petPos;						//Pet position for rednering
	private Package	 m_package;						//Package script
	private PetUI	 m_PetUI;						//Generally PetUI script
	public PetUIState _petUIState;					//Local variable to store the PetUIStates
	private float m_FeedBarTargetValue = 0.0f;		//Feed bar values


/// <summary>
	/// Local variable for pet UI states if state change setting PetUIStates
	/// also changes the UI contents for the particular pet
/// </summary>
/// <value>The state of the m_pet U.</value>
private PetUIState m_petUIState    
    { 
	    get 
	    { 
		    return _petUIState;
	    } 
	    set
	    { 
			_petUIState = value;
			OnPetUIStateChange(value);
	    } 
        
    }  
	
	/// <summary>
	/// Any missing reference aborts setup before the click handlers and the package are wired, so
	/// the buttons on this card stay dead.
	/// </summary>
	void Start () 
	{
		//Verify all objects of this script are present 
		if(!m_CollectionState 
			|| !m_GotoGetButton 
			|| !m_GetProgressText 
			|| !m_GetProgressBar 
			|| !m_FeedProgressText 
			|| !m_GetProgreesMaxText  
			|| !m_HatchTime 
			|| !m_DescriptionGroup 
			|| !m_DesTitleText 
			|| !m_LvTextTween
			|| !m_GoldAddText 
			|| !m_ScoreAddText 
			|| !m_GoldAddText1 
			|| !m_ScoreAddText1	
			|| !m_GoldAddText2 
			|| !m_ScoreAddText2	
			|| !m_PetNameText 
			|| !m_LvText 
			|| !m_FeedBar 
			|| !m_FoodIcon 
			|| !m_CarryToggle 
			|| !m_CarryNote 			
			|| !m_FeedGroup 
			|| !m_FeedButton 
			|| !m_FeedNum 
			|| !m_FeedOperationIcon 
			|| !m_CarryButton 
			|| !m_LevelMax
			|| !m_SkillText
			|| !m_SkillText1
			|| !m_CarryBackButton)
		{
			Debug.LogError("PetItemUI null item");
			return;
		}
		UIEventListener.Get(m_FeedButton.gameObject).onClick+=onFeedButton;
		UIEventListener.Get(m_CarryButton.gameObject).onClick+=onCarryButton;
		UIEventListener.Get(m_CarryBackButton.gameObject).onClick+=onCarryBackButton;
		UIEventListener.Get(m_GotoGetButton.gameObject).onClick+=onGotoGetButton;
		// m_FuhuaButton is not in the check above, so a missing hatch button throws here after the
		// other handlers are already attached.
		UIEventListener.Get(m_FuhuaButton.gameObject).onClick+=onFuhuaButton;
		
		m_package = Master.Instance().GetPackage();
	}
	/// <summary>
	/// Init the Pet UI 
	/// </summary>
	/// <param name="petData">Template Script for all pets</param>
	/// <param name="petInsData">Local Database Script for pet loaded</param>
	/// <param name="petCam">Viewport used to render the pet model</param>
	/// <param name="petUI">Generally PetUI script managing the PetUI pages</param>
	public void Init(PetData petData, 
		PetInstanceData petInsData,
		UIViewport petCam,
		PetUI petUI)
	{
		m_PetUI = petUI;
		m_petInstanceData = petInsData;
		m_petData = petData;
		m_petUiView = petCam;
		petCam.topLeft = m_topLeft;
		petCam.bottomRight = m_bottomRight;
		
		// Setting the state runs the property setter, which redraws the whole card, so Init must
		// assign every field first.
		SetPetUIState(petData, petInsData);

	}

/// <summary>
	/// Check pet data and decide pet state
	/// Set PetUIState based on pet state 
	/// </summary>
	/// <param name="petData">Pet template data</param>
	/// <param name="petInsData">Thsi pets instance in local database</param>
	///
	private void SetPetUIState(PetData petData, PetInstanceData petInsData)
	{
		// A null instance means the pet has never been recorded; ShowPetUI then draws it from a
		// blank instance.
		if (petInsData == null)
		{
			m_petUIState = PetUIState.NotCollected;
			return;
		}
		// Level 0 covers collecting and hatching. With a collect count of 0 no state is set, and a
		// count above m_nGetNum sets none either.
		if (petInsData.iLevel.Value == 0)
		{
			if (petInsData.iCollect.Value >= 1)
			{
				if (petInsData.iBornTime.Value == 0)
				{
					if (petInsData.iCollect.Value < petData.m_nGetNum)
					{
						m_petUIState = PetUIState.NotCollectedComplete;
					}
					else if (petInsData.iCollect.Value == petData.m_nGetNum)
					{
						Debug.Log("PetUIState.CollectedComplete");
						m_petUIState = PetUIState.CollectedComplete;
					}
				}
				else
				{
					Debug.Log("PetUIState.CollectedComplete " + petInsData.iBornTime.Value);
					// A hatch time already in the past at load skips the countdown and levels up
					// at once, for example after the app was closed while hatching.
					if (petInsData.iBornTime.Value > Utility.GetUnixTimeStamp())
					{
						m_petUIState = PetUIState.Level0;
					}
					else
					{
						
						StartCoroutine(PetLevelUP());
					}
				}
			}
		}
		else if (petInsData.iLevel.Value == 1)
		{
			m_petUIState = PetUIState.Level1;
		}
		else if (petInsData.iLevel.Value > 1 && petInsData.iLevel.Value < petData.m_LevelList.Count-1)
		{
			m_petUIState = PetUIState.NomalLevel;
		}
		else if (petInsData.iLevel.Value == petData.m_LevelList.Count-1)
		{
			m_petUIState = PetUIState.MaxLevel;
		}
	}

	/// <summary>
	/// Sets the level.
	/// </summary>
	/// <param name="petInsData">Local database instance for this pet</param>
	private void SetLevel(PetInstanceData petInsData)
	{
		m_LvText.text = string.Format("LV.{0}",petInsData.iLevel.Value);
	}

	/// <summary>
	/// Sets the add description.
	/// </summary>
	/// <param name="petData">Pet template data.</param>
	/// <param name="petInsData">Local database instance.</param>
	private void SetAddDescription(PetData petData, PetInstanceData petInsData)
	{
		int level = petInsData.iLevel.Value;
		switch (m_petUIState)
		{
			case PetUIState.NotCollected:
			case PetUIState.NotCollectedComplete:
			case PetUIState.CollectedComplete:
			case PetUIState.Level0:
			case PetUIState.Level1:
			case PetUIState.MaxLevel:
				m_UpgradeDescriptionGroup.SetActive(false);
				m_DescriptionGroup.SetActive(true);
				// The guard keeps a level past the end of m_LevelList from indexing out of range;
				// the old label text then stays.
				if (level < petData.m_LevelList.Count)
				{
					m_GoldAddText.text = string.Format("{0}%",petData.m_LevelList[level].m_nGoldAdd);
					m_ScoreAddText.text = string.Format("{0}%",petData.m_LevelList[level].m_nScoreAdd);
					m_SkillText.text = petData.m_strSkillDesc;
				}
				break;
			case PetUIState.NomalLevel:
				m_UpgradeDescriptionGroup.SetActive(true);
				m_DescriptionGroup.SetActive(false);
				// NomalLevel reads the entry for the next level, so it needs level+1 to be inside
				// the list.
				if ((level+1) < petData.m_LevelList.Count)
				{
					m_GoldAddText1.text = string.Format("{0}%", petData.m_LevelList[level].m_nGoldAdd);
					m_ScoreAddText1.text = string.Format("{0}%", petData.m_LevelList[level].m_nScoreAdd);
					m_GoldAddText2.text = string.Format("{0}%", petData.m_LevelList[level+1].m_nGoldAdd);
					m_ScoreAddText2.text = string.Format("{0}%", petData.m_LevelList[level+1].m_nScoreAdd);
					m_SkillText1.text = petData.m_strSkillDesc;
				}
				break;
		}
	}
	/// <summary>
	/// Sets the feed value.
	/// </summary>
	/// <param name="petData">Pet data.</param>
	/// <param name="petInsData">Pet instance data.</param>
	private void SetFeed(PetData petData, PetInstanceData petInsData)
	{
		switch (m_petUIState)
		{
			case PetUIState.NotCollected:
			case PetUIState.NotCollectedComplete:
			case PetUIState.CollectedComplete:
			case PetUIState.Level0:
			case PetUIState.MaxLevel:
				m_FeedBar.gameObject.SetActive(false);
				m_FoodIcon.gameObject.SetActive(false);
				m_FeedGroup.SetActive(false);
				break;
			case PetUIState.Level1:
			case PetUIState.NomalLevel:
				int level  = petInsData.iLevel.Value;
				m_FeedBar.gameObject.SetActive(true);
				m_FoodIcon.gameObject.SetActive(true);
				// Level1 and NomalLevel assume m_LevelList has an entry for the current level and
				// that the food item template exists.
				TemplateData itemData = ItemMgr.Instance().GetItemTemplateData(m_petData.m_LevelList[level].m_nItemFoodId);
				m_FoodIcon.spriteName = itemData.m_strImgID;
				//show feed button
				m_FeedGroup.SetActive(true);
				m_FeedOperationIcon.spriteName = itemData.m_strImgID;
				// A zero or negative m_nItemMax would divide by zero, so the bar and text are left
				// unchanged.
				if (petData.m_LevelList[level].m_nItemMax > 0)
				{
					m_FeedBarTargetValue = (float)petInsData.iFood.Value/(float)petData.m_LevelList[level].m_nItemMax;
					// The bar only animates upward in Update. A lower target, for example after a
					// level up resets food, snaps at once.
					if(m_FeedBar.value > m_FeedBarTargetValue)
					{
						m_FeedBar.value = m_FeedBarTargetValue;
					}
					m_FeedProgressText.text = string.Format("{0}/{1}",petInsData.iFood.Value,petData.m_LevelList[level].m_nItemMax);
				}
				m_FeedNum.text = petData.m_LevelList[level].m_nFoodNum.ToString();
				break;
		}
	}

	/// <summary>
	/// Sets the note.
	/// </summary>
	/// <param name="petData">Pet data.</param>
	/// <param name="petInsData">Pet instance data.</param>
	private void SetNote(PetData petData, PetInstanceData petInsData)
	{
		switch (m_petUIState)
		{
			case PetUIState.NotCollected:
			case PetUIState.NotCollectedComplete:
				m_DesTitleText.spriteName = "CW-weishouji";
				m_CollectionState.SetActive(true);
				// m_strGetDesc is a format string that takes the needed egg count as {0}.
				m_GetProgreesMaxText.text = string.Format(petData.m_strGetDesc,petData.m_nGetNum);
				m_GetProgressText.text = string.Format("{0}", petInsData.iCollect.Value);
				if (petData.m_nGetNum > 0)
				{
					m_GetProgressBar.value = (float)petInsData.iCollect.Value/(float)petData.m_nGetNum;
				}
				break;
			case PetUIState.CollectedComplete:
				Debug.Log("SetNote collected complete");
				m_DesTitleText.spriteName = "CW-weifuhua";
				m_CollectionState.SetActive(false);
				m_FuhuaButton.gameObject.SetActive(true);
			break;
			case PetUIState.Level0:
				m_DesTitleText.spriteName = "CW-weifuhua";
				m_CollectionState.SetActive(false);
				m_FuhuaButton.gameObject.SetActive(false);
				m_HatchTime.gameObject.SetActive(true);
				// The remaining time comes from the stored absolute hatch time, so the countdown
				// survives a restart.
				m_BornTimeLeft = m_petInstanceData.iBornTime.Value - Utility.GetUnixTimeStamp();
				if(m_BornTimeLeft < 0)
				{
					m_BornTimeLeft = 0;
				}
				// Shows minutes and seconds only, and hours wrap. For example 3725 seconds shows
				// 02:05.
				m_HatchTime.text = string.Format("{0:00}:{1:00}",(m_BornTimeLeft/60)%60, m_BornTimeLeft%60);
				break;
			case PetUIState.Level1:
				m_DesTitleText.spriteName = "CW-shuxing2";
				m_CollectionState.SetActive(false);
				m_HatchTime.gameObject.SetActive(false);
				m_CarryNote.gameObject.SetActive(true);
				break;
			case PetUIState.NomalLevel:
				m_CollectionState.SetActive(false);
				//CarryNote display iz like idle , so hide it
				m_HatchTime.gameObject.SetActive(false);
				m_CarryNote.gameObject.SetActive(false);
				//Show or hide pet carry button
				m_CarryButton.gameObject.SetActive(!m_CarryToggle.value);
				m_CarryBackButton.gameObject.SetActive(m_CarryToggle.value);
				break;
			case PetUIState.MaxLevel:	
				m_DesTitleText.spriteName = "CW-shuxing2";
				m_CollectionState.SetActive(false);
				//CarryNote display iz like idle , so hide it
				m_HatchTime.gameObject.SetActive(false);
				m_CarryNote.gameObject.SetActive(false);
				//Show or hide pet carry button
				m_CarryButton.gameObject.SetActive(!m_CarryToggle.value);
				m_CarryBackButton.gameObject.SetActive(m_CarryToggle.value);
				//Show max level symbol
				m_LevelMax.gameObject.SetActive(true);
				break;
			
		}
	}
	/// <summary>
	/// Handyman coroutine to creat pet model
	/// </summary>
	/// <param name="model">Model.</param>
	/// <param name="petPos">Pet position.</param>
	private IEnumerator CreatePetMode(string model,Transform petPos)
	{
		// The model is loaded only when there is none yet or its name differs. A matching name
		// keeps the existing object, so the state can be set again without reloading.
		if(m_pet == null)
		{
			yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(model));
			m_pet = LoadAssetManager.Instance().GetGameObj(model);
			if(m_pet != null && petPos != null)
			{
				m_pet.transform.parent = petPos;
				m_pet.transform.localPosition = Vector3.zero;
				m_pet.transform.localRotation = Quaternion.identity;
			}
			else
			{
				Debug.LogError("m_pet" + model + " or petPos null!");
			}
		}
		else if (m_pet.name != model)
		{
			// The old model is destroyed before the load starts, so the slot is empty while the
			// new one loads.
			Destroy(m_pet);
			m_pet = null;
			yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(model));
			m_pet = LoadAssetManager.Instance().GetGameObj(model);
			if(m_pet != null && petPos != null)
			{
				m_pet.transform.parent = petPos;
				m_pet.transform.localPosition = Vector3.zero;
				m_pet.transform.localRotation = Quaternion.identity;
			}
			else
			{
				Debug.LogError("m_pet" + model + " or petPos null!");
			}
		}
	}
	/// <summary>
	/// Sets the pet model.
	/// </summary>
	/// <param name="petData">Pet data.</param>
	/// <param name="petInsData">Pet IntnaceData.</param>
	private void SetPetModel(PetData petData, PetInstanceData petInsData)
	{
		switch (m_petUIState)
		{
		case PetUIState.NotCollected:
		case PetUIState.NotCollectedComplete:
			m_petPos = m_petUiView.transform.FindChild("PetEggPosition");
			StartCoroutine(CreatePetMode(petData.m_strBeforeGetModel,m_petPos));
			break;
		case PetUIState.CollectedComplete:
		case PetUIState.Level0:
			m_petPos = m_petUiView.transform.FindChild("PetEggPosition");
			StartCoroutine(CreatePetMode(petData.m_strEggModel,m_petPos));
			break;
			case PetUIState.Level1:
			m_petPos = m_petUiView.transform.FindChild("PetEggPosition");
			StartCoroutine(CreatePetMode(petData.m_strEggBrokenModel,m_petPos));
			break;
		case PetUIState.NomalLevel:
		case PetUIState.MaxLevel:
			// Hatched pets use a placement child named per pet; egg states all share
			// PetEggPosition.
			m_petPos = m_petUiView.transform.FindChild(petData.m_strPetPos);
			if(m_petPos!= null)
			{
				StartCoroutine(CreatePetMode(petData.m_strPetModel,m_petPos));
			}
			else
			{
				Debug.LogError("Can't find pos " + petData.m_strPetPos + " to place Pet");	
			}
			break;
		}
	}

/// <summary>
	/// Raises the pet UI state change event.
	/// </summary>
	/// <param name="state">State.</param>
	private void OnPetUIStateChange(PetUIState state)
	{
		ShowPetUI(m_petData, m_petInstanceData);
	}
	/// <summary>
	/// Shows the pet UI.
	/// </summary>
	/// <param name="petData">Pet data.</param>
	/// <param name="petInsData">Pet instance data.</param>
	private void ShowPetUI(PetData petData, PetInstanceData petInsData)
	{
		// For never-collected pets a blank instance, level 0 and collect 0, is built only for
		// display and is not stored.
		if (petInsData == null)
		{
			petInsData = new PetInstanceData();
			petInsData.iPetID = petData.m_nID;
		}
		m_PetNameText.text = petData.m_strName;
		SetLevel(petInsData);
		SetAddDescription(petData, petInsData);
		SetFeed(petData, petInsData);
		SetNote(petData, petInsData);
		SetPetModel(petData, petInsData);
		
		int curPetID = Master.Instance().CurrentPetID;
		// The toggle mirrors the saved companion only for pets that can be carried, which are
		// level 2 and up.
		if (m_petUIState ==  PetUIState.NomalLevel || m_petUIState ==  PetUIState.MaxLevel)
		{
			m_CarryToggle.value = (petData.m_nID == curPetID );
		}
	}

	/// <summary>
	/// Handling Bornt time left for eggs. And feed bar value
	/// will be upated every update cycle
	/// </summary>
	void Update () 
	{
		// The countdown ticks roughly once per second on smoothed frame time. When it reaches zero
		// the level up starts.
		if (m_petUIState == PetUIState.Level0)
		{
			m_bornTimer+=Time.smoothDeltaTime;
			if (m_bornTimer > 1)
			{
				m_bornTimer = 0;
				if (m_BornTimeLeft > 0)
				{
					m_BornTimeLeft-=1;
					m_HatchTime.text = string.Format("{0:00}:{1:00}",(m_BornTimeLeft/60)%60, m_BornTimeLeft%60);
				}
				else
				{
					// Level up runs again each second until the state leaves Level0, because
					// m_BornTimeLeft stays 0.
					StartCoroutine(PetLevelUP());
				}
			}
		}
		if(m_FeedBar.value < m_FeedBarTargetValue)
		{
			// Lerp only approaches the target, so the last gap under 0.01 is snapped closed.
			if(m_FeedBarTargetValue - m_FeedBar.value < 0.01)
			{
				m_FeedBar.value = m_FeedBarTargetValue;
			}
			else
			{
				m_FeedBar.value = Mathf.Lerp(m_FeedBar.value,m_FeedBarTargetValue,Time.deltaTime*5);
			}
		}
		else if(m_FeedBar.value > m_FeedBarTargetValue)
		{
			// Overshoot resets to 0 and the bar then animates up to the target again.
			m_FeedBar.value = 0;
		}
	}
	
	
	private IEnumerator LoadPetShopBuyUI(int itemID)
	{		
		yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("BuyPetItemsUI"));
		GameObject petShopUI = LoadAssetManager.Instance().GetGameObj("BuyPetItemsUI");
		if (petShopUI != null)
		{
			petShopUI.transform.position = new Vector3(0f, 20f, 0f);
			BuyPetItemsUI model = petShopUI.GetComponent<BuyPetItemsUI>();
			model.Init(itemID);
		}
	}
	
	/// <summary>
	/// Raises the feed button event.
	/// </summary>
	/// <param name="obj">Object.</param>
	private void onFeedButton(GameObject obj)
	{
		if (m_petInstanceData != null && m_petData.m_LevelList.Count > m_petInstanceData.iLevel.Value)
		{		
			PetLevelData curPetData = m_petData.m_LevelList[m_petInstanceData.iLevel.Value];
			int nFoodID = curPetData.m_nItemFoodId;
			int nFoodCount = m_package.GetItemCount(nFoodID);
			// When there is not enough food, the shop opens instead. The coroutine is started by
			// name so the earlier one can be stopped first and two shop windows are not opened.
			if(nFoodCount < curPetData.m_nFoodNum)
			{
				StopCoroutine("LoadPetShopBuyUI");
				StartCoroutine("LoadPetShopBuyUI",nFoodID);
			}
			else
			{
				StartCoroutine(FeedProcess(curPetData, nFoodID, nFoodCount));
			}
		}
	}

	private IEnumerator FeedProcess(PetLevelData leveldata, int foodid, int foodcount)
	{
		// Food is taken from the package and the pet's food total is saved before the level-up
		// check, so a level up works on the saved total.
		m_package.UpdateItemCount(foodid, -1*leveldata.m_nFoodNum);
		StatisticManager.Instance().ReportEvent_items(foodid, -1*leveldata.m_nFoodNum,EStatGetWay.PetFeed);
		
		m_petInstanceData.iFood.Value += leveldata.m_nFoodNum;
		LocalDataBaseHandle.HandlePetDataItem(m_petInstanceData, SQLHandle.Update);
		SetPetUIState(m_petData, m_petInstanceData);
		// Level up fires once the food total reaches or steps past m_nItemMax.
		if (m_petInstanceData.iLevel.Value < m_petData.m_LevelList.Count && m_petInstanceData.iFood.Value  >= m_petData.m_LevelList[m_petInstanceData.iLevel.Value].m_nItemMax )
		{					
			yield return StartCoroutine(PetLevelUP());
		}
		else if (m_pet != null)
		{
			m_pet.SendMessage("StopEffect_LevelUp", SendMessageOptions.DontRequireReceiver);
			m_pet.SendMessage("StopEffect_Eat", SendMessageOptions.DontRequireReceiver);
			m_pet.SendMessage("StartEffect_Eat", SendMessageOptions.DontRequireReceiver);
		}
		//上报宠物喂食
		StatisticManager.Instance().ReportEvent_pet_exp(m_petInstanceData.iPetID, leveldata.m_nFoodNum, EStatGetWay.PetFeed,
			m_petInstanceData.iFood.Value - leveldata.m_nFoodNum, m_petInstanceData.iFood.Value, m_petInstanceData.iLevel.Value);
	}

	/// <summary>
	/// Raises the carry button event.
	/// </summary>
	/// <param name="obj">GameObject.</param>
	private void onCarryButton(GameObject obj)
	{
		m_CarryToggle.value = true;
		Master.Instance().CurrentPetID = m_petData.m_nID;
		LocalDataBaseHandle.HandleMasterItem("CurrentUsePetId",Master.Instance().CurrentPetID.ToString());
	}

	/// <summary>
	/// Raises the carry back button event.
	/// </summary>
	/// <param name="obj">GameObject.</param>
	private void onCarryBackButton(GameObject obj)
	{
		m_CarryToggle.value = false;
		// Pet id 0 means no companion. GetCurrentPetAddData returns no bonus for 0.
		Master.Instance().CurrentPetID = 0;
		LocalDataBaseHandle.HandleMasterItem("CurrentUsePetId","0");

	}

	/// <summary>
	/// Raises the goto get button event.
	/// </summary>
	/// <param name="obj">GameObject.</param>
	private void onGotoGetButton(GameObject obj)
	{
		m_PetUI.GotoCollect();
	}

	/// <summary>
	/// Raises the fuhua button event.
	/// Change UI data states and respective UI components
	/// also update local database on Pet's status 
	/// </summary>
	/// <param name="obj">Object.</param>
	private void onFuhuaButton(GameObject obj)
	{
		if (m_petUIState == PetUIState.CollectedComplete)
		{
			// The setter redraws the card as Level0 before the hatch time is stored, so SetNote
			// reads the old iBornTime. The countdown fields are then set by hand.
			m_petUIState = PetUIState.Level0;
			m_CollectionState.SetActive(false);
			m_HatchTime.gameObject.SetActive(true);
			m_petInstanceData.iBornTime.Value = Utility.GetUnixTimeStamp()+m_petData.m_nBornSecond;
			LocalDataBaseHandle.HandlePetDataItem(m_petInstanceData, SQLHandle.Update);
			m_BornTimeLeft = m_petData.m_nBornSecond;
			m_HatchTime.text = string.Format("{0:00}:{1:00}",(m_BornTimeLeft/60)%60, m_BornTimeLeft%60);
			m_FuhuaButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Handle pet level ups
	/// </summary>
	/// <returns>the level up.</returns>
	private IEnumerator PetLevelUP()
	{
		// The feed button stays off during the animation delay so a second feed cannot start
		// another level up.
		m_FeedButton.isEnabled = false;
		if (m_pet != null)
		{
			m_pet.SendMessage("StopEffect_LevelUp", SendMessageOptions.DontRequireReceiver);
			m_pet.SendMessage("StartEffect_LevelUp", SendMessageOptions.DontRequireReceiver);
		}
		//LevelUp Description
		m_LvTextTween.ResetToBeginning();
		m_LvTextTween.enabled = true;
		yield return new WaitForSeconds(0.2f);
		// The level is raised after the tween delay, and food resets to 0 for the new level's bar.
		m_petInstanceData.iLevel.Value  ++;
		m_petInstanceData.iFood.Value = 0;
		// The state is set before saving, so the card redraws at the new level even if saving
		// changes nothing.
		SetPetUIState(m_petData, m_petInstanceData);
		LocalDataBaseHandle.HandlePetDataItem(m_petInstanceData,SQLHandle.Update);
		Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_PET_LEVEL, m_petInstanceData.iPetID, m_petInstanceData.iLevel.Value);
		//Reaching level 2 activates this achievement, just update once
		if(m_petInstanceData.iLevel.Value == 2)
		{
			AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_PETS,Master.Instance().GetPetList().GetPetCollectedCount());
			Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_HATCH_EGG, m_petInstanceData.iPetID, 0);
		}
		m_FeedButton.isEnabled = true;
	}

	public void OnCarryChange()
	{
		// Carry buttons exist only for hatched pets, level 2 and up.
		if(m_petInstanceData != null && m_petInstanceData.iLevel.Value > 1)
		{
			m_CarryButton.gameObject.SetActive(!m_CarryToggle.value);
			m_CarryBackButton.gameObject.SetActive(m_CarryToggle.value);
		}
	}

	public void SetPetCamera()
	{
		m_petUiView.camera.enabled = true;
	}
}
