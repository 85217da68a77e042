/*
 * A timed buffer that keeps Master.HasMagnetBuff and the magnet effect on while it lives. It keeps
 * its own m_fPassTime counter, which Update advances toward GetTime() and ResetPassTime clears.
 * OnDestroy turns the flag and the effect off.
 */
using UnityEngine;

public class MagnetBuffer : Buffer
{
    /// <summary>
    /// This counter is separate from the base class's m_passTime, which this class never uses.
    /// </summary>
    private float m_fPassTime = 0.0f;
    private Master m_Master = null;

    public override BufferType GetBufferType()
    {
        return BufferType.BUF_MAGNET;
    }

    public override bool ISDebuff()
    {
        return false;
    }
    
    public override void ForceStop()
    {
        m_IsDone = true;
    }

    public override bool ISForever()
    {
        return false;
    }

    /// <summary>
    /// This needs Awake to have set m_Master first. It also raises the flag again, since it may be
    /// called after the flag was cleared.
    /// </summary>
    public void ResetPassTime()
    {
        m_fPassTime = 0.0f;
        m_Master.HasMagnetBuff = true;
        m_IsDone = false;
    }

    void Awake()
    {
        m_Master = Master.Instance();
        // set signal master.
        m_Master.HasMagnetBuff = true;

        m_IsDone = false;
    }

    void Start()
    {
        Buffer.s_effectMaster.StartEffect_BufferMagnet();
    }

	void Update ()
    {
        if(m_IsDone)
        {
            Destroy(this);
            return;
        }
        
        m_fPassTime += Time.deltaTime;
        
        if(m_fPassTime >= GetTime())
        {
            m_IsDone = true;
            m_fPassTime = 0.0f;	
        }
	}


    void OnDestroy()
    {
        // signal master.
        if (m_Master != null)
        {
            m_Master.HasMagnetBuff = false;
        }

        Buffer.s_effectMaster.StopEffect_BufferMagnet();
    }
}
