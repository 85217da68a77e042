/*
 * Added to move the character one lane right, then removes itself. Awake increments the
 * ActionController's Channel, reads that lane's target X and fires the Right triggers unless the
 * character is jumping. Update then slides right at the channel speed and stops exactly on the
 * target. Reaching the right wall lane, or touching a Wall-tagged trigger, turns the move into a
 * bounce: Channel is decremented back and the character returns left.
 */
using UnityEngine;

public class Right : MonoBehaviour
{
    private bool m_bIsDone = false;
    private bool m_bIsBack = false;

    private ActionController m_action = null;

    private float m_fStopX = 0f;
    private float m_fSpeed = 2f;

    void Awake()
    {
        m_action = this.gameObject.GetComponent<ActionController>();
        m_fSpeed = Master.Instance().GetUniqueAttribute().fChannelSpeed;

        // Channel changes before GetChannelStopX, so the target X belongs to the new lane.
        m_action.Channel++;
        m_fStopX = m_action.GetChannelStopX();

        // 跳跃的时候，不播放左右移动的动画
        if (m_action.IsJumping() == false)
        {
            m_action.GetAvatarAnimator().SetTrigger("Right");

            Animator animator = m_action.GetKartAnimator();
            if (animator != null)
            {
                animator.SetTrigger("Right");
            }

            if (m_action.IsRiding())
            {
                Animator horseAnimator = m_action.GetHorseAnimator();
                if (horseAnimator != null)
                {
                    horseAnimator.SetTrigger("Right");
                }
            }
        }
    }

    void Update()
    {
        if (m_bIsDone)
        {
            Object.Destroy(this);
        }
        else
        {
            float fDeltaTime = Time.timeScale == 0f ? 0f : Time.smoothDeltaTime;
            float fSpeed = m_fSpeed * fDeltaTime;

            if (m_bIsBack == false)
            {
                // This step would overshoot. In the wall lane the full step is still taken and the
                // move reverses. Otherwise the step shrinks to the remaining gap, for example 0.03
                // instead of 0.04.
                if (this.transform.localPosition.x + fSpeed > m_fStopX)
                {
                    if (m_action.Channel == RoadChannel.RightWall)
                    {
                        this.transform.Translate(Vector3.right * fSpeed, Space.Self);

                        m_bIsBack = true;
                        m_action.Channel--;
                        m_fStopX = m_action.GetChannelStopX();
                    }
                    else
                    {
                        fSpeed = m_fStopX - this.transform.localPosition.x;
                        // Destruction happens on the next frame, after this final step.
                        m_bIsDone = true;

                        this.transform.Translate(Vector3.right * fSpeed, Space.Self);
                    }
                }
                else
                {
                    this.transform.Translate(Vector3.right * fSpeed, Space.Self);
                }
            }
            else
            {
                // Returning left, the last step is clamped so the character stops exactly on the
                // previous lane's X.
                if (this.transform.localPosition.x - fSpeed < m_fStopX)
                {
                    fSpeed = this.transform.localPosition.x - m_fStopX;
                    m_bIsDone = true;

                    this.transform.Translate(Vector3.left * fSpeed, Space.Self);
                }
                else
                {
                    this.transform.Translate(Vector3.left * fSpeed, Space.Self);
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only the first wall contact causes a bounce; once returning, further contacts are
        // ignored.
        if (m_bIsBack == false)
        {
            if (other.gameObject.tag.Equals("Wall"))
            {
                m_bIsBack = true;
                m_action.Channel--;
                m_fStopX = m_action.GetChannelStopX();
            }
        }
    }
}
