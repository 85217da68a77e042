/*
 * Pay tiers are stored as three serializable lists in a ScriptableObject asset. PayInfo_Ex holds
 * the same fields at runtime, with the numeric ones wrapped in SafeInt, and is filled from a
 * PayInfo by the pay manager.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PayInfo
{
	public int nRMBPrice;
	public int nDiamond;
	public int nGold;
	public int nDiamond_add;
	public int nGold_add;
	public string shopGoodsName;
	public int iGiveRole;
	public string sRebate;
	public int nID;
}

public class PayDatabase : ScriptableObject
{
	public List<PayInfo> payInfo_Appstore;
	public List<PayInfo> payInfo;
	public List<PayInfo> payAndroidPlatformInfo;
}

public class PayInfo_Ex
{
	public int nID;
	/// <summary>
	/// Each SafeInt starts at zero, so a field not copied from config reads as zero.
	/// </summary>
	public SafeInt nRMBPrice = new SafeInt(0);
	public SafeInt nDiamond = new SafeInt(0);
	public SafeInt nGold = new SafeInt(0);
	public SafeInt nDiamond_add = new SafeInt(0);
	public SafeInt nGold_add = new SafeInt(0);
	public string shopGoodsName = string.Empty;
	public SafeInt iGiveRole = new SafeInt(0);
	public string sRebate = string.Empty;
}
