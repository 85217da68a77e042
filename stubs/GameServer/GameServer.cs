// Stand-in for the game's server (the hub and the session server in one): speaks the client's
// frame protocol on one TCP port and keeps the weekly battle's state in memory. A frame is a
// UInt32 total length (header included), a UInt32 opcode and the payload, in BitConverter byte
// order; a string is a UInt16 byte length and UTF-8. Every request but the hub login and the
// heartbeat begins with the UInt32 account id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GameServer
{
	const uint HubLogin = 20000, Heartbeat = 9998, HeartbeatReply = 9999, SubmitScore = 20016, Rename = 20017,
		LastRank = 20018, TakeReward = 20019, WeekInfo = 20020, PushToken = 20021;
	const int MaxFrame = 1024 * 4 + 4, ListedRanks = 10;

	readonly TcpListener m_Listener;
	readonly object m_Lock = new object();
	readonly Dictionary<string, uint> m_Accounts = new Dictionary<string, uint>();
	readonly Dictionary<uint, string> m_Names = new Dictionary<uint, string>();
	readonly Dictionary<int, Dictionary<uint, uint>> m_Scores = new Dictionary<int, Dictionary<uint, uint>>();
	readonly HashSet<string> m_RewardsTaken = new HashSet<string>();
	readonly Dictionary<uint, string> m_PushTokens = new Dictionary<uint, string>();

	/// <summary>The mission played in this week's battle.</summary>
	public uint Stage = 1;

	public GameServer(int port)
	{
		m_Listener = new TcpListener(IPAddress.Loopback, port);
	}

	public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

	public void Start()
	{
		m_Listener.Start();
		new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer" }.Start();
	}

	/// <summary>The push token the account last sent (20021), or null.</summary>
	public string PushTokenOf(uint account)
	{
		lock (m_Lock) { string token; return m_PushTokens.TryGetValue(account, out token) ? token : null; }
	}

	/// <summary>Weeks since 1970-01-01; the battle's scores are kept per week.</summary>
	public static int CurrentWeek()
	{
		return (int)((DateTime.UtcNow - DateTime.UnixEpoch).TotalDays / 7);
	}

	static uint Now()
	{
		return (uint)(DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
	}

	void AcceptLoop()
	{
		while (true)
		{
			TcpClient client;
			try { client = m_Listener.AcceptTcpClient(); }
			catch (SocketException) { return; }
			catch (ObjectDisposedException) { return; }
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	void Serve(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			try
			{
				byte[] head = new byte[8];
				while (true)
				{
					stream.ReadExactly(head, 0, 8);
					uint length = BitConverter.ToUInt32(head, 0), opcode = BitConverter.ToUInt32(head, 4);
					if (length < 8 || length > MaxFrame)
					{
						Log("bad frame length " + length + ", closing");
						return;
					}
					byte[] payload = new byte[length - 8];
					stream.ReadExactly(payload, 0, payload.Length);
					byte[] reply;
					lock (m_Lock) reply = Handle(opcode, new BinaryReader(new MemoryStream(payload)), (IPEndPoint)client.Client.LocalEndPoint);
					if (reply != null) stream.Write(reply, 0, reply.Length);
				}
			}
			catch (EndOfStreamException) { }
			catch (IOException) { }
		}
	}

	byte[] Handle(uint opcode, BinaryReader request, IPEndPoint local)
	{
		if (opcode == HubLogin)
		{
			string device = ReadString(request);
			uint account;
			if (!m_Accounts.TryGetValue(device, out account))
			{
				account = (uint)m_Accounts.Count + 1;
				m_Accounts[device] = account;
			}
			Log("login device " + device + " -> account " + account);
			return Frame(HubLogin, w => { WriteString(w, local.Address.ToString()); w.Write((short)local.Port); w.Write(Now()); w.Write(account); });
		}
		if (opcode == Heartbeat)
		{
			return Frame(HeartbeatReply, w => w.Write(Now()));
		}
		uint id = request.ReadUInt32();
		switch (opcode)
		{
			case SubmitScore:
			{
				uint score = request.ReadUInt32();
				int week = (int)request.ReadUInt32();
				Dictionary<uint, uint> scores = WeekScores(week);
				uint best;
				if (!scores.TryGetValue(id, out best) || score > best) scores[id] = score;
				Log("account " + id + " score " + score + " week " + week + ", best " + scores[id]);
				return Frame(SubmitScore, w => { });
			}
			case Rename:
			{
				string name = ReadString(request);
				byte result = RenameResult(id, name);
				if (result == 0) m_Names[id] = name;
				Log("account " + id + " rename '" + name + "' -> " + result);
				return Frame(Rename, w => w.Write(result));
			}
			case LastRank:
			{
				int rank = RankOf(id, CurrentWeek() - 1);
				Log("account " + id + " last week's rank " + rank);
				return Frame(LastRank, w => w.Write(rank));
			}
			case TakeReward:
			{
				string key = (CurrentWeek() - 1) + ":" + id;
				byte result = (RankOf(id, CurrentWeek() - 1) >= 0 && m_RewardsTaken.Add(key)) ? (byte)0 : (byte)1;
				Log("account " + id + " take reward -> " + result);
				return Frame(TakeReward, w => w.Write(result));
			}
			case WeekInfo:
				return Frame(WeekInfo, w => WriteWeekInfo(w, id, CurrentWeek()));
			case PushToken:
				m_PushTokens[id] = ReadString(request);
				Log("account " + id + " push token " + m_PushTokens[id] + " platform " + request.ReadByte());
				return null;
			default:
				Log("account " + id + " sent opcode " + opcode + ", not handled");
				return null;
		}
	}

	// 0 taken, 1 another account has the name, 2 the name is not allowed (1 to 6 characters,
	// no spaces).
	byte RenameResult(uint id, string name)
	{
		if (name.Length < 1 || name.Length > 6 || name.Any(char.IsWhiteSpace)) return 2;
		foreach (KeyValuePair<uint, string> other in m_Names)
			if (other.Key != id && other.Value == name) return 1;
		return 0;
	}

	Dictionary<uint, uint> WeekScores(int week)
	{
		Dictionary<uint, uint> scores;
		if (!m_Scores.TryGetValue(week, out scores)) m_Scores[week] = scores = new Dictionary<uint, uint>();
		return scores;
	}

	// Best score first; equal scores by account id.
	List<KeyValuePair<uint, uint>> Ranking(int week)
	{
		return WeekScores(week).OrderByDescending(p => p.Value).ThenBy(p => p.Key).ToList();
	}

	/// <summary>0-based rank in the week, or -1 with no score.</summary>
	int RankOf(uint id, int week)
	{
		return Ranking(week).FindIndex(p => p.Key == id);
	}

	string NameOf(uint id)
	{
		string name;
		return m_Names.TryGetValue(id, out name) ? name : string.Empty;
	}

	// Stage, week, own name, the top ranks with the account's own row last, then ten score
	// thresholds: [i] is the score that beats (100 - 10 i) percent of this week's players.
	void WriteWeekInfo(BinaryWriter w, uint id, int week)
	{
		List<KeyValuePair<uint, uint>> ranking = Ranking(week);
		w.Write(Stage);
		w.Write((uint)week);
		WriteString(w, NameOf(id));
		int listed = Math.Min(ListedRanks, ranking.Count);
		w.Write((short)(listed + 1));
		for (int i = 0; i < listed; i++)
		{
			WriteString(w, NameOf(ranking[i].Key));
			w.Write((uint)i);
			w.Write(ranking[i].Value);
		}
		int own = ranking.FindIndex(p => p.Key == id);
		WriteString(w, NameOf(id));
		w.Write((uint)(own >= 0 ? own : ranking.Count));
		w.Write(own >= 0 ? ranking[own].Value : 0u);
		w.Write((short)10);
		for (int i = 0; i < 10; i++)
			w.Write(ranking.Count > 0 ? ranking[ranking.Count * i / 10].Value : 0u);
		Log("account " + id + " week " + week + " info: " + ranking.Count + " players, own rank " + own);
	}

	static byte[] Frame(uint opcode, Action<BinaryWriter> body)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write(0u);
		w.Write(opcode);
		body(w);
		w.Flush();
		byte[] frame = ms.ToArray();
		BitConverter.GetBytes((uint)frame.Length).CopyTo(frame, 0);
		return frame;
	}

	static string ReadString(BinaryReader r)
	{
		if (r.BaseStream.Length - r.BaseStream.Position < 2) return string.Empty;
		return Encoding.UTF8.GetString(r.ReadBytes(r.ReadUInt16()));
	}

	static void WriteString(BinaryWriter w, string value)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(value);
		w.Write((ushort)bytes.Length);
		w.Write(bytes);
	}

	static void Log(string message)
	{
		Console.WriteLine("[GameServer] " + message);
	}

	// Usage: GameServer [--port N] [--stage MISSION]; runs until the process is stopped.
	public static void Main(string[] args)
	{
		int port = 20000;
		uint stage = 1;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			else if (args[i] == "--stage") stage = uint.Parse(args[i + 1]);
		}
		GameServer server = new GameServer(port) { Stage = stage };
		server.Start();
		Log("listening on 127.0.0.1:" + server.Port + ", week " + CurrentWeek() + ", stage " + stage);
		Thread.Sleep(Timeout.Infinite);
	}
}
