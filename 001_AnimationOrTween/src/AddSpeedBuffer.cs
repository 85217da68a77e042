/*
 * Timed speed boost: InitBuffer adds a bonus to Master's current speed, Start and OnDestroy toggle
 * the camera and master speed-up effects, and Update removes the bonus and destroys the component
 * after GetTime() elapses.
 */
using UnityEngine;

public class AddSpeedBuffer : Buffer {

    private float m_addSpeed = 2f;

    public AddSpeedBuffer()
	{
	}

    public class AddSpeedInitData : BufferInitData
	{
        public float m_addSpeed;

        public AddSpeedInitData(float time, float speed)
            : base(time)
		{
            m_addSpeed = speed;
		}
	};

	// Abstract
    public override BufferType GetBufferType()
	{
        return BufferType.BUF_ADD_SPEED;
	}
	public override bool ISDebuff()
	{
		return false;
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
        AddSpeedInitData addSpeedData = data as AddSpeedInitData;
        // On a wrong init type it returns before base.InitBuffer, so the duration and shared
        // effects stay unset and no speed is added.
        if (addSpeedData == null)
		{
			Debug.LogError("conver to AddSpeedInitData fail");
			return;
		}
		base.InitBuffer(data);

        m_addSpeed = addSpeedData.m_addSpeed;
        Master.Instance().CurSpeed += m_addSpeed;
	}

    public override void ResetPassTime()
    {
        base.ResetPassTime();
        Master.Instance().CurSpeed -= m_addSpeed;
    }

	// MonoBehaviour
	void Awake()
	{
		m_passTime = 0;
		m_IsDone = false;
	}
	void Start()
	{
        // Uses statics filled by Buffer.InitBuffer, so InitBuffer must run before this component's
        // first Start.
        AddSpeedBuffer.s_effectCamera.StartEffect_SpeedUp();
		AddSpeedBuffer.s_effectMaster.StartEffect_BufferSpeedUp();
	}

	void OnDestroy()
	{
        AddSpeedBuffer.s_effectCamera.StopEffect_SpeedUp();
		AddSpeedBuffer.s_effectMaster.StopEffect_BufferSpeedUp();
	}
	void Update()
	{
		if (m_IsDone)
		{
            // Clamped removal: with CurSpeed 1.5 and a bonus of 2, speed becomes 0 rather than
            // -0.5.
            if (Master.Instance().CurSpeed >= m_addSpeed)
            {
                Master.Instance().CurSpeed -= m_addSpeed;
            }
            else
            {
                Master.Instance().CurSpeed = 0f;
            }
			Destroy(this);
            return;
		}

		m_passTime += Time.deltaTime;
		if (m_passTime >= GetTime())
		{
			m_IsDone = true;
			m_passTime = 0;
		}

	}
}
