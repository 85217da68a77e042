/*
 * Ground marks that act on the master. A speed mark adds an add-speed buffer and counts the tread;
 * a spring mark launches the master through its ActionController; the slow-down mark does nothing.
 * isEnter lets each mark fire once until the object is disabled, which clears the flag.
 */
using UnityEngine;

public class MapMark : MonoBehaviour
{
    public MapMarkType m_markType;
    public float m_time = 10.0f;
    public float m_upSpeed = 10.0f;
    public float m_moveSpeed = 10.0f;
    private bool isEnter = false;

    void OnTriggerEnter(Collider collisionInfo)
    {
        if (collisionInfo.gameObject.tag.Equals(Master.Instance().MasterTag))
        {
            // Blocks repeat triggers from the same mark while it stays enabled.
            if (isEnter)
            {
                return;
            }

            BufferController masterBuffer = collisionInfo.gameObject.GetComponent<BufferController>();
            if (masterBuffer == null)
            {
                Debug.LogError("GameObject have not BufferController");
                return;
            }

            switch (m_markType)
            {
                case MapMarkType.MAP_MARK_ADD_SPEED:
                    {
                        Buffer speedBuf = masterBuffer.AddBuffer(BufferType.BUF_ADD_SPEED);
                        if (speedBuf != null)
                        {
                            speedBuf.InitBuffer(new AddSpeedBuffer.AddSpeedInitData(m_time, m_moveSpeed));
                        }
                        // The counter rises even when AddBuffer returns null.
                        Master.Instance().CurTreadAddSpeed++;
                        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROLE_ADDSPEED);
                    }
                    break;
                case MapMarkType.MAP_MARK_DEL_SPEED:
                    break;
                case MapMarkType.MAP_MARK_SPRING:
                    {
                        ActionController actionController = collisionInfo.gameObject.GetComponent<ActionController>();
                        if (actionController != null)
                        {
                            // Arguments are passed in the order forward speed, then upward speed.
                            actionController.Spring(m_moveSpeed, m_upSpeed);
                        }
                        else
                        {
                            Debug.LogError("get ActionController fail");
                        }
                        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_TANHUANG);
                        Master.Instance().CurTreadSpring++;
                    }
                    break;
                default:
                    break;
            }

            // Set also for the empty slow-down and default cases. It is not set when the
            // BufferController is missing, so a later entry can try again.
            isEnter = true;
        }
    }

    void OnDisable()
    {
        isEnter = false;
    }

}
