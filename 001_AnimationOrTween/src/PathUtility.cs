/*
 * Static helpers that build asset-bundle file names, metadata asset paths and the URLs bundles are
 * fetched from.
 */
using UnityEngine;
using System.IO;
public class PathUtility : MonoBehaviour {

	//FileName
	public static string m_BundleNameSuffix = ".assetbundle";
	public static string m_MetaAssetSuffix = ".asset";
	public static string m_MetaAssetsPath = "Assets/LocalResources/MetaAssets/";
	
	public static string m_ResourcePathBase = "Assets/LocalResources/";
	public static string m_DBName = "BundleMetaDatabase";
	public static string m_BundleFolder = "AssetBundles";
	/// <summary>
	/// Static initialisers run in textual order, so this uses the already set m_ResourcePathBase,
	/// giving Assets/LocalResources/Prefabs; placed above it, the result would be just Prefabs.
	/// </summary>
	public static string[] m_SinglPrefbFolder = {m_ResourcePathBase + "Prefabs"};
	public static string m_DBAssetsFolder = m_MetaAssetsPath + "Databases";
	
	public static string AssetbundleBaseURL {
		get {
			if(Application.platform == RuntimePlatform.Android){
				//can't use streamAssetsPath in /File WWW on Android
				return Application.streamingAssetsPath + "/AssetBundles/";
			}
			return "file://" + Application.streamingAssetsPath + "/" + "AssetBundles/";
		}
	}
	//FilePath at sever to make life easier
	public static string Combine(string path, string name){
		return System.IO.Path.Combine(path,name);
	}
	/// <summary>
	/// E.g. prefix tex_ and asset Rock give tex_Rock.assetbundle.
	/// </summary>
	public static string GetBundleName(string typePrefix,string assetName){
		return typePrefix + assetName + m_BundleNameSuffix;		
	}
	public static string GetMetaAssetName(string typePrefix,string assetName){
		return typePrefix + assetName + m_MetaAssetSuffix;		
	}
	public static string GetDBAssetPath(){
		return m_MetaAssetsPath + GetMetaAssetName( string.Empty,m_DBName);
	}
	
	//FilePath on Android & iOS
	public static string GetDBBundleUrl(){
		return AssetbundleBaseURL + m_DBName + PathUtility.m_BundleNameSuffix;
	}
	public static string GetBundleURL(BundleMetaData data){
		// m_BundleName is appended unchanged, with no suffix added here.
		return AssetbundleBaseURL + data.m_BundleName;
	}

}
