/*
 * Shared game-wide definitions with no logic: enums for buffs, items, payments, statistics, server
 * protocol ids, road lanes and UI states, plus delegate signatures for callbacks raised elsewhere.
 * Most enums start at 0 and count up by one. The ones with explicit values or backing types are
 * the ones whose numbers matter when stored or sent.
 */
using UnityEngine;

public enum BufferType
{
    BUF_ADD_SPEED = 0,
    BUF_SHIELD,
    BUF_GOD,
    BUF_ABNORMAL,
    BUF_DOUBLEGOLD,
    BUF_MAGNET,
    BUF_AIRPLANE,
    BUF_PET_ADD_SCORE,
    BUF_SKILL_SPURT,
    /// <summary>
    /// BUF_MAX sits after the last buff, so its value, 9, equals the number of buffs listed before
    /// it.
    /// </summary>
    BUF_MAX,
};

/// <summary>
/// Success is 0 here, as in SMSPayResult below.
/// </summary>
public enum COMMON_PAY_RESULT
{
    PAY_RESULT_SUCESS = 0,
    PAY_RESULT_CANCEL,
    PAY_RESULT_FAIL,
};

public delegate void CurMissionStarsChange(int nStars);

public delegate void DialogButtonOnClickEventHandler(DialogResult dialogResult, GameObject obj);

public enum DialogResult
{
    /// <summary>
    /// Numbering starts at 1, so OK, CANCEL and CLOSE are 1, 2 and 3, and an unset DialogResult (0)
    /// matches none of them.
    /// </summary>
    OK = 1,
    CANCEL,
    CLOSE,
};

public enum EIapItemType
{
    IAP_1 = 0,
    IAP_2,
    IAP_3,
    IAP_4,
    IAP_5,
};

/// <summary>
/// Values are grouped by range: currencies 1 to 8 plus 100, buff items 1001 to 1007, mount pieces
/// 2001, and IT_MAX one past the last.
/// </summary>
public enum EItemType
{
    IT_NONE = 0,
    IT_MONEY_DIAMOND = 1,
    IT_MONEY_GOLD = 2,
    IT_MONEY_RMB = 3,
    IT_MONEY_PEACH = 4,
    IT_MONEY_WATERMELON = 5,
    IT_MONEY_MILK = 6,
    IT_MONEY_CHEESE = 7,
    IT_MONEY_ACHIEVEMENT = 8,
    IT_MONEY_PRICE = 100,
    IT_BUF_AIRPLANE = 1001,
    IT_BUF_SHIELD = 1002,
    IT_BUF_MAGNET = 1003,
    IT_BUF_DOUBLEGOLD = 1004,
    IT_BUF_ABNORMAL = 1005,
    IT_BUF_TREASURE_BOX = 1006,
    IT_BUF_REVIVE = 1007,
    IT_MOUNT_DEBRIS = 2001,
    IT_MAX = 2002,
};

public enum EPetGetType
{
    FromLogin = 0,
    FromRunLength,
    FromPlayNum,
    FromOwnCharacterNum,
    FromOwnPetNum,
};

public enum EPetSkillType
{
    AddOneLife = 0,
    AddLifeEveryTime,
    AddScoreEveryTime,
};

public enum EStatGetWay
{
    StageReport = 0,
    WeeklyStageReport,
    ShopUse,
    ShopGet,
    EOpenBox,
    BuyRole,
    Relive,
    UseInGame,
    DailyGift,
    PetShopUse,
    PetShopGet,
    PetFeed,
    UpdateRoleStar,
    AchievementsGet,
    CharUpgrade,
    StageUnlock,
    WeeklyStageAward,
    QuestAward,
    WeeklyStageAwardOneStar,
    WeeklyStageAwardTwoStar,
    WeeklyStageAwardThreeStar,
    MountLevelUp,
    BuyMountPiece,
    BuyWholeMount,
    BuyGoldDiamondUseRMB,
    PickUpDiamond,
    FinishQuestWithGold,
};

public enum EStatPage
{
    Hall = 0,
    StageSelect,
    Pet,
    PetEggGet,
    Mount,
    BuyMountDebris,
    MountDebrisNotEnough,
    AchievementAndQuest,
    BuyItem,
    Game,
    GamePause,
    CharUpgrade,
    StageReport,
    WeekStageReport,
    RmbShop,
};

/// <summary>
/// Callback that receives one Packet; internal limits it to this assembly.
/// </summary>
internal delegate void EventPushMsg(Packet packet);

public enum GameMode
{
    GAME_MODE_STAGE = 0,
    GAME_MODE_WEEK,
    GAME_MODE_GUIDE,
};

public enum GuideStepType
{
    Null = 0,
    Up,
    Down,
    Left,
    Right,
    Item,
    Travel,
    FirstStart,
    SecondStart,
    ThirdStart,
};

/// <summary>
/// Backed by a byte and numbered from 1, so RETURN_NO_ROLE is 1, RETURN_PLATFORM_ERROR is 9 and
/// INFOTYPE_MAX is 10.
/// </summary>
public enum INFOTYPE : byte
{
    RETURN_NO_ROLE = 1,
    RETURN_CREATE_ACCOUNT_FAILED,
    RETURN_ONLINE_OVERLOAD,
    RETURN_ROLE_NAME_REPEAT,
    RETURN_ROLE_NAME_WRONGFUL,
    RETURN_FREEZE_ACCOUNT,
    RETURN_DISPLACE_ACCOUNT,
    RETURN_ACCOUNT_ERROR,
    RETURN_PLATFORM_ERROR,
    INFOTYPE_MAX,
};

public delegate void LoadMetaDatabaseCompleteEvent();

public enum MapItemType
{
    MAP_ITEM_KONG_KIM = 0,
    MAP_ITEM_DOUBLE_COIN,
    MAP_ITEM_MAGNET,
    MAP_ITEM_AIRPLANE,
    MAP_ITEM_SHIELD,
    MAP_ITEM_TREASURE_BOX,
    MAP_ITEM_WEAPON,
};

public enum MapMarkType
{
    MAP_MARK_ADD_SPEED = 0,
    MAP_MARK_DEL_SPEED,
    MAP_MARK_SPRING,
};

/// <summary>
/// Generic change callback: T is the type of the new value handed to subscribers.
/// </summary>
public delegate void MasterValueChange<T>(T v);

public enum MessageBoxType
{
    MESSAGE_BOX_ONE = 0,
    MESSAGE_BOX_TWO,
};

public enum MountAttributeType
{
    MOUNT_ATTRIBUTE_NULL = 0,
    MOUNT_ATTRIBUTE_ADD_BLOOD,
    MOUNT_ATTRIBUTE_STAR_ADD_SCORE,
    MOUNT_ATTRIBUTE_COIN_ADD_SCORE,
    MOUNT_ATTRIBUTE_ADD_MAGNET_TIME,
};

public delegate void OnAppearFinished();
public delegate void OnContinue();
public delegate void OnDead();
public delegate void OnDeadFinished();
public delegate void OnEnterViewport();
/// <summary>
/// Receives the swipe direction as FingerGestures' own SwipeDirection type.
/// </summary>
public delegate void OnFingerHandle(FingerGestures.SwipeDirection dir);
public delegate void OnLeaveViewport();
public delegate void OnPrompt();
public delegate void OnRelived();
public delegate void OnRoadPrepared(Transform firstRoad);
public delegate void OnTerminate();
public delegate void OnTerminateFinished();

/// <summary>
/// Backed by ushort, so every id must stay within 0 to 65535. Heartbeat ids sit at 9998 and 9999,
/// and the rest start at 20000, with 20001 to 20015 unnamed.
/// </summary>
public enum PROTOCOL : ushort
{
    CS_HEARTBEAT = 9998,
    SC_HEARTBEAT = 9999,
    CS_SC_GetLoginServerInfo = 20000,
    CS_SUBMIT_WEEKSCORE = 20016,
    CS_SC_RENAME = 20017,
    CS_SC_WEEKBATTLE_REWARD = 20018,
    CS_SC_WEEKBATTLE_REWARD_GET = 20019,
    CS_SC_WEEKBATTLE_INFO = 20020,
    CS_PUSH_TOKEN = 20021,
    CS_TWELVE_NOTE_SERVER = 20022,
};

public delegate void PackageValueChange();

public delegate void PetCollectedEvent();

public enum PetUIState
{
    NotCollected = 0,
    NotCollectedComplete,
    CollectedComplete,
    Level0,
    Level1,
    NomalLevel,
    MaxLevel,
};

public delegate void QuestFlushUIEventHandle();

/// <summary>
/// Ordered Keep, Middle, Left, Right, unlike RoadChannel below, so Middle is 1 here but 2 there and
/// a plain cast between the two enums gives the wrong lane.
/// </summary>
public enum ReliveChannel
{
    Keep = 0,
    Middle,
    Left,
    Right,
};

/// <summary>
/// Lanes run left to right from 0 to 4 with walls at both ends, so a one-lane move is a step of 1
/// and values 1 to 3 are the lanes between the walls.
/// </summary>
public enum RoadChannel
{
    LeftWall = 0,
    Left,
    Middle,
    Right,
    RightWall,
};

public enum RoadState
{
    Base = 0,
    Loop,
    Route,
    End,
};

public enum SMSPayResult
{
    SHORTLEND_OK = 0,
    SHORTLEND_FAIL,
};

/// <summary>
/// NoSMSType is 0, so an unset value names no paid item.
/// </summary>
public enum SMS_PAY_TYPE
{
    NoSMSType = 0,
    ROLE1,
    ROLE2,
    DIAMOND20,
    DIAMOND70,
    DIAMOND140,
    GOLD5000,
    UPGRADEROLE3STAR,
    ITEMPACKGIFT,
    FULLSTAR,
    DIAMOND50GOLD5000,
};

public enum SQLHandle
{
    None = 0,
    Insert,
    Update,
    Delete,
};

public enum SelectType
{
    SELECT_LEFT = 0,
    SELECT_RIGHT,
};

/// <summary>
/// Reports the outcome of sending one message: the protocol id as a uint and the socket error code
/// from System.Net.Sockets.
/// </summary>
internal delegate void SendMessageNotify(uint protocolID, System.Net.Sockets.SocketError socketError);

public enum SkillFunction
{
    SKILL_FUNCTION_ONE = 0,
    SKILL_FUNCTION_FOREVER,
};

public enum SkillType
{
    SKILL_NONE = 0,
    SKILL_ADDTIME,
    SKILL_RELAY,
    SKILL_SPURT,
};


/// <summary>
/// Argument of ActionController.Relive: 0 revives in place with full life, paid in diamonds.
/// </summary>
public enum EReviveType
{
    /// <summary>
    /// The only member, so 0 is the only named revive type.
    /// </summary>
    eRT_Diamond = 0,
};
