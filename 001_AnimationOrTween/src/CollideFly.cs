/*
 * Knocked-away debris: from Start it tumbles about a random axis and drifts in a random upward
 * direction biased toward a given forward vector, then destroys itself after 2 seconds.
 */
using UnityEngine;

public class CollideFly : MonoBehaviour
{
    private float m_passTime = 0.0f;
    private Vector3 m_RotateAxis = Vector3.zero;
    private Vector3 m_TranslateDir = Vector3.zero;
    private Vector3 m_forward = Vector3.zero;
    private float m_fRotateSpeed = 8.0f;
    private float m_fTranslateSpeed = 1.0f;


    /// <summary>
    /// Must be called before Start runs, since Start reads m_forward to bias the direction.
    /// </summary>
    public void SetForward(Vector3 forward)
    {
        m_forward = forward;
    }

    // Use this for initialization
    void Start()
    {
        m_RotateAxis.x = Random.Range(-1.0f, 1.0f);
        m_RotateAxis.y = Random.Range(-1.0f, 1.0f);
        m_RotateAxis.z = Random.Range(-1.0f, 1.0f);
        m_RotateAxis.Normalize();

        m_TranslateDir.x = Random.Range(-2.0f, 2.0f);
        m_TranslateDir.y = Random.Range(1.0f, 2.0f);
        m_TranslateDir.z = Random.Range(-2.0f, 2.0f);
        // Forward is weighted by 10 against random parts of at most 2, so the drift stays mostly
        // along forward. With a zero forward vector the direction is purely random, with y kept
        // positive.
        m_TranslateDir = m_TranslateDir + m_forward*10;
        m_TranslateDir.Normalize();
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.Rotate(m_RotateAxis, m_fRotateSpeed, Space.Self);
        // Both steps are fixed amounts per frame (8 degrees, 1 unit), not per second.
        this.transform.Translate(m_TranslateDir * m_fTranslateSpeed, Space.World);

        m_passTime += Time.deltaTime;
        if (m_passTime >= 2.0f)
        {
            Destroy(this.gameObject);
        }



    }
}
