/*
 * Trigger volume that reacts when a collider tagged "Master" carrying a CameraController enters
 * it. It calls the CameraController method that matches actionType and passes actionOnOff along.
 * For RollerCaster it also hands its own transforms to the returned component as path nodes.
 */
using UnityEngine;

public class CameraTrigger : MonoBehaviour
{
	public enum ActionType
	{
		Idle,
		Normal,
		Fly,
		RollerCaster,
		Appear,
		Boss1,
		GoUp,
		GoDown,
		TurnLeft,
		TurnRight,

		Max,
	}

	//字段
	public ActionType actionType;
	public bool actionOnOff;

	Transform[] m_PathNodes;

	void Awake()
	{
		// The result includes this object's own transform at index 0, so the roller's node 1 is
		// the first child transform found.
		m_PathNodes = gameObject.GetComponentsInChildren<Transform>();
	}

	
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag.Equals("Master"))
		{
			CameraController cameraController = other.gameObject.GetComponent<CameraController>();
			if (cameraController != null)
			{
				// Normal and Max have no case here, so triggers set to them do nothing.
				switch (actionType)
				{
					case ActionType.Idle:
						cameraController.Idle(actionOnOff);
						break;
					case ActionType.Fly:
						cameraController.Fly(actionOnOff);
						break;
					case ActionType.Boss1:
						cameraController.Boss1(actionOnOff);
						break;
					case ActionType.Appear:
						cameraController.Appear(actionOnOff);
						break;
					case ActionType.GoUp:
						cameraController.GoUp(actionOnOff);
						break;
					case ActionType.GoDown:
						cameraController.GoDown(actionOnOff);
						break;
					case ActionType.TurnLeft:
						cameraController.TurnLeft(actionOnOff);
						break;
					case ActionType.TurnRight:
						cameraController.TurnRight(actionOnOff);
						break;
					case ActionType.RollerCaster:
						{
							CameraRollerCaster roller = cameraController.RollerCaster(actionOnOff);
							if (roller != null)
							{
								// This is set right after the component is returned, before its
								// Start runs, which is where the path is first read.
								roller.PathNodes = m_PathNodes;
							}
						}
						break;
				}
			}
		}
	}
}
