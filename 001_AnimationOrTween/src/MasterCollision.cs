/*
 * Handles trigger collisions on the player. It resolves the touched collider to a tagged object
 * and, by that tag, triggers a movement, a pickup, an obstacle or a death. Start caches the
 * ActionController and BufferController from this same GameObject, and every handler uses them.
 * The MasterEffect is found among the children only on first use. Active buffers change outcomes:
 * god, shield, abnormal, double gold and magnet. Pickups destroy the touched object and add to
 * counters on the Master singleton. Obstacles either take a life, destroy the obstacle or knock it
 * away, or end the run through ActionController.Die.
 */
using UnityEngine;

public class MasterCollision : MonoBehaviour 
{
    private ActionController    m_action;
    private BufferController    m_buffer;
    private MasterEffect        m_effectMaster;

    /// <summary>
    /// Looked up once among the children and then cached. If no MasterEffect exists there it throws
    /// ArgumentException, so any handler that plays an effect fails on a player built without one.
    /// </summary>
    private MasterEffect EffectMaster
    {
        get
        {
            if (null == m_effectMaster)
            {
                m_effectMaster = gameObject.GetComponentInChildren<MasterEffect>();
                if (null == m_effectMaster)
                {
                    throw new System.ArgumentException("Can't get 'MasterEffect' script in MasterCollision!");
                }
            }
            return m_effectMaster;
        }
    }
	// Use this for initialization
	void Start () 
    {
        // Both components must sit on this GameObject itself, not on a child. A missing one throws
        // during Start.
        m_action = gameObject.GetComponent<ActionController>();
        if (null == m_action)
        {
            throw new System.ArgumentException("Can't get 'ActionController' script in MasterCollision!");
        }
        m_buffer = gameObject.GetComponent<BufferController>();
        if (null == m_buffer)
        {
            throw new System.ArgumentException("Can't get 'BufferController' script in MasterCollision!");
        }
	}
	
    /// <summary>
    /// 碰撞处理
    /// </summary>
	private void OnTriggerEnter(Collider other) 
    {
        GameObject oc;//触发器所属的GameObject
        //player和trigger发生碰撞会传回trigger，由ColliderRoot的RootNode指向整个障碍。
        ColliderRoot cr = other.gameObject.GetComponent<ColliderRoot>();
        if(null!=cr && null!=cr.RootNode)
        //如果有ColliderRoot属性，则赋予root中的实际GO，即RootNode，给Tag
            oc=cr.RootNode;
        else
        //否则赋予直接发生碰撞的other.gameObject， 给Tag
            oc=other.gameObject;
        // Tag matching is exact and case-sensitive. Any tag not listed here is ignored and the
        // collision has no effect.
        switch (oc.tag)
        {
            // The four Handle tags force the same actions a swipe would, through OnTriggerHandle.
            case "HandleLeft":
                OnTriggerHandle(FingerGestures.SwipeDirection.Left);
                break;
            case "HandleRight":
                OnTriggerHandle(FingerGestures.SwipeDirection.Right);
                break;
            case "HandleUp":
                OnTriggerHandle(FingerGestures.SwipeDirection.Up);
                break;
            case "HandleDown":
                OnTriggerHandle(FingerGestures.SwipeDirection.Down);
                break;
            case "RoadGold":
                OnXiCoin(oc);
                break;
            case "Diamond":
                OnTriggerDiamond(oc);
                break;
            case "Star":
                OnTriggerStar(oc);
                break;
            case "Abyss":        //碰到断层
                // With a god buffer active, abyss and river contacts are ignored. Without one,
                // they kill outright whatever lives remain.
                if (null == m_buffer.GetBuffer(BufferType.BUF_GOD))
                    OnTriggerDead(oc, ActionController.DeadType.Abyss);
                break;
            case "River":        //碰到河流
                if (null == m_buffer.GetBuffer(BufferType.BUF_GOD))
                {
                    OnTriggerDead(oc, ActionController.DeadType.River);
                }
                break;
            //遇到路障
            case "Block":
                // Block and Impact share the block handler. They differ only in the death type
                // passed to Die when the last life is lost.
                OnTriggerBlock(oc, ActionController.DeadType.Normal);
                break;
            case "Impact":
                OnTriggerBlock(oc, ActionController.DeadType.Impact);
                break;
            // Stone goes straight to OnTriggerDead with no buffer check, so shield and god buffers
            // do not affect it.
            case "Stone":
                OnTriggerDead(oc, ActionController.DeadType.Normal);
                break;
            // Monsters are knocked away and counted. They never cost a life.
            case "Monster":
                OnTriggerMonster(oc);
                break;
            case "Door":
                OnTriggerDoor();
                break;
        }
    }

    /// <summary>
    /// 触发滑动处理
    /// </summary>
    /// <param name="dir"></param>
    private void OnTriggerHandle(FingerGestures.SwipeDirection dir)
    {
        switch (dir)
        {
            case FingerGestures.SwipeDirection.Left:
                m_action.MoveLeft();
                break;
            case FingerGestures.SwipeDirection.Right:
                m_action.MoveRight();
                break;
            case FingerGestures.SwipeDirection.Up:
                m_action.Jump();
                break;
            case FingerGestures.SwipeDirection.Down:
                m_action.Roll();
                break;
        }
    }
    /// <summary>
    /// 碰撞钻石
    /// </summary>
    /// <param name="other"></param>
    public void OnTriggerDiamond(GameObject other)
    {
        //销毁道具
        Destroy(other);
        //1.播放声音
        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_PICKUP_DIAMOND);
        //2.刷新背包中的钻石数量
        Master.Instance().UpdateItemCount(EItemType.IT_MONEY_DIAMOND, 1);
        //3. 上报游戏内钻石的获得增量
        StatisticManager.Instance().ReportEvent_items(EItemType.IT_MONEY_DIAMOND, 1, EStatGetWay.PickUpDiamond);
    }

    /// <summary>
    /// 碰撞西瓜币
    /// </summary>
    /// <param name="coin"></param>
    public void OnXiCoin(GameObject coin)
    {
        // With the double-gold buffer each coin is worth 2, otherwise 1. If the magnet buffer is
        // also active, the same amount is added again to CurMangetGold, so a coin under both
        // buffers gives +2 to each counter.
        Destroy(coin);
        //1. 给角色添加西瓜币: 双倍时获得双倍西瓜币
        if (null != m_buffer.GetBuffer(BufferType.BUF_DOUBLEGOLD))
        {
            Master.Instance().CurGold += 2;
            if (m_buffer.GetBuffer(BufferType.BUF_MAGNET))
            {
                Master.Instance().CurMangetGold += 2;
            }
        }
        else
        {
            Master.Instance().CurGold++;
            if (m_buffer.GetBuffer(BufferType.BUF_MAGNET))
            {
                Master.Instance().CurMangetGold++;
            }
        }
        //2. 如果马车技能是"吃西瓜币加分", 加分
        int mountid = Master.Instance().GetPerpetualQuality().CurKartID;
        if (0 != mountid && MountAttributeType.MOUNT_ATTRIBUTE_COIN_ADD_SCORE == MountManager.Instance().GetMountAttributeTwoType(mountid))
            Master.Instance().CurScore += (int)MountManager.Instance().GetMountAttributeTwoValue(mountid);

        //3. 播放声音
        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_PICKUP_GOLD);
        //4. 碰撞出现金币的特效
        EffectMaster.StartEffect_TriggerCoin();
    }
    /// <summary>
    /// 碰撞星星
    /// </summary>
    /// <param name="other"></param>
    public void OnTriggerStar(GameObject other)
    {
        // Score from a star is iFruitScore times the pet multiple. For example 10 × 2 adds 20, and
        // the mount's star bonus below is added on top.
        Destroy(other);

        //1. 给角色添加星星
        Master.Instance().GetTemporaryQuality().iStars += 1;
        //2. 星星分数乘以当前宠物分数倍数
        Master.Instance().CurScore += Master.Instance().GetCommonAttribute().iFruitScore * Master.Instance().CurPetScoreMultiple;

        int mountid = Master.Instance().GetPerpetualQuality().CurKartID;
        if (0 != mountid && MountAttributeType.MOUNT_ATTRIBUTE_STAR_ADD_SCORE == MountManager.Instance().GetMountAttributeTwoType(mountid))
            Master.Instance().CurScore += (int)MountManager.Instance().GetMountAttributeTwoValue(mountid);
        //3. 碰撞出现星星的特效
        EffectMaster.StartEffect_TriggerStar();
        //4. 播放声音
        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_PICKUP_STAR);
    }

    private void OnTriggerDoor()
    {
        // Doors only count; they have no other effect here.
        Master.Instance().CurDoor += 1;
    }
    /// <summary>
    /// 碰撞一般性路障情形
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerBlock(GameObject other, ActionController.DeadType eDeadType)
    {
        //角色有异常buf情形: 马车异常，此时可以打飞障碍
        if (null != m_buffer.GetBuffer(BufferType.BUF_ABNORMAL))
        {
            // While the abnormal buffer is active, a CollideFly component marks an obstacle as
            // already hit. Only the first contact knocks it along the player's forward direction,
            // plays effects, scores iCollisionScore times the pet multiple and counts the
            // collision. Later contacts with the same object do nothing.
            CollideFly ccf = other.GetComponent<CollideFly>();
            if (null == ccf)
            {
                ccf = other.AddComponent<CollideFly>();
                if (null != ccf)
                    ccf.SetForward(transform.forward);
                EffectMaster.StartEffect_TriggerBlockWithHorse();
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_HIT_MOSTER);
                //碰撞障碍加分
                Master.Instance().CurScore += Master.Instance().GetCommonAttribute().iCollisionScore * Master.Instance().CurPetScoreMultiple;
                Master.Instance().CurAbnormalCollideNum += 1;
            }
            // Returning here means lives, the god buffer and the shield are not consulted while
            // the abnormal buffer lasts.
            return;
        }

        // The god buffer ignores blocks entirely. It is checked only after the abnormal case.
        if (null != m_buffer.GetBuffer(BufferType.BUF_GOD))
            return;

        // A shield absorbs exactly one hit. The shield buffer is removed and the obstacle
        // destroyed, and no life is lost.
        if (null != m_buffer.GetBuffer(BufferType.BUF_SHIELD))
        {
            m_buffer.DeleteBuffer(BufferType.BUF_SHIELD);
            // 添加特效 播放声音
            EffectMaster.StartEffect_TriggerBlock();
            Destroy(other);
            AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BUF_SHIELD_ZHUANGJI);
        }
        else
        {
            // Without protection one life is lost. For example, CurLife 2 becomes 1: the player
            // survives with the Hurt animation, the obstacle is destroyed and a god buffer is
            // added. CurLife 1 becomes 0, which calls Die with the given death type.
            Master.Instance().CurLife -= 1;
            AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROLE_HURT);

            if (Master.Instance().CurLife > 0)
            {
                m_action.GetAvatarAnimator().SetTrigger("Hurt");
                //添加特效 播放声音
                EffectMaster.StartEffect_TriggerBlock();
                Destroy(other);
                
                BufferController buffercontroller = 
                gameObject.GetComponent<BufferController>();
                if (null != buffercontroller)
                {
                    // The god buffer is initialised with 2.0f. While it lasts, the god checks
                    // above skip further blocks, abysses and rivers.
                    GodBuffer god = buffercontroller.AddBuffer(BufferType.BUF_GOD) as GodBuffer;
                    if (null != god)
                        god.InitBuffer(new Buffer.BufferInitData(2.0f));
                }
            }
            else
            {
                //停止游戏 角色死亡
                m_action.Die(eDeadType);
            }
        }
    }
    /// <summary>
    /// 碰撞死亡情形
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerDead(GameObject other, ActionController.DeadType eDeadType)
    {
        //设置角色的复活方式
        ReliveChannel reliveChannel = ReliveChannel.Keep;
        // The relive channel defaults to Keep unless the obstacle carries a ReliveMode component.
        ReliveMode rm = other.GetComponent<ReliveMode>();
        if (null != rm)
        {
            reliveChannel = rm.channel;
        }
        // Life is forced to 0 whatever its count, so this death ignores remaining lives.
        Master.Instance().CurLife = 0;
        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROLE_HURT);
        m_action.Die(eDeadType, reliveChannel);
    }



    /// <summary>
    /// 碰撞怪物情形
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerMonster(GameObject other)
    {
        // CollideFly being present marks a monster already hit. A repeat contact with the same
        // monster is ignored, so each monster is counted once.
        CollideFly ccf = other.GetComponent<CollideFly>();
        if (null == ccf)
        {
            ccf = other.AddComponent<CollideFly>();
            if (null != ccf)
            {
                ccf.SetForward(transform.forward);
            }
            //播放音效 怪物被撞击飞出去
            AudioMgr.Instance().PlaySoundEffect(AudioType.AD_MONSTER_FLY);
            Master.Instance().CurCollideMonster += 1;
        }
    }
}
