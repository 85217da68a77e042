/*
 * Moves the object to a target point over a given time, starting from rest with constant
 * acceleration in x and y. It shrinks along the way and destroys itself on arrival.
 */
using UnityEngine;

public class CommonMove : MonoBehaviour
{
    Vector3 m_end = Vector3.zero;
    float m_moveTime = 2.0f;

    float m_speedX = 0.0f;
    float m_speedY = 0.0f;
    float m_passTime = 0.0f;
    float m_gX = 0.0f;
    float m_gY = 0.0f;
    float m_speedBeforeX = 0.0f;
    float m_speedBeforeY = 0.0f;


    /// <summary>
    /// Solves end = start + g*t²/2 with zero starting speed. For example, a 4-unit x gap over 2
    /// seconds gives gX = 2*4/4 = 2. The current position is taken as the start, so call this
    /// before the first Update.
    /// </summary>
    public void Init(Vector3 end, float moveTime)
    {
        m_end = end;
        m_moveTime = moveTime;
        m_gX = 2 * (m_end.x - transform.position.x) / (m_moveTime * m_moveTime);
        m_gY = 2 * (m_end.y - transform.position.y) / (m_moveTime * m_moveTime);
    }


    // Use this for initialization
    void Start()
    {

    }

    void ArriveEnd()
    {
        Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.position == m_end)
        {
            ArriveEnd();
            return;
        }

        m_passTime += Time.deltaTime;
        // Snaps to the end just before time runs out. On the next frame the exact-position check
        // matches and the object is destroyed.
        if (m_passTime >= m_moveTime - 0.05)
        {
            transform.position = m_end;
            return;
        }

        Vector3 nPosition = transform.position;
        nPosition.x += m_speedBeforeX * Time.deltaTime + m_gX * (Time.deltaTime * Time.deltaTime) / 2;
        nPosition.y += m_speedBeforeY * Time.deltaTime + m_gY * (Time.deltaTime * Time.deltaTime) / 2;
        transform.position = nPosition;

        m_speedBeforeX = m_speedBeforeX + m_gX * Time.deltaTime;
        m_speedBeforeY = m_speedBeforeY + m_gY * Time.deltaTime;

        // x and y scale fall linearly from 1.4 by one unit per second; after 1 second they are
        // 0.4.
        transform.localScale = new Vector3(1.4f - m_passTime, 1.4f - m_passTime, 1.0f);
    }
}
