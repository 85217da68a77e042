/*
 * Holds the character in a roll for a fixed time. Awake sets the Roll animator bools and shrinks
 * the BoxCollider. Update counts elapsed time and destroys the component at the limit. OnDestroy
 * clears the bools and restores the collider.
 */
using UnityEngine;

public class Roll : MonoBehaviour
{
    private bool m_bIsDone = false;

    private ActionController m_action = null;

    private float m_fTotalTime = 0f;
    private float m_fRollTime = 0f;

    private BoxCollider m_collider = null;

    public float TotalRollTime
    {
        get { return m_fTotalTime; }

        // Setting the duration also resets the elapsed time, so assigning it during a roll extends
        // the roll from that moment.
        set
        {
            m_fTotalTime = value;
            m_fRollTime = 0f;
        }
    }

    void Awake()
    {
        m_action = this.gameObject.GetComponent<ActionController>();
        m_fTotalTime = Master.Instance().GetUniqueAttribute().fRollTime;

        m_action.GetAvatarAnimator().SetBool("Roll", true);

        Animator animator = m_action.GetKartAnimator();
        if (animator != null)
        {
            animator.SetBool("Roll", true);
        }

        m_collider = this.gameObject.GetComponent<BoxCollider>();
        if (m_collider != null)
        {
            // Height drops from 1 to 0.6 and the center moves down, keeping the bottom at 0.
            // OnDestroy writes back fixed values rather than the earlier ones.
            m_collider.center = new Vector3(0f, 0.3f, 0f);
            m_collider.size = new Vector3(0.5f, 0.6f, 0.8f);
        }
    }

    void OnDestroy()
    {
        m_action.GetAvatarAnimator().SetBool("Roll", false);

        Animator animator = m_action.GetKartAnimator();
        if (animator != null)
        {
            animator.SetBool("Roll", false);
        }

        if (m_collider != null)
        {
            m_collider.center = new Vector3(0f, 0.5f, 0f);
            m_collider.size = new Vector3(0.5f, 1f, 0.8f);
        }
    }

    void Update()
    {
        if (m_bIsDone == false)
        {
            m_fRollTime += Time.timeScale == 0f ? 0f : Time.smoothDeltaTime;
            if (m_fRollTime >= m_fTotalTime)
            {
                m_bIsDone = true;
                Object.Destroy(this);
            }
        }
    }
}
