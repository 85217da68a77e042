/*
 * Draws a solid cyan sphere, radius 0.25, marking this target in the editor.
 */
using UnityEngine;

public class LookTarget : MonoBehaviour
{
    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(transform.position, 0.25f);
    }
}
