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

public class FingerMotionDetector : MonoBehaviour
{
	// Nothing raises it yet: there is no touch input here.
#pragma warning disable 0067
	public event FingerMotionEventHandler OnFingerMove;
#pragma warning restore 0067
}
