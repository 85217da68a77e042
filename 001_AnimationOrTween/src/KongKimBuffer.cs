/*
 * A timed buffer whose setup passes a speed, time and name to ActionController.Ride. Each newly
 * created component adds one to the temporary quality's iRideTimes. Update counts up to GetTime()
 * and destroys the component on the frame after that time is reached or after ForceStop.
 */
using UnityEngine;

public class KongKimBuffer : Buffer
{
    public override BufferType GetBufferType()
    {
        return BufferType.BUF_ABNORMAL;
    }

    ActionController m_controller;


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

    /// <summary>
    /// This is the init data type for this buffer, and InitBuffer accepts only this type.
    /// </summary>
    public class KongKimBufferInitData : BufferInitData
    {
        public KongKimBufferInitData(float time, float speed, string name) : base(time)
        {
            m_name = name;
            m_Speed = speed;
        }

        public string m_name;
        public float m_Speed;
    }

    public override void InitBuffer(BufferInitData data)
    {
        // Any other BufferInitData type is logged and ignored, and base.InitBuffer is not called.
        KongKimBufferInitData realDate = data as KongKimBufferInitData;

        if(realDate == null)
        {
            Debug.LogError("conver to KongKimBufferInitData fail");
            return;
        }

        base.InitBuffer(data);

        ActionController controller = gameObject.GetComponent<ActionController>();

        if(controller != null)
        {
            controller.Ride(realDate.m_Speed, realDate.m_time, realDate.m_name);
        }
        else
        {
            Debug.LogError("add buffer, get ActionController fail");
        }
    }

    void Awake()
    {
        m_passTime = 0.0f;
        m_IsDone = false;
        // This runs only when the component is created. Restarting an existing buffer through
        // AddBuffer does not add to the count again.
        ++Master.Instance().GetTemporaryQuality().iRideTimes;
    }

	void Update ()
    {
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
}
