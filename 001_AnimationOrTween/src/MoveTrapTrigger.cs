/*
 * One-shot trigger for a MoveTrap: the first entry by the player's tagged collider disables this
 * collider and calls Alive on the linked object's MoveTrap, logging an error if there is none.
 */
using UnityEngine;

/// <summary>
/// @class MoveTrapTrigger
/// @brief 移动陷阱的触发器
/// </summary>
public class MoveTrapTrigger : MonoBehaviour
{
    public GameObject m_MoveTrap;		  //该触发器的移动陷阱

    /// <summary>
    /// 碰撞进入事件，这里的函数名和碰撞组件产生的消息函数名相同，不可随意修改
    /// </summary>
    /// <param name="collisionInfo">被撞碰撞器的信息</param>
    private void OnTriggerEnter(Collider collisionInfo)
    {
        if (collisionInfo.tag.Equals(Master.Instance().MasterTag))
        {
            if (null != collider)
                collider.enabled = false;

            MoveTrap kMoveTrap = m_MoveTrap.GetComponent<MoveTrap>();
            if (null != kMoveTrap)
            {
                kMoveTrap.Alive();
            }
            else
            {
                Debug.LogError("-----触发移动陷阱时，找不到MoveTrap脚本");
            }	
        }
    }

    //移动到对象池之后，碰撞器可用
    private void OnEnable()
    {
        // Turning the collider back on when the object is enabled again lets a reused trigger fire
        // once more.
        if (null != collider)
            collider.enabled = true;
    }
}
