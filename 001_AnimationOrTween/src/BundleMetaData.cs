/*
 * Base asset-bundle metadata holding bundle and asset names, a version and CRC for each of three
 * platforms, and a GUID. Subclasses override GetTypePrefix, and SetBundleName and GetMetaAssetPath
 * pass that prefix with the asset name to PathUtility, so each subtype gets its own bundle and
 * meta-asset names.
 */
using UnityEngine;
[System.Serializable]
public class BundleMetaData : ScriptableObject
{
	public string m_BundleName;
	public string m_AssetName;
	public int m_Version_win64;
	public int m_Crc_win64;
	public int m_Version_android;
	public int m_Crc_android;
	public int m_Version_ios;
	public int m_Crc_ios;
	public string m_GUID;
	
	public virtual string GetTypePrefix()
	{
		return string.Empty;
	}
	
	public void SetBundleName(string assetName)
	{
		this.m_AssetName = assetName;
		this.m_BundleName = PathUtility.GetBundleName(GetTypePrefix(),m_AssetName);
	}
	
	public string GetMetaAssetPath()
	{
		return PathUtility.m_MetaAssetsPath+PathUtility.GetMetaAssetName(this.GetTypePrefix(),this.m_AssetName);
	}
}
