/*
 * Singleton that owns the named client sockets and reaches the game server through a hub server.
 * Start calls ConnetHubServer, which connects "hubSocket" and asks for login-server info.
 * GetLoginInfoCallBack then closes the hub and opens the game socket with a heartbeat. Socket
 * events fill a locked packet queue and SendResultDict, and Update drains both on the main thread.
 * Drained packets go through SocketMessageDispatcher, and callbacks, keyed by opcode, fire there.
 * A send aimed at an unknown server name is parked and retried once the game socket connects.
 * Pending callbacks are timed with frame deltas.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 网络通讯管理
/// </summary>
public class CommunMgr : MonoBehaviour
{
    #region Private&Public Fields
    /// <summary>
    /// Created lazily by Instance and never reset here.
    /// </summary>
    private static CommunMgr s_Instance = null;
    /// <summary>
    /// Guards callBackEventDict in every method that reads or changes it. C# locks are reentrant,
    /// so a callback fired under this lock can register another callback on the same thread.
    /// </summary>
    private static readonly object callBackDictLockObject = new object();

    private Dictionary<string, ClientSocket> m_cSocketDic = new Dictionary<string, ClientSocket>();
    private ConcurQueue<Packet> m_cMsgQueue = new ConcurQueue<Packet>();

    /// <summary>
    /// Keyed by protocol opcode, so only one request per opcode is tracked at a time;
    /// AddCallBackEvent ignores later registrations for an opcode that is already present.
    /// </summary>
    private Dictionary<uint, CallBackEventArgs> callBackEventDict = new Dictionary<uint, CallBackEventArgs>();
    /// <summary>
    /// Filled by NotifySendMessageResult and emptied each frame by UpdateMessageProcess; both lock
    /// on the dictionary itself.
    /// </summary>
    public Dictionary<uint, SocketError> SendResultDict = new Dictionary<uint, SocketError>();
    private List<WaitSendMessage> WaitingSendMessageList = new List<WaitSendMessage>();

    /// <summary>
    /// A reused field that holds the packet currently being dispatched inside UpdateMessageProcess.
    /// </summary>
    private Packet handleRecePacket;

    //是否连接到游戏服务
    private bool IsConnectedGameSocket = false;

    /// <summary>
    /// Sent to the hub as the identity in the login-info request.
    /// </summary>
    private string machineID = SystemInfo.deviceUniqueIdentifier;
    /// <summary>
    /// Empty until the first DNS lookup succeeds, after which later hub connections reuse the
    /// cached address.
    /// </summary>
    private string hubServerIPAddress = String.Empty;

    private MasterCommonAttribute m_MasterCommonAttribute = null;

    #endregion


    #region 单例
    public static CommunMgr Instance()
    {
        if (s_Instance == null)
        {
            // The instance is created through KernelManager and registered with
            // SocketMessageSendCenter, so later calls return that same component.
            s_Instance = KernelManager.Instance().AddKernel<CommunMgr>();
            SocketMessageSendCenter.communMgr = s_Instance;
        }

        return s_Instance;
    }
    #endregion

    #region 连接相关

    /// <summary>
    /// Returns -1 for an empty IP or port 0, -2 for an empty name and -3 when the name is already
    /// registered. Otherwise it returns ClientSocket.Connect's result. Only on 0 are the events
    /// attached and the socket stored, so a failed name can be tried again.
    /// </summary>
    public int ConnectServer(string strIP, ushort nPort, string strServerName)
    {
        if (string.IsNullOrEmpty(strIP) || nPort == 0)
        {
            return -1;
        }

        if (string.IsNullOrEmpty(strServerName))
        {
            return -2;
        }

        if (m_cSocketDic.ContainsKey(strServerName))
        {
            return -3;
        }

        ClientSocket cClientSocket = new ClientSocket(strIP, nPort, strServerName);
        if (cClientSocket == null)
        {
            return -4;
        }

        int nRet = cClientSocket.Connect();

        if (nRet == 0)
        {
            cClientSocket.PushMsg += new EventPushMsg(PushMsg);
            cClientSocket.SendMessageNotify += NotifySendMessageResult;
            m_cSocketDic[strServerName] = cClientSocket;
        }

        return nRet;
    }

    /// <summary>
    /// Unhooks both events before disposing each socket, so no more packets or send results reach
    /// this object.
    /// </summary>
    public void OnDestroy()
    {
        foreach (var cKeyValuePair in m_cSocketDic)
        {
            cKeyValuePair.Value.PushMsg -= new EventPushMsg(PushMsg);
            cKeyValuePair.Value.SendMessageNotify -= NotifySendMessageResult;
            cKeyValuePair.Value.Dispose();
        }
        m_cSocketDic.Clear();
        callBackEventDict.Clear();
    }

    #endregion

    /// <summary>
    /// Returns -1 when the name is unknown; otherwise it returns the socket's own result.
    /// </summary>
    public int SendToServer(Packet cPacket, string strServerName)
    {
        int nRet = -1;

        if (m_cSocketDic.ContainsKey(strServerName))
        {
            nRet = m_cSocketDic[strServerName].SendToServer(cPacket);
        }

        return nRet;
    }

    public int SendToServer(Packet packet, string serverName, CallBackEventArgs callBackEventArgs)
    {
        int intRet = -1;
        if (m_cSocketDic.ContainsKey(serverName))
        {
            // The callback is registered before sending, so a send result or reply arriving right
            // afterwards finds its entry.
            AddCallBackEvent(packet.GetOpcode(), callBackEventArgs);
            intRet = m_cSocketDic[serverName].SendToServer(packet);
            // A -1 from a known socket starts a fresh hub connection, which also resets the
            // game-connected flag.
            if (intRet == -1)
            {
                ConnetHubServer();
            }
        }
        else
        {
            // With no socket under this name, the message and its callback are parked. The
            // callback is registered only when HandleWaitSendingMessage sends the message again.
            // The method returns -1 in this case.
            WaitingSendMessageList.Add(new WaitSendMessage()
            {
                ServerName = serverName,
                Packet = packet,
                CallBack = callBackEventArgs
            });

            ConnetHubServer();
        }

        return intRet;
    }

    /// <summary>
    /// 构建回掉处理
    /// </summary>
    /// <param name="packet"></param>
    /// <param name="serverName"></param>
    /// <param name="sendCallBack"></param>
    /// <param name="receiveCallBack"></param>
    /// <returns></returns>
    public int SendToServer(Packet packet, string serverName, EventHandler<SendCallBackEventArgs> sendCallBack, EventHandler<ReceiveCallBackEventArgs> receiveCallBack)
    {
        CallBackEventArgs callBackEventArgs = null;
        // With no handlers, null is passed on and AddCallBackEvent skips tracking, so the packet
        // is sent untracked.
        if ((sendCallBack != null) || (receiveCallBack != null))
        {
            callBackEventArgs = new CallBackEventArgs();
            callBackEventArgs.SendCallBackEvent = sendCallBack;
            callBackEventArgs.ReceiveCallBackEvent = receiveCallBack;
        }
        return SendToServer(packet, serverName, callBackEventArgs);
    }

    public bool TryDequeue(out Packet packet)
    {
        return m_cMsgQueue.TryDequeue(out packet);
    }

    private void PushMsg(Packet packet)
    {
        // Null packets are dropped so the queue never yields one to UpdateMessageProcess.
        if (packet == null)
        {
            return;
        }

        m_cMsgQueue.Enqueue(packet);
    }

    #region Unity Method
    public void Update()
    {
        if (m_cSocketDic.Count > 0)
        {
            foreach (var cKeyValuePair in m_cSocketDic)
            {
                // Closed sockets are only collected here. Removing them inside the foreach would
                // change the dictionary while it is being enumerated, which throws.
                if (cKeyValuePair.Value.IsClose())
                {
                    closedSocketNameList.Add(cKeyValuePair.Key);
                }
                else
                {
                    cKeyValuePair.Value.Update();
                }
            }

            //清空列表的数据
            if (closedSocketNameList.Count > 0)
            {
                foreach (var servername in closedSocketNameList)
                {
                    if (m_cSocketDic.ContainsKey(servername))
                    {
                        m_cSocketDic.Remove(servername);
                    }
                }
                closedSocketNameList.Clear();
            }
        }

        // Order per frame: send results and replies first, then parked messages, then timeouts. A
        // reply that arrives in the same frame as its timeout is therefore handled before the
        // timeout check.
        UpdateMessageProcess();

        HandleWaitSendingMessage(Time.deltaTime);

        UpdateCallBackDict(Time.deltaTime);
    }
    #endregion

    public void CloseAll()
    {
        // Each socket is disconnected and dropped from the dictionary; unlike OnDestroy, the event
        // handlers are not detached here.
        foreach (var cKeyValue in m_cSocketDic)
        {
            cKeyValue.Value.Disconnect();
        }

        m_cSocketDic.Clear();
    }

    public void CloseServer(string strServerName)
    {

        if (m_cSocketDic.ContainsKey(strServerName))
        {
            m_cSocketDic[strServerName].Disconnect();
            m_cSocketDic.Remove(strServerName);
        }
    }

    public string GetServerIP(string strServerName)
    {
        string nRet = "0.0.0.0";

        if (m_cSocketDic.ContainsKey(strServerName))
        {
            nRet = m_cSocketDic[strServerName].GetServerIP();
        }

        return nRet;
    }

    public ushort GetServerPort(string strServerName)
    {
        ushort nRet = 0;

        if (m_cSocketDic.ContainsKey(strServerName))
        {
            nRet = m_cSocketDic[strServerName].GetServerPort();
        }

        return nRet;
    }
    #region Hub连接


    /// <summary>
    /// Reused across frames and cleared after each removal pass in Update.
    /// </summary>
    private List<string> closedSocketNameList = new List<string>();  //需要记录清除的socket的Name列表，用于更新网络状态


    void Start()
    {
        // The hub connection starts as soon as the component starts.
        ConnetHubServer();
    }


    private void NotifySendMessageResult(uint procotolID, SocketError socketError)
    {
        // Only the first result per protocol ID is kept until the next drain; later results for
        // the same ID are ignored.
        lock (SendResultDict)
        {
            if (!SendResultDict.ContainsKey(procotolID))
            {
                SendResultDict.Add(procotolID, socketError);
            }
        }
    }

    public void AddCallBackEvent(uint protocolID, CallBackEventArgs callbackEvent)
    {
        // Entries with neither handler are never stored; for an ID already present, the first
        // registration stays.
        if (callbackEvent == null || ((callbackEvent.SendCallBackEvent == null) && (callbackEvent.ReceiveCallBackEvent == null)))
        {
            return;
        }

        lock (callBackDictLockObject)
        {
            if (!callBackEventDict.ContainsKey(protocolID))
            {
                callBackEventDict.Add(protocolID, callbackEvent);
            }
        }
    }

    /// <summary>
    /// Only sets flags; the entry stays until a send result, reply or timeout removes it.
    /// </summary>
    public void CancelCallBackEvent(uint protocolID, bool cancelSend, bool cancelReceive)
    {
        lock (callBackDictLockObject)
        {
            if (callBackEventDict.ContainsKey(protocolID))
            {
                callBackEventDict[protocolID].IsCanceledSendCallBack = cancelSend;
                callBackEventDict[protocolID].IsCanceledReceiveCallBack = cancelReceive;
            }
        }
    }

    public void CancelCallBackEvent(uint protocolID)
    {
        CancelCallBackEvent(protocolID, true, true);
    }

    /// <summary>
    /// Ages each entry by the frame delta, using the send timer until SendOK is set and the receive
    /// timer after. The scan stops at the first expired entry. Then the whole dictionary is copied
    /// and cleared, and every entry gets a TimedOut callback unless cancelled, including entries
    /// that have not expired. With the defaults, an unsent request expires after just over 3 s and
    /// a sent one after just over 6 s of waiting for a reply.
    /// </summary>
    private void UpdateCallBackDict(float deltaTime)
    {
        if (callBackEventDict.Count > 0)
        {  ////如果存在需要处理的回调事件
            lock (callBackDictLockObject)
            {
                bool flag = false;
                foreach (KeyValuePair<uint, CallBackEventArgs> callBackEventPair in callBackEventDict)
                {
                    if (callBackEventPair.Value.SendOK)
                    {  //如果已经发送成功
                        callBackEventPair.Value.ReceiveTimeUsed += deltaTime;
                        if (callBackEventPair.Value.ReceiveTimeUsed > callBackEventPair.Value.ReceiveTimeOut)
                        {
                            flag = true;
                            break;
                        }
                    }
                    else
                    {
                        callBackEventPair.Value.SendTimeUsed += deltaTime;
                        if (callBackEventPair.Value.SendTimeUsed > callBackEventPair.Value.SendTimeOut)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                if (flag)
                {  //如果存在超时，列队中事件一起处理
                    // Clearing before invoking means callbacks that register new requests put them
                    // into an empty dictionary instead of the timed-out batch.
                    List<KeyValuePair<uint, CallBackEventArgs>> timedOutList = new List<KeyValuePair<uint, CallBackEventArgs>>(callBackEventDict);
                    callBackEventDict.Clear();
                    foreach (KeyValuePair<uint, CallBackEventArgs> callBackEventPair in timedOutList)
                    {
                        if (callBackEventPair.Value.SendOK)
                        {  //如果已经发送成功
                            if (!callBackEventPair.Value.IsCanceledReceiveCallBack)
                            {
                                if (callBackEventPair.Value.ReceiveCallBackEvent != null)
                                {
                                    callBackEventPair.Value.ReceiveCallBackEvent(null,
                                        new ReceiveCallBackEventArgs()
                                        {
                                            SocketError = SocketError.TimedOut,
                                            ReceiveResult = null,
                                        });
                                }
                            }
                        }
                        else
                        {
                            if (!callBackEventPair.Value.IsCanceledSendCallBack)
                            {
                                if (callBackEventPair.Value.SendCallBackEvent != null)
                                {
                                    callBackEventPair.Value.SendCallBackEvent(null,
                                    new SendCallBackEventArgs()
                                    {
                                        SocketError = SocketError.TimedOut
                                    });
                                }
                            }
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Fires the send callback unless cancelled. On success it marks SendOK and keeps the entry
    /// only while a receive callback is still wanted. On any error the entry is dropped, so no
    /// receive callback follows.
    /// </summary>
    public void HandleSendCallBack(uint protocolID, SocketError socketError)
    {
        lock (callBackDictLockObject)
        {
            if (callBackEventDict.ContainsKey(protocolID))
            {
                CallBackEventArgs callBackEvent = callBackEventDict[protocolID];
                if (!callBackEvent.IsCanceledSendCallBack && callBackEvent.SendCallBackEvent != null)
                {  //如果未被取消
                    callBackEvent.SendCallBackEvent(null, new SendCallBackEventArgs()
                    {
                        SocketError = socketError
                    });
                }
                if (socketError == SocketError.Success)
                {
                    callBackEvent.SendOK = true;
                    if (callBackEvent.IsCanceledReceiveCallBack || (callBackEvent.ReceiveCallBackEvent == null))
                    {
                        callBackEventDict.Remove(protocolID);
                    }
                }
                else
                {
                    callBackEventDict.Remove(protocolID);
                }
            }
        }
    }

    /// <summary>
    /// Called for every dequeued packet with its opcode, so a reply is matched only when it carries
    /// the same opcode the request was registered under. The entry is removed whether or not the
    /// callback was cancelled.
    /// </summary>
    public void HandleReceiveCallBack(uint protocolID, object result)
    {
        lock (callBackDictLockObject)
        {
            if (callBackEventDict.ContainsKey(protocolID))
            {
                CallBackEventArgs callBackEvent = callBackEventDict[protocolID];
                if (!callBackEvent.IsCanceledReceiveCallBack)
                {
                    callBackEvent.ReceiveCallBackEvent(null, new ReceiveCallBackEventArgs()
                    {
                        SocketError = SocketError.Success,
                        ReceiveResult = result
                    });
                }
                callBackEventDict.Remove(protocolID);
            }
        }
    }

    /// <summary>
    /// 每帧处理队列里的信息
    /// </summary>
    private void UpdateMessageProcess()
    {
        // The count check skips the lock on idle frames. Keys are collected first and removed
        // after the loop, because the dictionary cannot be changed while it is being enumerated.
        if (SendResultDict.Count > 0)
        {
            lock (SendResultDict)
            {
                List<uint> keyList = new List<uint>();

                foreach (KeyValuePair<uint, SocketError> kvPair in SendResultDict)
                {
                    HandleSendCallBack(kvPair.Key, kvPair.Value);
                    keyList.Add(kvPair.Key);
                }

                foreach (var key in keyList)
                {
                    SendResultDict.Remove(key);
                }
            }
        }

        // Each packet goes to SocketMessageDispatcher, and whatever it returns becomes the
        // ReceiveResult of the matching callback.
        while (TryDequeue(out handleRecePacket))
        {
            var recvObj = SocketMessageDispatcher.Dispatcher(handleRecePacket);

            HandleReceiveCallBack(handleRecePacket.GetOpcode(), recvObj); //处理返回消息的回调
        }
    }

    /// <summary>
    /// 发送队列里由于网络未正常开启而从未发出的信息
    /// </summary>
    /// <param name="deltaTime"></param>
    private void HandleWaitSendingMessage(float deltaTime)
    {
        // Runs backwards so RemoveAt never shifts an entry that has not been visited. Once the
        // game socket is up, every parked message is sent again through SendToServer. A message
        // whose server is still unknown gets parked again and starts another hub connection.
        if (WaitingSendMessageList.Count > 0)
        {
            if (this.IsConnectedGameSocket)
            {
                WaitSendMessage msg = null;
                for (int i = WaitingSendMessageList.Count - 1; i >= 0; i--)
                {
                    msg = WaitingSendMessageList[i];
                    SendToServer(msg.Packet, msg.ServerName, msg.CallBack);
                    WaitingSendMessageList.RemoveAt(i);
                }
            }
            else
            {
                WaitSendMessage msg = null;
                for (int i = WaitingSendMessageList.Count - 1; i >= 0; i--)
                {
                    msg = WaitingSendMessageList[i];
                    // Messages without a callback have no timer, so they wait until the game
                    // socket connects.
                    if (msg.CallBack == null)
                    {
                        continue;
                    }
                    msg.CallBack.SendTimeUsed += deltaTime;
                    if (msg.CallBack.SendTimeUsed > msg.CallBack.SendTimeOut)
                    {
                        if (msg.CallBack.SendCallBackEvent != null)
                        {
                            Debug.Log("未发送出去的消息超时！");
                            msg.CallBack.SendCallBackEvent(null, new SendCallBackEventArgs() { SocketError = SocketError.TimedOut });
                        }
                        WaitingSendMessageList.RemoveAt(i);
                    }

                }
            }
        }

    }

    /// <summary>
    /// 连接HubServer
    /// </summary>
    private void ConnetHubServer()
    {

        // Clearing the flag first keeps parked messages waiting until GetLoginInfoCallBack
        // reconnects the game socket. The old hub socket is closed before reconnecting, so the
        // name check in ConnectServer passes. If the lookup or connect throws SocketException, it
        // is logged; other exceptions are not caught here.
        IsConnectedGameSocket = false;

        if (m_MasterCommonAttribute == null)
        {
            m_MasterCommonAttribute = Master.Instance().GetCommonAttribute();
        }

        if (m_MasterCommonAttribute != null)
        {
            try
            {
                CloseServer("hubSocket");

                if (string.IsNullOrEmpty(hubServerIPAddress))
                {
                    // GetHostEntry accepts either a host name or an IP string; only the first
                    // returned address is used and cached.
                    IPHostEntry hostInfo = Dns.GetHostEntry(m_MasterCommonAttribute.strSeverIP);
                    IPAddress[] aryIP = hostInfo.AddressList;

                    if (aryIP.Length == 0)
                    {
                        Debug.LogError("所填写的域名不能正确获取对应的IP地址");
                        return;
                    }
                    hubServerIPAddress = aryIP[0].ToString();
                }


                int nRet = ConnectServer(hubServerIPAddress, (ushort)m_MasterCommonAttribute.iSeverPort, "hubSocket");

                if (nRet == 0)//hub服务器连接成功启动发包
                {
                    SendMessageToHubServer();  //发送会话服消息
                }
                else
                {
                    Debug.Log("======Hub Server Error！=========");
                }

            }
            catch (SocketException e)
            {
                Debug.Log(string.Format("-----SocketException:{0} err[{1}]", e.SocketErrorCode, e.ToString()));
            }

        }
        else
        {
            Debug.LogError("m_MasterCommonAttribute null");
        }

    }

    /// <summary>
    /// 基于Hub连接返回机制发送会话服数据。
    /// </summary>
    private void SendMessageToHubServer()
    {

        // Asks the hub for login-server info, sending the machine ID. The receive timeout is 3 s
        // instead of the default 6. A reply with the same opcode triggers GetLoginInfoCallBack,
        // and a timeout triggers it with TimedOut.
        Packet cPacket = new Packet((UInt32)PROTOCOL.CS_SC_GetLoginServerInfo);
        cPacket.WriteString(this.machineID);
        CallBackEventArgs callBackEventArgs = new CallBackEventArgs();
        callBackEventArgs.ReceiveCallBackEvent += this.GetLoginInfoCallBack;
        callBackEventArgs.SendCallBackEvent += this.SendCallBackTest;
        callBackEventArgs.ReceiveTimeOut = 3f;

        SendToServer(cPacket, "hubSocket", callBackEventArgs);
    }

    private void SendCallBackTest(object sender, SendCallBackEventArgs e)
    {

    }

    private void GetLoginInfoCallBack(object sender, ReceiveCallBackEventArgs e)
    {
        // The hub socket is closed first on both success and failure, since it is needed only for
        // this one exchange.
        CloseServer("hubSocket");

        if (e.SocketError == SocketError.Success)
        {
            Packet recePacket = e.ReceiveResult as Packet;
            // The reads must follow the reply layout exactly: a string, an Int16, then two UInt32
            // values.
            string sessionIP = recePacket.ReadString();
            short port = recePacket.ReadInt16();
            uint time = recePacket.ReadUInt32();
            uint accountID = recePacket.ReadUInt32();

            //检查IP地址是否合法
            IPAddress tempIP = null;
            // TryParse takes only a numeric address, so a host name returned here fails the check;
            // the port and the account ID must also be non-zero.
            if (port != 0 && IPAddress.TryParse(sessionIP, out tempIP) && accountID != 0)
            {
                DateTime dtStart = DateTime.Parse("1970-1-1 8:00:00");
                // The server time is the fixed start parsed on the previous line plus time
                // seconds; for example, time 3600 gives one hour after that start.
                Master.Instance().GetPerpetualQuality().ServerTime = dtStart.AddSeconds(time);

                SocketMessageSendCenter.AccountID = accountID;

                // The port arrives as a signed 16-bit value, and the unchecked cast keeps its
                // bits: -1 becomes 65535 and 30000 stays 30000.
                int nRet = ConnectServer(sessionIP, (ushort)port, SocketMessageSendCenter.socketName);
                if (nRet == 0) //连接游戏服务器成功
                {
                    IsConnectedGameSocket = true;

                    var socket = m_cSocketDic[SocketMessageSendCenter.socketName];
                    // The game socket gets a heartbeat every 30 s using CS_HEARTBEAT.
                    socket.OpenHeartBeat = true;
                    socket.HeartBeatCycle = 30f;
                    socket.HeartBeatProtocolID = (UInt32)PROTOCOL.CS_HEARTBEAT;
                }
                else
                {
                    Debug.LogError(string.Format("=====Connect GameSever Fail!"));
                }
            }
            else
            {
                Debug.LogError("hub服务器发送回的数据异常！");

                DateTime dtStart = DateTime.Parse("1970-1-1 8:00:00");
                // The server time is still set when validation fails, and the values are logged
                // for diagnosis.
                Master.Instance().GetPerpetualQuality().ServerTime = dtStart.AddSeconds(time);

                Debug.Log(string.Format("IP:{0}, Port:{1}, Time:{2}, AccountID:{3}", sessionIP, port, Master.Instance().GetPerpetualQuality().ServerTime.ToString(), accountID));
            }
        }
        else
        {
            Debug.Log("HubSocket Error: " + e.SocketError);
        }

    }
    #endregion
}

/// <summary>
/// A send request parked while its server name has no socket; HandleWaitSendingMessage sends it
/// again or times it out.
/// </summary>
public class WaitSendMessage
{
    public string ServerName { get; set; }
    public Packet Packet { get; set; }
    public CallBackEventArgs CallBack { get; set; }
}

/// <summary>
/// Per-request tracking state. Times are seconds accumulated from frame deltas: by default 3 s to
/// get a send result, then 6 s for a reply once SendOK is set. The two cancel flags suppress
/// callbacks without removing the entry.
/// </summary>
public class CallBackEventArgs
{
    public bool IsCanceledSendCallBack { get; set; }

    public float SendTimeUsed = 0;
    public float SendTimeOut = 3;
    public bool SendOK = false;
    public EventHandler<SendCallBackEventArgs> SendCallBackEvent;

    public bool IsCanceledReceiveCallBack { get; set; }

    public float ReceiveTimeUsed = 0;
    public float ReceiveTimeOut = 6;

    public EventHandler<ReceiveCallBackEventArgs> ReceiveCallBackEvent;
}

public class SendCallBackEventArgs : EventArgs
{
    public SocketError SocketError { get; set; }
}

/// <summary>
/// ReceiveResult is null when the request timed out.
/// </summary>
public class ReceiveCallBackEventArgs : EventArgs
{
    public SocketError SocketError { get; set; }
    public object ReceiveResult { get; set; }
}
