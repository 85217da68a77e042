/*
 * Pulls a gold coin or a star toward the master once the magnet buff is active and the pickup is
 * within m_fRange units. Each Update first checks whether flight should start, then moves the
 * object with an accelerating lerp. Within one unit it hands the object to MasterCollision as a
 * coin or star pickup. Disabling the object resets its flight state, so after re-enabling it must
 * come within range again.
 */
using UnityEngine;

public class CoinFly : MonoBehaviour {

    public enum FlyType
    {
        FLY_GOLD = 0,           //飞金币
        FLY_STAR,               //飞星星
    };

    public FlyType m_FlyType = FlyType.FLY_GOLD;

	private float m_Speed = 0;
    private float m_AddSpeed = 30.0f;
    private float m_fRange = 6.0f;
    private bool m_bIsFly = false;
    private GameObject m_MasterObj = null;
    private Master m_Master = null;
    private MasterCollision m_MasterColl = null;

    void FindMaster()
    {
        if (null == m_MasterObj)
        {
            m_MasterObj = GameObject.FindGameObjectWithTag("Master");
            if (m_MasterObj != null)
            {
                m_MasterColl = m_MasterObj.GetComponent<MasterCollision>();
            }
            m_Master = Master.Instance();
        }
    }

    /// <summary>
    /// The lookups are retried each frame until all three references exist. Flight is latched once
    /// triggered, so leaving the range afterwards does not stop it.
    /// </summary>
    void CheckIsFly()
    {
        if (m_MasterObj == null || m_Master == null || m_MasterColl == null)
        {
            FindMaster();
            return;
        }

        if (false == m_Master.HasMagnetBuff || true == m_bIsFly )
            return;

        if ( Vector3.Magnitude(this.transform.position - m_MasterObj.transform.position) < m_fRange)
        {
            m_bIsFly = true;
        }
    }

    void flyCoin()
    {
        if (m_MasterObj == null || m_MasterColl == null)
            return;
        // sqrMagnitude below 1 means closer than one unit.
        if ((this.transform.position - m_MasterObj.transform.position).sqrMagnitude < 1)
        {
        	if(this.m_FlyType == FlyType.FLY_GOLD)
                m_MasterColl.OnXiCoin(gameObject);
			else
				m_MasterColl.OnTriggerStar(gameObject);
        }
        else
        {
            // Speed grows by 30 per second, and the lerp factor m_Speed*dt grows with it. For
            // example, after 15 frames at 30 fps the speed is 15, so each frame covers half the
            // remaining distance.
            m_Speed += m_AddSpeed * Time.smoothDeltaTime;
            this.transform.position = Vector3.Lerp(this.transform.position, m_MasterObj.transform.position, m_Speed * Time.smoothDeltaTime);
        }
    }

    void reset()
    {
        m_Speed = 0;
        m_bIsFly = false;
    }

    void Awake()
    {
        FindMaster();
    }

	void OnDisable() {
		reset();
	}
	
	// Update is called once per frame
	void Update () {

        CheckIsFly();

        if (true == m_bIsFly)
        {
            flyCoin();
        }
    }
}
