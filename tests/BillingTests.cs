using System.Collections.Generic;
using Xunit;

/// <summary>
/// The SMS pay that a role or star price in yuan opens (no price in the data is one, so no hall
/// button reaches it): the billing's answer comes back through PayMgr's event.
/// </summary>
public class BillingTests
{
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
