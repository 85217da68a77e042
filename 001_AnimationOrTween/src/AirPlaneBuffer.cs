/*
 * Timed flight effect: InitBuffer hands speed, height, time and name to the object's
 * ActionController, Start and OnDestroy toggle camera flight and the master fly effect, and Update
 * destroys the component once GetTime() has elapsed.
 */
using UnityEngine;

public class AirPlaneBuffer : Buffer {

    public AirPlaneBuffer():
        base()
    {
    }

    public class AirPlaneInitData : BufferInitData
	{
        public float m_height;
        public string m_name;
        public float m_Speed;

        public AirPlaneInitData(float time, float speed, float height, string name)
            : base(time)
		{
            m_height = height;
            m_name = name;
            m_Speed = speed;
		}
	};

	// Abstract
    public override BufferType GetBufferType()
	{
        return BufferType.BUF_AIRPLANE;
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
        AirPlaneInitData airPlaneData = data as AirPlaneInitData;
        if (airPlaneData == null)
		{
			Debug.LogError("conver to KongKimBufferInitData fail");
			return;
		}
		base.InitBuffer(data);

        // Fly gets the time as passed in, while this component's own countdown uses GetTime(),
        // which SetTime may have lengthened by the star bonus.
        ActionController actionCtrl = gameObject.GetComponent<ActionController>();
        if (actionCtrl != null)
        {
            actionCtrl.Fly(airPlaneData.m_Speed, airPlaneData.m_height, airPlaneData.m_time, airPlaneData.m_name);
        }
        else
        {
            Debug.LogError("add buffer, get ActionController fail");
        }
	}

	// MonoBehaviour
	void Awake()
	{
		m_passTime = 0;
		m_IsDone = false;
	}
	void Start()
	{
		GetCameraController().Fly(true);
		AirPlaneBuffer.s_effectMaster.StartEffect_BufferFly();
	}

	void OnDestroy()
	{
		GetCameraController().Fly(false);
		AirPlaneBuffer.s_effectMaster.StopEffect_BufferFly();
	}
	void Update()
	{
		// Destroying the component triggers OnDestroy, which ends camera flight and the fly
		// effect.
		if (m_IsDone)
		{
			Destroy(this);
			return;
		}

		m_passTime += Time.deltaTime;
		// Reaching the duration only sets the flag; destruction follows on the next frame.
		if (m_passTime >= GetTime())
		{
			m_IsDone = true;
			m_passTime = 0;
		}

	}
}
