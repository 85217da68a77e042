// Stand-in for the spline plug-in's SplineNode: a control point of a Spline, placed by its transform.
using UnityEngine;

public class SplineNode : MonoBehaviour
{
	/// <summary>0 gives full Catmull-Rom tangents at this node, 1 none (a corner).</summary>
	public float Tension;
	/// <summary>A free value carried with the node.</summary>
	public float CustomValue;
}
