/*
 * Sends gameplay and economy analytics through MtaService as custom key-value events. Each event
 * is built as a string dictionary holding the device id m_mid, the fields for that event and often
 * a 14-digit local timestamp. One instance is created on demand through KernelManager. Its Start
 * begins the stat service, reads the device id, reports the user and a login, and OnDestroy
 * reports a logout. Some reports pair up through shared fields: stage start and end share
 * m_stage_time, raid and task reports time themselves between status "0" and "1", and the weekly
 * battle report needs SetWeeklybattleStartTime first. ReportGameEvent_GameReport fans one stage
 * result out into several of these reports.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class StatisticManager : MonoBehaviour
{
    //内核对象
    private static StatisticManager s_Instance = null;

    //ds is initialized
    private bool m_bIsInitialized = false;

    //stage time
    private string m_stage_time;


    /// <summary>
    /// Weekly battle reports are sent only when the start time is later than this date; a never-set
    /// DateTime field defaults to year 1, so an unset start time blocks the report.
    /// </summary>
    private DateTime m_originDate = new DateTime(1970, 1, 1);
    private DateTime m_weeklybattleStartTime;

    /// <summary>
    /// Each holds the Time.time of the last raid or task start, and after a success report, the
    /// elapsed seconds instead.
    /// </summary>
    private float m_StageTime;
    private float m_TaskTime;

    /// <summary>
    /// Only when m_EnableDebug is true, writes one log line: the function name followed by each key
    /// and its value, separated by spaces.
    /// </summary>
    void DebugStat(string func, Dictionary<string, string> dict)
    {
        if (m_EnableDebug)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(func);
            foreach (string key in dict.Keys)
            {
                sb.AppendFormat(" {0} {1}", key, dict[key]);
            }
            UnityEngine.Debug.Log(sb.ToString());
        }
    }

    //Enable debug
    private bool m_EnableDebug = false;

    /// <summary>
    /// Device id read from MtaService in Start and sent as mid or uid in every key-value report;
    /// until Start runs it is null, and earlier reports carry that null.
    /// </summary>
    public string m_mid { get; set; }

    //获取实例
    public static StatisticManager Instance()
    {
        // Creates the component through KernelManager on first use; later calls return the same
        // object.
        if (s_Instance == null)
            s_Instance = KernelManager.Instance().AddKernel<StatisticManager>();
        return s_Instance;
    }

    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }

    // Use this for initialization
    void Start()
    {
        MtaService.SetDebugEnable(true);
        string appKey = null;
        appKey = "<MTA_APP_KEY>";
        // Starts the stat service with the app key; the mid read next comes from that service.
        MtaService.StartStatServiceWithAppKey(appKey);

        //get mid
        m_mid = MtaService.GetMid();
        Debug.Log("mid is "+m_mid);
        // The user record pairs the device id with the current role id and level, both as strings.
        MtaGameUser gameUser = new MtaGameUser(m_mid, Master.Instance().CurRoleID.ToString(), Master.Instance().CurLevel.ToString());
        MtaService.ReportGameUser(gameUser);

        // Start ends by sending the login event, so each time this component starts, one login is
        // reported.
        ReportEvent_login();
    }

    void OnDestroy()
    {
        // Logout is reported when this component is destroyed.
        ReportGameEvent_OnGameLogout();
    }

    public void ReportEvent_login()
    {
        //时间格式
        string login_time = DateTime.Now.ToString("yyyyMMddHHmmss");

        //login_ip
        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        // The login ip is the address Unity's legacy Network API gives for this player.
        KeyValue.Add("login_ip", Network.player.ipAddress);
        // All timestamps built with this pattern are local time as year, month, day, hour, minute
        // and second, 14 digits in total.
        KeyValue.Add("login_time", login_time);

        //接口调用
        MtaService.TrackCustomKVEvent("login", KeyValue);
        DebugStat("ReportEvent_login", KeyValue);
    }
    public void ReportEvent_EnterPage(EStatPage page)
    {
		// The page is named by its enum text, so entering and leaving send the same page string
		// only if both get the same EStatPage value.
		MtaService.TrackBeginPage(page.ToString());
        if (m_EnableDebug)
        {
            Debug.Log("ReportEvent_EnterPage " + page);
        }
    }
    public void ReportEvent_ExitPage(EStatPage page)
    {
        MtaService.TrackEndPage(page.ToString());
        if (m_EnableDebug)
        {
            Debug.Log("ReportEvent_ExitPage " + page);
        }

    }
    public void ReportEvent_register()
    {
        //时间格式
        string register_time = DateTime.Now.ToString("yyyyMMddHHmmss");

        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        KeyValue.Add("register_ip", Network.player.ipAddress);
        KeyValue.Add("register_time", register_time);

        //接口调用
        MtaService.TrackCustomKVEvent("register", KeyValue);
        DebugStat("ReportEvent_register", KeyValue);
    }

    public void ReportEvent_rmb(int rmb_num, EStatGetWay rmb_way)
    {
        //时间格式
        string rmb_time = DateTime.Now.ToString("yyyyMMddHHmmss");

        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        // Amounts are sent without sign, so a spend of -30 and a gain of 30 both report "30"; only
        // rmb_way shows the direction.
        KeyValue.Add("rmb_num", Abs(rmb_num).ToString());
        KeyValue.Add("rmb_time", rmb_time);
        KeyValue.Add("rmb_way", rmb_way.ToString());

        //接口调用
        MtaService.TrackCustomKVEvent("rmb", KeyValue);
        DebugStat("ReportEvent_rmb", KeyValue);
    }

    public void ReportEvent_gold(int gold_num, EStatGetWay gold_way, int gold_x_num, int gold_a_num)
    {
        //时间格式
        string gold_time = DateTime.Now.ToString("yyyyMMddHHmmss");

        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        // The gold amount is unsigned, while gold_x_num and gold_a_num are sent exactly as the
        // caller passes them.
        KeyValue.Add("gold_num", Abs(gold_num).ToString());
        KeyValue.Add("gold_time", gold_time);
        KeyValue.Add("gold_way", gold_way.ToString());
        KeyValue.Add("gold_x_num", gold_x_num.ToString());
        KeyValue.Add("gold_a_num", gold_a_num.ToString());

        //接口调用
        MtaService.TrackCustomKVEvent("gold", KeyValue);
        DebugStat("ReportEvent_gold", KeyValue);
    }

    public void ReportEvent_diamond(int diamond_num, EStatGetWay diamond_way, int diamond_x_num, int diamond_a_num)
    {
        //时间格式
        string diamond_time = DateTime.Now.ToString("yyyyMMddHHmmss");

        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        KeyValue.Add("diamond_num", Abs(diamond_num).ToString());
        KeyValue.Add("diamond_time", diamond_time);
        KeyValue.Add("diamond_way", diamond_way.ToString());
        KeyValue.Add("diamond_x_num", diamond_x_num.ToString());
        KeyValue.Add("diamond_a_num", diamond_a_num.ToString());

        //接口调用
        MtaService.TrackCustomKVEvent("diamond", KeyValue);
        DebugStat("ReportEvent_diamond", KeyValue);
    }

    public void ReportEvent_char_star(int char_star_id, EStatGetWay char_star_way, int char_star_x_num, int char_star_a_num)
    {
        //时间格式
        string charstar_time = DateTime.Now.ToString("yyyyMMddHHmmss");

        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        KeyValue.Add("charstar_id", char_star_id.ToString());
        KeyValue.Add("charstar_time", charstar_time);
        // The a count goes to char_a_star and the x count to char_x_star, the same way the
        // parameters are named.
        KeyValue.Add("char_a_star", char_star_a_num.ToString());
        KeyValue.Add("char_x_star", char_star_x_num.ToString());
        KeyValue.Add("charstar_way", char_star_way.ToString());

        //接口调用
        MtaService.TrackCustomKVEvent("char_star", KeyValue);
        DebugStat("ReportEvent_char_star", KeyValue);
    }

    public void ReportEvent_char_exp(int char_exp_id, int char_exp_num, EStatGetWay char_exp_way, int char_exp_x_num, int char_exp_a_num, int char_level)
    {
        //时间格式
        string charexp_time = DateTime.Now.ToString("yyyyMMddHHmmss");

        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        KeyValue.Add("charexp_id", char_exp_id.ToString());
        KeyValue.Add("charexp_num", char_exp_num.ToString());
        KeyValue.Add("charexp_time", charexp_time);
        KeyValue.Add("charexp_way", char_exp_way.ToString());
        KeyValue.Add("char_x_exp", char_exp_x_num.ToString());
        KeyValue.Add("char_a_exp", char_exp_a_num.ToString());
        KeyValue.Add("char_level", char_level.ToString());

        //接口调用
        MtaService.TrackCustomKVEvent("char_exp", KeyValue);
        DebugStat("ReportEvent_char_exp", KeyValue);
    }
    public void ReportEvent_char_get(int char_get_id)
    {
        //时间格式
        string charget_time = DateTime.Now.ToString("yyyyMMddHHmmss");

        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        KeyValue.Add("charget_id", char_get_id.ToString());
        KeyValue.Add("charget_time", charget_time);

        //接口调用
        MtaService.TrackCustomKVEvent("char_get", KeyValue);
        DebugStat("ReportEvent_char_get", KeyValue);
    }

    int Abs(int num)
    {
        // Turns a negative number into a positive one: -15 gives 15, and 0 and positive values
        // stay as they are.
        return num >= 0 ? num : -1 * num;
    }

    public void ReportEvent_items(int item_id, int items_num, EStatGetWay items_way)
    {
        // An item missing from the package only logs a warning and sends nothing.
        Item item = Master.Instance().GetPackage().GetItem(item_id);
        if (null == item)
        {
            Debug.LogWarning("item null" + item_id);
            return;
        }
        // ahead_num is the count held now and after_num is that count minus items_num; with 100
        // held and items_num 20, x is 80 and a is 100.
        int ahead_num  = Master.Instance().GetPackage().GetItemCount(item_id);
        int after_num = ahead_num - items_num;
        EItemType itemType = item.EType;
        if (itemType == EItemType.IT_MONEY_GOLD)
        {
            // Gold and diamond go to their own reports, with after_num as x_num and ahead_num as
            // a_num.
            ReportEvent_gold(items_num, items_way, after_num, ahead_num);
        }
        else if (itemType == EItemType.IT_MONEY_DIAMOND)
        {
            ReportEvent_diamond(items_num, items_way, after_num, ahead_num);
        }
        else if (itemType == EItemType.IT_MONEY_RMB)
        {
            // RMB items send only the unsigned amount and the way, with no counts.
            ReportEvent_rmb(items_num, items_way);
        }
        else
        {
            //时间格式
            string items_time = DateTime.Now.ToString("yyyyMMddHHmmss");

            Dictionary<string, string> KeyValue = new Dictionary<string, string>();
            KeyValue.Add("mid", m_mid);
            KeyValue.Add("items_num", Abs(items_num).ToString());
            KeyValue.Add("items_time", items_time);
            KeyValue.Add("items_way", items_way.ToString());
            KeyValue.Add("items_x_num", after_num.ToString());
            KeyValue.Add("items_a_num", ahead_num.ToString());
            // items_type carries the item id, not an EItemType value.
            KeyValue.Add("items_type", item_id.ToString());

            //接口调用
            MtaService.TrackCustomKVEvent("items", KeyValue);
            DebugStat("ReportEvent_items", KeyValue);
            // Only negative changes also raise a consume event, carrying the signed amount and the
            // way name as scene.
            if (items_num < 0)
            {
                ReportGameEvent_OnGameConsume(item_id,items_num, items_way.ToString());
            }
        }
    }
    public void ReportEvent_items(EItemType items_type, int items_num, EStatGetWay items_way)
    {
        int item_id = ItemMgr.Instance().ItemType2ID(items_type);
        // An id of 0 from ItemType2ID means no item exists for that type, and the report is
        // dropped.
        if (item_id != 0)
        {
            ReportEvent_items(item_id, items_num, items_way);
        }
    }

    public void ReportEvent_level(int level_num, EStatGetWay level_way, int level_x_num, int level_a_num)
    {
        //时间格式
        string level_time = DateTime.Now.ToString("yyyyMMddHHmmss");

        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        KeyValue.Add("level_num", level_num.ToString());
        KeyValue.Add("level_time", level_time);
        KeyValue.Add("level_way", level_way.ToString());
        KeyValue.Add("level_x_num", level_x_num.ToString());
        KeyValue.Add("level_a_num", level_a_num.ToString());

        //接口调用
        MtaService.TrackCustomKVEvent("level", KeyValue);
        DebugStat("ReportEvent_level", KeyValue);
    }
    public void ReportEvent_pet_exp(int petexp_id, int petexp_num, EStatGetWay petexp_way, int petexp_x_num, int petexp_a_num,int pet_level)
    {
        //时间格式
        string petexp_time = DateTime.Now.ToString("yyyyMMddHHmmss");

        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        KeyValue.Add("petexp_id", petexp_id.ToString());
        KeyValue.Add("petexp_num", petexp_num.ToString());
        KeyValue.Add("petexp_time", petexp_time);
        KeyValue.Add("petexp_way", petexp_way.ToString());
        KeyValue.Add("petexp_x_num", petexp_x_num.ToString());
        KeyValue.Add("petexp_a_num", petexp_a_num.ToString());
        KeyValue.Add("pet_level", pet_level.ToString());

        //接口调用
        MtaService.TrackCustomKVEvent("petexp", KeyValue);
        DebugStat("ReportEvent_petexp", KeyValue);
    }

    public void ReportEvent_stage_time_Start(int stage_char, int stage_id, int stage_pet)
    {
        //时间格式
        m_stage_time = DateTime.Now.ToString("yyyyMMddHHmmss");
        //stage_time event
        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        KeyValue.Add("stage_id", stage_id.ToString());
        KeyValue.Add("stage_time_time", m_stage_time);
        KeyValue.Add("stage_pet", stage_pet.ToString());
        KeyValue.Add("stage_char", stage_char.ToString());
        // Begin and end both use the event name "stage_time" and the same stage_time_time value.
        MtaService.TrackCustomBeginKVEvent("stage_time", KeyValue);
        DebugStat("ReportEvent_stage_time_Start", KeyValue);


    }

    public void ReportEvent_stage_time_End(int stage_char, int stage_id, int stage_pet)
    {
        //stage_time event
        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        KeyValue.Add("stage_id", stage_id.ToString());
        // Sends the timestamp from the last start report; if no start report ran, m_stage_time is
        // still null.
        KeyValue.Add("stage_time_time", m_stage_time);
        KeyValue.Add("stage_pet", stage_pet.ToString());
        KeyValue.Add("stage_char", stage_char.ToString());
        MtaService.TrackCustomEndKVEvent("stage_time", KeyValue);
        DebugStat("ReportEvent_stage_time_End", KeyValue);


    }

    public void ReportEvent_stage_star(int stage_char, int stage_id, int stage_pet, int stage_star)
    {
        //进度.事件
        //时间格式
        string stage_star_time = DateTime.Now.ToString("yyyyMMddHHmmss");


        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        KeyValue.Add("stage_id", stage_id.ToString());
        KeyValue.Add("stage_star", stage_star.ToString());
        KeyValue.Add("stage_star_time", stage_star_time);
        KeyValue.Add("stage_pet", stage_pet.ToString());
        KeyValue.Add("stage_char", stage_char.ToString());

        MtaService.TrackCustomKVEvent("stage_star", KeyValue);
        DebugStat("ReportEvent_stage_star", KeyValue);

    }

    public void SetWeeklybattleStartTime()
    {
        m_weeklybattleStartTime = DateTime.Now;
    }

    //周决斗结果
    public void ReportEvent_weeklybattle(int weeklybattle_charid, int weeklybattle_score)
    {
        // Returns without sending when no start time later than 1970 has been set.
        if (m_weeklybattleStartTime.CompareTo(m_originDate) <= 0)
        {
            return;
        }

        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        KeyValue.Add("weeklybattle_charid", weeklybattle_charid.ToString());
        KeyValue.Add("weeklybattle_score", weeklybattle_score.ToString());

        // Elapsed time is cut to whole seconds by the int cast: a start 90.8 seconds ago reports
        // 90.
        TimeSpan ts2 = DateTime.Now - m_weeklybattleStartTime;

        int totalseconds = (int) ts2.TotalSeconds;
        KeyValue.Add("weeklybattle_times", totalseconds.ToString());
        // weeklybattle_time is the start moment, not the moment of this report.
        KeyValue.Add("weeklybattle_time", m_weeklybattleStartTime.ToString("yyyyMMddHHmmss"));

        MtaService.TrackCustomKVEvent("weeklybattle", KeyValue);
        DebugStat("ReportEvent_weeklybattle", KeyValue);
    }
    //支付事件
    public void ReportEvent_pay(int pay_num, SMS_PAY_TYPE pay_type)
    {
        //支付事件
        //时间格式
        string pay_time = DateTime.Now.ToString("yyyyMMddHHmmss");

        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("mid", m_mid);
        KeyValue.Add("pay_time", pay_time);
        KeyValue.Add("pay_num", pay_num.ToString());
        KeyValue.Add("pay_type", pay_type.ToString());

        //接口调用
        MtaService.TrackCustomKVEvent("pay", KeyValue);
        DebugStat("ReportEvent_pay", KeyValue);

        // The pay type maps to a fixed getgold value of 20, 70, 140, 50 or 5; any other type
        // leaves 0 and sends no recharge event.
        int getgold = 0;
        if (pay_type == SMS_PAY_TYPE.DIAMOND20)
        {
            getgold = 20;
        }
        else if (pay_type == SMS_PAY_TYPE.DIAMOND70)
        {
            getgold = 70;
        }
        else if (pay_type == SMS_PAY_TYPE.DIAMOND140)
        {
            getgold = 140;
        }
        else if (pay_type == SMS_PAY_TYPE.DIAMOND50GOLD5000)
        {
            getgold = 50;
        }
        else if (pay_type == SMS_PAY_TYPE.GOLD5000)
        {
            getgold = 5;
        }
        if (getgold != 0)
        {
            // The recharge event uses the pay type name as scene and pay_num as amount.
            ReportGameEvent_OnGameRecharge(pay_type.ToString(), pay_num, getgold);
        }
    }
    public void ReportGameEvent_OnGameLogin()
    {
        int roleId = Master.Instance().CurRoleID;
        int ulv = Master.Instance().CurLevel;
        int exp = Master.Instance().CurExp;
        // lvxp is the maximum experience stored for the player's current level.
        int lvxp = Master.Instance().GetCommonAttribute().GetRoleLevelData(ulv).iMaxExp;
        //玩家登录.事件
        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("uid", m_mid);
        // Every game event in this class sends wid as "0".
        KeyValue.Add("wid", "0");
        KeyValue.Add("ulv", ulv.ToString());
        KeyValue.Add("xp", exp.ToString());
        KeyValue.Add("lvxp", lvxp.ToString());
        KeyValue.Add("job", roleId.ToString());

        MtaService.TrackCustomKVEvent("onGameLogin", KeyValue);
        DebugStat("ReportGameEvent_OnGameLogin", KeyValue);
    }
    public void ReportGameEvent_OnGameLogout()
    {
        int ulv = Master.Instance().CurLevel;
        //玩家登出.事件
        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("uid", m_mid);
        KeyValue.Add("wid", "0");
        KeyValue.Add("ulv", ulv.ToString());
        // udu is the number of seconds since the app started, rounded to the nearest whole number.
        KeyValue.Add("udu", Mathf.RoundToInt(Time.realtimeSinceStartup).ToString());

        MtaService.TrackCustomKVEvent("onGameLogout", KeyValue);
        DebugStat("ReportGameEvent_OnGameLogout", KeyValue);

    }
    public void ReportGameEvent_OnGameUserUpgrade()
    {
        int ulv = Master.Instance().CurLevel;
        int exp = Master.Instance().CurExp;
        int lvxp = Master.Instance().GetCommonAttribute().GetRoleLevelData(ulv).iMaxExp;

        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("uid", m_mid);
        KeyValue.Add("wid", "0");
        KeyValue.Add("ulv", ulv.ToString());
        KeyValue.Add("udu", "10");
        KeyValue.Add("xp", exp.ToString());
        KeyValue.Add("lvxp", lvxp.ToString());

        MtaService.TrackCustomKVEvent("onGameUserUpgrade", KeyValue);
        DebugStat("ReportGameEvent_OnGameUserUpgrade", KeyValue);

    }

    //玩家充值.事件
    public void ReportGameEvent_OnGameRecharge(string scene, int amount, int getgold)
    {
        int ulv = Master.Instance().CurLevel;
        // holdgold is filled from the diamond item count.
        int holdgold = Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND);
        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("uid", m_mid);
        KeyValue.Add("wid", "0");
        KeyValue.Add("ulv", ulv.ToString());
        KeyValue.Add("scene", scene);
        KeyValue.Add("amount", amount.ToString());
        KeyValue.Add("getgold", getgold.ToString());
        KeyValue.Add("holdgold", holdgold.ToString());

        MtaService.TrackCustomKVEvent("onGameRecharge", KeyValue);
        DebugStat("ReportGameEvent_OnGameRecharge", KeyValue);

    }
    //购买.事件
    public void ReportGameEvent_OnGameShop(string type, int itemId, int num, int amount)
    {
        // The shop fields are sent as given; only the level is read from Master.
        int ulv = Master.Instance().CurLevel;
        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("uid", m_mid);
        KeyValue.Add("wid", "0");
        KeyValue.Add("ulv", ulv.ToString());
        KeyValue.Add("itemType", type);
        KeyValue.Add("itemId", itemId.ToString());
        KeyValue.Add("num", num.ToString());
        KeyValue.Add("amount", amount.ToString());
        MtaService.TrackCustomKVEvent("onGameShop", KeyValue);
        DebugStat("ReportGameEvent_OnGameShop", KeyValue);
    }
    public void ReportGameEvent_OnGameShopEx(string scene, int num, int amount)
    {
        int ulv = Master.Instance().CurLevel;
        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("uid", m_mid);
        KeyValue.Add("wid", "0");
        KeyValue.Add("ulv", ulv.ToString());
        KeyValue.Add("scene", scene);
        KeyValue.Add("num", num.ToString());
        KeyValue.Add("amount", amount.ToString());
        // Same as onGameShop, but keyed by scene instead of item type and item id.
        MtaService.TrackCustomKVEvent("onGameShopEx", KeyValue);
        DebugStat("ReportGameEvent_OnGameShopEx", KeyValue);
    }
    //消费.事件
    public void ReportGameEvent_OnGameConsume(int itemId, int num, string scene)
    {
        int roleId = Master.Instance().CurRoleID;
        int ulv = Master.Instance().CurLevel;
        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("uid", m_mid);
        KeyValue.Add("wid", "0");
        KeyValue.Add("ulv", ulv.ToString());
        KeyValue.Add("job", roleId.ToString());
        KeyValue.Add("scene", scene);
        KeyValue.Add("itemId", itemId.ToString());
        // num keeps its sign here, so a spend of 3 passed on from ReportEvent_items arrives as -3.
        KeyValue.Add("num", num.ToString());

        MtaService.TrackCustomKVEvent("onGameConsume", KeyValue);
        DebugStat("ReportGameEvent_OnGameConsume", KeyValue);
    }
    //玩家进入副本.事件
    public void ReportGameEvent_OnGameRaid(string stagetype, int raidid, string status)
    {
        /*
         * status:
            可选值：0：进入副本；
                    1：成功；
                    2：失败。
         */
        int roleId = Master.Instance().CurRoleID;
        int ulv = Master.Instance().CurLevel;
        // Status "0" records the entry time. Status "1" turns it into elapsed seconds, sent as
        // udu; for example, entry at 100.2 and success at 163.9 give 63.7, rounded to 64. Status
        // "2" sends no duration and leaves the stored time unchanged, so a "1" needs an earlier
        // "0".
        if (status == "0")
        {
            m_StageTime = Time.time;
        }
        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("uid", m_mid);
        KeyValue.Add("wid", "0");
        KeyValue.Add("ulv", ulv.ToString());
        if (status == "1")
        {
            m_StageTime = Time.time - m_StageTime;
            KeyValue.Add("udu", Mathf.RoundToInt(m_StageTime).ToString());
        }
        KeyValue.Add("job", roleId.ToString());
        KeyValue.Add("raidtype", stagetype);
        KeyValue.Add("raidid", raidid.ToString());
        KeyValue.Add("status", status);

        MtaService.TrackCustomKVEvent("onGameRaid", KeyValue);
        DebugStat("ReportGameEvent_OnGameRaid", KeyValue);
    }

    //任务完成.事件
    public void ReportGameEvent_OnGameTask(string type, int taskid, string status)
    {
        /*
         * status:
            可选值：0：接受任务；
                   1：完成；
                   2：失败。
         */
        int ulv = Master.Instance().CurLevel;
        // Uses the same timing as raids: "0" stores Time.time in m_TaskTime, and "1" sends the
        // rounded elapsed seconds as udu.
        if (status == "0")
        {
            m_TaskTime = Time.time;
        }
        Dictionary<string, string> KeyValue = new Dictionary<string, string>();
        KeyValue.Add("uid", m_mid);
        KeyValue.Add("wid", "0");
        KeyValue.Add("ulv", ulv.ToString());
        if (status == "1")
        {
            m_TaskTime = Time.time - m_TaskTime;
            KeyValue.Add("udu", Mathf.RoundToInt(m_TaskTime).ToString());
        }
        KeyValue.Add("type", type);
        KeyValue.Add("taskid", taskid.ToString());
        KeyValue.Add("status", status);

        MtaService.TrackCustomKVEvent("onGameTask", KeyValue);
        DebugStat("ReportGameEvent_OnGameTask", KeyValue);
    }
    /// <summary>
    /// Splits one stage result into reports in a fixed order: gold gained, character experience,
    /// level and upgrade if the level changed, stars, the stage_time end, a raid result, and a
    /// weekly battle report for weekly stages.
    /// </summary>
    public void ReportGameEvent_GameReport(EStatGetWay stagetype, int roleId, int missionId, int petId,int stars, int nGold, int nAddExp, int nCurExp, int nNewExp, int nNewLevel, int nCurLevel, int nScore)
    {
        ReportEvent_items(EItemType.IT_MONEY_GOLD, nGold, stagetype);
        // Experience is sent with nCurExp as char_x_exp, nNewExp as char_a_exp and nNewLevel as
        // char_level.
        ReportEvent_char_exp(roleId, nAddExp, stagetype, nCurExp, nNewExp, nNewLevel);

        if (nNewLevel != nCurLevel)
        {
            // level_num is the gain: going from level 5 to 7 sends 2, with 5 as x and 7 as a.
            Instance().ReportEvent_level(nNewLevel - nCurLevel, stagetype, nCurLevel, nNewLevel);
            Instance().ReportGameEvent_OnGameUserUpgrade();
        }
        ReportEvent_stage_star(roleId, missionId, petId, stars);
        ReportEvent_stage_time_End(roleId, missionId, petId);
        // Zero stars counts as a failed raid (status "2"); anything else is a success (status
        // "1"), which also sends the stage duration.
        if (stars == 0)
        {
            ReportGameEvent_OnGameRaid(stagetype.ToString(), missionId, "2");
        }
        else
        {
            ReportGameEvent_OnGameRaid(stagetype.ToString(), missionId, "1");
        }
		if(stagetype == EStatGetWay.WeeklyStageReport)
		{
			// This report is sent only if SetWeeklybattleStartTime ran earlier.
			ReportEvent_weeklybattle(roleId, nScore);
		}
    }
}
