/*
 * When its GameObject is destroyed, asks LoadAssetManager to release the object named by m_name,
 * but only if OnEnable ran and fetched the manager.
 */
using UnityEngine;

public class AssetDestroy : MonoBehaviour {

    public string m_name { get; set; }
    private LoadAssetManager m_loadManager;
    void OnEnable()
    {
        m_loadManager = LoadAssetManager.Instance();
    }
    void OnDestroy()
    {
        if (m_loadManager != null)
        {
            m_loadManager.ReleaseGameObj(m_name);
        }
    }
}
