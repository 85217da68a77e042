/*
 * Drives a thief that is activated near the player, steals gold on first contact and runs ahead
 * until it is caught or its lifetime runs out. OnEnable resets the timers and flags and samples
 * the player's current speed. Update then advances a state machine held in m_status and moves the
 * object forward each frame at a speed offset from that sample. OnTriggerEnter sets ROB on the
 * first player contact and CATCH on a later one, with a cooldown between contacts. Two coroutines
 * spawn coins that fly between thief and player, and the REMOVE state destroys the parent object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Thief : MonoBehaviour {
    /// <summary>
    /// Selects what PlayAnimation fires: ROB and ESCAPE only play a sound, DIED sets a trigger and
    /// plays a sound, and TURNBACK only sets a trigger.
    /// </summary>
    enum ThiefAnimationType
    {
        ANIMATION_ROB,
        ANIMATION_DIED,
        ANIMATION_ESCAPE,
        ANIMATION_TURNBACK,
    }

    /// <summary>
    /// States of the Update state machine. Each activation starts in UPSPEED, set by OnEnable.
    /// </summary>
    public enum ThiefStatus
    {
        THIEF_STATUS_ENTER,     // 初始化
        THIEF_STATUS_UPSPEED,   // 加速
        THIEF_STATUS_ROB,       // 抢劫
        THIEF_STATUS_ROB_RUN,   // 抢劫后逃跑
        THIEF_STATUS_RUN,       // 逃跑至
        THIEF_STATUS_RUN_FAST,  // 快速逃跑
        THIEF_STATUS_CATCH,     // 抓住
        THIEF_STATUS_DEAD,      // 死亡
        THIEF_STATUS_REMOVE,    // 待移除
    }

    /// <summary>
    /// Speed added to the sampled player speed in UPSPEED and ROB_RUN. It is also part of the
    /// attraction given to stolen coins.
    /// </summary>
    public float m_speedOne = 15f;
    /// <summary>
    /// Speed added to the sampled player speed while in RUN, taken from the inspector.
    /// </summary>
    public float m_speedTwo;
    public float m_speedThree = 18f;
    /// <summary>
    /// Multiplier applied to stolen gold when the thief is caught. For example, 150 stolen times 2
    /// refunds 300, and the refund never drops below 20.
    /// </summary>
    public float m_returnRate = 2f;
    /// <summary>
    /// Seconds after activation before Update forces RUN_FAST.
    /// </summary>
    public float m_lifeTime = 20f;
    public float m_robTime = 1f;
    /// <summary>
    /// Seconds spent in DEAD before the refund is paid and the thief is removed.
    /// </summary>
    public float m_diedTime = 0.1f;
    public int m_robGoldRate = 50;                  // 抢劫的金币百分比
    /// <summary>
    /// Applies in both ROB_RUN and RUN, measured with m_turnbackPassTime.
    /// </summary>
    public float m_turnbackCoolTime = 4f;           // 回头分享技能冷却时间
    public int m_catchNum = 3;                      // 回头次数
    /// <summary>
    /// In RUN, getting this close to the player sends the thief back to ROB_RUN.
    /// </summary>
    public float m_catchDistance = 10f;              // 被抓获的距离
    /// <summary>
    /// In ROB_RUN, getting this far ahead switches the thief to RUN. Between the two distances, 10
    /// and 25 by default, it stays in whichever state it is already in.
    /// </summary>
    public float m_slowDistance = 25f;               // 保持距离
    /// <summary>
    /// Asset name used both for the entity loaded in Start and for every spawned coin.
    /// </summary>
    public string m_name;

    public RendererRoot m_renderer;

    /// <summary>
    /// Last speed passed to Move.
    /// </summary>
    public float m_currentSpeed;

    private float m_diedPassTime = 0f;

    /// <summary>
    /// Counts up from activation. It is set to -1 once the lifetime expires, so the escape fires
    /// only once.
    /// </summary>
    private float m_passTime;       // 经过的时间
    /// <summary>
    /// Gold actually taken in ROB, capped by the player's gold. The refund in DEAD is computed from
    /// it.
    /// </summary>
    private int m_goldNum = 0;      // 抢劫的金币
    private ThiefStatus m_status = ThiefStatus.THIEF_STATUS_UPSPEED;
    /// <summary>
    /// True until the first player contact. It decides between ROB and CATCH.
    /// </summary>
    private bool m_isFristCollide = true;
    /// <summary>
    /// While true, further player contacts are ignored. Update clears it after m_collideCoolTime
    /// seconds.
    /// </summary>
    private bool m_isCollideCoolTime = false;
    private float m_collideCoolTime = 5f;
    private float m_passCollideCoolTime = 0f;
    private Animator m_animator;
    private ActionController m_controller;
    private GameObject m_entity;
    private float m_escapePassTime = 0f;
    private float m_turnbackPassTime = 0f;
    /// <summary>
    /// Player speed sampled in OnEnable. The thief's speeds are added to it, so they are relative
    /// to the player's pace at activation.
    /// </summary>
    private float m_baseSpeed = 0f;
    private int m_curCatchNum = 0;


    // Use this for initialization
    void Start() {
        // Without an Animator the entity is never loaded. PlayAnimation also returns early in that
        // case.
        m_animator = transform.GetComponent<Animator>();
        if (null == m_animator) {
            Debug.LogError("thief is not find Animator Component");
            return;
        }

        StartCoroutine(LoadEntity(m_name));
    }

    public void SetActionController(ActionController controller) {
        m_controller = controller;
    }

    /// <summary>
    /// Walks from the "Game" object to GameSceneUIMgr, to its game UI, to GameUI, returning
    /// silently if any link is missing, then shows the tip for the given status.
    /// </summary>
    public void ShowTips(ThiefStatus status)
    {
        GameObject gameSceneObj = GameObject.Find("Game");
        if(null == gameSceneObj) {
            return;
        }

        GameSceneUIMgr gameSceneUIMgr = gameSceneObj.GetComponent<GameSceneUIMgr>();
        if (gameSceneUIMgr == null) {
            return;
        }
        GameObject ui = gameSceneUIMgr.GetGameUI();
        if (null == ui) {
            return;
        }

        GameUI gameUI = ui.GetComponent<GameUI>();
        if (gameUI == null) {
            return;
        }

        gameUI.ShowThiefTips(status);
    }

    private void PlayAnimation(ThiefAnimationType type)
    {
        if(null == m_animator) {
            return;
        }

        switch (type) {
            case ThiefAnimationType.ANIMATION_ROB:
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_GBL_GOLD);
                break;
            case ThiefAnimationType.ANIMATION_DIED:
                m_animator.SetTrigger("Dead");
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_GBL_DIE_GOLD);
                break;
            case ThiefAnimationType.ANIMATION_ESCAPE:
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_GBL_TAOPAO);
                break;
            case ThiefAnimationType.ANIMATION_TURNBACK:
                m_animator.SetTrigger("RunLookBack");
                break;
        }
    }


    public void OnLeaveScreen()
    {

    }

    /// <summary>
    /// Moves along the thief's own forward axis in world space and records the speed it used.
    /// </summary>
    private void Move(float speed, float deltaTime)
    {
        m_currentSpeed = speed;
        transform.Translate(transform.forward * speed * deltaTime, Space.World);
    }


    void OnTriggerEnter(Collider collisionInfo)
    {
        // Only the player's tag counts. Both branches start the cooldown, so a second contact
        // within m_collideCoolTime seconds (5 by default) is ignored.
        if (collisionInfo.tag.Equals(Master.Instance().MasterTag)) {
            if (m_isCollideCoolTime)
            {
                return;
            }
            m_isCollideCoolTime = true;
            if (m_isFristCollide)
            {
                Debug.Log("第一次碰撞，抢劫");
                m_isFristCollide = false;
                StartCoroutine(CreateCoinToGoblin());
                m_status = ThiefStatus.THIEF_STATUS_ROB;
                // Removing before adding keeps OnLeaveScreen subscribed only once, even if the
                // thief is activated and robs again.
                m_renderer.LeaveViewport -= OnLeaveScreen;
                m_renderer.LeaveViewport += OnLeaveScreen;
            }
            else {
                Debug.Log("第二次碰撞，抓住");
                m_status = ThiefStatus.THIEF_STATUS_CATCH;
                // Disabling its own collider stops any further contacts after a catch.
                GetComponent<Collider>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Resets per-activation state so each time the thief is switched on it starts again in
    /// UPSPEED, with nothing stolen and no timers running.
    /// </summary>
    void OnEnable()
    {
        m_passCollideCoolTime = 0f;
        m_collideCoolTime = 5f;
        m_isCollideCoolTime = false;
        m_status = ThiefStatus.THIEF_STATUS_UPSPEED;
        m_goldNum = 0;
        m_passTime = 0f;
        m_diedPassTime = 0f;
        m_isFristCollide = true;
        m_escapePassTime = 0f;
        m_turnbackPassTime = 0f;
        // 算出跟玩家之间的逃跑速度
        m_baseSpeed = Master.Instance().CurSpeed;
    }

    // Update is called once per frame
    void Update() {
        // While the player is dying the thief freezes: no timer advances and it does not move.
        if(null != m_controller && m_controller.IsDying()) {
            return;
        }

        // A value of -1 means the lifetime escape has already happened.
        if (m_passTime != -1) {
            m_passTime += Time.deltaTime;
            if(m_passTime >= m_lifeTime) {
                Debug.Log("存活时间到，逃之夭夭");
                // The tip shown is for the state the thief was in when time ran out, before the
                // switch.
                ShowTips(m_status);
                m_status = ThiefStatus.THIEF_STATUS_RUN_FAST;
                PlayAnimation(ThiefAnimationType.ANIMATION_ESCAPE);
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROBBER_RUNAWAY);
                m_passTime = -1f;
            }
        }

        if (m_isCollideCoolTime)
        {
            m_passCollideCoolTime += Time.deltaTime;
            if (m_passCollideCoolTime >= m_collideCoolTime)
            {
                m_passCollideCoolTime = 0f;
                m_isCollideCoolTime = false;
            }
        }
        switch (m_status) {
            // Before the first contact, the thief runs at m_speedOne above the sampled player
            // speed.
            case ThiefStatus.THIEF_STATUS_UPSPEED:
                Move(m_speedOne + m_baseSpeed, Time.deltaTime);
                break;
            // ROB lasts one frame. Random.Range(100, 200) on ints yields 100 to 199, and the
            // result is capped at the player's gold. For example, a roll of 150 with 80 owned
            // takes 80.
            case ThiefStatus.THIEF_STATUS_ROB:
                ShowTips(m_status);
                m_goldNum = Random.Range(100, 200);
                if (m_goldNum > Master.Instance().CurGold) {
                    m_goldNum = Master.Instance().CurGold;
                }
                Master.Instance().CurGold -= m_goldNum;
                m_status = ThiefStatus.THIEF_STATUS_ROB_RUN;
                break;
            // Runs at UPSPEED's pace until m_slowDistance ahead of the player, then drops to RUN.
            // RUN comes back here when the player closes in.
            case ThiefStatus.THIEF_STATUS_ROB_RUN:
                // 回头分享技能
                m_turnbackPassTime += Time.deltaTime;
                // Fires the look-back trigger every m_turnbackCoolTime seconds, 4 by default.
                if (m_turnbackPassTime >= m_turnbackCoolTime)
                {
                    PlayAnimation(ThiefAnimationType.ANIMATION_TURNBACK);
                    m_turnbackPassTime = 0f;
                }
                // 速度
                Vector3 offset = transform.position - m_controller.transform.position;
                if (offset.magnitude >= m_slowDistance)
                {
                    Debug.Log("开始保持和玩家一定距离");
                    m_status = ThiefStatus.THIEF_STATUS_RUN;
                }else {
                    Move(m_speedOne + m_baseSpeed, Time.deltaTime);
                }
                break;
            case ThiefStatus.THIEF_STATUS_RUN:
                // 回头分享技能
                m_turnbackPassTime += Time.deltaTime;
                if (m_turnbackPassTime >= m_turnbackCoolTime)
                {
                    PlayAnimation(ThiefAnimationType.ANIMATION_TURNBACK);
                    m_turnbackPassTime = 0f;
                }

                // 速度
                if (m_controller!=null)
                {
                    Vector3 runnerOffset = transform.position - m_controller.transform.position;
                    // 小于10表示玩家接近了
                    if (runnerOffset.magnitude <= m_catchDistance)
                    {
                        Debug.Log("玩家接近哥布林，哥布林加速");
                        m_status = ThiefStatus.THIEF_STATUS_ROB_RUN;
                    }
                }
                Move(m_speedTwo + m_baseSpeed, Time.deltaTime);
                break;
            // Flees at twice the player's current speed and is removed after 10 seconds in this
            // state.
            case ThiefStatus.THIEF_STATUS_RUN_FAST:
                Move(Master.Instance().CurSpeed * 2, Time.deltaTime);
                m_escapePassTime += Time.deltaTime;
                if(m_escapePassTime >= 10) {
                    Debug.Log("10秒钟还没跑出视口，直接修改状态为删除");
                    m_status = ThiefStatus.THIEF_STATUS_REMOVE;
                }
                break;
            // One-frame state: shows the tip, plays the death effects, starts the coin burst
            // toward the player and moves on to DEAD.
            case ThiefStatus.THIEF_STATUS_CATCH:
                ShowTips(m_status);
                PlayAnimation(ThiefAnimationType.ANIMATION_DIED);
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROBBER_GRIP);
                StartCoroutine(CreateCoins2());
                m_status = ThiefStatus.THIEF_STATUS_DEAD;
                break;
            // Keeps moving 4 faster than the player for m_diedTime seconds, then refunds the
            // stolen gold times m_returnRate, with a minimum of 20. With the default rate, 0
            // stolen still pays 20 and 100 stolen pays 200.
            case ThiefStatus.THIEF_STATUS_DEAD:
                Move(Master.Instance().CurSpeed + 4 ,Time.deltaTime);
                m_diedPassTime += Time.deltaTime;    
                if (m_diedPassTime >= m_diedTime) {
                    int goldNum = (int)(m_goldNum * m_returnRate);
                    if(goldNum < 20) {
                        goldNum = 20;
                    }
                    Master.Instance().CurGold += goldNum;
                    m_status = ThiefStatus.THIEF_STATUS_REMOVE; 
                }
                break;
            // Destroys the loaded entity, then the parent object, which takes this thief with it.
            case ThiefStatus.THIEF_STATUS_REMOVE:
                if(null != m_entity) {
                    Destroy(m_entity);
                    m_entity = null;
                }
                Destroy(transform.parent.gameObject);
                break;
            
        }
    }

    /// <summary>
    /// After 2 seconds, spawns 10 coins 0.05 seconds apart at the player's position. Each first
    /// flies along a random direction and is then pulled toward this thief.
    /// </summary>
    IEnumerator CreateCoinToGoblin()
    {
        yield return new WaitForSeconds(2);

        PlayAnimation(ThiefAnimationType.ANIMATION_ROB);
        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROBBER_COMMON);

        Debug.Log("金币开始从玩家身上飞到哥布林身上");
        Vector3 flyDirection = m_controller.transform.forward;
        for(int i=0;i<10;++i) {

            Vector3 translateDir = Vector3.zero;
            translateDir.x = Random.Range(-1f, 1f);
            translateDir.y = Random.Range(3f, 5f);
            translateDir.z = Random.Range(-2f, 2f);
            // Adding ten times the player's forward outweighs the random offset, so after
            // normalizing, the launch direction leans forward with some lift.
            translateDir += flyDirection * 10;
            translateDir.Normalize();
            yield return new WaitForSeconds(0.05f);
            GameObject obj = LoadAssetManager.Instance().GetGameObj(m_name);
            if (null != obj)
            {
                Debug.Log("创建哥布林金币");
                ThiefCoinFly script = obj.GetComponent<ThiefCoinFly>();
                if (script != null)
                {
                    Debug.Log("2222222222222222222222222");
                    obj.transform.position = m_controller.transform.position;
                    obj.transform.rotation = m_controller.transform.rotation;
                    script.InitOri(translateDir, 3, gameObject);
                    script.m_acceleration = 30;
                    // The attraction is 15 more than the thief's UPSPEED and ROB_RUN speed, so the
                    // coins can close on the thief at that pace.
                    script.m_attraction = m_speedOne + m_baseSpeed + 15;
                }
            }
        }
    }

    /// <summary>
    /// Spawns 20 coins, one per frame, at the thief and sends them toward the player's object,
    /// using ThiefCoinFly's default acceleration and attraction.
    /// </summary>
    IEnumerator CreateCoins2()
    {
        yield return 0;
        PlayAnimation(ThiefAnimationType.ANIMATION_DIED);
        Vector3 flyDirection = transform.forward;
        for (int i = 0; i < 20; ++i) {
            Vector3 translateDir = Vector3.zero;
            translateDir.x = Random.Range(-2f, 2f);
            translateDir.y = Random.Range(3f, 5f);
            translateDir.z = Random.Range(-2f, 2f);
            translateDir += flyDirection * 10;
            translateDir.Normalize();
            yield return 0;
            GameObject obj = LoadAssetManager.Instance().GetGameObj(m_name);
            if (null != obj) {
                ThiefCoinFly script = obj.GetComponent<ThiefCoinFly>();
                if(script != null)
                {
                    obj.transform.position = transform.position;
                    obj.transform.rotation = transform.rotation;
                    script.InitOri(translateDir, 3, m_controller.gameObject);
                }
            }
        }

    }

    /// <summary>
    /// Waits for LoadAssetManager to finish loading the named asset, then takes the object from it,
    /// hides it and parents it under the thief so REMOVE can destroy it.
    /// </summary>
    IEnumerator LoadEntity(string name)
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(name));
        m_entity = LoadAssetManager.Instance().GetGameObj(name);
        m_entity.SetActive(false);
        m_entity.transform.parent = transform;
    }

}
