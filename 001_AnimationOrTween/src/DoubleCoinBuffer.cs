/*
 * A timed buffer that sets Master.HasDoubleGoldBuff and runs the double-coin effect while it
 * lives, and clears both in OnDestroy. Update counts up to GetTime() and destroys the component
 * one frame after reaching it. An init time of -1 makes it permanent.
 */
using UnityEngine;

public class DoubleCoinBuffer : Buffer
{
    bool m_bForever = false;

    private Master m_Master;

    void Awake()
    {
        m_Master = Master.Instance();

        m_IsDone = false;
        m_passTime = 0.0f;
    }

    void Start()
    {
        // set master flag.
        Master.Instance().HasDoubleGoldBuff = true;

        Buffer.s_effectMaster.StartEffect_BufferDoubleCoin();
    }

	// Update is called once per frame
	void Update ()
	{
		// A permanent buffer returns here before the done check, so this method acts on neither
		// its timer nor the flag that ForceStop sets.
		if(m_bForever)
		{
			return;	
		}
		
		if(m_IsDone)
		{
			Destroy(this);
			return;
		}

		m_passTime += Time.deltaTime;

		if(m_passTime >= GetTime())
		{
			m_IsDone = true;
			m_passTime = 0.0f;	
		}
	}

    public override BufferType GetBufferType()
    {
        return BufferType.BUF_DOUBLEGOLD;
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
        return m_bForever;
    }

    /// <summary>
    /// Restarts the countdown and sets the flag again. BufferController calls this when the buffer
    /// is added while it is already present.
    /// </summary>
    public void ResetPassTime()
    {
        m_passTime = 0.0f;
        m_IsDone = false;

        // set master flag.
        Master.Instance().HasDoubleGoldBuff = true;
    }

    public override void InitBuffer(BufferInitData data)
    {
        base.InitBuffer(data);

        // The cast truncates toward zero, so any time from just above -2 up to -1 counts as
        // permanent. For example, -1.5f becomes -1.
        if((int)data.m_time == -1)
        {
            m_bForever = true;
        }
    }

    void OnDestroy()
    {
        m_passTime = 0.0f;
        m_IsDone = false;

        // set master flag.
        if(m_Master != null)
        {
            m_Master.HasDoubleGoldBuff = false;
        }

        Buffer.s_effectMaster.StopEffect_BufferDoubleCoin();
    }
}
