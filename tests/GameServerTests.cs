/*
 * Drives the client's socket layer from the tests. Requests go through the game's own send paths,
 * and each reply is awaited by pumping frames with RunUntil, bounded by a frame count. The first
 * three tests use the booted program's login against the shared GameServer. The rest open a
 * loopback listener of their own, connect CommunMgr to it under the name "test", and write raw
 * frames. Pending registers each request before any bytes are written, so a reply has a callback
 * waiting for it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class GameServerTests
{
	static object Ask(Action<EventHandler<ReceiveCallBackEventArgs>> send)
	{
		ReceiveCallBackEventArgs reply = null;
		send((s, e) => reply = e);
		// 600 frames, each sleeping at least 1 ms, bound the wait, so a missing reply fails here
		// instead of hanging.
		Assert.True(GameHost.RunUntil(() => reply != null, 600), "no reply");
		Assert.Equal(SocketError.Success, reply.SocketError);
		return reply.ReceiveResult;
	}

	static void AskInfo() { Ask(r => SocketMessageSendCenter.SendCS_SC_WEEKBATTLE_INFO(null, r)); }

	static void LoggedIn()
	{
		GameHost.Boot();
		Assert.True(GameHost.RunUntil(() => SocketMessageSendCenter.AccountID != 0), "no login");
	}

	[Fact]
	public void LoginGivesServerTimeAndAccount()
	{
		LoggedIn();
		// A request with no session logs in again first.
		CommunMgr.Instance().CloseAll();
		// Zeroing the account and the server time means the asserts below pass only if this
		// request's own login writes them fresh.
		SocketMessageSendCenter.AccountID = 0;
		Master.Instance().GetPerpetualQuality().ServerTime = DateTime.MinValue;
		AskInfo();
		Assert.NotEqual(0u, SocketMessageSendCenter.AccountID);

		DateTime serverTime = Master.Instance().GetPerpetualQuality().ServerTime;
		// The server time must be within one minute either way of UTC+8; for example, 30 seconds
		// behind gives 0.5.
		Assert.InRange((DateTime.UtcNow.AddHours(8) - serverTime).TotalMinutes, -1, 1);
		Assert.NotEqual("0.0.0.0", CommunMgr.Instance().GetServerIP(SocketMessageSendCenter.socketName));
	}

	[Fact]
	public void ThePushTokenReachesTheGameServer()
	{
		LoggedIn();
		PlatformIOManager.Instance().SendPushTokenToServer();
		string token = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call<string>("GetToken");
		Assert.True(GameHost.RunUntil(() => GameHost.Server.PushTokenOf(SocketMessageSendCenter.AccountID) == token, 600), "the token never reached the server");
	}

	[Fact]
	public void HeartbeatReplyReachesItsCase()
	{
		LoggedIn();
		object result = null;
		CallBackEventArgs wait = new CallBackEventArgs { SendTimeOut = 60, ReceiveTimeOut = 60 };
		wait.ReceiveCallBackEvent = (s, e) => result = e.ReceiveResult;
		// The callback is keyed by the SC_HEARTBEAT opcode, not by a request the test sends, so it
		// waits on the client's own heartbeat traffic.
		CommunMgr.Instance().AddCallBackEvent((uint)PROTOCOL.SC_HEARTBEAT, wait);

		Assert.True(GameHost.RunUntil(() => result != null, 45 * 40), "no heartbeat reply");
		Assert.Equal((uint)PROTOCOL.SC_HEARTBEAT, ((Packet)result).GetOpcode());
	}

	// --- the client's framing, against a server of the test's own ---

	static byte[] Frame(uint opcode, byte value)
	{
		// The layout is a 4-byte total length (9, header included), a 4-byte opcode and one value
		// byte, with the integers in BitConverter's host byte order.
		byte[] frame = new byte[9];
		BitConverter.GetBytes(9u).CopyTo(frame, 0);
		BitConverter.GetBytes(opcode).CopyTo(frame, 4);
		frame[8] = value;
		return frame;
	}

	static void WithServer(Action<NetworkStream> serve)
	{
		GameHost.Boot();
		// Port 0 lets the OS pick a free port, read back from LocalEndpoint.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Assert.Equal(0, CommunMgr.Instance().ConnectServer(IPAddress.Loopback.ToString(), (ushort)((IPEndPoint)listener.LocalEndpoint).Port, "test"));
		using (TcpClient client = listener.AcceptTcpClient())
			serve(client.GetStream());
		CommunMgr.Instance().CloseServer("test");
		listener.Stop();
	}

	static Func<object> Pending(uint opcode)
	{
		object result = null;
		// Success yields the parsed result and any failure yields the SocketError itself, so one
		// poll tells a reply from a timeout.
		CommunMgr.Instance().SendToServer(new Packet(opcode), "test", null, (s, e) => result = e.SocketError == SocketError.Success ? e.ReceiveResult : e.SocketError);
		return () => result;
	}

	[Fact]
	public void FrameSplitAcrossTwoReadsIsJoined()
	{
		WithServer(stream =>
		{
			Func<object> reply = Pending(20017);
			byte[] frame = Frame(20017, 2);
			// The first 5 bytes hold the whole length but only one byte of the opcode; frames run
			// before the rest arrives, so the client must keep the partial frame.
			stream.Write(frame, 0, 5);
			GameHost.RunFrames(5);
			stream.Write(frame, 5, 4);
			Assert.True(GameHost.RunUntil(() => reply() != null, 300));
			Assert.Equal((byte)2, reply());
		});
	}

	[Fact]
	public void TwoFramesInOneReadAreBothDispatched()
	{
		WithServer(stream =>
		{
			Func<object> rename = Pending(20017), reward = Pending(20019);
			byte[] both = new byte[18];
			Frame(20017, 1).CopyTo(both, 0);
			// The second frame starts at offset 9, right after the first frame's declared length.
			Frame(20019, 0).CopyTo(both, 9);
			stream.Write(both, 0, both.Length);
			Assert.True(GameHost.RunUntil(() => rename() != null && reward() != null, 300));
			Assert.Equal((byte)1, rename());
			Assert.Equal((byte)0, reward());
		});
	}

	[Fact]
	public void UnansweredRequestTimesOut()
	{
		WithServer(stream =>
		{
			Func<object> reply = Pending(20017);
			// Nothing is written back, so within 450 frames only the client's own timeout can fire
			// the callback.
			Assert.True(GameHost.RunUntil(() => reply() != null, 45 * 10));
			Assert.Equal(SocketError.TimedOut, reply());
		});
	}
}
