/*
 * A minion that runs forward in up to three speed stages and destroys itself when its lifetime
 * runs out. It moves to the second stage after m_fristTime seconds and jumps to the third on
 * touching the player; RoadBoss sets the values through SetAttributes after placing it.
 */
using UnityEngine;

/// <summary>
/// @class RoadBossSendMonster
/// @brief BOSS召唤小怪
/// </summary>
public class RoadBossSendMonster : MonoBehaviour 
{
    private enum RunLevel
    {
        RUN_LEVEL_1 = 0,
        RUN_LEVEL_2,
        RUN_LEVEL_3,
    }

    private float       m_passTime;                            //经过的时间
    private float       m_time = 5;                         //消失时间
    private float       m_fristTime = 2;
    private float       m_fristSpeed = 10;                  //第一段速度
    private float       m_secondSpeed = 20;                 //第二段速度
    private float       m_thirdSpeed = 30;                  //第三段速度
    private RunLevel    m_runLevel;

    public void SetAttributes(float fristSpeed, float secondSpeed, float thirdSpeed, float liveTime, float fristTime)
    {
        m_fristSpeed = fristSpeed;
        // The second and third speeds are offsets added to the first: SetAttributes(10, 20, 30, …)
        // gives 10, 30 and 40. Without this call the field values 10, 20 and 30 apply as they
        // stand.
        m_secondSpeed = secondSpeed + fristSpeed;
        m_thirdSpeed = thirdSpeed + fristSpeed;
        m_time = liveTime;
        m_fristTime = fristTime;
    }

    /// <summary>
    /// @brief 碰撞器感知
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
            // Touching the player switches to the third stage from either earlier stage and
            // disables the collider so this happens once.
            m_runLevel = RunLevel.RUN_LEVEL_3;
        }
    }

    /// <summary>
    /// @brief 移动操作
    /// </summary>
    /// <param name="speed"></param>
    void Move(float speed)
    {
        this.transform.Translate(this.transform.forward * speed, Space.World);
    }

    /// <summary>
    /// @brief 开始函数
    /// </summary>
	void Start ()
    {
        m_runLevel = RunLevel.RUN_LEVEL_1;
	}

    /// <summary>
    /// @brief 定时器及状态机
    /// </summary>
	void Update () 
    {
        m_passTime += Time.deltaTime;
        if (m_passTime >= m_time)
        {
            gameObject.SetActive(false);
            // Destroy takes effect after the frame, so the switch below still moves the object on
            // its last frame.
            Destroy(gameObject);
        }
        switch (m_runLevel)
        {
            case RunLevel.RUN_LEVEL_1:
                Move(m_fristSpeed * Time.deltaTime);
                // The check follows the move, so the second speed applies from the next frame.
                if (m_passTime >= m_fristTime)
                {
                    m_runLevel = RunLevel.RUN_LEVEL_2;
                }
                break;
            case RunLevel.RUN_LEVEL_2:
                Move(m_secondSpeed * Time.deltaTime);
                break;
            case RunLevel.RUN_LEVEL_3:
                Move(m_thirdSpeed * Time.deltaTime);
                break;
            default:
                break;
        }
	}
}
