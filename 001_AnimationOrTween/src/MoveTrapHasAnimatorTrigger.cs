/*
 * One-shot trigger: when the player's tagged collider enters, it disables its own collider and
 * calls Alive on the MoveTrapHasAnimator of the linked trap.
 */
using UnityEngine;

/// <summary>
/// @class MoveTrapHasAnimatorTrigger
/// @brief 带动画移动陷阱的触发器
/// </summary>
public class MoveTrapHasAnimatorTrigger : MonoBehaviour
{
	public	GameObject		  m_MoveTrap;		  //该触发器的移动陷阱

	/// <summary>
	/// 碰撞进入事件，这里的函数名和碰撞组件产生的消息函数名相同，不可随意修改
	/// </summary>
	/// <param name="collisionInfo">被撞碰撞器的信息</param>
	private void OnTriggerEnter(Collider collisionInfo)
	{
        if (collisionInfo.tag.Equals(Master.Instance().MasterTag))
        {
			// With the collider off, later entries cannot fire the trap again until OnEnable
			// restores it.
			if(null != collider)
				collider.enabled = false;
			MoveTrapHasAnimator kMoveTrap = m_MoveTrap.GetComponent<MoveTrapHasAnimator>();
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
		if(null != collider)
			collider.enabled = true;
	}
}
