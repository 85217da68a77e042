// Stand-in for the MTA analytics SDK's MtaService: every call is logged instead of sent.
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class MtaService
{
	static string s_Mid;

	public static void SetDebugEnable(bool enable)
	{
		Log("SetDebugEnable " + enable);
	}

	public static void StartStatServiceWithAppKey(string appKey)
	{
		Log("StartStatServiceWithAppKey " + appKey);
	}

	/// <summary>A 32-digit hex id, stable per device: a hash of the device's unique identifier.</summary>
	public static string GetMid()
	{
		if (s_Mid == null)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes("mta:" + SystemInfo.deviceUniqueIdentifier));
			s_Mid = System.Convert.ToHexString(hash).ToLowerInvariant();
		}
		Log("GetMid " + s_Mid);
		return s_Mid;
	}

	public static void ReportGameUser(MtaGameUser user)
	{
		Log("ReportGameUser " + (user == null ? "null" : user.ToString()));
	}

	public static void TrackBeginPage(string page)
	{
		Log("TrackBeginPage " + page);
	}

	public static void TrackEndPage(string page)
	{
		Log("TrackEndPage " + page);
	}

	public static void TrackCustomKVEvent(string eventName, Dictionary<string, string> properties)
	{
		Log("TrackCustomKVEvent " + eventName + " " + Format(properties));
	}

	public static void TrackCustomBeginKVEvent(string eventName, Dictionary<string, string> properties)
	{
		Log("TrackCustomBeginKVEvent " + eventName + " " + Format(properties));
	}

	public static void TrackCustomEndKVEvent(string eventName, Dictionary<string, string> properties)
	{
		Log("TrackCustomEndKVEvent " + eventName + " " + Format(properties));
	}

	static void Log(string call)
	{
		Debug.Log("MTA " + call);
	}

	// {k=v,k2=v2} in the dictionary's order.
	static string Format(Dictionary<string, string> properties)
	{
		if (properties == null) return "null";
		StringBuilder sb = new StringBuilder("{");
		foreach (KeyValuePair<string, string> pair in properties)
		{
			if (sb.Length > 1) sb.Append(',');
			sb.Append(pair.Key).Append('=').Append(pair.Value);
		}
		return sb.Append('}').ToString();
	}
}
