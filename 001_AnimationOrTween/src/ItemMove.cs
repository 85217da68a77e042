/*
 * Rocks the object back and forth about its local forward axis, reversing direction each time it
 * tilts m_maxAngular degrees away from its starting up direction.
 */
using UnityEngine;

public class ItemMove : MonoBehaviour
{
    public float m_angularSpeed = 60.0f;        //角速度
    public float m_maxAngular = 30.0f;          //顶端时最大弧度
    private Vector3 m_initUp = Vector3.zero;    //初始方向

    // Use this for initialization
    void Start()
    {
        m_initUp = transform.up;
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(Vector3.forward, Time.deltaTime * m_angularSpeed, Space.Self);

        float angle = Vector3.Angle(m_initUp, transform.up);
        if (System.Math.Abs(angle) >= m_maxAngular)
        {
            m_angularSpeed = 0 - m_angularSpeed;
            // Applies the reversed step immediately so the object moves back inside the limit
            // instead of stopping past it.
            transform.Rotate(Vector3.forward, Time.deltaTime * m_angularSpeed, Space.Self);
        }
    }
}
