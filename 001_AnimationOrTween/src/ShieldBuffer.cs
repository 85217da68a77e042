/*
 * A timed buffer that runs the shield effect from Start until OnDestroy. Update destroys the
 * component after its time passes or after ForceStop.
 */
using UnityEngine;

public class ShieldBuffer : Buffer
{
    public override BufferType GetBufferType()
    {
        return BufferType.BUF_SHIELD;
    }

    public override bool ISDebuff()
    {
        return false;
    }

    public void ResetTime()
    {
        m_passTime = 0.0f;
        m_IsDone = false;
    }

    public override bool ISForever()
    {
        return false;
    }

    public override void ForceStop()
    {
        m_IsDone = true;
    }

    public override void InitBuffer(BufferInitData data)
    {
        base.InitBuffer(data);

        if ((int)data.m_time == -1)
        {
        }
    }

    void Awake()
    {
        m_passTime = 0.0f;
        m_IsDone = false;
    }
    void Start()
    {
        Buffer.s_effectMaster.StartEffect_BufferShiled();
    }

    void OnDestroy()
    {
        Buffer.s_effectMaster.StopEffect_BufferShiled();
    }

	void Update ()
    {
	    if(m_IsDone)
        {
            Destroy(this);
            return;
        }

        // The check runs before this frame's time is added. So the frame after the total first
        // reaches GetTime() marks the buffer done, and the frame after that destroys it, one frame
        // later than in the other buffers.
        if(m_passTime >= GetTime())
        {
            m_passTime = 0.0f;
            m_IsDone = true;
        }

        m_passTime += Time.deltaTime;
	}
}
