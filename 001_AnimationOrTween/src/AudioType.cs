using UnityEngine;

/// <summary>
/// Values are implicit and run from 0 in declaration order. Inserting a member renumbers every
/// later one.
/// </summary>
public enum AudioType
{
    AD_BACKGROUND_HALL=0,     	// 大厅背景音乐
    AD_BACKGROUND_STAGE,      	// 关卡背景音乐
    AD_BACKGROUND_OVER,        	// 关卡结束音乐
    AD_BACKGROUND_AWARD,        // 奖励界面音乐

    AD_BOSS_COMEON,             // BOSS出来叫声
    AD_BOSS_ATTACK,             // BOSS攻击的声音
    AD_BOSS_HURT,             // BOSS动画
    AD_BOSS_DIE,              // BOSS动画        

    AD_ROLE_ATTACK_BOSS,       // 主角攻击BOSS,从底下往上飞的特效音效

    AD_PICKUP_GOLD,           // 拾取金币
    AD_PICKUP_STAR,           // 拾取星星
    AD_PICKUP_BOX,            // 拾取宝箱

    AD_BUF_ABNORMAL,          // 中"异常"buff，火焰烟雾声音       
    AD_BUF_SHIELD,			// 中盾牌buff     
    AD_BUF_DOUBLEGOLD,        // 拾取双倍金币怪叫
    AD_BUF_AIRPLANE,        // 拾取螺旋桨怪叫
    AD_BUF_MAGNET,          // 吸铁石拿到后怪叫

    AD_BUF_ADDSPEED,          // 加速buff声音

    AD_ROLE_HURT,              // 被强盗等击伤的声音

    AD_MONSTER_RUN,            // 怪物奔跑之前叫声
    AD_MONSTER_FLY,            // 怪物飞行之前叫声

    AD_HIT_MOSTER,              // 撞掉怪物的声音

    AD_TRAP_MUTOU,            // 下面平台为木头声音           
    AD_TRAP_SHITOU,           // 下面平台为石头声音
    AD_TRAP_DIXIAN,           // 低陷阱声音播放

    AD_TANHUANG,              // 弹簧
    AD_DIANJU,                // 电锯
    AD_ZHONGBAI,              // 盾轮
    AD_SHIZHU,                // 尖刺

    AD_GBL_GOLD,              // 金币雨声
    AD_GBL_DIE_GOLD,          // 死亡金币
    AD_GBL_TAOPAO,            // 强盗逃跑金币

    AD_QIUQIAN,               // 强盗勾抛钩前
    AD_MENGMA,                // 强盗冲撞的声音
    AD_ROLE_DIE_BOSS,         // 人物死亡怪

    AD_BUF_SHIELD_ZHUANGJI,   // 人物盾牌状态下，撞击强盗，发出盾底部撞击声音，

    AD_PIG_RUN,                 // 小怪物移动
    AD_ROLE_THROW_AXE,               // 砸镖中怪物的声音

    AD_GAMEUI_STAR,
    AD_REPORT_STAR,

    AD_PAUSE_GAME,            // 暂停游戏声音

    AD_ROBBER_COMMON,         // 强盗常见叫声
    AD_ROBBER_GRIP,           // 强盗抓住声音

    AD_ROBBER_RUNAWAY,        // 强盗逃跑声音

    AD_ROLE_SELECT,           // 选择人物的声音

    AD_ROLE_ADDSPEED,        // 装备螺旋桨加速的过程
    AD_ROLE_JUMP_BALLON,      // 弹起气球正常状态，伸缩头部，长啊长

    AD_ROLE_BOSS_COMMON,      // BOSS常见声音

    AD_ROLE_STAGE3STARS,        // 三星通关

    AD_ROLE_USE_SKILL,         //  使用技能

    AD_ROLE_ROLLERCAR,         // 滚车

    /// <summary>
    /// Add new sounds after this line so existing numbers stay the same wherever they are stored or
    /// used as indices.
    /// </summary>
    AD_PICKUP_DIAMOND,
};
