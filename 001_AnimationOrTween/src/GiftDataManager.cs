using UnityEngine;

/// <summary>
/// Manage the Gift data during the entire game running.
/// </summary>
public class GiftDataManager : MonoBehaviour {
    // SingleTon instance
    private static GiftDataManager s_instance = null;
    /// <summary>
    /// Lazily created through KernelManager on the first call.
    /// </summary>
    public static GiftDataManager Instance()
    {
        if (s_instance == null)
        {
            s_instance = KernelManager.Instance().AddKernel<GiftDataManager>();
        }
        return s_instance;
    }

    /// <summary>
    ///  Flag to check if have been initialized
    /// </summary>
    bool m_bIsInitialized = false;
    /// <summary>
    /// return the info of Gift initialized status
    /// </summary>
    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }

    /// <summary>
    /// Gets the gift data base
    /// </summary>
    public GiftDataBase GiftDataBase
    {
        get; private set;
    }

    /// <summary>
    /// Load Game Config form the Assets file
    /// </summary>
    /// <param name="giftDataBase"></param>
    public void LoadingGiftDataConfig(GiftDataBase giftDataBase)
    {
        GiftDataBase = giftDataBase;
        m_bIsInitialized = true;
    }
	// Use this for initialization
	void Start ()
	{
	    // Skips the asset load if LoadingGiftDataConfig was already called before Start.
	    if (!m_bIsInitialized)
	    {
            //load asset
            GiftDataBase giftDataBase = LoadAssetManager.Instance().GetDataBaseObj("GiftDataBase") as GiftDataBase;
            LoadingGiftDataConfig(giftDataBase);
            // Released right after loading. GiftDataBase keeps the reference taken above.
            LoadAssetManager.Instance().ReleaseDBObj("GiftDataBase");
        }
    }
}
