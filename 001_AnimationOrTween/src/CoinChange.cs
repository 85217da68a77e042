/*
 * Spinning coin that shows the single-coin or the double-coin model, depending on whether the
 * master has the double-gold buff; this is checked again every frame.
 */
using UnityEngine;

public class CoinChange : MonoBehaviour {
    private static readonly float s_fAwakeRotateSpace = 20f;

    public GameObject m_OneCoin;
    public GameObject m_TwoCoin;
    Master m_Master;
    /// <summary>
    /// Shared by all instances: each new coin starts rotated 20 degrees further than the last,
    /// wrapping at 360, so neighbouring coins spin out of phase.
    /// </summary>
    private static float s_fAwakeRotate = 0f;

    void ShowCoin(bool bDoubleGold)
    {
        if( m_OneCoin == null || m_TwoCoin == null )
        {
            Debug.LogError( string.Format("-----CoinChange coin obj is null"));
            return;
        }
        m_OneCoin.SetActive(!bDoubleGold);
        m_TwoCoin.SetActive(bDoubleGold );
    }
	// Use this for initialization
	void Start () 
    {
        m_Master = Master.Instance();
        ShowCoin(m_Master.HasDoubleGoldBuff);
        transform.Rotate(transform.up * s_fAwakeRotate);
        s_fAwakeRotate += s_fAwakeRotateSpace;
        if( s_fAwakeRotate >= 360f)
        {
            s_fAwakeRotate -= 360f;
        }
	}

	// Update is called once per frame
	void Update () 
    {
        if(m_Master == null )
            return;

        ShowCoin(m_Master.HasDoubleGoldBuff);
        // Spins at 180 degrees per second about its own up axis.
        transform.Rotate(transform.up * Time.deltaTime * 180.0f);
	}
}
