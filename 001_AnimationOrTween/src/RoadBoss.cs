/*
 * A chasing boss driven by a state machine in Update: it first advances at one speed for m_timeOne
 * seconds, then at the chase speed for m_timeTwo seconds, then chases with random rest animations.
 * Trigger contacts decide the rest: touching the player kills them and halts the boss until
 * RelivedEvent brings it back, each tagged weapon hit costs one life, and a send trigger may spawn
 * a minion. RoadBossTrigger must hand it the camera and action controllers; the death sequence
 * pauses the player, grants a god buffer and destroys the boss's parent object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// @class RoadBoss
/// @brief RoadBoss控制器
/// </summary>
public class RoadBoss : MonoBehaviour
{
    public  float               m_timeOne;              //出场时间
    public  float               m_timeTwo;              //第二阶段
    public  float               m_speedOne;             //第一阶段速度
    public  float               m_speedTwo;             //第二阶段追击速度
    public  float               m_fireCoolTime;         //召唤小怪的冷却时间
    public  float               m_animationCoolTime;    //每动作切换间隔
    public  string              m_smallmonsterName;     //小怪名称
    /// <summary>
    /// Seconds since the last rest animation; reset to zero in NORMAL whenever it reaches
    /// m_animationCoolTime.
    /// </summary>
    private float               m_animationPassTime;    //随机动作切换

    private Color               m_color = Color.white;  //BOSS颜色
    /// <summary>
    /// Each weapon hit subtracts one, and the boss dies on the hit that brings it to zero.
    /// </summary>
    public  byte                m_life = 10;            //BOSS生命值
    private RoadBossStatus      m_status;               //BOSS状态
    private float               m_passTime;             //经过的时间
    private Animator            m_animator;             //动画控制器
    private int                 m_key;                  //召唤物的索引
    private CameraController    m_cameraController;     //相机操作器
    private ActionController    m_actionController;     //玩家操作器
    /// <summary>
    /// Set when the boss touches the player, so the revival routine waits two seconds before
    /// reactivating the boss.
    /// </summary>
    private bool                m_isBossKillMaster;     //BOSS杀死玩家

    /// <summary>
    /// @brief 动作表示枚举
    /// </summary>
    enum AnimationType
    {
        ANIMATION_SHOW = 0,     //出现动作
        ANIMATION_STAND,        //站立动作
        ANIMATION_BITE,         //咬动作
        ANIMATION_DIED,         //死亡动作
        ANIMATION_DEL_LIFE,     //减少生命动作
        ANIMATION_KILL_MASTER,  //杀死玩家动作
        ANIMATION_SEND_SMALL,   //发送小怪动作
        ANIMATION_REST,         //休息动作
    }

    /// <summary>
    /// @brief 状态机状态
    /// </summary>
    public enum RoadBossStatus
    {
        ROAD_BOSS_DEFAULT = 0,      //默认状态
        ROAD_BOSS_START_ONE,        //出场状态一
        ROAD_BOSS_START_TWO,        //出场状态二
        ROAD_BOSS_NORMAL,           //普通状态
        ROAD_BOSS_STOP,             //停止状态
        ROAD_BOSS_DIED,             //死亡状态
        
    }

    /// <summary>
    /// @brief 状态转换
    /// </summary>
    /// <param name="status">状态机状态</param>
    public void ChangeStatus(RoadBossStatus status)
    {
        // Only the state changes; m_passTime and m_animationPassTime keep their current values.
        m_status = status;
    }

    /// <summary>
    /// @brief 设置相机控制器
    /// </summary>
    public void SetCameraController(CameraController controller)
    {
        // Stored for OnTriggerEnter, which calls Boss1(false) on it when the boss dies, so it has
        // to be set before the last hit.
        m_cameraController = controller;
    }

    /// <summary>
    /// @brief 设置玩家操作器
    /// </summary>
    public void SetActionController(ActionController controller)
    {
        m_actionController = controller;
        // Subscribing here is what lets a revival resume the chase; OnDestroy removes the handler.
        m_actionController.RelivedEvent += OnMasterRevival;
    }

    /// <summary>
    /// @brief 玩家重生回调
    /// </summary>
    public void OnMasterRevival()
    {
        StartCoroutine(MasterRevivalProc());
    }

    /// IEnumerator闪烁
    IEnumerator Twinkle()
    {
        // Sets the alpha of _Color to zero on every material of the child renderers, then after
        // 0.1 seconds back to one, giving one blink per hit.
        m_color.a = 0;
        Renderer[] rdr = gameObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < rdr.Length; i++)
        {
            for (int j = 0; j < rdr[i].materials.Length; j++)
                rdr[i].materials[j].SetColor("_Color", m_color);
        }
        yield return new WaitForSeconds(0.1f);
        m_color.a = 1;
        for (int i = 0; i < rdr.Length; i++)
        {
            for (int j = 0; j < rdr[i].materials.Length; j++)
                rdr[i].materials[j].SetColor("_Color", m_color);
        }
    }

    /// IEnumerator玩家重生处理
    IEnumerator MasterRevivalProc()
    {
        // When the boss caused the death, the chase waits two seconds after revival; for other
        // deaths the collider and NORMAL state return at once.
        if (m_isBossKillMaster)
        {
            yield return new WaitForSeconds(2.0f);
        }

        if (null != collider)
        {
            collider.enabled = true;
        }
        m_status = RoadBossStatus.ROAD_BOSS_NORMAL;
        m_isBossKillMaster = false;
    }

    /// <summary>
    /// @brief 播放动画
    /// </summary>
    /// <param name="type">动作类型</param>
    private void PlayAnimation(AnimationType type)
    {
        // Without an Animator the method returns before the switch, so the sounds for SHOW,
        // DEL_LIFE and DIED are skipped as well.
        if (m_animator == null)
            return;
        switch (type)
        {
            case AnimationType.ANIMATION_SHOW:
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BOSS_COMEON);
                break;
            case AnimationType.ANIMATION_SEND_SMALL:
                m_animator.SetTrigger("Attack");
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BOSS_ATTACK);
                break;
            case AnimationType.ANIMATION_STAND:
                break;
            case AnimationType.ANIMATION_BITE:
                break;
            case AnimationType.ANIMATION_DEL_LIFE:
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BOSS_HURT);
                break;
            case AnimationType.ANIMATION_DIED:
                m_animator.SetBool("Dead", true);
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BOSS_DIE);
                break;
            case AnimationType.ANIMATION_KILL_MASTER:
                m_animator.SetTrigger("Attack");
                break;
            case AnimationType.ANIMATION_REST:
                // Random.Range with integer bounds excludes the maximum, so the result is 1 or 2,
                // each about half the time.
                int animationType = Random.Range(1, 3);
                if (animationType == 1)
                {
                    m_animator.SetTrigger("Rest1");
                }
                else
                {
                    m_animator.SetTrigger("Rest2");
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// @brief Unity脚本函数 当脚本实例被载入时调用Awake
    /// </summary>
    void Awake()
    {
        m_animator = gameObject.GetComponent<Animator>();
        if (m_animator == null)
        {
            Debug.Log("get Animator component fail");
        }
    }

	/// <summary>
	/// @brief Unity脚本函数 更新方法被调用之前执行Start 仅在脚本实例启用的第一个帧更新之前调用
	/// </summary>
	void Start()
    {
        // On first activation Unity runs Awake, OnEnable, then Start, so this reset repeats
        // OnEnable's; Start also begins loading the Pig02Boss asset.
        m_status = RoadBossStatus.ROAD_BOSS_START_ONE;
        m_passTime = 0;
        m_animationPassTime = 0;

        StartCoroutine(LoadEntity("Pig02Boss"));

        
	}

    /// <summary>
    /// @brief 脚本激活调用事件 每次进入游戏调用
    /// </summary> 
    void OnEnable()
    {
        m_status = RoadBossStatus.ROAD_BOSS_START_ONE;
        m_passTime = 0;
        m_animationPassTime = 0;
        // Each enable restarts the entry sequence from START_ONE and plays the entrance sound.
        PlayAnimation(AnimationType.ANIMATION_SHOW);
    }

    /// <summary>
    /// @brief Boss移动操作
    /// </summary>
    void Move(float speed)
    {
        // Callers already multiply speed by deltaTime, so this is a per-frame world-space step
        // along forward.
        this.transform.Translate(this.transform.forward * speed, Space.World);
    }

    /// <summary>
    /// @brief 碰撞器碰撞检测
    /// @param collisionInfo 碰撞器信息
    /// </summary>
	void OnTriggerEnter(Collider collisionInfo)
    {
        if (collisionInfo.tag.Equals(Master.Instance().MasterTag))
        {
            if (null != collider)
            {
                // Turning off the collider stops repeated kills until MasterRevivalProc enables it
                // again.
                collider.enabled = false;
            }

            AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROLE_DIE_BOSS);
            // STOP has no case in Update, so the boss stands still until revival switches it to
            // NORMAL.
            m_status = RoadBossStatus.ROAD_BOSS_STOP;
            m_isBossKillMaster = true;
            PlayAnimation(AnimationType.ANIMATION_KILL_MASTER);
            ActionController masterAction = collisionInfo.gameObject.GetComponent<ActionController>();
            if (masterAction != null)
            {
                masterAction.Die();
            }
        }
        else if (collisionInfo.tag.Equals("BeatBossWeapon"))
        {
            // Example: with m_life 10, the tenth hit brings it to 0 and enters the death branch.
            m_life--;
            StartCoroutine(Twinkle());
            Master.Instance().CurBeatBoss++;
            PlayAnimation(AnimationType.ANIMATION_DEL_LIFE);
            if (m_life <= 0)
            {
                if (null != collider)
                {
                    collider.enabled = false;
                }
                // The collider is already off so no further hits or kills reach the boss, and DIED
                // has no Update case, so movement ends.
                m_status = RoadBossStatus.ROAD_BOSS_DIED;
                StartCoroutine(DiedProcess());
                RoadManager.Instance().SkipLoopRoad();
                Master.Instance().CurScore += Master.Instance().GetCommonAttribute().iBossScore;
                Master.Instance().IsKillBoss = true;
                m_cameraController.Boss1(false);
            }
        }
        else if (collisionInfo.tag.Equals("SendMonsterTrigger"))
        {
            // The send trigger supplies the minion's timings, speeds, channel and spawn chance;
            // the boss's chase speed becomes the minion's first speed.
            RoadBossSendTrigger sendTrigger = collisionInfo.transform.GetComponent<RoadBossSendTrigger>();
            if (sendTrigger != null)
            {
                PlayAnimation(AnimationType.ANIMATION_SEND_SMALL);
                CreateSmallMonster(m_speedTwo, sendTrigger.m_secondSpeed, sendTrigger.m_thirdSpeed, sendTrigger.m_fristTime, sendTrigger.m_liveTime, sendTrigger.m_name, sendTrigger.m_channel, sendTrigger.m_rate);
            }
        }
    }

    /// <summary>
    /// @brief 死亡处理
    /// </summary>
    IEnumerator DiedProcess()
    {
        // Yielding 0 waits one frame before the death animation and the player pause.
        yield return 0;
        PlayAnimation(AnimationType.ANIMATION_DIED);

		// Needs m_actionController from SetActionController; the player stays paused for the 2.5
		// seconds of the death animation.
		m_actionController.RunPause(true);
        
        yield return new WaitForSeconds(2.5f);

        m_actionController.RunPause(false);
        GameObject master = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
        if(master != null)
        {
            BufferController buff = master.GetComponent<BufferController>();
            if(buff != null)
            {
                GodBuffer godbuf = buff.GetBuffer(BufferType.BUF_GOD) as GodBuffer;
                // An existing god buffer is left as it is; otherwise a new one is added and
                // initialised.
                if(godbuf == null)
                {
                    Buffer buf = buff.AddBuffer(BufferType.BUF_GOD);
                    godbuf = buf as GodBuffer;
                    if(godbuf != null)
                    {
                        godbuf.InitBuffer(new Buffer.BufferInitData(2));
                    }
                }
            }
        }
       
        // The parent object is destroyed, so the boss must sit under a parent; this also removes
        // the entity LoadEntity placed under the boss.
        Destroy(this.transform.parent.gameObject);
    }

    /// <summary>
    /// @brief 加载词条
    /// @param name 词条名字
    /// </summary>
    IEnumerator LoadEntity(string name)
    {
        // Waits for the async load to finish before fetching the object, then keeps it inactive
        // and parented under the boss.
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(name));
        GameObject entity = LoadAssetManager.Instance().GetGameObj(name);
        entity.SetActive(false);
        entity.transform.parent = gameObject.transform;
    }

    /// <summary>
    /// @brief 发送小怪
    /// </summary>
    /// <param name="speedOne">第一段移动速度</param>
    /// <param name="speedTwo">第二段移动速度</param>
    /// <param name="speedThree">第三段移动速度</param>
    /// <param name="liveTime">存在时间</param>
    /// <param name="channel">发送怪物对应的通道</param>
    void CreateSmallMonster(float speedOne, float speedTwo, float speedThree, float timeOne, float liveTime, string name, RoadChannel channel, int rate)
    {
        // Random.Range(0, 101) gives 0 to 100 inclusive and spawning needs a value at most rate;
        // with rate 50 that is 51 of 101 values, about 50.5 percent.
        int iRand = UnityEngine.Random.Range(0, 101);
        if (iRand > rate)
        {
            return;
        }

        GameObject monster = LoadAssetManager.Instance().GetGameObj("Pig02Boss");
        if (monster != null)
        {
            RoadBossSendMonster minion = monster.GetComponent<RoadBossSendMonster>();
            Vector3 position = this.transform.position;
            // The minion is placed 4 units ahead of the boss, facing the same way; Left and Right
            // channels then shift it 1.35 units along the boss's right axis.
            position = position + this.transform.forward * 4;
            monster.transform.position = position;
            monster.transform.rotation = this.transform.rotation;

            if (minion != null)
            {
                minion.SetAttributes(speedOne, speedTwo, speedThree, liveTime, timeOne);
            }

            switch (channel)
            {
                case RoadChannel.Left:
                    position = monster.transform.position + this.transform.right * -1.35f;
                    monster.transform.position = position;
                    break;
                case RoadChannel.Right:
                    position = monster.transform.position + this.transform.right * 1.35f;
                    monster.transform.position = position;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// @brief 移除召唤物
    /// @param key 索引
    /// </summary>
    public void OnDelSmallMonster(int key)
    {

    }

    /// <summary>
    /// @brief 销毁
    /// </summary>
    void OnDestroy()
    {
        // Turns IsReverseFingerHorizontal back off and drops the revival handler, so the player is
        // no longer affected once the boss is gone.
        if (m_actionController != null)
        {
            m_actionController.IsReverseFingerHorizontal = false;
            m_actionController.RelivedEvent -= OnMasterRevival;
        }
    }

	/// <summary>
	/// @brief Unity脚本函数 每帧调用 驱动状态机
	/// </summary>
	void Update () 
    {
        // STOP, DIED and DEFAULT have no case, so the boss neither moves nor runs timers in those
        // states.
        switch (m_status)
        {
            case RoadBossStatus.ROAD_BOSS_START_ONE:
                Move(m_speedOne * Time.deltaTime);
                m_passTime += Time.deltaTime;
                // Example: with m_timeOne 2, about two seconds after entry the state becomes
                // START_TWO, m_passTime resets and IsReverseFingerHorizontal is turned on.
                if (m_passTime >= m_timeOne)
                {
                    m_status = RoadBossStatus.ROAD_BOSS_START_TWO;
                    m_passTime = 0;
                    if (m_actionController != null)
                    {
                        m_actionController.IsReverseFingerHorizontal = true;
                    }
                }
                break;
            case RoadBossStatus.ROAD_BOSS_START_TWO:
                PlayAnimation(AnimationType.ANIMATION_BITE);
                // The boss holds position while the player is dying, but the phase timer keeps
                // running.
                if (m_actionController != null && !m_actionController.IsDying())
                {
                    Move(m_speedTwo * Time.deltaTime);
                }
                m_passTime += Time.deltaTime;
                if (m_passTime >= m_timeTwo)
                {
                    m_status = RoadBossStatus.ROAD_BOSS_NORMAL;
                    m_passTime = 0;
                }
                break;
            case RoadBossStatus.ROAD_BOSS_NORMAL:
                if (m_actionController != null && !m_actionController.IsDying())
                {
                    Move(m_speedTwo * Time.deltaTime);
                }
                // Rest animations fire every m_animationCoolTime seconds whether or not the boss
                // is moving.
                m_animationPassTime += Time.deltaTime;
                if (m_animationPassTime >= m_animationCoolTime)
                {
                    m_animationPassTime = 0;
                    PlayAnimation(AnimationType.ANIMATION_REST);
                }
                break;
            default:
                break;
        }
	}
}
