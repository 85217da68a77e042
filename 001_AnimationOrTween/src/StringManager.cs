/*
 * Loads pairs of id and text from a StringDataBase asset into a dictionary and returns the text
 * for a given id. The single instance is created through KernelManager. On Start, unless the
 * strings are already loaded, it fetches the "StringDatabase" object from LoadAssetManager, fills
 * the map and then releases the asset.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using LitJson;

//ds string data
[Serializable]
public class StringData
{
    //ID
    public int m_nID;
    //string
    public string m_str;
}
//ds string database
public class StringDataBase : ScriptableObject
{
    //string data list
    public List<StringData> m_StringDataList;
}

//ds string manager
public class StringManager : MonoBehaviour
{
    //内核对象
    private static StringManager s_Instance = null;

    //ds is initialized
    private bool m_bIsInitialized = false;

    //ds string data map
    private Dictionary<int, string> m_StringDataDic = new Dictionary<int, string>();
 
    //获取实例
    public static StringManager Instance()
    {
        if (s_Instance == null)
            s_Instance = KernelManager.Instance().AddKernel<StringManager>();
        return s_Instance;
    }
    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }
    void Start()
    {
        if (!m_bIsInitialized)
        {
            StringDataBase strDB = LoadAssetManager.Instance().GetDataBaseObj("StringDatabase") as StringDataBase;
            LoadDatabase(strDB);
            // The asset can be released here because the dictionary now holds its own copy of the
            // strings.
            LoadAssetManager.Instance().ReleaseDBObj("StringDatabase");
        }
    }

    //LoadDatabase
    public void LoadDatabase(StringDataBase strDB)
    {
        // Clearing first lets the method reload without keeping stale ids.
        m_StringDataDic.Clear();
        foreach (StringData each_strData in strDB.m_StringDataList)
        {
            // Dictionary.Add throws on a repeated id, so each m_nID in the list must be unique.
            m_StringDataDic.Add(each_strData.m_nID, each_strData.m_str);
        }
        m_bIsInitialized = true;
    }


    //GetStringData
    public string GetStringData(int nID)
    {
        if (m_StringDataDic.ContainsKey(nID))
        {
            return m_StringDataDic[nID];
        }
        else
        {
            // An unknown id logs an error and the method returns null.
            UnityEngine.Debug.LogError(string.Format("---Not find ID[{0}] String Data!", nID));
        }
        return null;
    }
}
