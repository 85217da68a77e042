/*
 * Turns a received packet into a result object chosen by its opcode. Each handler reads body
 * fields in the exact order the server writes them, because Packet reads are sequential. Some
 * handlers store the values in WeekBattleMgr. Unknown opcodes are logged and give null, as do the
 * handlers that return null.
 */
using UnityEngine;
using System;

public class SocketMessageDispatcher
{
    // 消息分派
    public static object Dispatcher(Packet packet)
    {
        // Every return value comes from the matching handler; the switch itself only logs
        // unmatched opcodes.
        switch (packet.GetOpcode())
        {
            case (UInt32)PROTOCOL.CS_SC_GetLoginServerInfo:
                return ReceivelGetLoginServerInfo(packet);
            case (UInt32)PROTOCOL.CS_SC_RENAME:
                return CS_SC_RENAME(packet);
            case (UInt32)PROTOCOL.CS_SC_WEEKBATTLE_REWARD:
                return CS_SC_WEEKBATTLE_REWARD(packet);
            case (UInt32)PROTOCOL.CS_SC_WEEKBATTLE_REWARD_GET:
                return CS_SC_WEEKBATTLE_REWARD_GET(packet);
            case (UInt32)PROTOCOL.CS_SC_WEEKBATTLE_INFO:
                return CS_SC_WEEKBATTLE_INFO(packet);
            case (UInt32)PROTOCOL.CS_SUBMIT_WEEKSCORE:
                return CS_SUBMIT_WEEKSCORE(packet);
            case (UInt32)PROTOCOL.SC_HEARTBEAT:
                return OnHeartBeat(packet);
            default:
                Debug.Log(string.Format("服务器发来未处理的协议【{0}】", packet.GetOpcode()));
                break;
        }

        return null;
    }

    public static object OnHeartBeat(Packet packet)
    {
        // Reading the server time advances the read position; the packet itself is returned.
        Debug.Log(string.Format("=====接受到服务器发来的心跳协议 SC_HEARTBEAT Time[{0}]==Server Time is[{1}]",  Time.time, packet.ReadUInt32()));

        return packet;
    }

    public static object ReceivelGetLoginServerInfo(Packet packet)
    {
        // Returned unread, so the caller parses the body from its start.
        return packet;
    }


    public static object CS_SC_RENAME(Packet packet)
    {
        Debug.Log(string.Format("===== CS_SC_RENAME==============="));

        return packet.ReadUInt8();
    }

    public static object CS_SC_WEEKBATTLE_REWARD(Packet packet)
    {
        int rank = packet.ReadInt32();
        // The stored and returned rank is one higher than received; for example, 0 becomes 1.
        rank++;
        WeekBattleMgr.Instance().LastWeekBattleRank = rank;
        return rank;
    }

    public static object CS_SC_WEEKBATTLE_REWARD_GET(Packet packet)
    {
        byte result = packet.ReadUInt8();
        Debug.Log(string.Format("===== CS_SC_WEEKBATTLE_REWARD_GET Result[{0}]", result));

        return result;
    }

    /// <summary>
    /// Body layout: stage, week and role name, then a 16-bit count of entries of name, rank and
    /// score, then a 16-bit count of 32-bit level values.
    /// </summary>
    public static object CS_SC_WEEKBATTLE_INFO(Packet packet)
    {
        UInt32 stage = packet.ReadUInt32();
        UInt32 week = packet.ReadUInt32();
        string roleName = packet.ReadString();

        System.Collections.Generic.List<WorldRankData> worldRankdatalst = new System.Collections.Generic.List<WorldRankData>();

        Int16 ranklv_num = packet.ReadInt16();
        // A zero or negative count skips the loop. Each entry's rank is raised by one, as in the
        // reward handler.
        for (int i = 0; i < ranklv_num; i++)
        {
            WorldRankData worldRankData = new WorldRankData();
            worldRankData.sName = packet.ReadString();
            worldRankData.iRank = (int)packet.ReadUInt32();
            worldRankData.iScore = (int)packet.ReadUInt32();
            worldRankData.iRank++;
            worldRankdatalst.Add(worldRankData);
        }


        Int16 level_num = packet.ReadInt16();
        System.Collections.Generic.List<int> lstLevels = new System.Collections.Generic.List<int>();
        for (int i = 0; i < level_num; i++)
        {
            lstLevels.Add((int)packet.ReadUInt32());
        }
        Debug.Log(string.Format("=====CS_SC_WEEKBATTLE_INFO Stage[{0}] Week[{1}] Name[{2}] WorldRankLv[{3}]",
            stage, week, roleName, level_num));
        WeekBattleMgr.Instance().RoleName = roleName;
        WeekBattleMgr.Instance().CurWeekBattleMissionID = (int)stage;
        WeekBattleMgr.Instance().WeekID = (int)week;
        WeekBattleMgr.Instance().UpdateWorldRankDatas(worldRankdatalst);
        WeekBattleMgr.Instance().UpdateWorldRankLevel(lstLevels);
        // The result reaches callers only through WeekBattleMgr, since null is returned.
        return null;
    }

    public static object CS_SUBMIT_WEEKSCORE(Packet packet)
    {
        // The body is not read.
        Debug.Log(string.Format("=====CS_SUBMIT_WEEKSCORE"));

        return null;
    }
}
