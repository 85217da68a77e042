/*
 * A TCP client that connects synchronously and then keeps one asynchronous receive pending.
 * Received bytes are appended to a reassembly buffer and cut into whole packets using the size
 * field at the head of each. Each packet is raised through PushMsg. SendToServer copies outgoing
 * packets into a queue, and Update, which must be called every frame, sends them one at a time;
 * SendCompleted resends leftovers and raises SendMessageNotify once a packet has fully gone out.
 * Update also drives an optional heartbeat that probes the server after a quiet spell and drops
 * the connection if the silence continues. Completion handlers run on an I/O thread when an
 * operation finishes asynchronously, so PushMsg handlers may not be on the main thread.
 */
using UnityEngine;
using System;
using System.Net.Sockets;

class ClientSocket : IDisposable
{
    /// <summary>
    /// Dispose only delegates to Disconnect, whose m_isClose guard makes repeated calls return
    /// immediately.
    /// </summary>
    public void Dispose()
    {
        Debug.Log(string.Format("{0} 销毁ClientSocket", m_strName));
        Disconnect();
    }

    internal ClientSocket(string strIP, ushort nPort, string strName)
    {
        m_strIP = strIP;
        m_nPort = nPort;
        m_strName = strName;

        m_nSubPacketSize = 0;
        m_isClose = false;
        m_isSending = false;
        m_cSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        // Disabling Nagle's algorithm sends small packets at once instead of holding them back to
        // be coalesced.
        m_cSocket.NoDelay = true;

        // Both args objects are reused for every operation, so at most one send and one receive
        // may be outstanding; Update enforces this for sends through m_isSending.
        m_cSendArgs.Completed += new EventHandler<SocketAsyncEventArgs>(SendCompleted);

        m_cRecvArgs.Completed += new EventHandler<SocketAsyncEventArgs>(RecvCompleted);
        // The receive args always cover all of m_szRecvBuff, so a single completion delivers at
        // most Packet.Length (4100) bytes.
        m_cRecvArgs.SetBuffer(m_szRecvBuff, 0, m_szRecvBuff.Length);
    }

    // 连接服务器
    public int Connect()
    {
        try
        {
            // This call blocks the caller until the handshake succeeds or fails, and the first
            // receive is posted only after it returns.
            m_cSocket.Connect(m_strIP, m_nPort);
            if (m_cSocket.Connected)
            {
                // ReceiveAsync returns false when it finished synchronously, in which case
                // Completed is not raised and the handler must be called directly; the same
                // pattern follows every SendAsync and ReceiveAsync below.
                if (false == m_cSocket.ReceiveAsync(m_cRecvArgs))
                    RecvCompleted(this, m_cRecvArgs);
            }
        }
        catch (SocketException e)
        {
            Debug.LogError(string.Format("{0} ClientSocket SocketException: Message{1} Code{2}", m_strName, e.ToString(), e.ErrorCode));

            // Returns 0 on success, -5 on a socket error and -6 if the socket was already
            // disposed.
            return -5;
        }
        catch (ObjectDisposedException e)
        {
            Debug.LogError(string.Format("{0} ClientSocket ObjectDisposedException: Message{1}", m_strName, e.ToString()));

            return -6;
        }
        return 0;
    }

    // 断开服务器
    public void Disconnect()
    {
        // Makes teardown run once; later calls from Dispose, HeartBeat or the completion handlers
        // return here.
        if (m_isClose)
            return;

        m_isClose = true;
        // Shutting down the send side first signals end of stream to the server before Close
        // releases the socket.
        if (m_cSocket.Connected)
            m_cSocket.Shutdown(SocketShutdown.Send);

        m_cSocket.Close();

        m_cRecvArgs.Dispose();
        m_cSendArgs.Dispose();
    }

    public event EventPushMsg PushMsg;
    public event SendMessageNotify SendMessageNotify;

    public void Update()
    {
        // Once closed, nothing more is sent and the heartbeat timer stops advancing.
        if (m_isClose)
            return;

        Packet cPacket;
        // Keeps one packet in flight: the next is dequeued only after SendCompleted has sent every
        // byte of the previous one and cleared m_isSending.
        if (false == m_isSending && m_cSocket.Connected && m_cSendQueue.TryDequeue(out cPacket))
        {
            m_isSending = true;

            // 设置发送buffer
            byte[] tmpArray = new byte[cPacket.GetSize()];

            // GetData stamps the written length into the first four bytes, and the copy is exactly
            // that length; for example, a 20-byte packet gives a 20-byte array, so Buffer.Length
            // in SendCompleted equals the bytes to send.
            Array.Copy(cPacket.GetData(), tmpArray, cPacket.GetSize());

            m_cSendArgs.SetBuffer(tmpArray, 0, tmpArray.Length);
            // The opcode is carried in UserToken so SendCompleted can report which message
            // finished.
            m_cSendArgs.UserToken = cPacket.GetOpcode();

            // 异步发送消息
            if (m_cSocket.Connected)
            {
                if (false == m_cSocket.SendAsync(m_cSendArgs))
                    SendCompleted(this, m_cSendArgs);
            }
        }

        HeartBeat(Time.deltaTime);
    }

    // 发送给服务器
    public int SendToServer(Packet packet)
    {
        // Returns -1 when closed, -2 for null and 0 once queued. Only the written bytes are copied
        // into a fresh Packet, so the caller may change or reuse its packet afterwards.
        if (m_isClose)
            return -1;

        if (packet == null)
            return -2;

        Packet cPacket = new Packet();
        cPacket.Reset(packet.GetData(), packet.GetWritePos());

        m_cSendQueue.Enqueue(cPacket);

        return 0;
    }

    private void SendCompleted(object sender, SocketAsyncEventArgs e)
    {
        if (SocketError.Success != e.SocketError)
        {
            switch (e.SocketError)
            {
                case SocketError.WouldBlock:
                case SocketError.IOPending:
                case SocketError.NoBufferSpaceAvailable:
                case SocketError.TimedOut:
                case SocketError.TryAgain:
                    // For these transient errors the send resumes at the first unsent byte: the
                    // offset becomes old offset plus bytes transferred, and the count is the rest
                    // of the buffer.
                    m_cSendArgs.SetBuffer(e.Offset + e.BytesTransferred, (e.Buffer.Length - e.Offset - e.BytesTransferred));
                    if (m_cSocket.Connected)
                    {
                        if (false == m_cSocket.SendAsync(m_cSendArgs))
                            SendCompleted(sender, e);
                        Debug.Log(string.Format("{0} -----------SendCompleted Err===------------{1}--------", m_strName, e.SocketError));
                    }
                    break;
                default:
                    Debug.LogError(string.Format("{0} 发送回掉异常，断开连接，[SocketError:{1}] [BytesTransferred:{2}] [SocketError:{3}]", m_strName, e.SocketError, e.BytesTransferred, e.SocketError));
                    Disconnect();
                    break;
            }

            return;
        }
        else if (0 >= e.BytesTransferred)
        {
            Debug.LogError(string.Format("{0} 发送回掉，断开连接，[BytesTransferred:{1}] [SocketError:{2}]", m_strName, e.BytesTransferred, e.SocketError));

            Disconnect();
            return;
        }

        //Offset 应为0，不为0，是bug
        if (e.Offset != 0)
        {
            Debug.LogError(string.Format("{0} SendOffset 不为0：[Offset:{1}],[BytesTransferred:{2}]", m_strName, e.Offset, e.BytesTransferred));
        }
        // A partial send continues with the remainder; for example, with a 20-byte buffer and 12
        // bytes sent, it restarts at offset 12 with a count of 8. Because e is m_cSendArgs itself,
        // a synchronous re-entry sees the new offset.
        if (e.Buffer.Length - e.Offset - e.BytesTransferred > 0)
        {
            m_cSendArgs.SetBuffer(e.Offset + e.BytesTransferred, (e.Buffer.Length - e.Offset - e.BytesTransferred));
            if (m_cSocket.Connected && false == m_cSocket.SendAsync(m_cSendArgs))
            {
                SendCompleted(sender, e);
            }
        }
        else
        {
            // Only when the whole buffer is gone is the next queued packet allowed, and the
            // listener is told the opcode kept in UserToken.
            m_isSending = false;
            if (this.SendMessageNotify != null)
            {
                UInt32 opcode = (UInt32)e.UserToken;
                this.SendMessageNotify(opcode, e.SocketError);
            }
        }
    }

    private void RecvCompleted(object sender, SocketAsyncEventArgs e)
    {
        if (SocketError.Success != e.SocketError)
        {
            switch (e.SocketError)
            {
                case SocketError.WouldBlock:
                case SocketError.TimedOut:
                case SocketError.IOPending:
                case SocketError.NoBufferSpaceAvailable:
                case SocketError.TryAgain:
                    if (m_cSocket.Connected && false == m_cSocket.ReceiveAsync(m_cRecvArgs))
                    {
                        RecvCompleted(sender, m_cRecvArgs);
                        Debug.LogError(string.Format("{0} ClientSocket SocketException: RecvCompleted Error 2", m_strName));
                    }
                    break;
                case SocketError.ConnectionReset:
                case SocketError.ConnectionAborted:
                case SocketError.Interrupted:
                    Disconnect();
                    break;
                default:
                    Debug.LogError(string.Format("{0} 接收回掉异常，断开连接，[SocketError:{1}] [BytesTransferred:{2}] [SocketError:{3}]", m_strName, e.SocketError, e.BytesTransferred, e.SocketError));
                    Disconnect();
                    break;
            }
            return;
        }
        else if (0 >= e.BytesTransferred)
        {
            // A successful completion with zero bytes means the server closed its side.
            Debug.Log(string.Format("{0} 接收回掉，正常断开连接，[BytesTransferred:{1}] [SocketError:{2}]", m_strName, e.BytesTransferred, e.SocketError));

            Disconnect();
            return;
        }

        // sizeAll is the reassembly fill after appending this chunk. If it would exceed
        // m_szSubPacket (8200 bytes), all buffered data is dropped and receiving simply continues.
        UInt32 sizeAll = m_nSubPacketSize + (UInt32)e.BytesTransferred;
        if (sizeAll > m_szSubPacket.Length)
        {
            m_nSubPacketSize = 0;
            Array.Clear(m_szSubPacket, 0, m_szSubPacket.Length);
            if (m_cSocket.Connected && false == m_cSocket.ReceiveAsync(m_cRecvArgs))
                RecvCompleted(sender, m_cRecvArgs);
            return;
        }

        Array.Copy(e.Buffer, e.Offset, m_szSubPacket, m_nSubPacketSize, e.BytesTransferred);

        m_nSubPacketSize = sizeAll;

        //Offset 应为0，不为0，是bug
        if (e.Offset != 0)
        {
            Debug.LogError(string.Format("{0} RecvOffset 不为0：[Offset:{1}],[BytesTransferred:{2}]", m_strName, e.Offset, e.BytesTransferred));
        }


        // Extracts whole packets from the front of m_szSubPacket, but only while a PushMsg handler
        // is attached; without one, bytes just accumulate.
        while (PushMsg != null)
        {
            // 非完整包，继续投递接收事件
            if (m_nSubPacketSize < Packet.HeadSize)
            {
                break;
            }
            // Header fields are read through the reused m_cPacket: the first four bytes are the
            // total packet size including the 8-byte header, and the next four are the opcode.
            m_cPacket.Reset(m_szSubPacket, m_nSubPacketSize);

            UInt32 opcode = m_cPacket.GetOpcode();

            UInt32 packetSize = m_cPacket.GetHeadSize();
            // A size below 8 or above 4100 cannot be a packet, so the whole buffer is discarded. A
            // size larger than what has arrived means waiting for more bytes.
            if (packetSize < Packet.HeadSize || packetSize > Packet.Length)
            {
                m_nSubPacketSize = 0;
                Array.Clear(m_szSubPacket, 0, m_szSubPacket.Length);
                break;
            }
            else if (packetSize > m_nSubPacketSize)
            {
                break;
            }

            // Each pushed packet is a new copy of exactly packetSize bytes, so handlers can keep
            // it after the buffer shifts.
            Packet packet = new Packet(opcode);
            packet.Reset(m_szSubPacket, packetSize);
            // Any complete packet counts as a sign of life and restarts the heartbeat timer.
            // Heartbeat replies are withheld from PushMsg only while the heartbeat is enabled.
            ReceHeartBeatMessage();
            if (!OpenHeartBeat || opcode != HeartBeatProtocolID)
            {
                PushMsg(packet);
            }
            m_nSubPacketSize -= packetSize;

            if (m_nSubPacketSize > m_szSubPacket.Length)
            {
                m_nSubPacketSize = 0;
                Array.Clear(m_szSubPacket, 0, m_szSubPacket.Length);
                break;
            }
            // The leftover bytes move to the front; for example, 30 buffered bytes with a 20-byte
            // packet leave 10 bytes copied from index 20 to index 0.
            Array.Copy(m_szSubPacket, packetSize, m_szSubPacket, 0, m_nSubPacketSize);
        }

        // A new receive is posted after every completion while connected, so reading never stops
        // on its own.
        if (m_cSocket.Connected && false == m_cSocket.ReceiveAsync(m_cRecvArgs))
        {
            RecvCompleted(sender, m_cRecvArgs);
            Debug.LogError(string.Format("{0} ClientSocket SocketException: RecvCompleted Error 2", m_strName));
        }
    }

    public string GetServerName()
    {
        return m_strName;
    }

    public ushort GetServerPort()
    {
        return m_nPort;
    }

    public string GetServerIP()
    {
        return m_strIP;
    }

    public bool IsClose()
    {
        // Also reports closed when the socket dropped without Disconnect having run.
        return m_isClose || m_cSocket == null || !m_cSocket.Connected;
    }

    private void HeartBeat(float deltaTime)
    {
        // Works in two phases. While alive, time since the last received packet counts up, and
        // past HeartBeatCycle a heartbeat is sent. After that, the timer restarts, and more than 6
        // seconds without any packet disconnects. For example, with a cycle of 30 and no traffic
        // from t=0, a probe goes out just after 30 s and the connection drops just after 36 s.
        if (OpenHeartBeat)
        {
            if (isSokcetLiving)
            {
                HeartBeatSpace += deltaTime;
                if (HeartBeatSpace > HeartBeatCycle)
                {
                    HeartBeatSpace = 0;
                    isSokcetLiving = false;
                    SendHeartBeatMessage();
                }

            }
            else
            {
                HeartBeatSpace += deltaTime;
                if (HeartBeatSpace > 6f)
                {
                    Disconnect();
                }
            }
        }
    }

    private void SendHeartBeatMessage()
    {
        // The heartbeat carries only the 8-byte header and goes through the normal send queue.
        Packet packet = new Packet(HeartBeatProtocolID);
        SendToServer(packet);
    }

    private void ReceHeartBeatMessage()
    {
        isSokcetLiving = true;
        HeartBeatSpace = 0;
    }

    private string m_strIP;
    private ushort m_nPort;
    private string m_strName;
    private byte[] m_szRecvBuff = new byte[Packet.Length];

    /// <summary>
    /// Sized at twice the largest packet, so a leftover partial packet plus a full 4100-byte
    /// receive chunk fits.
    /// </summary>
    private byte[] m_szSubPacket = new byte[Packet.Length * 2];
    /// <summary>
    /// Count of valid bytes at the start of m_szSubPacket.
    /// </summary>
    private UInt32 m_nSubPacketSize;

    private Packet m_cPacket = new Packet();

    private ConcurQueue<Packet> m_cSendQueue = new ConcurQueue<Packet>();
    private bool m_isSending;

    private Socket m_cSocket;
    private SocketAsyncEventArgs m_cSendArgs = new SocketAsyncEventArgs();
    private SocketAsyncEventArgs m_cRecvArgs = new SocketAsyncEventArgs();

    private bool m_isClose;

    public float HeartBeatCycle = 30.0f;                    //心跳信号间隔时间
    public bool OpenHeartBeat = false;                  //是否开启TCP心跳检测
    public UInt32 HeartBeatProtocolID = 0;                  //心跳协议ID
    private float HeartBeatSpace;                               //心跳流逝时间计算
    private bool isSokcetLiving = true;         //守护tcp心跳
}
