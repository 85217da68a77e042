// Stand-in for the MTA analytics SDK's MtaGameUser: the player reported to the service.

public class MtaGameUser
{
	/// <summary>The device's MTA id, used as the account.</summary>
	public string Mid { get; private set; }
	public string RoleId { get; private set; }
	public string Level { get; private set; }

	public MtaGameUser(string mid, string roleId, string level)
	{
		Mid = mid;
		RoleId = roleId;
		Level = level;
	}

	public override string ToString()
	{
		return "{mid=" + Mid + ",roleId=" + RoleId + ",level=" + Level + "}";
	}
}
