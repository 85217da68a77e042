// Stand-in for the FingerGestures plug-in's FingerMotionDetector: the component that reports one finger's motion.
using UnityEngine;

public enum FingerMotionPhase
{
	None,
	Started,
	Updated,
	Ended,
}

public class FingerMotionEvent
{
	public FingerMotionPhase Phase { get; set; }
	/// <summary>The finger's screen position in pixels.</summary>
	public Vector2 Position { get; set; }
}

public delegate void FingerMotionEventHandler(FingerMotionEvent eventData);

/// <summary>
/// Follows the first finger (the left mouse button here): Started the frame it goes down, Updated
/// each frame it moves while down, Ended the frame it lifts.
/// </summary>
public class FingerMotionDetector : MonoBehaviour
{
	public event FingerMotionEventHandler OnFingerMove;

	bool m_Down;
	Vector2 m_Position;

	void Update()
	{
		bool down = Input.GetMouseButton(0);
		Vector2 position = Input.mousePosition;
		bool moved = (position - m_Position).magnitude > 0;
		if (down && !m_Down) Raise(FingerMotionPhase.Started, position);
		else if (down && moved) Raise(FingerMotionPhase.Updated, position);
		else if (!down && m_Down) Raise(FingerMotionPhase.Ended, position);
		m_Down = down;
		m_Position = position;
	}

	void Raise(FingerMotionPhase phase, Vector2 position)
	{
		if (OnFingerMove != null) OnFingerMove(new FingerMotionEvent { Phase = phase, Position = position });
	}
}
