/*
 * Drives a camera object through a roller-ride move and then keeps it following the master. In
 * Awake it detaches from its parent, which is kept as the master node, and sets the child
 * Animator's "Idle" flag. Start tweens the object in world space onto path node 1. When that tween
 * completes, OnStarted switches on per-frame following: each frame, Update applies the master's
 * movement, measured in node 1's local space, to the camera. End reparents the camera to the
 * master and tweens its local pose back to zero. It then destroys the component, and OnDestroy
 * clears "Idle" and restores the parent.
 */
using UnityEngine;

/// <summary>
/// 摄像机控制脚本
/// </summary>
public class CameraRollerCaster : MonoBehaviour 
{
	Animator m_animator;
	Transform m_MasterNode;
	Transform[] m_PathNodes;
	/// <summary>
	/// Stays true from the moment node 1 is reached until End is called, and only while it is true
	/// does Update move the camera.
	/// </summary>
	bool m_bIsMiddle = false;

	Vector3 m_LastTarget = Vector3.zero;
	Vector3 m_Move = Vector3.zero;

	public Transform[] PathNodes { set { m_PathNodes = value; } }

	public void End()
	{
		m_bIsMiddle = false;

		iTween.StopByName(gameObject, "RollerStartMove");
		iTween.StopByName(gameObject, "RollerStartRotate");

		transform.parent = m_MasterNode;

		iTween.MoveTo(gameObject, iTween.Hash("name", "RollerEndMove", "position", Vector3.zero, "time", 0.5f, "islocal", true, "easeType", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "OnEnded"));
		iTween.RotateTo(gameObject, iTween.Hash("name", "RollerEndRotate", "rotation", Vector3.zero, "time", 0.5f, "islocal", true, "easeType", iTween.EaseType.linear));
	}

	void OnStarted()
	{
		//移动结束就取消掉
		iTween.Stop(gameObject);
		
		m_bIsMiddle = true;
		// Records the master's starting offset so that the first Update moves the camera only by
		// what changed after arrival.
		m_LastTarget = m_PathNodes[1].InverseTransformPoint(m_MasterNode.transform.position);
	}

	void OnEnded()
	{
		Destroy(this);
	}

	void Awake()
	{
		m_animator = gameObject.GetComponentInChildren<Animator>();
		m_animator.SetBool("Idle", true);

		m_MasterNode = transform.parent;
		// Detaching lets the world-space tween place the camera freely; the saved parent is what
		// End and OnDestroy attach it back to.
		transform.parent = null;
	}

	void Start () 
	{
		// At least two nodes are needed because index 1 is the target; with fewer, no tween runs,
		// OnStarted never fires and Update never follows.
		if (m_PathNodes != null && m_PathNodes.Length > 1)
		{
			iTween.MoveTo(gameObject, iTween.Hash("name", "RollerStartMove", "position", m_PathNodes[1], "time", 0.5f, "islocal", false, "easeType", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "OnStarted"));
			iTween.RotateTo(gameObject, iTween.Hash("name", "RollerStartRotate", "rotation", m_PathNodes[1], "time", 0.5f, "islocal", false, "easeType", iTween.EaseType.linear));
		}


    AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROLE_ROLLERCAR); 
	}
	
	void OnDestroy()
	{
		iTween.Stop(gameObject);

		m_animator.SetBool("Idle", false);
		transform.parent = m_MasterNode;
	}


	void Update () 
	{
		if (m_bIsMiddle)
		{
			if (m_PathNodes[1] == null)
			{
				Debug.LogError("RollerCaster's middle node is destroyed!");
				return;
			}

			if (m_MasterNode == null)
			{
				Debug.LogError("RollerCaster can not find master node!");
				return;
			}

			// Worked case: if the master was at (1,0,1) and is now at (1,0,2) in node 1's space,
			// the camera translates by (0,0,1) along its own axes.
			Vector3 CurrentTarget = m_PathNodes[1].InverseTransformPoint(m_MasterNode.transform.position);
			m_Move = CurrentTarget - m_LastTarget;
			transform.Translate(m_Move, Space.Self);
			m_LastTarget = CurrentTarget;
		}
	}
}
