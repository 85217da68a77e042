using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BillingTests
{
	static int Gold() { return Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_GOLD); }
	static int Diamonds() { return Master.Instance().GetPackage().GetItemCount(EItemType.IT_MONEY_DIAMOND); }
	static bool Paying() { return (bool)typeof(PayMgr).GetField("mIsPaying", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PayMgr.Instance()); }

	[Fact]
	public void OpenPayUILoadsThePayScreen()
	{
		GameHost.Boot();

		PayMgr.Instance().OpenPayUI();
		GameHost.RunFrames(10);

		GameObject payUI = GameObject.Find("PayUI");
		Assert.NotNull(payUI);
		Object.Destroy(payUI);
		GameHost.RunFrames(1);
	}

	[Fact]
	public void TopUpLeftUnpaidGivesNothingAndEndsThePayment()
	{
		GameHost.Boot();
		int gold = Gold(), diamonds = Diamonds();

		PayMgr.Instance().StartPay("diamond50gold5000", 1, 4);

		Assert.Equal(gold, Gold());
		Assert.Equal(diamonds, Diamonds());
		Assert.False(Paying());
	}

	[Fact]
	public void PaidTopUpGivesThePackageAndItsRoles()
	{
		GameHost.Boot();
		int gold = Gold(), diamonds = Diamonds();

		BillingSDK.AnswerNextOrderPaid();
		PayMgr.Instance().StartPay("diamond50gold5000", 1, 4);

		Assert.Equal(gold + 5000 + 500, Gold());
		Assert.Equal(diamonds + 50 + 5, Diamonds());
		List<int> saved = LocalDataBaseHandle.LoadRoleDataFromDB().ConvertAll(r => r.iRoleID);
		foreach (int role in Master.Instance().GetAllRoleIDList())
			Assert.Contains(role, saved);
	}

	[Fact]
	public void SmsPayLeftUnpaidFailsAndUnlocksNothing()
	{
		GameHost.Boot();
		int roles = LocalDataBaseHandle.LoadRoleDataFromDB().Count;
		int star = Master.Instance().GetRoleList().GetRoleData(Master.Instance().CurRoleID).iStar.Value;
		List<SMSPayResult> results = new List<SMSPayResult>();
		PayMgr.SMSPayMessage<SMSPayResult> listener = r => results.Add(r);
		PayMgr.Instance().SMSPayMessageEvent += listener;

		PayMgr.Instance().OpenSMSPay(Master.Instance().GetUniqueAttribute().mUp3StarsSmsType);
		PayMgr.Instance().SMSPayMessageEvent -= listener;

		Assert.Equal(new[] { SMSPayResult.SHORTLEND_FAIL }, results);
		Assert.Equal(roles, LocalDataBaseHandle.LoadRoleDataFromDB().Count);
		Assert.Equal(star, Master.Instance().GetRoleList().GetRoleData(Master.Instance().CurRoleID).iStar.Value);
	}
}
