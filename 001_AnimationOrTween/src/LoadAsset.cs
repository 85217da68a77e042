/*
 * Loads and unloads assets through the LoadAssetManager singleton from four on-screen buttons. One
 * pair loads every single-object bundle in the manager's meta database, keeps each resulting
 * object under its metadata, and later destroys them all. The other pair loads one named object
 * onto a stack and destroys the most recently loaded one. Each load runs as a coroutine that waits
 * for the manager's async load before it fetches the instance by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadAsset : MonoBehaviour
{
    private Material m_material;
    private Texture2D m_Tex;
    private AssetBundle m_bundle;

    private BundleMetaDatabase m_DB;
	private SingleBundleMetaData m_middle;
    private GameObject m_middleobject;
    private LoadAssetManager m_LoadAssetManager;

    /// <summary>
    /// Holds the instances from the load-all button, keyed by their metadata; a repeated entry
    /// overwrites the earlier instance.
    /// </summary>
    private Dictionary<BundleMetaData, GameObject> m_GameObjectsDic = new Dictionary<BundleMetaData, GameObject>();

    /// <summary>
    /// Holds objects from the load-one button; the matching unload button pops them last-in,
    /// first-out.
    /// </summary>
    private Stack<GameObject> objStatck = new Stack<GameObject>();
	void Awake()
    {
        // Cached in Awake so that Start, which runs after it, can subscribe to the database-loaded
        // event.
        m_LoadAssetManager = LoadAssetManager.Instance();
        
	}

    // Use this for initialization
    void Start()
    {

        if (m_LoadAssetManager != null)
        {
            m_LoadAssetManager.OnLoadLoadMetaDatabaseComplete += HandleOnLoadLoadMetaDatabaseComplete;
        }
        
    }


    void HandleOnLoadLoadMetaDatabaseComplete()
    {
        // Fetches StringManager's instance once the meta database has finished loading.
        var obj = StringManager.Instance();
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(20, 40, 120, 80), "load all single"))
        {
            StartCoroutine(TestLoadAll());
        }

        if (GUI.Button(new Rect(20, 140, 120, 80), "load 1 Middle"))
        {
            StartCoroutine(TestLoadone());
        }

        if (GUI.Button(new Rect(140, 40, 120, 80), "un load all single "))
        {
            TestUnLoad();
        }

        if (GUI.Button(new Rect(140, 140, 120, 80), "un load the Middle "))
        {
            TestUnLoad1();
        }
    }

    private IEnumerator TestLoadone()
    {
        // Waits for the async load to finish so that GetGameObj can return the loaded object.
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync("Block08"));

        GameObject dobject = LoadAssetManager.Instance().GetGameObj("Block08");

        objStatck.Push(dobject);
    }
    private void TestUnLoad1()
    {
        if (objStatck.Count > 0)
        {
            GameObject dobject = objStatck.Pop();
            Destroy(dobject);
        }
    }


    private IEnumerator TestLoadAll()
    {
        // Kept in a field so that the unload button walks the same list.
        m_DB = LoadAssetManager.Instance().m_DB;
        foreach (var sdata in m_DB.m_BundleList)
        {
            if (sdata is SingleBundleMetaData)
            {
                Debug.Log(sdata.name);
                var data = sdata as SingleBundleMetaData;
                // Bundles load one after another, and each load waits for the previous one to
                // finish.
                yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(data));

                GameObject dobject = LoadAssetManager.Instance().GetGameObj(data.m_AssetName);
                m_GameObjectsDic[data] = dobject;
            }
        }
    }
    private void TestUnLoad()
    {
        foreach (var sdata in m_DB.m_BundleList)
        {
            if (sdata is SingleBundleMetaData)
            {
                Debug.Log("unload " + sdata.name);
                var data = sdata as SingleBundleMetaData;
                // Destroys each single-object instance and removes its key, in the order of the
                // database list.
                Destroy(m_GameObjectsDic[data]);
                m_GameObjectsDic.Remove(data);
            }
        }
    }

    private IEnumerator TestExam()
    {
        string AssetName = "Block08d";
        string BundleURL = "file://" + Application.streamingAssetsPath + "/AssetBundles/"
            + AssetName + ".assetbundle";
        // The using block disposes the WWW request; Unload(false) frees the bundle but keeps the
        // instantiated object.
        using (WWW www = new WWW(BundleURL))
        {
            yield return www;
            if (www.error != null)
                throw new System.Exception("WWW download had an error:" + www.error);
            AssetBundle bundle = www.assetBundle;
            GameObject obj = Instantiate(bundle.Load("Block08")) as GameObject;
            bundle.Unload(false);
        }
    }

}
