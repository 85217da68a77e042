/*
 * UI atlas bundle metadata whose names use the UIAtlas_ prefix.
 */
using UnityEngine;
[System.Serializable]
public class UIAtlasMetaData : BundleMetaData
{	
	public override string GetTypePrefix()
	{
		return "UIAtlas_";
	}
}
