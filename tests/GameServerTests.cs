using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class GameServerTests
{
	static object Ask(Action<EventHandler<ReceiveCallBackEventArgs>> send)
	{
		ReceiveCallBackEventArgs reply = null;
		send((s, e) => reply = e);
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
		SocketMessageSendCenter.AccountID = 0;
		Master.Instance().GetPerpetualQuality().ServerTime = DateTime.MinValue;
		AskInfo();
		Assert.NotEqual(0u, SocketMessageSendCenter.AccountID);

		DateTime serverTime = Master.Instance().GetPerpetualQuality().ServerTime;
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

	static WeeklyBattleNoNameUI NamePopup(out UIInput input, out UIButton ok, out UILabel tips)
	{
		WeeklyBattleNoNameUI popup = GameHost.Prefab<WeeklyBattleNoNameUI>("Camera/Panel/OkButton:UIButton", "Camera/Panel/Error:UILabel", "Camera/Panel/UIInput:UIInput");
		ok = popup.transform.Find("Camera/Panel/OkButton").GetComponent<UIButton>();
		tips = popup.transform.Find("Camera/Panel/Error").GetComponent<UILabel>();
		input = popup.transform.Find("Camera/Panel/UIInput").GetComponent<UIInput>();
		GameHost.RunFrames(1);
		return popup;
	}

	[Fact]
	public void RenameStoresTheNameOnTheServer()
	{
		LoggedIn();
		UIInput input; UIButton ok; UILabel tips;
		WeeklyBattleNoNameUI popup = NamePopup(out input, out ok, out tips);

		input.value = "Racer";
		UIEventListener.Get(ok.gameObject).onClick(ok.gameObject);

		Assert.True(GameHost.RunUntil(() => popup == null, 600), "the popup stays");
		AskInfo();
		Assert.Equal("Racer", WeekBattleMgr.Instance().RoleName);
	}

	[Theory]
	[InlineData("", 12)]
	[InlineData("abcdefg", 12)]
	[InlineData("a b", 13)]
	[InlineData("xidiot", 13)]
	[InlineData("Taken", 11)]
	public void RenameRefusals(string name, int tip)
	{
		LoggedIn();
		// Another player has "Taken".
		byte[] login = Raw(20000, w => RawString(w, "another-device"));
		uint other = BitConverter.ToUInt32(login, 8 + 2 + BitConverter.ToUInt16(login, 8) + 2 + 4);
		Raw(20017, w => { w.Write(other); RawString(w, "Taken"); });
		UIInput input; UIButton ok; UILabel tips;
		WeeklyBattleNoNameUI popup = NamePopup(out input, out ok, out tips);

		input.value = name;
		UIEventListener.Get(ok.gameObject).onClick(ok.gameObject);
		GameHost.RunUntil(() => tips.text == StringManager.Instance().GetStringData(tip), 600);

		Assert.Equal(StringManager.Instance().GetStringData(tip), tips.text);
		Assert.True(popup != null);
		UnityEngine.Object.Destroy(popup.gameObject);
		GameHost.RunFrames(1);
	}

	[Fact]
	public void SubmitKeepsTheBestScoreAndInfoRanksIt()
	{
		LoggedIn();
		AskInfo();
		int week = WeekBattleMgr.Instance().WeekID;

		Ask(r => SocketMessageSendCenter.SendCS_SUBMIT_WEEKSCORE(987654, week, null, r));
		Ask(r => SocketMessageSendCenter.SendCS_SUBMIT_WEEKSCORE(10, week, null, r));
		AskInfo();

		WorldRankData own = WeekBattleMgr.Instance().RoleWorldRankData();
		Assert.Equal(987654, own.iScore);
		Assert.Equal(1, own.iRank);
		Assert.Equal(100, WeekBattleMgr.Instance().GetWorldRankPercent(own.iScore));
	}

	[Fact]
	public void LastWeeksRankShowsItsRewardAndTakingItGrantsTheItem()
	{
		LoggedIn();
		AskInfo();
		int week = WeekBattleMgr.Instance().WeekID;
		Ask(r => SocketMessageSendCenter.SendCS_SUBMIT_WEEKSCORE(999999, week - 1, null, r));

		// The hall's weekly battle button asks for last week's rank when it starts.
		HallWeekBattleModel model = GameHost.Prefab<HallWeekBattleModel>("Sprite/Label:UILabel");
		GameObject tipsSprite = model.transform.Find("Sprite").gameObject;
		Assert.True(GameHost.RunUntil(() => WeekBattleMgr.Instance().LastWeekBattleRank == 1, 600), "no rank");
		Assert.True(tipsSprite.activeSelf);
		Assert.Equal(1, Master.Instance().GetPerpetualQuality().LastWeekBattleRank);

		int diamonds = Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND);
		WeeklyBattleGetAwardUI popup = GameHost.Prefab<WeeklyBattleGetAwardUI>("Camera/Panel/OkButton", "Camera/Panel/CloseButton", "Camera/Panel/Icon:UISprite", "Camera/Panel/Rank:UILabel", "Camera/Panel/AwardNum:UILabel");
		GameObject get = popup.transform.Find("Camera/Panel/OkButton").gameObject;
		popup.InitData(model);
		GameHost.RunFrames(1);
		UIEventListener.Get(get).onClick(get);
		Assert.True(GameHost.RunUntil(() => popup == null, 600), "no reward");

		Assert.Equal(diamonds + 50, Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND));
		Assert.Equal("0", LocalDataBaseHandle.LoadMasterPropertiesFromDB()["WeekBattleRank"]);
		UnityEngine.Object.Destroy(model.gameObject);
		GameHost.RunFrames(1);
	}

	[Fact]
	public void HeartbeatReplyReachesItsCase()
	{
		LoggedIn();
		object result = null;
		CallBackEventArgs wait = new CallBackEventArgs { SendTimeOut = 60, ReceiveTimeOut = 60 };
		wait.ReceiveCallBackEvent = (s, e) => result = e.ReceiveResult;
		CommunMgr.Instance().AddCallBackEvent((uint)PROTOCOL.SC_HEARTBEAT, wait);

		Assert.True(GameHost.RunUntil(() => result != null, 45 * 40), "no heartbeat reply");
		Assert.Equal((uint)PROTOCOL.SC_HEARTBEAT, ((Packet)result).GetOpcode());
	}

	// --- the client's framing, against a server of the test's own ---

	static byte[] Frame(uint opcode, byte value)
	{
		byte[] frame = new byte[9];
		BitConverter.GetBytes(9u).CopyTo(frame, 0);
		BitConverter.GetBytes(opcode).CopyTo(frame, 4);
		frame[8] = value;
		return frame;
	}

	static void WithServer(Action<NetworkStream> serve)
	{
		GameHost.Boot();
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
			Assert.True(GameHost.RunUntil(() => reply() != null, 45 * 10));
			Assert.Equal(SocketError.TimedOut, reply());
		});
	}

	// --- a second player, straight to the server ---

	static void RawString(BinaryWriter w, string value)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(value);
		w.Write((ushort)bytes.Length);
		w.Write(bytes);
	}

	static byte[] Raw(uint opcode, Action<BinaryWriter> body)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write(0u); w.Write(opcode); body(w);
		byte[] frame = ms.ToArray();
		BitConverter.GetBytes((uint)frame.Length).CopyTo(frame, 0);
		using (TcpClient client = new TcpClient(IPAddress.Loopback.ToString(), GameHost.Server.Port))
		{
			NetworkStream stream = client.GetStream();
			stream.Write(frame, 0, frame.Length);
			byte[] head = new byte[8];
			stream.ReadExactly(head, 0, 8);
			byte[] reply = new byte[BitConverter.ToUInt32(head, 0)];
			head.CopyTo(reply, 0);
			stream.ReadExactly(reply, 8, reply.Length - 8);
			return reply;
		}
	}
}
