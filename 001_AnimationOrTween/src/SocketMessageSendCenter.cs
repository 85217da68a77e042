/*
 * Builds outgoing packets for specific protocols. Each packet writes AccountID first after the
 * header and is handed to communMgr under socketName. AccountID and communMgr are static and must
 * be assigned before any send, because the send methods use communMgr directly. The Unregister
 * methods remove callbacks by opcode and do nothing while communMgr is unset.
 */
using UnityEngine;
using System;

public class SocketMessageSendCenter
{
    public SocketMessageSendCenter()
    {
    }

    /// <summary>
    /// Every packet from this class is sent to the connection registered in communMgr under this
    /// name.
    /// </summary>
    public static readonly string socketName = "galrinix";
    public static UInt32 AccountID { get; set; }
    public static CommunMgr communMgr { get; set; }

    static void UnregisterCallBack(PROTOCOL param)
    {
        if (null != communMgr)
        {
            communMgr.CancelCallBackEvent((UInt32)param);
        }
    }

    /// <summary>
    /// Body is account, score and week. Score and week are cast to unsigned, so a negative value is
    /// sent as its two's-complement bit pattern, for example -1 as 0xFFFFFFFF.
    /// </summary>
    public static void SendCS_SUBMIT_WEEKSCORE(int nScore, int nWeekID, EventHandler<SendCallBackEventArgs> sendCallback, EventHandler<ReceiveCallBackEventArgs> receiveCallback)
    {
        Packet packet = new Packet((UInt32)PROTOCOL.CS_SUBMIT_WEEKSCORE);
        packet.WriteUInt32(AccountID);
        packet.WriteUInt32((UInt32)nScore);
        packet.WriteUInt32((UInt32)nWeekID);
        communMgr.SendToServer(packet, socketName, sendCallback, receiveCallback);
        Debug.Log(string.Format("-----SendCS_SUBMIT_WEEKSCORE Acc[{0}] Score[{1}] Week[{2}]", AccountID, nScore, nWeekID));
    }

    public static void UnregisterCallBack_CS_SUBMIT_WEEKSCORE()
    {
        UnregisterCallBack(PROTOCOL.CS_SUBMIT_WEEKSCORE);
    }

    /// <summary>
    /// The name follows the account as a length-prefixed UTF-8 string; a null name adds nothing
    /// after the account.
    /// </summary>
    public static void SendCS_SC_RENAME(string roleName, EventHandler<SendCallBackEventArgs> sendCallback, EventHandler<ReceiveCallBackEventArgs> receiveCallback)
    {
        Packet packet = new Packet((UInt32)PROTOCOL.CS_SC_RENAME);
        packet.WriteUInt32(AccountID);
        packet.WriteString(roleName);
        communMgr.SendToServer(packet, socketName, sendCallback, receiveCallback);
        Debug.Log(string.Format("-----SendCS_SC_RENAME Name [{0}]", roleName));
    }

    public static void UnregisterCallBack_CS_SC_RENAME()
    {
        UnregisterCallBack(PROTOCOL.CS_SC_RENAME);
    }

    /// <summary>
    /// Body is only the account id; the reply is parsed by the dispatcher's matching handler.
    /// </summary>
    public static void SendCS_SC_WEEKBATTLE_REWARD(EventHandler<SendCallBackEventArgs> sendCallback, EventHandler<ReceiveCallBackEventArgs> receiveCallback)
    {
        Packet packet = new Packet((UInt32)PROTOCOL.CS_SC_WEEKBATTLE_REWARD);
        packet.WriteUInt32(AccountID);
        communMgr.SendToServer(packet, socketName, sendCallback, receiveCallback);
    }

    public static void UnregisterCallBack_CS_SC_WEEKBATTLE_REWARD()
    {
        UnregisterCallBack(PROTOCOL.CS_SC_WEEKBATTLE_REWARD);
    }

    public static void SendCS_SC_WEEKBATTLE_REWARD_GET(EventHandler<SendCallBackEventArgs> sendCallback, EventHandler<ReceiveCallBackEventArgs> receiveCallback)
    {
        Packet packet = new Packet((UInt32)PROTOCOL.CS_SC_WEEKBATTLE_REWARD_GET);
        packet.WriteUInt32(AccountID);
        communMgr.SendToServer(packet, socketName, sendCallback, receiveCallback);
        Debug.Log(string.Format("-----SendCS_SC_WEEKBATTLE_REWARD_GET AccountID[{0}]", AccountID));
    }

    public static void UnregisterCallBack_CS_SC_WEEKBATTLE_REWARD_GET()
    {
        UnregisterCallBack(PROTOCOL.CS_SC_WEEKBATTLE_REWARD_GET);
    }

    public static void SendCS_SC_WEEKBATTLE_INFO(EventHandler<SendCallBackEventArgs> sendCallback, EventHandler<ReceiveCallBackEventArgs> receiveCallback)
    {
        Packet packet = new Packet((UInt32)PROTOCOL.CS_SC_WEEKBATTLE_INFO);
        packet.WriteUInt32(AccountID);
        communMgr.SendToServer(packet, socketName, sendCallback, receiveCallback);
        Debug.Log(string.Format("-----SendCS_SC_WEEKBATTLE_INFO Acc[{0}]", AccountID));
    }

    public static void UnregisterCallBack_CS_SC_WEEKBATTLE_INFO()
    {
        UnregisterCallBack(PROTOCOL.CS_SC_WEEKBATTLE_INFO);
    }

    /// <summary>
    /// Body is account, length-prefixed token, then one type byte. No callbacks are passed, so no
    /// send or receive notification is registered here.
    /// </summary>
    public static void SendCS_PUSH_TOKEN(string token, byte type)
    {
        Packet packet = new Packet((UInt32)PROTOCOL.CS_PUSH_TOKEN);
        packet.WriteUInt32(AccountID);
        packet.WriteString(token);
        packet.WriteUInt8(type);
        communMgr.SendToServer(packet, socketName);
    }

    /// <summary>
    /// Body is only the account id, sent without callbacks.
    /// </summary>
    public static void SendCS_TWELVE_NOTE_SERVER()
    {
        Debug.Log("发送token到服务器");
        Packet packet = new Packet((UInt32)PROTOCOL.CS_TWELVE_NOTE_SERVER);
        packet.WriteUInt32(AccountID);
        communMgr.SendToServer(packet, socketName);
    }
}
