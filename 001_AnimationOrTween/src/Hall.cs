/*
 * Drives the hall scene. Start loads saved player data and runs LoadHallScene. That coroutine
 * loads the map and UI assets, finds the spawn and camera transforms in the map, builds the
 * per-mission bone list, spawns the persistent master object with its avatar, kart and pet, then
 * picks the opening view from a static wait state. Role switching works as a handshake:
 * DelayShowMatser animates the master out and back while LoadSwitchRole fills a shared avatar
 * cache and sets completion and error flags. Finger motion events become swipe and move events for
 * other components. LoadGameLevel attaches the kart and pet to the master and then loads the game
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Hall : MonoBehaviour
{
    /// <summary>
    /// Swipe-detection phase for one finger gesture; Detecting lasts from touch-down until a swipe
    /// fires or the finger lifts.
    /// </summary>
    private enum FingerDetectState
    {
        None = 0,
        Detecting = 1,
    }

    /// <summary>
    /// Writes the static state that LoadHallScene reads on its next run. Because the field is
    /// static, a value set before a scene change is still there when the hall loads again.
    /// LoadMaster resets it to HALL_WAIT_BEGIN whenever it has to create the master object.
    /// </summary>
    public static void HallShowType( HallWaitState showType)
    {
        mHallWaitState = showType;
    }
    /// <summary>
    /// Forwards to the stage drag view. Without a drag view the getter reports false and the setter
    /// drops the value.
    /// </summary>
    public bool ISListenerFingerMove
    {
        get 
        {
            if (mStageDragView != null)
                return mStageDragView.ISListenerFingerMove;
            return false;
        }
        set 
        {
            if (mStageDragView != null)
                mStageDragView.ISListenerFingerMove = value;
        }
    }
    /// <summary>
    /// True only when an avatar for this role id is cached in mRoleAvatarList, whether that avatar
    /// is active or hidden.
    /// </summary>
    public bool HasRoleAvatar( int nRoleID )
    {
        if (mRoleAvatarList.ContainsKey(nRoleID))
            return true;
        return false;
    }
    public HallStageDragView GetDragView()
    {
        return mStageDragView;
    }
    public List<Transform> GetBoneList()
    {
        return mBoneList;
    }
    /// <summary>
    /// Bone indices follow the child order of map01_F/BornPoints. With 5 children, indices 0 to 4
    /// are valid; 5 or -1 logs an error and returns null.
    /// </summary>
    public Transform GetBonePoint( int nIndex )
    {
        if (nIndex < 0 || nIndex >= mBoneList.Count)
        {
            Debug.LogError(string.Format("-----Master bone point [{0}] is null", nIndex ));
            return null;
        }
        return mBoneList[nIndex];
    }
    /// <summary>
    /// Checks the role that is targeted by the latest selection (mNextRoleID), not the role that is
    /// currently shown.
    /// </summary>
    public bool GetRoleIsUnLock()
    {
        return Master.Instance().GetRoleList().HasRole(mNextRoleID);
    }
    /// <summary>
    /// Sets HEROLOAD for the duration of the swap so the state checks read as busy. Passing null
    /// removes the current kart. Otherwise the new kart is detached, reset, and placed at the kart
    /// spawn, then replaces the old kart node.
    /// </summary>
    public void ChangeKart( Transform kart )
    {
        Debug.Log( string.Format( "-----Change Kart-----" ));

        mHeroState = HeroState.HEROLOAD;
        if (kart == null)
        {
            Destroy(mKartNode);
            mKartNode = null;
        }
        else
        {
            // If the kart spawn was never found, the kart is kept but not repositioned or renamed.
            if (kart != null && mBornKart != null)
            {
                kart.parent = null;
                kart.localPosition = Vector3.zero;
                kart.localRotation = Quaternion.identity;
                kart.localScale = Vector3.one;
                kart.position = mBornKart.position;
                kart.localScale = mBornKart.localScale;
                kart.rotation = mBornKart.rotation;
                kart.tag = Master.Instance().KartTag;
                kart.name = Master.Instance().KartTag;
            }           
            if (mKartNode != null)
            {
                Destroy(mKartNode);
                mKartNode = null;
            }
            
            mKartNode = kart.gameObject;
        }
        
        // The method is synchronous, so callers always see HEROWAIT again once it returns.
        mHeroState = HeroState.HEROWAIT;
    }
    /// <summary>
    /// Index rules match GetBonePoint, so UpdateMission(n) refreshes the StageItemShow on the same
    /// bone the master stands on for mission n.
    /// </summary>
    public void UpdateMission(int nIndex)
    {
        if (nIndex > mBoneList.Count - 1 || nIndex < 0)
        {
            Debug.LogError(string.Format("-----UpdateMission [{0}] fail!", nIndex));
            return;
        }

        StageItemShow model = mBoneList[nIndex].GetComponent<StageItemShow>();
        if (model != null)
        {
            model.ShowMessage();
        }
        else
        {
            Debug.LogError(string.Format("-----Find StageItemShow fail, Mission[{0}]", nIndex ));
        }
    }
    /// <summary>
    /// Hall entry points gate on this: no stage map and no other UI while a role switch (HERORUN)
    /// or kart change (HEROLOAD) is in progress.
    /// </summary>
    public bool RoleCanEnjoyStageMap()
    {
        if (mHeroState == HeroState.HEROWAIT)
            return true;
        return false;
    }
    /// <summary>
    /// Hides the hall UI straight away, then hands the scene change to a coroutine.
    /// </summary>
    public void LoadGameLevel()
    {
        if (mHallUI != null)
            mHallUI.SetActive(false);

        StartCoroutine(LoadGameLevel_Coroutine());
    }
    /// <summary>
    /// Sequence: show the loading UI, replace the hall avatar with the in-game one, attach the pet
    /// and kart under the master, request the role's sound clips, then load the Game scene. The
    /// master was made DontDestroyOnLoad in LoadMaster, so anything parented under it is carried
    /// into the next scene.
    /// </summary>
    IEnumerator LoadGameLevel_Coroutine()
    {
        GameSceneUIMgr.LoadingUIShowType ShowType  = GameSceneUIMgr.LoadingUIShowType.LOADUI_SHOW_NORMAL;
        if (Master.Instance().CurGameMode == GameMode.GAME_MODE_STAGE)
        {
            ShowType = GameSceneUIMgr.LoadingUIShowType.LOADUI_SHOW_STAGE;
        }

        // When GameSceneUIMgr cannot show an existing loading UI, one is loaded here, kept across
        // the scene load, and registered with GameSceneUIMgr.
        if (!GameSceneUIMgr.ShowLoadingUI(ShowType))
        {
            yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("LoadingUI"));
            GameObject loadingUI = LoadAssetManager.Instance().GetGameObj("LoadingUI");
            if (loadingUI != null)
            {
                loadingUI.SetActive(true);

                LoadingUI model = loadingUI.GetComponent<LoadingUI>();
                if (model != null && ShowType == GameSceneUIMgr.LoadingUIShowType.LOADUI_SHOW_STAGE)
                {
                    model.IsShowStageTips(true);
                }
                GameObject.DontDestroyOnLoad(loadingUI);
                GameSceneUIMgr.InitLoadIngUI(loadingUI);
            }
        }


        // delete avatar
        GameObject avatarobj = GameObject.FindGameObjectWithTag(Master.Instance().AvatarTag);
        if (avatarobj != null)
        {
            Destroy(avatarobj);
            // Destroy only takes effect at the end of the frame. Waiting one frame means the old
            // avatar is gone before the new one takes the avatar tag.
            yield return 1;
            avatarobj = null;
        }

        // switch avatar and kart
        if (Master.Instance().GetPerpetualQuality().CurKartID != 0)
        {
            // set avatar kart
            yield return StartCoroutine(LoadAvatar(Master.Instance().CurRoleID, true));
        }
        else
        {
            // only avatar
            yield return StartCoroutine(LoadAvatar(Master.Instance().CurRoleID, false));
        }

        // add pet node
        if (m_PetNode != null)
        {
            // Local position, rotation and scale are reset so the pet sits exactly at the master's
            // origin.
            m_PetNode.transform.parent = mMasterObj.transform;
            m_PetNode.transform.localPosition = Vector3.zero;
            m_PetNode.transform.localRotation = Quaternion.identity;
            m_PetNode.transform.localScale = Vector3.one;
        }

        // add kart node
        if (mKartNode != null)
        {
            // The kart is zeroed under the master the same way, so it moves with the master into
            // the game scene.
            mKartNode.transform.parent = mMasterObj.transform;
            mKartNode.transform.localPosition = Vector3.zero;
            mKartNode.transform.localRotation = Quaternion.identity;
            mKartNode.transform.localScale = Vector3.one;
        }
        
        // loading sound
        MasterUniqueAttribute uniqueAtt = Master.Instance().GetUniqueAttribute();
        if (uniqueAtt != null)
        {
            // Six role sound ids are passed to the audio manager before the scene change; the
            // returned clips are not kept here.
            AudioMgr.Instance().GetAudioClip(uniqueAtt.mRoleSoundEffect.iRoleAddSpeed);
            AudioMgr.Instance().GetAudioClip(uniqueAtt.mRoleSoundEffect.iRoleJumpBallon);
            AudioMgr.Instance().GetAudioClip(uniqueAtt.mRoleSoundEffect.iRoleBossCommon);
            AudioMgr.Instance().GetAudioClip(uniqueAtt.mRoleSoundEffect.iRoleStage3Stars);
            AudioMgr.Instance().GetAudioClip(uniqueAtt.mRoleSoundEffect.iRoleUseSkill);
            AudioMgr.Instance().GetAudioClip(uniqueAtt.mRoleSoundEffect.iRoleRollerCar);
        }

        // Scene is loaded by name. The master, and everything parented under it, is kept across
        // the load.
        Application.LoadLevel("Game");
    }
    /// <summary>
    /// Must run before LoadHallScene starts so that each UpdateLoadingProgress call reaches the
    /// splash UI.
    /// </summary>
    void GetStartLoadingUI()
    {
        GameObject loadingObj = GameObject.Find("StartLoadingUI");
        if (loadingObj != null)
        {
            mStartLoadingUI = loadingObj.GetComponent<StartLoadingUI>();
        }
    }
    void UpdateLoadingProgress()
    {
        if (mStartLoadingUI != null)
            mStartLoadingUI.UpdateProgress();
    }
    /// <summary>
    /// Started once from Start. Each missing asset is loaded in turn, with one progress tick per
    /// load. A missing asset or map node logs an error, hides the loading UI and ends the coroutine
    /// early. Later steps rely on every reference checked at the two validation points.
    /// </summary>
    private IEnumerator LoadHallScene()
    {
        if (mHallMap == null)
        {
            yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("HallMap"));
            mHallMap = LoadAssetManager.Instance().GetGameObj("HallMap");

            UpdateLoadingProgress();
        }
        if (mHallUI == null)
        {
            yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("HallUI"));
            mHallUI = LoadAssetManager.Instance().GetGameObj("HallUI");

            UpdateLoadingProgress();
        }
        if (mStageSelectUI == null)
        {
            yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("StageSelectUI"));
            mStageSelectUI = LoadAssetManager.Instance().GetGameObj("StageSelectUI");

            UpdateLoadingProgress();
        }

        if (mHallUI == null 
            || mHallMap == null 
            || mStageSelectUI == null)
        {
            Debug.LogError(string.Format("-----LoadHallScene fail, UI is null!"));
            GameSceneUIMgr.HideLoadingUI();
            yield break;
        }

        // Both UI roots stay hidden while the rest of the hall is built; the hall UI is only shown
        // after the master and pet exist.
        mHallUIModel = mHallUI.GetComponent<HallUI>();
        mStageUIModel = mStageSelectUI.GetComponent<StageSelectUI>();
        // start not show stageui
        mStageSelectUI.SetActive(false);
        mHallUI.SetActive(false);

        // Any non-instruction yield value resumes on the next frame, so this is a one-frame pause.
        yield return 1;

        // daily gift
        yield return StartCoroutine(LoadDailyGiftUI());

        if (null != mHallMap)
        {
            // 初始化出生点
            Utility.InitTransform("StartLocation01", mHallMap.transform, ref mBornTransform1);
            Utility.InitTransform("StartLocation02", mHallMap.transform, ref mBornTransform2);
            Utility.InitTransform("StartLocation03", mHallMap.transform, ref mBornKart);
            // The pet spawn reuses the master's first start location, so the pet spawns at the
            // same transform as the master.
            Utility.InitTransform("StartLocation01", mHallMap.transform, ref mBornPet);

            // 初始化摄像机控制器
            Utility.InitComponent<HallCamera>("Main Camera", mHallMap.transform, ref mCameraCtr);

            Utility.InitGameObject("Main Camera", mHallMap.transform, ref mCamera0);
            Utility.InitGameObject("map01_F", mHallMap.transform, ref mMap01);
            Utility.InitGameObject("Camera1", mHallMap.transform, ref mCamera1);
            Utility.InitTransform("map01_F/BornPoints", mHallMap.transform, ref mBornPoints);
            Utility.InitTransform("map01_F/DownPoint", mHallMap.transform, ref mTFDownPoint);
            Utility.InitTransform("map01_F/UpPoint", mHallMap.transform, ref mTFUpPoint);
            Utility.InitTransform("map01_F/CenterPoint", mHallMap.transform, ref mTFCenterPoint);
        }
        if (null == mBornTransform1 || null == mBornTransform2 || null == mCameraCtr
            || null == mCamera0 || mMap01 == null || null == mCamera1
            || null == mStageUIModel || null == mBornPoints || mTFDownPoint == null || null == mTFUpPoint || null == mTFCenterPoint)
        {
            Debug.LogError(string.Format("Can't find born object in hall map!"));
            GameSceneUIMgr.HideLoadingUI();
            yield break;
        }

        // Only direct children are taken, in hierarchy order. Mission index n therefore maps to
        // child n of BornPoints.
        int nCount = mBornPoints.childCount;
        for (int i = 0; i < nCount; ++i )
        {
            Transform TF = mBornPoints.GetChild(i);
            if( null != TF )
            {
                mBoneList.Add(TF);
            }
        }
		
        // The drag view receives this Hall and the stage UI model so it can call back into
        // GetBonePoint and related methods.
        mStageDragView = mMap01.GetComponent<HallStageDragView>();
        if (mStageDragView != null)
        {
            mStageDragView.InitData(this, mStageUIModel);
        }

		// Camera0 is the hall view and Camera1 is the stage-map view. JoinStageMap and
		// LeaveStageMap swap the two.
		mCamera0.SetActive(true);
        mCamera1.SetActive(false);
        
		// init UI instance
        if (null != mHallUI)
        {
            HallUI model = mHallUI.GetComponent<HallUI>();
            if (null != model)
            {
                model.Init(this);
            }
        }

        // load master
        yield return StartCoroutine(LoadMaster(Master.Instance().CurRoleID));
        // The master is placed on the first start location after the avatar is loaded, whether the
        // master was created now or kept from a previous scene.
        SetMasterBorn(mBornTransform1);

        UpdateLoadingProgress();

        // Started by name, unlike most coroutines here.
        yield return StartCoroutine("LoadPet");

        UpdateLoadingProgress();

        // show UI
        mHallUI.SetActive(true);

        // Picks the opening view. SHOW slides the camera and presses Start once. STAGE turns off
        // swipes, presses Start, waits one frame, and presses it again to reach stage select. On a
        // fresh master this is always BEGIN, because LoadMaster resets the state.
        switch (mHallWaitState)
        {
            case HallWaitState.HALL_WAIT_BEGIN:
                break;
            case HallWaitState.HALL_WAIT_SHOW:
                ShowCamera1();
                if (mHallUIModel != null)
                {
                    mHallUIModel.OnBtnStart(null);
                }
                break;
            case HallWaitState.HALL_WAIT_STAGE:

                // to stage select
                HallUI.ISListenerFingerSwipe(false);
                ShowCamera1();
                if (mHallUIModel != null)
                {
                    mHallUIModel.OnBtnStart(null);
                }
                // A one-frame pause, like yield return 1, between the two simulated button
                // presses.
                yield return 2;

                if (mHallUIModel != null)
                {
                    mHallUIModel.OnBtnStart(null);
                }

                break;
        }

        // UI		
        GameSceneUIMgr.HideLoadingUI();
        if (mStartLoadingUI != null)
        {
            mStartLoadingUI.LoadingOK();
        }
        
        AudioMgr.Instance().PlayBackGroundMusic(AudioType.AD_BACKGROUND_HALL);
    }
    /// <summary>
    /// Only a result of 1 from CanGetDailyGift loads the gift UI. The gift object is moved to (0,
    /// 10, 0) once it exists.
    /// </summary>
    IEnumerator LoadDailyGiftUI()
    {
        Master.PerpetualQuality perpetualQuality = Master.Instance().GetPerpetualQuality();
        int _result = CanGetDailyGift(perpetualQuality.LastGetDailyGiftTime, perpetualQuality.NextGetDailyGiftTime, perpetualQuality.ServerTime);

        if (_result == 1)
        {
            yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("DailyGift"));
            GameObject dailyGift = LoadAssetManager.Instance().GetGameObj("DailyGift");
            if (dailyGift != null)
            {
                dailyGift.transform.position = new Vector3(0, 10, 0);
            }
        }
    }
    /// <summary>
    /// Clears the pending-change flag and restarts SwitchPet by name. Any SwitchPet still running
    /// from an earlier change is stopped first.
    /// </summary>
    void HandleOnCurrentPetIDChangeEvent(int v)
    {
        Master.Instance().mCurrentPetIDChangeFlag = false;
        StopCoroutine("SwitchPet");
        StartCoroutine("SwitchPet");
    }
    /// <summary>
    /// Destroys the current pet, waits one frame so the destroy completes, then loads the pet for
    /// the current id through LoadPet.
    /// </summary>
    IEnumerator SwitchPet()
    {
        m_PetNode = GameObject.Find( "Pet" );
        if (m_PetNode != null)
        {
            Destroy(m_PetNode);
            m_PetNode = null;
        }

        yield return null;

        yield return StartCoroutine(LoadPet());
    }
    /// <summary>
    /// Requires the master to exist. When no pet object is found, it loads the model for
    /// CurrentPetID; an id of 0 means no pet. When a pet already exists, it reuses it, starts a pet
    /// switch if a change flag is pending, and fetches the animator if it was never cached.
    /// </summary>
    IEnumerator LoadPet()
    {
        if (mMasterObj == null)
        {
            Debug.LogError("LoadPet mMasterObj null");
            yield break;
        }
            
        // The pet is found by name; LoadPet names the spawned pet with PetTag, so a pet spawned
        // earlier is found here.
        m_PetNode = GameObject.Find( Master.Instance().PetTag );
        int curPetId = Master.Instance().CurrentPetID;
        
        if (m_PetNode == null)
        {
            if (curPetId == 0)
            {
                yield break;
            }

            PetData petData = PetManager.Instance().GetPetData(curPetId);
            if (petData != null)
            {
                string petModel = petData.m_strPetModel;
                yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(petModel));
                m_PetNode = LoadAssetManager.Instance().GetGameObj(petModel);

                if (m_PetNode != null)
                {
                    // The pet is left at the scene root and placed at the pet spawn, not parented
                    // to the master, while the hall is shown.
                    m_PetNode.transform.parent = null;
                    m_PetNode.name = Master.Instance().PetTag;
                    m_PetNode.tag = Master.Instance().PetTag;
                    m_PetNode.transform.localPosition = Vector3.zero;
                    m_PetNode.transform.localRotation = Quaternion.identity;
                    m_PetNode.transform.localScale = Vector3.one;

                    Transform tf = m_PetNode.transform;
                    if (tf != null && mBornKart != null)
                    {
                        tf.position = mBornPet.position;
                        tf.localScale = mBornPet.localScale;
                        tf.rotation = mBornPet.rotation;
                    }
                }
                
                // show rest
                if (m_PetNode != null)
                {
                    m_PetAnimator = m_PetNode.GetComponent<Animator>();
                }
                ShowPetAnimation();
            }
        }
        else
        {
            if (Master.Instance().mCurrentPetIDChangeFlag)
            {
                HandleOnCurrentPetIDChangeEvent(curPetId);
            }

            if (m_PetAnimator == null)
            {
                if (m_PetNode != null)
                {
                    m_PetAnimator = m_PetNode.GetComponent<Animator>();
                }
                ShowPetAnimation();
            }
        }
    }
    /// <summary>
    /// Sets Speed to 0 and then fires Rest1 or Rest2 with equal odds; Random.Range(0, 2) on ints
    /// returns 0 or 1. It does nothing while no pet animator is cached.
    /// </summary>
    void ShowPetAnimation()
    {   
        if (m_PetAnimator != null)
        {
            m_PetAnimator.SetInteger("Speed", 0);
            int rodomIndex = Random.Range(0, 2);
            if (rodomIndex == 0)
            {
                m_PetAnimator.SetTrigger("Rest1");
            }
            else
            {
                m_PetAnimator.SetTrigger("Rest2");
            }
        }
        
    }
    /// <summary>
    /// Replays a rest animation once the timer exceeds mPetTimeMax. The timer resets to 0 rather
    /// than subtracting, so any overshoot is dropped. The timer runs even without a pet.
    /// </summary>
    void Update()
    {
        if (m_PetTimer > mPetTimeMax)
        {
            m_PetTimer = 0;
            ShowPetAnimation();
        }
        else
        {
            m_PetTimer += Time.deltaTime;
        }
    }
    /// <summary>
    /// Returns -1 when either time string is empty or when the next-claim time is earlier than the
    /// last claim, 0 when the server time has not yet passed the next-claim time, and 1 otherwise.
    /// Example: last claim at 10:00 one day, next at 10:00 the following day, server at 11:00 that
    /// day. Then ts is 3600 seconds, which is above 0, and next minus last is 86400 seconds, which
    /// is at least 0, so the result is 1.
    /// </summary>
    int CanGetDailyGift(string lastGetTime, string nextGetTime, System.DateTime dtServerTime)
    {
        if (string.IsNullOrEmpty(nextGetTime) || string.IsNullOrEmpty(lastGetTime))
        {
            return -1;
        }

        System.DateTime getDailyTime = System.DateTime.Parse(nextGetTime);

        System.TimeSpan ts = (dtServerTime - getDailyTime);
        if (ts.TotalSeconds > 0)
        {
            System.DateTime lastGetDailyTime = System.DateTime.Parse(lastGetTime);
            if ((getDailyTime - lastGetDailyTime).TotalSeconds >= 0)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// Owned roles load their stored star, level and exp. A role that is not owned gets the
    /// defaults from its unique attribute. If neither applies, Master keeps its previous values and
    /// its previous CurRoleID.
    /// </summary>
    void ResetRoleData(int nRoleID)
    {
        if (Master.Instance().GetRoleList().HasRole(nRoleID))
        {
            RoleData roleData = Master.Instance().GetRoleList().GetRoleData(nRoleID);
            Master.Instance().CurRoleID = nRoleID;
            Master.Instance().CurLife = roleData.iStar.Value;
            Master.Instance().CurLevel = roleData.iLevel.Value;
            Master.Instance().CurExp = roleData.iExp.Value;
        }
        else
        {
            MasterUniqueAttribute uniqueAtt = Master.Instance().GetUniqueAttribute(nRoleID);
            if (uniqueAtt != null)
            {
                Master.Instance().CurRoleID = nRoleID;
                Master.Instance().CurLife = uniqueAtt.iStar;
                Master.Instance().CurLevel = uniqueAtt.iLevel;
                Master.Instance().CurExp = uniqueAtt.iExp;
            }
        }
    }
    /// <summary>
    /// Copies world position, rotation and local scale from the target. A null target leaves the
    /// master where it is.
    /// </summary>
    public void SetMasterBorn( Transform born )
    {
        Transform tf = mMasterObj.transform;
        if (tf != null && born != null)
        {
            tf.position = born.position;
            tf.localScale = born.localScale;
            tf.rotation = born.rotation;
        }
    }
    /// <summary>
    /// The first hall entry after a fresh master was created, and any entry while not in stage
    /// mode, jump CurMissionID to the highest recorded mission. The master is then placed on that
    /// mission's bone; an out-of-range id leaves the master in place. Task progress is initialized
    /// for the same mission.
    /// </summary>
    public void UpdateMasterBorn()
    {
        if (mbFirstJoinGame)
        {
            mbFirstJoinGame = false;
            // hard code
            Master.Instance().CurMissionID = Master.Instance().GetMissionRecords().GetMaxMissionIndex();
        }

        // just select stage map
        if (Master.Instance().CurGameMode != GameMode.GAME_MODE_STAGE)
        {
            Master.Instance().CurMissionID = Master.Instance().GetMissionRecords().GetMaxMissionIndex();
            Master.Instance().CurGameMode = GameMode.GAME_MODE_STAGE;
        }

        Transform bone = GetBonePoint(Master.Instance().CurMissionID);
        if (bone != null)
            SetMasterBorn(bone);

        Master.Instance().GetTaskProgress().InitData(Master.Instance().CurMissionID);
    }
    /// <summary>
    /// The first-join flag is passed to the drag view and then cleared, so only the first stage-map
    /// entry during this Hall's lifetime is flagged. The master is placed on its mission bone
    /// before the drag view is asked to center on it.
    /// </summary>
    public void JoinStageMap()
    {
        IsFirstJoinStage(mbDirstJoinHallStage);
        mbDirstJoinHallStage = false;
        // create good master born
        UpdateMasterBorn();

        // master look center
        ShowMaster2Look();

        // camera change sight
        mCamera0.SetActive(false);
        mCamera1.SetActive(true);

        // active select ui
        mStageSelectUI.SetActive(true);
    }
    /// <summary>
    /// Reverses JoinStageMap: the master returns to the first start location, Camera0 is restored,
    /// and the hall UI replaces stage select.
    /// </summary>
    public void LeaveStageMap()
    {
        // create good master born
        SetMasterBorn(mBornTransform1);

        // camera change sight
        mCamera0.SetActive(true);
        mCamera1.SetActive(false);

        // active select ui
        mStageSelectUI.SetActive(false);
        mHallUI.SetActive( true );
    }
    /// <summary>
    /// Ignored unless the hero is idle, so a role switch cannot start while another switch or a
    /// kart change is running. Master.CurRoleID is set to the new role right away, before its
    /// avatar has loaded, and the switch animation is restarted by name.
    /// </summary>
    public void ShowMasterAnmation(SelectType select)
    {
        if (mHeroState != HeroState.HEROWAIT)
            return;

        mNextRoleID = Master.Instance().GetNextRoleID(mCurRoleID, select);
        if (OnSelecteRoleChangeEvent != null)
        {
            OnSelecteRoleChangeEvent(mNextRoleID);
        }

        Master.Instance().CurRoleID = mNextRoleID;

        // Tween Master
        StopCoroutine("DelayShowMatser");
        StartCoroutine("DelayShowMatser");
    }
    public bool CanJoinOtherUI()
    {
        return (mHeroState == HeroState.HEROWAIT) ? true : false;
    }
    /// <summary>
    /// Slides the camera controller to position 1.0; ShowCamera2 slides it to 0.0.
    /// </summary>
    public void ShowCamera1()
    {
        if (null != mCameraCtr)
        {
            mCameraCtr.SlideTo(1.0f);
        }
    }
    public void ShowCamera2()
    {
        if (null != mCameraCtr)
        {
            mCameraCtr.SlideTo(0.0f);
        }
    }
    /// <summary>
    /// Sets HERORUN to block new switches. It starts the avatar load in parallel when the role is
    /// not cached, and walks the master to the second start location over 0.5 seconds. It then
    /// polls every 0.1 seconds, showing the wait UI, until LoadSwitchRole sets complete or error.
    /// Next it hides the old avatar, activates the new one under the master, and walks back to the
    /// first start location.
    /// </summary>
    IEnumerator DelayShowMatser()
    {
        mHeroState = HeroState.HERORUN;

        if (mHallUIModel != null)
        {
            mHallUIModel.HideRoleMessage();
        }
        // save last role
        Master.Instance().GetPerpetualQuality().LastUseRoleID = new SafeInt( mNextRoleID );

        // Load avatar
        if (!mRoleAvatarList.ContainsKey(mNextRoleID))
        {
            StartCoroutine(LoadSwitchRole(mNextRoleID));
        }
        else
        {
            // A cached avatar needs no load, so the handshake flags are set to success straight
            // away.
            mLoadSwitchRoleComplete = true;
            mLoadSwitchRoleErr = false;
        }

        mMasterObj.transform.Rotate(new Vector3(0, 90, 0));
        iTween.MoveTo(mMasterObj, iTween.Hash("position", mBornTransform2.position, "time", 0.5, "easetype", "linear"));
        if (mAnimator != null)
        {
            mAnimator.SetBool("Change", true);
        }
        
        yield return new WaitForSeconds(0.5f);

        // rotate to OK postion
        SetMasterBorn(mBornTransform2);
        if (mAnimator != null)
        {
            mAnimator.SetBool("Change", false);
        }

        // wait for the switch to complete
        while ( true )
        {
            // The completion check comes first, so the wait UI only appears if the load is still
            // running after the walk-out.
            if (mLoadSwitchRoleComplete)
            {
                break;
            }

            ShowWaitUI.Instance().ShowUI(true);

            if (mLoadSwitchRoleErr)
            {
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        ShowWaitUI.Instance().ShowUI(false);

        if (mLoadSwitchRoleErr == true)
        {
            Debug.LogError(string.Format("-----DelayShowMatser LoadSwitchRole fail!"));
            mHeroState = HeroState.HEROWAIT;
            yield break;
        }

        mCurRoleID = mNextRoleID;
        ResetRoleData(mNextRoleID);

        // hide the avatar
        GameObject avatar = GameObject.FindGameObjectWithTag(Master.Instance().AvatarTag);
        if (avatar != null)
        {
            avatar.SetActive(false);
        }

        // active next role avatar
        if (!mRoleAvatarList.ContainsKey(mNextRoleID) || mRoleAvatarList[mNextRoleID] == null)
        {
            Debug.LogError( string.Format("-----Find [{0}] Avatar fail", mNextRoleID ));
            mHeroState = HeroState.HEROWAIT;
            yield break;
        }

        mRoleAvatarList[mNextRoleID].SetActive(true);
        mRoleAvatarList[mNextRoleID].tag = Master.Instance().AvatarTag;
        mRoleAvatarList[mNextRoleID].transform.parent = mMasterObj.transform;
        mRoleAvatarList[mNextRoleID].transform.localPosition = Vector3.zero;
        mRoleAvatarList[mNextRoleID].transform.localRotation = Quaternion.identity;
        mRoleAvatarList[mNextRoleID].transform.localScale = Vector3.one;
        mAnimator = mRoleAvatarList[mNextRoleID].GetComponent<Animator>();

        // Starts the walk back from the second start location in case the tween or the wait left
        // the master elsewhere.
        SetMasterBorn(mBornTransform2);
        if (mAnimator != null)
        {
            mAnimator.SetBool("Change", true);
        }
        iTween.MoveTo(mMasterObj, iTween.Hash("position", mBornTransform1.position, "time", 0.5, "easetype", "linear"));

        yield return new WaitForSeconds(0.5f);
        // Turns a further 90 degrees from the second start location's rotation after the walk
        // back.
        mMasterObj.transform.Rotate(new Vector3(0, 90, 0));

        mHeroState = HeroState.HEROWAIT;
        if (mAnimator != null)
        {
            mAnimator.SetBool("Change", false);

            int nRamdom = UnityEngine.Random.Range(0, 2);
            if (nRamdom == 0)
            {
                mAnimator.SetTrigger("Rest1");
            }
            else
            {
                mAnimator.SetTrigger("Rest2");
            }
        }

        if (mHallUIModel != null)
        {
            mHallUIModel.ShowRoleMessage();
        }

        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROLE_SELECT);
    }

    /// <summary>
    /// One gesture yields at most one swipe. While the finger is still moving, a swipe fires as
    /// soon as the distance in centimeters exceeds the maximum threshold, and detection stops. On
    /// release, a swipe fires only if detection is still active and the distance exceeds the
    /// minimum threshold.
    /// </summary>
    private void OnFingerSwipeDetected(FingerMotionEvent e)
    {
        if (e.Phase == FingerMotionPhase.Started)
        {
            m_FingerDetectState = FingerDetectState.Detecting;
            m_FingerDownPoint = e.Position;
        }
        else if (e.Phase == FingerMotionPhase.Updated)
        {
            if (m_FingerDetectState == FingerDetectState.Detecting)
            {
                Vector2 move = e.Position - m_FingerDownPoint;

                float distance = FingerGestures.Convert(move.magnitude, DistanceUnit.Pixels, DistanceUnit.Centimeters);

                if (distance > Master.Instance().GetCommonAttribute().fFingerDetectMaxDistance)
                {
                    m_FingerDetectState = FingerDetectState.None;
                    OnFingerSwipe(GetSwipeDirection(move));
                }
            }
        }
        else if (e.Phase == FingerMotionPhase.Ended)
        {
            if (m_FingerDetectState == FingerDetectState.Detecting)
            {
                Vector2 move = e.Position - m_FingerDownPoint;
                float distance = FingerGestures.Convert(move.magnitude, DistanceUnit.Pixels, DistanceUnit.Centimeters);
                if (distance > Master.Instance().GetCommonAttribute().fFingerDetectMinDistance)
                {
                    OnFingerSwipe(GetSwipeDirection(move));
                }
            }
            m_FingerDetectState = FingerDetectState.None;
        }
    }
    /// <summary>
    /// Reports the pixel delta since the previous event on each update and once more at release.
    /// The last point is zeroed at release, so the next gesture's Started phase sets a fresh
    /// baseline.
    /// </summary>
    private void OnFingerMoveDetected(FingerMotionEvent e)
    {
        if (e.Phase == FingerMotionPhase.Started)
        {
            m_FingerLastPoint = e.Position;
        }
        else if (e.Phase == FingerMotionPhase.Updated)
        {
            Vector2 deltaPixels = e.Position - m_FingerLastPoint;
            m_FingerLastPoint = e.Position;
            OnFingerMove(deltaPixels);
        }
        else if (e.Phase == FingerMotionPhase.Ended)
        {
            Vector2 deltaPixels = e.Position - m_FingerLastPoint;
            m_FingerLastPoint = Vector2.zero;
            OnFingerMove(deltaPixels);
        }
    }
    /// <summary>
    /// Vertical axes are tested first. An axis wins when its component reaches magnitude times cos
    /// 45°, about 0.707. Example: move (4, 3) has magnitude 5 and tolerance about 3.54, so y = 3
    /// fails both vertical tests and x = 4 gives Right. Move (3, 4) gives Up. A zero vector has
    /// tolerance 0, so 0 &gt;= 0 returns Up.
    /// </summary>
    private FingerGestures.SwipeDirection GetSwipeDirection(Vector2 move)
    {
        float magnitude = move.magnitude;
        float tolerance = magnitude * s_fTolerance;

        FingerGestures.SwipeDirection direction = FingerGestures.SwipeDirection.None;
        if (move.y >= tolerance)
        {
            direction = FingerGestures.SwipeDirection.Up;
        }
        else if (move.y <= -tolerance)
        {
            direction = FingerGestures.SwipeDirection.Down;
        }
        else if (move.x >= tolerance)
        {
            direction = FingerGestures.SwipeDirection.Right;
        }
        else if (move.x <= -tolerance)
        {
            direction = FingerGestures.SwipeDirection.Left;
        }

        return direction;
    }
    private void OnFingerSwipe(FingerGestures.SwipeDirection dir)
    {
        if (this.OnFingerSwipeEvent != null)
        {
            this.OnFingerSwipeEvent(dir);
        }
    }
    private void OnFingerMove( Vector2 move )
    {
        if (this.OnFingerMoveEvent != null)
        {
            this.OnFingerMoveEvent(move);
        }
    }
    public void ShowMaster2Look()
    {
        if (mStageDragView != null)
        {
            mStageDragView.ShowMaster2Center();
        }
    }
    /// <summary>
    /// Forwards the mission id to the drag view, which centers the master and plays the unlock
    /// animation. Nothing happens without a drag view.
    /// </summary>
    public void ShowMaster2CenterAndPlayAnimator(int nMissionID)
    {
        if( mStageDragView != null)
        {
            mStageDragView.ShowMaster2CenterAndPlayUnlockAnimator( nMissionID );
        }
    }
    public void IsFirstJoinStage(bool bFirst)
    {
        if (mStageDragView != null)
        {
            mStageDragView.ISFirstJoinStage = bFirst;
        }
    }
    public HallUI GetHallUIScript()
    {
        return mHallUIModel;
    }


    /// <summary>
    /// With no existing Master object, it creates one from Resources, keeps it across scene loads,
    /// prefers the last used role if it is nonzero, and loads the kart and hall avatar. With an
    /// existing master it swaps the game avatar for the hall avatar, then detaches the pet and kart
    /// found by tag and puts them back on their spawns. Both paths end with a rest animation and
    /// role data for mCurRoleID.
    /// </summary>
    IEnumerator LoadMaster(int nRoleID)
    {
        mCurRoleID = nRoleID;
        mNextRoleID = nRoleID;

        mMasterObj = GameObject.Find("Master");
        if (mMasterObj == null)
        {
            // Read once by UpdateMasterBorn to move to the highest mission on the first stage-map
            // entry.
            mbFirstJoinGame = true;

            // if use last seleted role
            int nCurRoleID = nRoleID;
            if (Master.Instance().GetPerpetualQuality().LastUseRoleID.Value != 0)
            {
                nCurRoleID = Master.Instance().GetPerpetualQuality().LastUseRoleID.Value;
                Master.Instance().CurRoleID = nCurRoleID;
            }

            mCurRoleID = nCurRoleID;
            mNextRoleID = nCurRoleID;

            UnityEngine.Object prefab = Resources.Load("Master");
            if (prefab == null)
            {
                Debug.LogError("Prefab[Master] is not exist!");
                GameSceneUIMgr.HideLoadingUI();
                yield break;
            }

            mMasterObj = (GameObject)Instantiate(prefab);
            if (mMasterObj == null)
            {
                Debug.LogError("Can't create game object from prefab[Master]!");
                GameSceneUIMgr.HideLoadingUI();
                yield break;
            }

            GameObject.DontDestroyOnLoad(mMasterObj);
            mMasterObj.name = Master.Instance().MasterTag;
            mMasterObj.tag = Master.Instance().MasterTag;

            // A kart id of 0 means no kart, so only a nonzero id triggers a load.
            if (Master.Instance().GetPerpetualQuality().CurKartID != 0 )
            {   // need load kart
                yield return StartCoroutine(LoadKart(Master.Instance().GetPerpetualQuality().CurKartID));
            }

            MasterUniqueAttribute uniqueAtt = Master.Instance().GetUniqueAttribute(nCurRoleID);
            if (uniqueAtt == null)
            {
                Debug.LogError(string.Format("-----Role[{0}] MasterUniqueAttribute is null", nCurRoleID ));
                GameSceneUIMgr.HideLoadingUI();
                yield break;
            }

            yield return StartCoroutine(LoadAvatarHall(uniqueAtt.strHallAvatar, nCurRoleID));
            // A fresh master always opens in the plain hall view, overriding any HallShowType
            // request.
            mHallWaitState = HallWaitState.HALL_WAIT_BEGIN;
        }
        else
        {
            // delete the avatar
            GameObject avatar = GameObject.FindGameObjectWithTag(Master.Instance().AvatarTag);
            if (avatar != null)
            {
                Destroy(avatar);
                avatar = null;
            }

            MasterUniqueAttribute uniqueAtt = Master.Instance().GetUniqueAttribute(nRoleID);
            if (uniqueAtt == null)
            {
                Debug.LogError(string.Format("-----Role[{0}] MasterUniqueAttribute is null", nRoleID ));
                GameSceneUIMgr.HideLoadingUI();
                yield break;
            }

            // The attribute comes from nRoleID and the cache key from mCurRoleID; on this path
            // both hold the same value, set at the start of the method.
            yield return StartCoroutine(LoadAvatarHall(uniqueAtt.strHallAvatar, mCurRoleID));

            m_PetNode = GameObject.FindGameObjectWithTag(Master.Instance().PetTag);
            mKartNode = GameObject.FindGameObjectWithTag(Master.Instance().KartTag);


            if (m_PetNode != null)
            {
                m_PetNode.transform.parent = null;
                m_PetNode.transform.localPosition = Vector3.zero;
                m_PetNode.transform.localRotation = Quaternion.identity;
                m_PetNode.transform.localScale = Vector3.one;
                
                Transform tf = m_PetNode.transform;
                if (tf != null && mBornKart != null)
                {
                    tf.position = mBornPet.position;
                    tf.localScale = mBornPet.localScale;
                    tf.rotation = mBornPet.rotation;
                }
            }
            if (mKartNode != null)
            {
                mKartNode.transform.parent = null;
                mKartNode.transform.localPosition = Vector3.zero;
                mKartNode.transform.localRotation = Quaternion.identity;
                mKartNode.transform.localScale = Vector3.one;

                Transform tf = mKartNode.transform;
                if (tf != null && mBornKart != null)
                {
                    tf.position = mBornKart.position;
                    tf.localScale = mBornKart.localScale;
                    tf.rotation = mBornKart.rotation;
                }
            }
        }

        if (mAnimator != null)
        {
            int nRamdom = UnityEngine.Random.Range(0, 2);
            if (nRamdom == 0)
            {
                mAnimator.SetTrigger("Rest1");
            }
            else
            {
                mAnimator.SetTrigger("Rest2");
            }
        }

        ResetRoleData(mCurRoleID);
    }
    /// <summary>
    /// Sets mCurRoleID at the start. On success the new avatar is added to the cache, unparented
    /// and reset; DelayShowMatser parents it later. Every failure path sets both the error and
    /// completion flags so the polling loop in DelayShowMatser exits. Role data is reset for the
    /// new role, and completion is set last.
    /// </summary>
    IEnumerator LoadSwitchRole(int nRoleID)
    {
        mLoadSwitchRoleComplete = false;
        mLoadSwitchRoleErr = false;
        mCurRoleID = nRoleID;

        if (mMasterObj == null)
        {
            Debug.LogError(string.Format("-----LoadSwitchRole fail,Master is not exist" ));
            mLoadSwitchRoleErr = true;
            mLoadSwitchRoleComplete = true;
            yield break;
        }

        MasterUniqueAttribute uniqueAtt = Master.Instance().GetUniqueAttribute(nRoleID);
        if (uniqueAtt == null)
        {
            Debug.LogError(string.Format("-----LoadAvatar Fail, Role[{0}] MasterUniqueAttribute is null", nRoleID ));
            mLoadSwitchRoleErr = true;
            mLoadSwitchRoleComplete = true;
            yield break;
        }

        // load avatar
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(uniqueAtt.strHallAvatar));
        mSwitchRoleAvatar = LoadAssetManager.Instance().GetGameObj(uniqueAtt.strHallAvatar);
        if (null != mSwitchRoleAvatar)
        {
            mSwitchRoleAvatar.name = Master.Instance().AvatarTag;
            mSwitchRoleAvatar.transform.parent = null;
            mSwitchRoleAvatar.transform.localPosition = Vector3.zero;
            mSwitchRoleAvatar.transform.localRotation = Quaternion.identity;
            mSwitchRoleAvatar.transform.localScale = Vector3.one;
            mRoleAvatarList.Add(nRoleID, mSwitchRoleAvatar);
        }
        else
        {
            Debug.LogError(string.Format("-----Role [{0}] LoadAvatar res[{1}]", nRoleID, uniqueAtt.strHallAvatar ));
            mLoadSwitchRoleErr = true;
            mLoadSwitchRoleComplete = true;
        }

        ResetRoleData(nRoleID);
        mLoadSwitchRoleComplete = true;
    }
    /// <summary>
    /// Used just before the game scene loads. It destroys every cached hall avatar, then attaches
    /// the in-game avatar under the master. The kart variant (strHasHorse) is used when a kart is
    /// equipped, otherwise strAvatar, and mAnimator now points at the new avatar.
    /// </summary>
    IEnumerator LoadAvatar(int nRoleID, bool bHasKart)
    {
        // destroy
        foreach (KeyValuePair<int, GameObject> keyVl in mRoleAvatarList)
        {
            Destroy(keyVl.Value);
        }

        MasterUniqueAttribute uniqueAtt = Master.Instance().GetUniqueAttribute(nRoleID);
        if (uniqueAtt == null)
        {
            Debug.LogError(string.Format("-----LoadAvatar Fail, Role[{0}] MasterUniqueAttribute is null", nRoleID ));
            yield break;
        }

        string avatarName = (bHasKart?uniqueAtt.strHasHorse:uniqueAtt.strAvatar);

        // load avatar
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(avatarName));
        GameObject boddy = LoadAssetManager.Instance().GetGameObj(avatarName);
        if (null != boddy)
        {
            mAnimator = boddy.GetComponent<Animator>();
            boddy.tag = Master.Instance().AvatarTag;
            boddy.name = Master.Instance().AvatarTag;
            boddy.transform.parent = mMasterObj.transform;
            boddy.transform.localPosition = Vector3.zero;
            boddy.transform.localRotation = Quaternion.identity;
            boddy.transform.localScale = Vector3.one;
        }
        else
        {
            Debug.LogError( string.Format( "-----Role [{0}] LoadAvatar res[{1}]", nRoleID, avatarName ));
        }
    }
    /// <summary>
    /// Attaches a hall avatar under the master, makes it the active animator, and stores it under
    /// the role id, replacing any cache entry already held for that id.
    /// </summary>
    IEnumerator LoadAvatarHall(string strAvatar, int nRoleID)
    {
        // load avatar
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(strAvatar));
        GameObject boddy = LoadAssetManager.Instance().GetGameObj(strAvatar);
        if (null != boddy)
        {
            mAnimator = boddy.GetComponent<Animator>();
            boddy.tag = Master.Instance().AvatarTag;
            boddy.name = Master.Instance().AvatarTag;
            boddy.transform.parent = mMasterObj.transform;
            boddy.transform.localPosition = Vector3.zero;
            boddy.transform.localRotation = Quaternion.identity;
            boddy.transform.localScale = Vector3.one;

            if (mRoleAvatarList.ContainsKey(nRoleID))
            {
                mRoleAvatarList[nRoleID] = boddy;
            }
            else
            {
                mRoleAvatarList.Add(nRoleID, boddy);
            }
        }
        else
        {
            Debug.LogError(string.Format("-----LoadAvatarHall res[{0}] fail!", strAvatar));
        }
    }
    /// <summary>
    /// Any existing kart is destroyed first, so a failed template lookup or load leaves no kart at
    /// all. The loaded kart stays at the scene root, placed at the kart spawn.
    /// </summary>
    IEnumerator LoadKart(int iKartID)
    {
        if (mKartNode != null)
        {
            Destroy(mKartNode);
            mKartNode = null;
        }

        MountConfig_EX hourse = MountManager.Instance().GetTemplate( iKartID );
        if (hourse == null)
        {
            Debug.LogError(string.Format("-----MountConfig [{0}] is null", iKartID));
            yield break;
        }

        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(hourse.sPrefabName));
        mKartNode = LoadAssetManager.Instance().GetGameObj(hourse.sPrefabName);
        if (null != mKartNode)
        {
            mKartNode.transform.parent = null;
            mKartNode.tag = Master.Instance().KartTag;
            mKartNode.name = Master.Instance().KartTag;
            mKartNode.transform.localPosition = Vector3.zero;
            mKartNode.transform.localRotation = Quaternion.identity;
            mKartNode.transform.localScale = Vector3.one;

            Transform tf = mKartNode.transform;
            if (tf != null && mBornKart != null)
            {
                tf.position = mBornKart.position;
                tf.localScale = mBornKart.localScale;
                tf.rotation = mBornKart.rotation;
            }
        }
        else
        {
            Debug.LogError(string.Format("-----Load Kart [{0}] fail", hourse.sPrefabName ));
        }
    }
    /// <summary>
    /// Both handlers subscribe to the same detector event, so each finger motion feeds swipe and
    /// move detection together. The handlers are removed in OnDestroy.
    /// </summary>
    void Awake()
    {
        GameObject detectObj = GameObject.Find("FingerEvent");
        if (detectObj != null)
        {
            m_FingerDetector = detectObj.GetComponent<FingerMotionDetector>();
            m_FingerDetector.OnFingerMove += OnFingerSwipeDetected;
            m_FingerDetector.OnFingerMove += OnFingerMoveDetected;
        }
    }
    /// <summary>
    /// The saved package, role and pet data are loaded before LoadHallScene starts, since role and
    /// pet lookups during the hall load read them. The wait UI and message box singletons are
    /// created here.
    /// </summary>
    void Start()
    {
        mMaster = Master.Instance();

        if (mMaster != null)
        {
            // loading package data
            mMaster.GetPackage().LoadingPackData();

            // loading role list data
            mMaster.GetRoleList().LoadingRoleList();

            // loading pet list data
            mMaster.GetPetList().LoadingPetList();
            mMaster.OnCurrentPetIDChangeEvent += HandleOnCurrentPetIDChangeEvent;

            mMaster.GetQuestProgress().InitData();

            QuestManager.Instance().setQuestFinishToLoop(true);
        }

        ShowWaitUI.Instance();
        GetStartLoadingUI();

        StartCoroutine("LoadHallScene");
        MessageBox.Instance();

        StatisticManager.Instance().ReportGameEvent_OnGameLogin();
    }
    /// <summary>
    /// Removes the detector and pet-change handlers added in Awake and Start.
    /// </summary>
    void OnDestroy()
    {
        if (m_FingerDetector != null)
        {
            m_FingerDetector.OnFingerMove -= OnFingerSwipeDetected;
            m_FingerDetector.OnFingerMove -= OnFingerMoveDetected;
        }

        if (mMaster != null)
        {
            mMaster.OnCurrentPetIDChangeEvent -= HandleOnCurrentPetIDChangeEvent;
        }
    }

    /// <summary>
    /// Opening view chosen by LoadHallScene: BEGIN shows the plain hall, SHOW opens the camera
    /// slide and the Start flow, and STAGE goes straight to stage select.
    /// </summary>
    public enum HallWaitState
    {
        HALL_WAIT_BEGIN,
        HALL_WAIT_SHOW,
        HALL_WAIT_STAGE,
    }
    public delegate void SelectRoleChange(int nRoleID);
    public event SelectRoleChange OnSelecteRoleChangeEvent;
    public delegate void OnFingerSwipeChange(FingerGestures.SwipeDirection dir);
    public event OnFingerSwipeChange OnFingerSwipeEvent;
    public delegate void OnFingerMoveChange(Vector2 move);
    public event OnFingerMoveChange OnFingerMoveEvent;
    /// <summary>
    /// Static so a value set through HallShowType survives scene reloads.
    /// </summary>
    static HallWaitState mHallWaitState = HallWaitState.HALL_WAIT_BEGIN;
    private GameObject mHallUI = null;
    private HallUI mHallUIModel = null;
    private GameObject mHallMap = null;
    private GameObject mStageSelectUI = null;// for select stage map
    private Transform mBornTransform1 = null;
    private Transform mBornTransform2 = null;
    /// <summary>
    /// Spawn transform for karts; the pet and kart placement code also checks it for null before
    /// placing a node.
    /// </summary>
    private Transform mBornKart = null;
    private Transform mBornPet = null;
    private HallCamera mCameraCtr = null;
    private GameObject mCamera0 = null;
    private GameObject mMap01 = null;
    private Transform mBornPoints = null;
    private Transform mTFDownPoint = null;
    private Transform mTFUpPoint = null;
    private Transform mTFCenterPoint = null;
    private GameObject mCamera1 = null;
    /// <summary>
    /// Mission bones in BornPoints child order; filled once by LoadHallScene.
    /// </summary>
    private List<Transform> mBoneList = new List<Transform>();
    private GameObject mMasterObj = null;
    /// <summary>
    /// HEROWAIT is idle and accepts input, HERORUN covers a role switch, and HEROLOAD covers a kart
    /// change.
    /// </summary>
    private enum HeroState
    { 
        HEROWAIT,
        HERORUN,
        HEROLOAD,
    }
    private HeroState mHeroState = HeroState.HEROWAIT;
    private Animator mAnimator = null;
    private Animator m_PetAnimator = null;
    private int mCurRoleID = 1;
    private int mNextRoleID = 1;
    /// <summary>
    /// Cleared on the first JoinStageMap call so that only the first stage-map entry is flagged.
    /// </summary>
    private bool mbDirstJoinHallStage = true; // just level stage one
    
    /// <summary>
    /// Set only when LoadMaster creates a fresh master, and consumed by the next UpdateMasterBorn.
    /// </summary>
    private bool mbFirstJoinGame = false;
    private GameObject m_PetNode = null;
    private GameObject mKartNode = null;
    private float m_PetTimer = 0;
    /// <summary>
    /// Seconds between pet rest animations, counted by Update.
    /// </summary>
    private float mPetTimeMax = 10.0f;
    private Master mMaster = null;
    private StageSelectUI mStageUIModel = null;
    private HallStageDragView mStageDragView = null;
    /// <summary>
    /// Hall avatars keyed by role id. Hidden avatars stay here for reuse on later switches, and
    /// LoadAvatar destroys their objects before the game scene.
    /// </summary>
    private Dictionary<int, GameObject> mRoleAvatarList = new Dictionary<int,GameObject>();
    private StartLoadingUI mStartLoadingUI = null;
    /// <summary>
    /// Handshake between LoadSwitchRole, which sets these flags, and DelayShowMatser, which polls
    /// them. Complete ends the wait and Err marks the load as failed.
    /// </summary>
    private bool mLoadSwitchRoleComplete = false;
    private bool mLoadSwitchRoleErr = false;
    private GameObject mSwitchRoleAvatar = null;
    private FingerDetectState m_FingerDetectState;
    private Vector2 m_FingerDownPoint = Vector3.zero;
    private Vector2 m_FingerLastPoint = Vector2.zero;
    private FingerMotionDetector m_FingerDetector;
    /// <summary>
    /// cos 45°, about 0.7071; GetSwipeDirection multiplies the swipe length by it to get the
    /// per-axis threshold.
    /// </summary>
    private static readonly float s_fTolerance = Mathf.Cos(Mathf.PI / 4.0f);
}
