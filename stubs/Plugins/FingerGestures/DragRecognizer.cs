// Stand-in for the FingerGestures plug-in's drag recognizer and its gesture (sent as OnDrag(DragGesture)).
using UnityEngine;

public enum ContinuousGesturePhase
{
	None,
	Started,
	Updated,
	Ended,
}

public abstract class ContinuousGesture
{
	public ContinuousGesturePhase Phase { get; set; }
}

public class DragGesture : ContinuousGesture
{
	/// <summary>The move since the last update, in pixels.</summary>
	public Vector2 DeltaMove { get; set; }
}

/// <summary>
/// Follows the first finger (the left mouse button here). A drag starts when the finger moves
/// while down and ends when it lifts; each move and the end are sent to this object as
/// OnDrag(DragGesture). The gesture is one object for the whole drag: a frame without a move sets
/// its DeltaMove to zero.
/// </summary>
public class DragRecognizer : MonoBehaviour
{
	DragGesture m_Gesture;
	bool m_Down;
	Vector2 m_Position;

	void Update()
	{
		bool down = Input.GetMouseButton(0);
		Vector2 position = Input.mousePosition;
		Vector2 delta = m_Down ? position - m_Position : Vector2.zero;
		if (down && delta.magnitude > 0)
		{
			if (m_Gesture == null) m_Gesture = new DragGesture { Phase = ContinuousGesturePhase.Started };
			else m_Gesture.Phase = ContinuousGesturePhase.Updated;
			m_Gesture.DeltaMove = delta;
			SendMessage("OnDrag", m_Gesture, SendMessageOptions.DontRequireReceiver);
		}
		else if (m_Gesture != null && down)
		{
			m_Gesture.DeltaMove = Vector2.zero;
		}
		else if (m_Gesture != null)
		{
			m_Gesture.Phase = ContinuousGesturePhase.Ended;
			m_Gesture.DeltaMove = Vector2.zero;
			SendMessage("OnDrag", m_Gesture, SendMessageOptions.DontRequireReceiver);
			m_Gesture = null;
		}
		m_Down = down;
		m_Position = position;
	}
}
