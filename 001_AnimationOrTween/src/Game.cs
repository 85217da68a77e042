/*
 * Runs one play session of a Unity scene. Awake moves the persistent master object under a new
 * Action root, applies the mission's fog, ambient light and music, and starts LoadGame. LoadGame
 * loads the sky, the prop and the game UI, then asks RoadManager to start the mission. When the
 * road is ready, OnRoadPrepared attaches the collision, action and buffer components and
 * subscribes to the action controller's events, which drive the shield, game-over and report UI.
 * Death is handled in two steps that share the relay-body fields: a begin step that may preload a
 * replacement avatar, and a finish step that revives the player or shows game over. EndGame adds
 * run counters to lifetime totals, achievements and quests, then removes the added components over
 * several frames and loads the next scene.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Must sit on the same GameObject as GameSceneUIMgr; Awake sends the player back to the Hall scene
/// when that manager is missing.
/// </summary>
public class Game : MonoBehaviour
{
    /// <summary>
    /// Fetched in Awake; most UI wrappers below check it for null, so a missing manager turns those
    /// UI calls into no-ops instead of exceptions.
    /// </summary>
    private GameSceneUIMgr m_UIMgr = null;

    /// <summary>
    /// Root created in Awake; both the master node and the loaded skybox are parented under it.
    /// </summary>
    private GameObject m_ActionNode = null;

    /// <summary>
    /// Player object found by Master's tag; components are added to it for one run, stripped again
    /// in UnloadGame, and it is detached from the Action root at the end.
    /// </summary>
    private GameObject m_MasterNode = null;
    /// <summary>
    /// Assigned only in OnRoadPrepared, so it stays null until the road is ready; Update and the
    /// death logic check it before use.
    /// </summary>
    private ActionController m_action = null;
    /// <summary>
    /// Also assigned only in OnRoadPrepared; Update's pet timers do not run while it is null.
    /// </summary>
    private BufferController m_buffController = null;
    /// <summary>
    /// Added in Awake; a CameraController already present on the master node is treated as an error
    /// that aborts to the Hall.
    /// </summary>
    private CameraController m_camera = null;

    /// <summary>
    /// Found by the pet tag in Awake; pet skill effects are sent to it with SendMessage.
    /// </summary>
    GameObject m_PetNode = null;
    /// <summary>
    /// Static, so it outlives this component; Awake and UnloadGame both reset it to false.
    /// </summary>
    public static bool s_bIsFingerGuiding = false;

    public void EndGame()
    {
        EndGame("Hall");
    }

    /// <summary>
    /// A null or empty scene name falls back to the Hall scene.
    /// </summary>
    public void EndGame(string strNextSceneName)
    {
        if (string.IsNullOrEmpty(strNextSceneName))
        {
            strNextSceneName = "Hall";
        }
        StartCoroutine(EndGameCoroutine(strNextSceneName));
    }

    /// <summary>
    /// The next scene loads only after UnloadGame has finished all its frames, plus one more frame.
    /// </summary>
    public IEnumerator EndGameCoroutine(string strNextSceneName)
    {
        yield return StartCoroutine(UnloadGame());
        yield return 1;
        Application.LoadLevel(strNextSceneName);
    }

    /// <summary>
    /// The order matters. EndGameCheckUseSkill runs first to restore a relay body. All totals and
    /// quest updates must read the run's temporary values before EndGameResetTemporaryQuality runs.
    /// </summary>
    private IEnumerator UnloadGame()
    {
        s_bIsFingerGuiding = false;
        //这里处理角色被邀上道具叠加BUFF
        EndGameCheckUseSkill();
		
		//累计GOLD数
		Master.Instance().GetPerpetualQuality().TotalGolds += Master.Instance().GetTemporaryQuality().iCurGold;
		//累计碰到恶人数
		Master.Instance().GetPerpetualQuality().TotalMonsters += Master.Instance().GetTemporaryQuality().iCurCollideMonster;
		//累计坐野猪次数
        Master.Instance().GetPerpetualQuality().TotalRideTimes += Master.Instance().GetTemporaryQuality().iRideTimes;
		//累计移动路程
        Master.Instance().GetPerpetualQuality().TotalRunDistance += Master.Instance().GetTemporaryQuality().fCurDistance;
		//累计弹簧飞过次数
        Master.Instance().GetPerpetualQuality().TotalSpringTimes += Master.Instance().GetTemporaryQuality().iCurTreadSpring;
		//累计获得积分数
        Master.Instance().GetPerpetualQuality().TotalStars += Master.Instance().GetTemporaryQuality().iStars;
		// Only stage and weekly modes count an entry; for example, a stage run adds 1 to
		// TotalEnterMissionTimes and reports 1 to its quest. Other modes add nothing here.
		switch(Master.Instance().GetTemporaryQuality().emGameMode)
		{
		case GameMode.GAME_MODE_STAGE:
            //累计进入关卡模式次数
            Master.Instance().GetPerpetualQuality().TotalEnterMissionTimes += 1;
			Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_CHECK_DEKARAON,1);
			break;
		case GameMode.GAME_MODE_WEEK:
            //累计进入周战关卡次数
			Master.Instance().GetPerpetualQuality().TotalEnterWeekBattleTimes+=1;
			Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_WEEKACTIVE_COUNT,1);
			break;
		}
        // Achievements receive the updated lifetime totals, not the run's own values; the float
        // distance total is truncated by the int cast, so 1234.9 becomes 1234.
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_RUNDISTANCE, (int)Master.Instance().GetPerpetualQuality().TotalRunDistance.Value);
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_GOLD, Master.Instance().GetPerpetualQuality().TotalGolds.Value);
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_STARS, Master.Instance().GetPerpetualQuality().TotalStars.Value);
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_RIDING, Master.Instance().GetPerpetualQuality().TotalRideTimes.Value);
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_USEITEM, Master.Instance().GetPerpetualQuality().TotalUseItem.Value);
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_MISSION, Master.Instance().GetPerpetualQuality().TotalEnterMissionTimes.Value);
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_WEEKBATTLE, Master.Instance().GetPerpetualQuality().TotalEnterWeekBattleTimes.Value);
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_MUSHROOM, Master.Instance().GetPerpetualQuality().TotalSpringTimes.Value);
        AchievementsMgr.Instance().UpdateData(AchievementsMgr.AchievementsType.ACH_TYPE_VILLAIN, Master.Instance().GetPerpetualQuality().TotalMonsters.Value);

		// Quests, by contrast, receive this run's own counters.
		Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_GAME_GOLD,Master.Instance().GetTemporaryQuality().iCurGold.Value);
		Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_GAME_BLUE_STAR,Master.Instance().GetTemporaryQuality().iStars.Value);
		Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_GAME_PEOPLE,Master.Instance().GetTemporaryQuality().iCurCollideMonster.Value);
		Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_GAME_SWAMM,Master.Instance().GetTemporaryQuality().iCurTreadSpring.Value);
		Master.Instance().GetQuestProgress().CompleteQuest(QuestManager.QuestType.QUEST_TYPE_GAME_BOAR,Master.Instance().GetTemporaryQuality().iRideTimes.Value);


        Master.Instance().EndGameResetTemporaryQuality();

        if (null != m_PetAnimator)
        {
            m_PetAnimator.SetInteger("Speed", 0);
        }

        AudioMgr.Instance().ISStopAllSoundEffect = false;
        // The camera controller is removed first, before any frame wait.
        CameraController camera = m_MasterNode.GetComponent<CameraController>();
        if (null != camera)
        {
            Destroy(camera);

        }

        // Each yield return 1 waits one frame, so the Destroy calls, which Unity carries out at
        // the end of a frame, take effect between teardown steps.
        yield return 1;

        // Unsubscribing here keeps a later RoadPreparedEvent from calling back into this Game
        // after the road has ended.
        RoadManager.Instance().EndAGame();
        RoadManager.Instance().RoadPreparedEvent -= this.OnRoadPrepared;
        yield return 1;

        // The master node is checked again after each frame wait; if it has vanished, the player
        // returns to the Hall and teardown stops.
        if (null == m_MasterNode)
        {
            Debug.LogError("'Master' node is losed!");
            Application.LoadLevel("Hall");
            yield break;
        }
        // Unhooks each handler that OnRoadPrepared added, then stops the controller's actions; the
        // controller itself is destroyed two frames later.
        ActionController action = m_MasterNode.GetComponent<ActionController>();
        if (null != action)
        {
            action.AppearFinishedEvent -= this.OnActionAppearFinished;
            action.DeadEvent -= this.OnActionDeadBegin;
            action.DeadFinishedEvent -= this.OnActionDeadFinished;
            action.RelivedEvent -= this.OnActionRelive;
            m_action.TerminateEvent -= this.OnTerminate;
            m_action.TerminateFinishedEvent -= this.OnTerminateFinished;
            m_action.ContinueEvent -= this.OnContinue;
            m_action.PromptEvent -= this.OnRoadPrompt;
            action.StopAllActions();
        }

        yield return 1;

        if (null == m_MasterNode)
        {
            Debug.LogError("'Master' node is losed!");
            Application.LoadLevel("Hall");
            yield break;
        }
        // Collision and buffer components go one frame before the action controller.
        MasterCollision collision = m_MasterNode.GetComponent<MasterCollision>();
        if (null != collision)
        {
            Destroy(collision);
        }
        BufferController buff = m_MasterNode.GetComponent<BufferController>();
        if (null != buff)
        {
            Destroy(buff);
        }
        yield return 1;
        Destroy(action);
        yield return 1;

        // Detaches the master node from the Action root created in Awake.
        m_MasterNode.transform.parent = null;

        // Restores normal time, which OnApplicationPause may have set to 0.
        Time.timeScale = 1;
    }

    /// <summary>
    /// An empty name means the mission has no skybox. Otherwise the loaded instance is placed under
    /// the Action root with zero offset, no rotation and unit scale, and its Sky script is reset.
    /// </summary>
    private IEnumerator LoadSkybox(string strSkyboxName)
    {
        if (string.IsNullOrEmpty(strSkyboxName))
        {
            yield break;
        }
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(strSkyboxName));
        GameObject skyNode = LoadAssetManager.Instance().GetGameObj(strSkyboxName);
        if (null == skyNode)
        {
            Debug.LogError("Can't load '" + strSkyboxName + "' skybox!");
            yield break;
        }

        skyNode.transform.parent = m_ActionNode.transform;
        skyNode.transform.localPosition = Vector3.zero;
        skyNode.transform.localRotation = Quaternion.identity;
        skyNode.transform.localScale = Vector3.one;

        Sky sky = skyNode.GetComponent<Sky>();
        if (null != sky)
        {
            sky.Reset();
        }
        else
        {
            Debug.LogError("Can't find 'Sky' script on sky node!");
        }
        yield break;
    }

    /// <summary>
    /// Waits for the named asset to load through LoadAssetManager; an empty name skips loading.
    /// </summary>
    private IEnumerator LoadAppearProp(string strAppearPropName)
    {
        if (string.IsNullOrEmpty(strAppearPropName))
        {
            yield break;
        }
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(strAppearPropName));
        GameObject appearPropNode = LoadAssetManager.Instance().GetGameObj(strAppearPropName);
    }

    /// <summary>
    /// Runs when RoadManager raises RoadPreparedEvent after StartAGame. A MasterCollision that
    /// already exists is only logged. Existing action and buffer controllers are logged as errors
    /// but reused.
    /// </summary>
    private void OnRoadPrepared(Transform firstRoad)
    {
        //碰撞组件
        MasterCollision collsion = m_MasterNode.GetComponent<MasterCollision>();
        if (null == collsion)
        {
            m_MasterNode.AddComponent<MasterCollision>();
        }
        else
        {
            Debug.LogError("'MasterCollision' script is exist!");
        }
        
        //行动控制器
        m_action = m_MasterNode.GetComponent<ActionController>();
        if (null == m_action)
        {
            m_action = m_MasterNode.AddComponent<ActionController>();
        }
        else
        {
            Debug.LogError("'ActionController' script is exist!");
        }

        //注册ActionController组件的受伤安全出现事件
        m_action.AppearFinishedEvent += this.OnActionAppearFinished;
        //注册ActionController组件的死亡开始事件
        m_action.DeadEvent += this.OnActionDeadBegin;
        //注册ActionController组件的死亡结束事件
        m_action.DeadFinishedEvent += this.OnActionDeadFinished;
        //注册ActionController组件的复活事件
        m_action.RelivedEvent += this.OnActionRelive;
		// OnTerminate and OnContinue are empty; only OnTerminateFinished acts, by opening the
		// report.
		m_action.TerminateEvent += this.OnTerminate;
		m_action.TerminateFinishedEvent += this.OnTerminateFinished;
		m_action.ContinueEvent += this.OnContinue;

        m_action.PromptEvent += this.OnRoadPrompt;
        
        //BuffController组件
        m_buffController = m_MasterNode.GetComponent<BufferController>();
        if (null == m_buffController)
        {
            m_buffController = m_MasterNode.AddComponent<BufferController>();
        }
        else
        {
            Debug.LogError("'BufferController' script is exist!");
        }
        
        //添加宠物时间技能
        m_bIsGetTimeSkillPet = PetManager.Instance().IsPetGetTimeSkill();
        if (m_bIsGetTimeSkillPet)
        {
            m_PetSkillTimeMax = PetManager.Instance().GetPetSkillTime();
        }
        // Loading UI is hidden only after all run components are in place.
        GameSceneUIMgr.HideLoadingUI();
    }

    /// <summary>
    /// Game UI and pet skills start only when the action controller reports its appearance
    /// finished, not at road preparation.
    /// </summary>
    private void OnActionAppearFinished()
    {
        if (null != m_UIMgr)
        {
            m_UIMgr.ShowGameUI(true);
            InitPetSkill();
        }
    }

    /// <summary>
    /// Stops pet timers and opens the game-over UI immediately. DeadBeginCheckUseSkill then may
    /// start preloading a relay body for the finish step.
    /// </summary>
    private void OnActionDeadBegin()
    {
        ShowGameShieldUI(true);
        SetPetSkillTimeOnDead();
        if (m_UIMgr != null)
        {
            m_UIMgr.CloseBuyItemsUI();
        }
        OpenGameOverUI();
        DeadBeginCheckUseSkill();
    }

    /// <summary>
    /// The shield is hidden as DeadFinishedCheckUseSkill starts; that coroutine decides between
    /// revival and game over.
    /// </summary>
    private void OnActionDeadFinished()
    {
        StartCoroutine(DeadFinishedCheckUseSkill());
        ShowGameShieldUI(false);
    }

    private void OnActionRelive()
    {
        Debug.Log(string.Format("-----OnActionRelive --TM[{0}]", Time.time));
        StartCoroutine(DelayedActionRelive());
    }

    /// <summary>
    /// After a relay revival, waits frame by frame until the body load reports finished. It then
    /// swaps in the loaded body, clears the load state and clears the success flag. A relive with
    /// isRmbRelive also resets role skills and pet timers.
    /// </summary>
    private IEnumerator DelayedActionRelive()
    {
        if (Master.Instance().GetRoleSkill().CurSkillIsTagSkill(SkillType.SKILL_RELAY) && Master.Instance().GetRoleSkill().ISSuccessUsingSkill)
        {
            if (m_MasterNode != null)
            {
                while (true)
                {
                    // Polls each frame; the flag is set at the end of LoadSKILL_RELAY_BODY or
                    // RedoRoleBodyInUseSkillRelay.
                    if (mIsLoadRelayBodyOk)
                    {
                        // The current Avatar child is destroyed and the loaded body takes its
                        // name, tag and place at zero local offset.
                        Transform skillRelayAvatar = m_MasterNode.transform.FindChild("Avatar");
                        Destroy(skillRelayAvatar.gameObject);

                        if (null != mSkillRelayBody)
                        {
                            mSkillRelayBody.tag = Master.Instance().AvatarTag;
                            mSkillRelayBody.name = Master.Instance().AvatarTag;
                            mSkillRelayBody.transform.parent = m_MasterNode.transform;
                            mSkillRelayBody.transform.localPosition = Vector3.zero;
                            mSkillRelayBody.transform.localRotation = Quaternion.identity;
                            mSkillRelayBody.transform.localScale = Vector3.one;
                            mSkillRelayBody.SetActive(true);
                        }
                        mSkillRelayBody = null;
                        mIsLoadRelayBody = false;
                        mIsLoadRelayBodyOk = false;

                        break;
                    }
                    else
                    {
                        yield return 1;
                    }
                }
            }
            Master.Instance().GetRoleSkill().ISSuccessUsingSkill = false;
        }

        if (Master.Instance().GetTemporaryQuality().isRmbRelive)
        {
            Master.Instance().GetRoleSkill().Reset();
            Master.Instance().GetTemporaryQuality().isRmbRelive = false;
            ResetPetSkillTime();
        }
    }

    /// <summary>
    /// 死亡开始检查使用技能
    /// </summary>
    private void DeadBeginCheckUseSkill()
    {
        // 无敌贴
        if (Master.Instance().GetRoleSkill().CurSkillIsTagSkill(SkillType.SKILL_RELAY) &&
            Master.Instance().GetRoleSkill().CanUsingSkill(SkillType.SKILL_RELAY))
        {
            // The relay chance is addvalue percent. Random.Range(1, 101) returns an int from 1 to
            // 100, so addvalue 30 succeeds on rolls 1 to 30, and 100 or more always succeeds.
            int addvalue = Master.Instance().GetRoleSkill().GetSkillAddValue(SkillType.SKILL_RELAY);
            if (addvalue > 0)
            {
                int randvalue = UnityEngine.Random.Range(1, 101);
                if (randvalue <= addvalue)
                {
                    // Stopping by name before starting keeps two loads from running at once;
                    // StopCoroutine with a string only stops coroutines started by that same name.
                    StopCoroutine("LoadSKILL_RELAY_BODY");
                    StartCoroutine("LoadSKILL_RELAY_BODY");
                }
            }

        }
        // When a relay already succeeded this run, loads the body from GetUniqueAttribute() with
        // no argument. DelayedActionRelive or EndGameCheckUseSkill later swap that body back in.
        if(Master.Instance().GetRoleSkill().CurSkillIsTagSkill(SkillType.SKILL_RELAY) && Master.Instance().GetRoleSkill().ISSuccessUsingSkill)
        {
            StopCoroutine("RedoRoleBodyInUseSkillRelay");
            StartCoroutine("RedoRoleBodyInUseSkillRelay");
        }
    }

    /// <summary>
    /// 死亡结束检查使用技能
    /// </summary>
    private IEnumerator DeadFinishedCheckUseSkill()
    {   
        //顺序即优先级，到最后才使用复活币
        // 无敌贴
        if (Master.Instance().GetRoleSkill().CurSkillIsTagSkill(SkillType.SKILL_RELAY) &&
            Master.Instance().GetRoleSkill().CanUsingSkill(SkillType.SKILL_RELAY))
        {
            // The use is counted before the outcome is known, so a failed roll still consumes it.
            Master.Instance().GetRoleSkill().UpdateSkillUsingCount(1);

            // Set only when the death-begin roll started a load; otherwise the relay does not fire
            // and game over is shown.
            if (mIsLoadRelayBody)
            {
                while (true)
                {
                    if (mIsLoadRelayBodyOk)
                    {
                        // A finished load with no body means the asset could not be obtained, so
                        // game over is shown.
                        if (null == mSkillRelayBody)
                        {
                            mIsLoadRelayBody = false;
                            mIsLoadRelayBodyOk = false;
                            ShowGameOverUI();
                            break;
                        }
                        Transform skillRelayAvatar = m_MasterNode.transform.FindChild("Avatar");
                        Destroy(skillRelayAvatar.gameObject);

                        mSkillRelayBody.tag = Master.Instance().AvatarTag;
                        mSkillRelayBody.name = Master.Instance().AvatarTag;
                        mSkillRelayBody.transform.parent = m_MasterNode.transform;
                        mSkillRelayBody.transform.localPosition = Vector3.zero;
                        mSkillRelayBody.transform.localRotation = Quaternion.identity;
                        mSkillRelayBody.transform.localScale = Vector3.one;
                        mSkillRelayBody.SetActive(true);

                        if (null != m_action)
                        {
                            // Revives using role data 1, the same id LoadSKILL_RELAY_BODY passes
                            // to GetUniqueAttribute.
                            RoleData roleData = Master.Instance().GetRoleList().GetRoleData(1);
                            if (roleData != null)
                            {
                                m_action.Relive(roleData.iStar.Value);
                            }
                        }
                        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROLE_USE_SKILL);

                        // This flag drives the later body restore in DeadBeginCheckUseSkill,
                        // DelayedActionRelive and EndGameCheckUseSkill.
                        Master.Instance().GetRoleSkill().ISSuccessUsingSkill = true;

                        mSkillRelayBody = null;
                        mIsLoadRelayBody = false;
                        mIsLoadRelayBodyOk = false;
                        break;
                    }
                    else
                    {
                        yield return 1;
                    }
                }
            }
            else
            {
                ShowGameOverUI();
            }
            yield break;
        }
        // 加速贴
        else if (Master.Instance().GetRoleSkill().CurSkillIsTagSkill(SkillType.SKILL_SPURT) &&
            Master.Instance().GetRoleSkill().CanUsingSkill(SkillType.SKILL_SPURT))
        {
            Master.Instance().GetRoleSkill().UpdateSkillUsingCount(1);
            Debug.Log(string.Format("-----Can Using SkillType.SKILL_SPURT"));
            //加速贴完全起作用的
            int addvalue = Master.Instance().GetRoleSkill().GetSkillAddValue(SkillType.SKILL_SPURT);
            if (addvalue > 0)
            {
                Debug.Log(string.Format("-----Using SkillType.SKILL_SPURT Success"));
                if (null != m_action)
                {
                    // Spurt revives with -1 rather than a role's star value.
                    m_action.Relive(-1);
                }
                //加一个无敌buff
                if (null != m_buffController)
                {
                    GodBuffer buff = m_buffController.GetBuffer(BufferType.BUF_GOD) as GodBuffer;
                    if (null != buff)
                    {
                        buff.SetTime((float)addvalue);
                    }
                }
                Master.Instance().GetRoleSkill().ISSuccessUsingSkill = true;

                SkillSpurtBuffer skillSpurt = m_buffController.AddBuffer(BufferType.BUF_SKILL_SPURT) as SkillSpurtBuffer;
                if (null != skillSpurt)
                {
                    skillSpurt.InitBuffer(new Buffer.BufferInitData((float)addvalue));
                }
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROLE_USE_SKILL);
                yield break;
            }
            else
            {
                ShowGameOverUI();
                yield break;
            }
        }
        // Reached when neither the relay nor the spurt skill can be used.
        ShowGameOverUI();
    }
    
    /// <summary>
    /// 游戏结束，时 无论成功失败 检查是否要处理什么东西
    /// </summary>
    public void EndGameCheckUseSkill()
    {
        // If a relay revival is active and a restore body is held, swaps it in for the current
        // Avatar before the run's data is saved. The success flag is cleared either way.
        if (Master.Instance().GetRoleSkill().CurSkillIsTagSkill(SkillType.SKILL_RELAY) && Master.Instance().GetRoleSkill().ISSuccessUsingSkill)
        {
            if (null != mSkillRelayBody)
            {
                Transform skillRelayAvatar = m_MasterNode.transform.FindChild("Avatar");
                Destroy(skillRelayAvatar.gameObject);

                mSkillRelayBody.tag = Master.Instance().AvatarTag;
                mSkillRelayBody.name = Master.Instance().AvatarTag;
                mSkillRelayBody.transform.parent = m_MasterNode.transform;
                mSkillRelayBody.transform.localPosition = Vector3.zero;
                mSkillRelayBody.transform.localRotation = Quaternion.identity;
                mSkillRelayBody.transform.localScale = Vector3.one;
                mSkillRelayBody.SetActive(true);
            }
            Master.Instance().GetRoleSkill().ISSuccessUsingSkill = false;
        }
    }
    /// <summary>
    /// mIsLoadRelayBody marks a load as started. mIsLoadRelayBodyOk marks it finished, with or
    /// without a body. mSkillRelayBody holds the inactive body until a swap uses it and sets it to
    /// null.
    /// </summary>
    private bool mIsLoadRelayBody = false;
    private bool mIsLoadRelayBodyOk = false;
    private GameObject mSkillRelayBody = null;
    /// <summary>
    /// A body still held from an earlier load is reused, and the load reports finished at once.
    /// </summary>
    private IEnumerator LoadSKILL_RELAY_BODY()
    {
        mIsLoadRelayBody = true;
        mIsLoadRelayBodyOk = false;
        if (null != mSkillRelayBody)
        {
            mIsLoadRelayBodyOk = true;
            yield break;
        }
        MasterUniqueAttribute attribute = Master.Instance().GetUniqueAttribute(1);
        if (attribute == null)
        {
            // Without attributes the load still reports finished, so waiting loops stop and see a
            // null body.
            mIsLoadRelayBodyOk = true;
            yield break;
        }

        string strAvatar = attribute.strAvatar;
        // A nonzero CurKartID loads the strHasHorse asset instead of strAvatar.
        if (Master.Instance().GetPerpetualQuality().CurKartID != 0)
        {
            strAvatar = attribute.strHasHorse;
        }
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(strAvatar));

        mSkillRelayBody = LoadAssetManager.Instance().GetGameObj(strAvatar);
        if (null != mSkillRelayBody)
        {
            mSkillRelayBody.tag = Master.Instance().AvatarTag;
            mSkillRelayBody.name = Master.Instance().AvatarTag;
            mSkillRelayBody.transform.localPosition = Vector3.zero;
            mSkillRelayBody.transform.localRotation = Quaternion.identity;
            mSkillRelayBody.transform.localScale = Vector3.one;
            // Kept inactive and unparented until a swap attaches it to the master node.
            mSkillRelayBody.SetActive(false);
        }
        // Set even when GetGameObj returned null, so waiters never block on a failed load.
        mIsLoadRelayBodyOk = true;

    }
    private IEnumerator RedoRoleBodyInUseSkillRelay()
    {
        mIsLoadRelayBody = true;
        mIsLoadRelayBodyOk = false;
        // Unlike LoadSKILL_RELAY_BODY, this takes GetUniqueAttribute with no argument. A held body
        // is not reused; the field is overwritten.
        MasterUniqueAttribute attribute = Master.Instance().GetUniqueAttribute();
        if (attribute == null)
        {
            yield break;
        }
        string strAvatar = attribute.strAvatar;
        if (Master.Instance().GetPerpetualQuality().CurKartID != 0)
        {
            strAvatar = attribute.strHasHorse;
        }
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(strAvatar));

        mSkillRelayBody = LoadAssetManager.Instance().GetGameObj(strAvatar);
        if (null != mSkillRelayBody)
        {
            mSkillRelayBody.tag = Master.Instance().AvatarTag;
            mSkillRelayBody.name = Master.Instance().AvatarTag;
            mSkillRelayBody.transform.localPosition = Vector3.zero;
            mSkillRelayBody.transform.localRotation = Quaternion.identity;
            mSkillRelayBody.transform.localScale = Vector3.one;
            mSkillRelayBody.SetActive(false);
        }
        mIsLoadRelayBodyOk = true;
    }
    /// <summary>
    /// 打开GameSheildUI///////////////////////////////////
    /// </summary>
    private void OpenGameSheildUI()
    {
        // Like the other UI wrappers below, does nothing when m_UIMgr is null.
        if (null != m_UIMgr)
        {
            m_UIMgr.OpenGameShieldUI();
        }
    }

    /// <summary>
    /// 显示GameSheildUI///////////////////////////////////
    /// </summary>
    private void ShowGameShieldUI(bool bshow)
    {
        if (null != m_UIMgr)
        {
            m_UIMgr.ShowGameShieldUI(bshow);
        }
    }

    /// <summary>
    /// 关闭GameSheildUI///////////////////////////////////
    /// </summary>
    private void CloseGameSheildUI()
    {
        if (null != m_UIMgr)
        {
            m_UIMgr.CloseGameShieldUI();
        }
    }

    /// <summary>
    /// 打开GameOverUI/////////////////////////////////////
    /// </summary>
    private void OpenGameOverUI()
    {
        if (null != m_UIMgr)
        {
            // Called at death begin, while ShowGameOverUI(true) is called only once
            // DeadFinishedCheckUseSkill finds no revival.
            m_UIMgr.OpenGameOverUI();
        }
    }

    /// <summary>
    /// 显示GameOverUI/////////////////////////////////////
    /// </summary>
    private void ShowGameOverUI()
    {
        if (null != m_UIMgr)
        {
            m_UIMgr.ShowGameOverUI(true);
        }
    }

    /// <summary>
    /// 关闭GameOverUI/////////////////////////////////////
    /// </summary>
    private void CloseGameOverUI()
    {
        if (null != m_UIMgr)
        {
            m_UIMgr.CloseGameOverUI();
        }
    }

    /// <summary>
    /// LAODGAME//////////////////////////////////////////
    /// </summary>
    private IEnumerator LoadGame(MissionConfig mission)
    {
        // Sky, prop and game UI load strictly in sequence.
        yield return StartCoroutine(LoadSkybox(mission.strSkyboxName));
        yield return StartCoroutine(LoadAppearProp(mission.strAppearPropName));

        if (null == m_UIMgr)
        {
            Debug.LogError(string.Format("Game find GameSceneUIMgr fail"));
            Application.LoadLevelAsync("Hall");
            yield break;
        }
        yield return StartCoroutine(m_UIMgr.LoadGameUI());
        // Subscribing before StartAGame lets a RoadPreparedEvent raised during that call still
        // reach OnRoadPrepared.
        RoadManager.Instance().RoadPreparedEvent += this.OnRoadPrepared;
        // A false return aborts the run and loads the Hall asynchronously.
        if (!RoadManager.Instance().StartAGame(Master.Instance().CurMissionID))
        {
            Debug.LogError("Can't start a game!");
            Application.LoadLevelAsync("Hall");
            yield break;
        }
    }

    /// <summary>
    /// A missing UI manager, master node or mission config, or an existing CameraController, loads
    /// the Hall asynchronously and stops setup.
    /// </summary>
    private void Awake()
    {
        s_bIsFingerGuiding = false;

        m_UIMgr = this.gameObject.GetComponent<GameSceneUIMgr>();
        if (null == m_UIMgr)
        {
            Debug.LogError(string.Format("Game find GameSceneUIMgr fail"));
            Application.LoadLevelAsync("Hall");
            return;
        }

        m_ActionNode = new GameObject("Action");

        m_MasterNode = GameObject.Find(Master.Instance().MasterTag);
        if (null == m_MasterNode)
        {
            Debug.LogError("'Master' node is losed!");
            Application.LoadLevelAsync("Hall");
            return;
        }
        // Temporary run data is initialised only after the master node is found.
        Master.Instance().BeginGameInitTemporaryQuality();
        
        m_MasterNode.transform.parent = m_ActionNode.transform;
        m_MasterNode.transform.localPosition = Vector3.zero;
        m_MasterNode.transform.localRotation = Quaternion.identity;
        m_MasterNode.transform.localScale = Vector3.one;

        //摄相机控制
        m_camera = m_MasterNode.GetComponent<CameraController>();
        if (null == m_camera)
        {
             m_camera = m_MasterNode.AddComponent<CameraController>();
        }
        else
        {
            Debug.LogError("'CameraController' script is exist!");
            Application.LoadLevelAsync("Hall");
            return;
        }

        //装设场景需要的参数
        MissionConfig mission = MissionManager.Instance().GetMissionConfig(Master.Instance().CurMissionID);
        if (null == mission)
        {
            Application.LoadLevelAsync("Hall");
            return;
        }
        // Fog, fog range and ambient light all come from the mission config.
        RenderSettings.fog = mission.bIsUseFog;
        RenderSettings.fogMode = mission.eFogMode;
        RenderSettings.fogDensity = mission.fFogDensity;
        RenderSettings.fogColor = mission.FogColor;
        RenderSettings.fogStartDistance = mission.fLineFogStart;
        RenderSettings.fogEndDistance = mission.fLineFogEnd;
        RenderSettings.ambientLight = mission.AmbientLight;
        
        AudioMgr.Instance().PlayBackGroundMusic(AudioType.AD_BACKGROUND_STAGE, mission.iMusicID);

        // LoadGame runs as a coroutine, so Awake goes on to the shield UI, pet lookup and
        // statistics before loading finishes.
        StartCoroutine(LoadGame(mission));

        OpenGameSheildUI();

        m_PetNode = GameObject.FindGameObjectWithTag(Master.Instance().PetTag);
        if (null != m_PetNode)
        {
            m_PetAnimator = m_PetNode.GetComponent<Animator>();
        }

        //统计信息
        Master master = Master.Instance();
        // The stage and weekly modes each report their start under their own way name; weekly also
        // records a start time.
        StatisticManager.Instance().ReportEvent_stage_time_Start(master.CurRoleID, master.CurMissionID, master.CurrentPetID);

        GameMode mode = Master.Instance().GetTemporaryQuality().emGameMode;
        if (mode == GameMode.GAME_MODE_STAGE)
        {
            StatisticManager.Instance().ReportGameEvent_OnGameRaid(EStatGetWay.StageReport.ToString(), master.CurMissionID, "0");
        }
        else if (mode == GameMode.GAME_MODE_WEEK)
        {
            StatisticManager.Instance().ReportGameEvent_OnGameRaid(EStatGetWay.WeeklyStageReport.ToString(), master.CurMissionID, "0");
            StatisticManager.Instance().SetWeeklybattleStartTime();
        }
        
    }

    Animator m_PetAnimator = null;

    bool m_bIsGetTimeSkillPet = false;
    /// <summary>
    /// Accumulates frame time until it passes m_PetSkillTimeMax, then restarts from 0.
    /// </summary>
    float m_PetSkillTime = 0.0f;
    float m_PetSkillTimeMax = 0.0f;

    float m_PetAnimTime = 0.0f;
    /// <summary>
    /// Period of the pet look-back animation, in seconds.
    /// </summary>
    float m_PetAnimTimeMax = 10.0f;

    private void Update()
    {
        // Both timers advance only while the controllers exist, the run is active and not dying,
        // and the pet has a time skill with a positive max.
        if (null != m_action
            && null != m_buffController
            && m_action.IsRunning()
            && !m_action.IsDying()
            && m_bIsGetTimeSkillPet
            && m_PetSkillTimeMax > 0)
        {
            // The reset happens on the first frame that finds the timer past the max. The real
            // period is therefore the max plus about one frame.
            if (m_PetSkillTime > m_PetSkillTimeMax)
            {
                m_PetSkillTime = 0.0f;
                PetManager.Instance().OnPetSkillTimeReach(this.m_buffController);
            }
            else
            {
                m_PetSkillTime += Time.deltaTime;
            }

            // The look-back trigger shares the time-skill gate, so it only plays for pets with
            // that skill, roughly every 10 seconds.
            if (m_PetAnimTime > m_PetAnimTimeMax)
            {
                m_PetAnimTime = 0.0f;

                if (null != m_PetAnimator)
                {
                    m_PetAnimator.SetTrigger("RunLookBack1");
                }
            }
            else
            {
                m_PetAnimTime += Time.deltaTime;
            }
        }
    }

    private void InitPetSkill()
    {
        // Records the life value at appearance in PetManager for its skill logic.
        PetManager.Instance().m_MasterMaxOrigin = Master.Instance().CurLife;

        if (PetManager.Instance().IsPetGetAddLifeEveryTimeSkill())
        {
            if (m_UIMgr != null)
            {
                m_UIMgr.ShowPetAddLifeTimer(this.m_action);
            }
        }
        if (null != m_PetAnimator)
        {
            // The animator's Speed is an int, so the master speed is truncated; 7.8 becomes 7.
            m_PetAnimator.SetInteger("Speed", (int)Master.Instance().CurSpeed);
        }
    }

    /// <summary>
    /// Used after a relive with isRmbRelive: both timers restart and the pet runs again.
    /// </summary>
    private void ResetPetSkillTime()
    {
        m_PetSkillTime = 0.0f;
        m_PetAnimTime = 0.0f;
        if (null != m_PetAnimator)
        {
            m_PetAnimator.SetInteger("Speed", (int)Master.Instance().CurSpeed);
        }
    }

    /// <summary>
    /// Both pet timers restart, the add-life timer stops, and the pet's Speed drops to 0.
    /// </summary>
    private void SetPetSkillTimeOnDead()
    {
        m_PetSkillTime = 0.0f;
        if (m_UIMgr != null)
        {
            m_UIMgr.StopPetAddLifeTimer();
        }
        m_PetAnimTime = 0.0f;
        if (null != m_PetAnimator)
        {
            m_PetAnimator.SetInteger("Speed", 0);
        }
    }

    /// <summary>
    /// Time freezes on pause, except before an ActionController exists or while dying. On resume
    /// the pause UI opens instead of timeScale being reset; only without a UI manager is it set
    /// back to 1 here.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if(m_MasterNode == null)
        {
            return;
        }
        ActionController action = m_MasterNode.GetComponent<ActionController>();
        if (null == action)
        {
            return;
        }
        if (action.IsDying())
        {
            return;
        }
        if (pauseStatus)
        {
            Time.timeScale = 0;
        }
        else
        {
            if (null != m_UIMgr)
            {
                m_UIMgr.OpenPauseUI();
            }
            else
            {
                Time.timeScale = 1;
            }
        }
    }

    /// <summary>
    /// 播放或停止宠物效果
    /// </summary>
    public void ShowPetAddScoreEffect(bool isShow)
    {
        if (isShow)
        {
            if (null != m_PetNode)
            {
                // DontRequireReceiver keeps SendMessage from logging an error when no script on
                // the pet handles the message.
                m_PetNode.SendMessage("StartEffect_Skill", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            if (null != m_PetNode)
            {
                m_PetNode.SendMessage("StopEffect_Skill", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Plays the skill effect for 3 seconds when a pet node exists.
    /// </summary>
    public IEnumerator ShowPetAddLifeEffect()
    {
        if (null != m_PetNode)
        {
            m_PetNode.SendMessage("StartEffect_Skill", SendMessageOptions.DontRequireReceiver);
            yield return new WaitForSeconds(3.0f);
            m_PetNode.SendMessage("StopEffect_Skill", SendMessageOptions.DontRequireReceiver);
        }
        yield break;
    }

    public void OnEscClick()
    {
        GameObject obj = m_UIMgr.GetGameReportUI();
        GameObject obj2 = m_UIMgr.GetDeathUI();
        // While the report or death UI is up, Esc shows the platform exit UI; otherwise it opens
        // the pause UI.
        if (obj != null || obj2 != null)
        {
            PlatformIOManager.Instance().ShowExitUI();
        }
        else
        {
            m_UIMgr.OpenPauseUI();
        }
    }

    private void OnRoadPrompt()
    {
        if (m_UIMgr != null)
        {
            m_UIMgr.ShowGameUI3StarTips();
        }
    }

    private void OnContinue()
    {
    }
    private void OnTerminate()
    {
    }

    /// <summary>
    /// The report opens before the game UI closes.
    /// </summary>
    private void OnTerminateFinished()
    {
        if (m_UIMgr != null)
        {
            m_UIMgr.OpenGameReport();
            m_UIMgr.CloseGameUI();
        }
    }
}
