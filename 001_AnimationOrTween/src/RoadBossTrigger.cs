/*
 * One-shot trigger that starts a boss fight when the player's tagged collider enters: it activates
 * the linked boss, switches the player's CameraController into boss mode and hands that camera and
 * the player's ActionController to the RoadBoss.
 */
using UnityEngine;

/// <summary>
/// @class RoadBossTrigger
/// @brief BOSS触发器
/// </summary>
public class RoadBossTrigger : MonoBehaviour 
{
    public GameObject m_boss;                        //触发器对应的Boss

    /// <summary>
    /// @brief 碰撞触发器
    /// @param collisionInfo 
    /// </summary>
    void OnTriggerEnter(Collider collisionInfo)
    {
        if (collisionInfo.tag.Equals(Master.Instance().MasterTag))
        {
            if (null != collider)
            {
                collider.enabled = false;
            }

            // Activation comes first, so the boss's OnEnable runs before any controller is set; an
            // early return below leaves the boss active without them.
            if (m_boss != null && !m_boss.activeSelf)
            {
                m_boss.SetActive(true);
            }

            if (m_boss == null)
            {
                Debug.LogError("m_boss is null");
                return;
            }

            RoadBoss boss = m_boss.GetComponent<RoadBoss>();
            if (boss == null)
            {
                Debug.LogError("RoadBoss is  null");
                return;
            }

            // Both controllers are read from the object that entered, so the player object must
            // carry CameraController and ActionController.
            CameraController camera = collisionInfo.gameObject.GetComponent<CameraController>();
            if (camera == null)
            {
                Debug.LogError("get cameraController is fail");
                return;
            }

            camera.Boss1(true);
            boss.SetCameraController(camera);

            ActionController master = collisionInfo.gameObject.GetComponent<ActionController>();
            if (master == null)
            {
                Debug.LogError("can not find ActionController in collisionInfo");
                return;
            }
            boss.SetActionController(master);
            AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROLE_BOSS_COMMON);
        }
    }

    /// <summary>
    /// @brief 还原碰撞器
    /// </summary>
    void OnEnable()
    {
        // Enabling the trigger again clears IsKillBoss and restores the collider, so a reused
        // trigger can start a fresh fight.
        if (Master.Instance().IsKillBoss)
        {
            Master.Instance().IsKillBoss = false;
        }

        if (null != collider)
        {
            collider.enabled = true;
        }
    }
}
