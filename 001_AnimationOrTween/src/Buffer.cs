/*
 * Abstract base for timed effect components: InitBuffer sets the duration through SetTime and
 * finds the shared effect scripts once, subclasses count m_passTime up to GetTime() in Update, and
 * ForceStop or ResetPassTime steer that countdown.
 */
using UnityEngine;

abstract public class Buffer : MonoBehaviour
{
	// pubic data
	static protected MasterEffect s_effectMaster;
	static protected CameraEffect s_effectCamera;
	
	static protected CameraController m_camera;
	
	public abstract BufferType GetBufferType();

	public abstract bool ISDebuff();
	public abstract bool ISForever();

	// protected data
	protected bool m_IsDone;
	protected float m_passTime;
	/// <summary>
	/// Duration in seconds, compared against accumulated Time.deltaTime; stays 2 until SetTime
	/// runs.
	/// </summary>
	protected SafeFloat m_Duration = new SafeFloat(2.0f);
	
	
	public class BufferInitData
	{
		public float m_time;

		public BufferInitData(float time)
		{
			m_time = time;
		}
	};
	
	// could be overwrite 
	public virtual void ForceStop()
	{
		m_IsDone = true;
	}
	public virtual void InitBuffer(BufferInitData data)
	{
		SetTime(data.m_time);
		if(s_effectMaster == null)
		{
			s_effectMaster = gameObject.GetComponentInChildren<MasterEffect>();
			if(s_effectMaster == null)
				throw new System.ArgumentException("Can't get 'MasterEffect' script in Buffer!");
		}
		if(s_effectCamera == null)
		{
			s_effectCamera = gameObject.GetComponentInChildren<CameraEffect>();
			if(s_effectCamera == null)
			{
				// Falls back to the CameraRoot object when this object's children have no
				// CameraEffect.
				GameObject cameraRoot = GameObject.Find("CameraRoot");
				if(cameraRoot != null)
				{
					s_effectCamera = cameraRoot.GetComponentInChildren<CameraEffect>();
				}
			}
			if(s_effectCamera == null)				
				throw new System.ArgumentException("Can't get 'CameraEffect' script in Buffer!");
		}
	}

	public float GetTime()
	{
        return m_Duration.Value;
	}

	public void SetTime(float fTime)
	{
		// The star bonus percent lengthens shield, double gold, magnet and airplane durations,
		// e.g. 10 s with iAddTime 20 becomes 12 s.
		if (GetBufferType() == BufferType.BUF_SHIELD
			|| GetBufferType() == BufferType.BUF_DOUBLEGOLD
			|| GetBufferType() == BufferType.BUF_MAGNET
			|| GetBufferType() == BufferType.BUF_AIRPLANE
			)
		{
			StarData starData = Master.Instance().RoleCurStarData();
			if (starData != null)
			{
                fTime = (1f + starData.iAddTime * 1f / 100f) * fTime;
			}
		}
		// The skill bonus applies to the same types except airplane and compounds: 12 s with a 50
		// percent skill becomes 18 s.
		if (GetBufferType() == BufferType.BUF_SHIELD
			|| GetBufferType() == BufferType.BUF_DOUBLEGOLD
			|| GetBufferType() == BufferType.BUF_MAGNET)
		{
			if (Master.Instance().GetRoleSkill().CanUsingSkill(SkillType.SKILL_ADDTIME))
			{
				int iAddTime = Master.Instance().GetRoleSkill().GetSkillAddValue(SkillType.SKILL_ADDTIME);
				if (iAddTime != 0)
				{
					fTime = (1f + iAddTime * 1f / 100f) * fTime;
				}
			}
		}
        m_Duration.Value = fTime;
	}

	// MonoBehaviour
	public virtual void ResetPassTime()
	{
		m_passTime = 0;
		m_IsDone = false;
	}
	
	// protected function
	protected CameraController GetCameraController()
	{
		if (m_camera == null)
		{
			// Cached statically from the first buffer's own object; later buffers reuse it.
			m_camera = this.gameObject.GetComponent<CameraController>();
		}
		if (m_camera == null)
		{
			Debug.LogError("BufferController - Can't get 'CameraController' script!");
			return null;
		}
		return m_camera;
	}
}
