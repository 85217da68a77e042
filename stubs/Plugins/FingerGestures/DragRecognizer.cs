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

public class DragRecognizer : MonoBehaviour
{
}
