/*
 * A timed buffer that runs the player speed-up effect and the camera speed-up effect from Start
 * until OnDestroy. It removes itself on the frame after its time reaches GetTime() or after
 * ForceStop.
 */
using UnityEngine;

public class SkillSpurtBuffer : Buffer
{
	public override BufferType GetBufferType ()
	{
		return BufferType.BUF_SKILL_SPURT;
	}

	public override bool ISDebuff ()
	{
		return false;
	}
    
	public override bool ISForever ()
	{
		return false;
	}

    public override void ForceStop()
    {
        m_IsDone = true;
    }
    
    void Awake()
    {
        m_passTime = 0.0f;
        m_IsDone = false;
    }
    
    void Start()
    {
        // Both static effect references must be set. If either is missing, neither effect starts
        // and both error messages are logged.
        if (null != Buffer.s_effectMaster && null != Buffer.s_effectCamera)
        {
            Buffer.s_effectMaster.StartEffect_BufferSpeedUp();
            Buffer.s_effectCamera.StartEffect_SpeedUp();
        }
        else
        {
            Debug.LogError("Can't get 'MasterEffect' script in Buffer!");
            Debug.LogError("Can't get 'CameraEffect' script in Buffer!");
        }
    }

    void Update()
    {
        if (m_IsDone) 
        {
            Destroy(this);
            
            return;
        }

        m_passTime += Time.deltaTime;

        if (m_passTime >= GetTime())
        {
            m_IsDone = true;
            m_passTime = 0.0f;	
        }
    }
    
    /// <summary>
    /// Each stop is checked on its own, so any effect reference that exists gets its stop call even
    /// if Start started nothing.
    /// </summary>
    void OnDestroy()
    {
        if (null != Buffer.s_effectMaster)
        {
            Buffer.s_effectMaster.StopEffect_BufferSpeedUp();
        }
        if (null != Buffer.s_effectCamera)
        {
            Buffer.s_effectCamera.StopEffect_SpeedUp();
        }
    }
}
