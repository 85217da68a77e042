/*
 * Spins the object about its up axis at m_angularSpeed degrees per second. Each new instance's
 * starting angle is offset 20 degrees from the previous one.
 */
using UnityEngine;

public class CommonRotation : MonoBehaviour {
    private static readonly float s_fAwakeRotateSpace = 20f;
    public float m_angularSpeed = 90.0f;

    private static float s_fAwakeRotate = 0f;

    // Use this for initialization
    void Start () {
        transform.Rotate(transform.up * s_fAwakeRotate); 
        s_fAwakeRotate += s_fAwakeRotateSpace;
        // Wraps the shared offset so it stays below 360.
        if(s_fAwakeRotate >= 360f)
        {
            s_fAwakeRotate -= 360f;
        }
    }

    // Update is called once per frame
    void Update () {
        transform.Rotate(transform.up * Time.deltaTime * m_angularSpeed);
	}
}
