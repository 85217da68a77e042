/*
 * Trigger volume that, when the player enters, disables its own collider, hands the player's
 * ActionController to the linked thief and activates it. OnEnable re-arms the collider.
 */
using UnityEngine;

public class ThiefTrigger : MonoBehaviour {
    public Thief m_thief;

    void OnTriggerEnter(Collider collisionInfo) {
        Debug.Log("碰撞到的物体的名字是：" + collisionInfo.gameObject.name);
        if (collisionInfo.tag.Equals(Master.Instance().MasterTag)) {
            if (null != GetComponent<Collider>()) {
                GetComponent<Collider>().enabled = false;
            }
            ActionController actionCtrl = collisionInfo.gameObject.GetComponent<ActionController>();
            if(null == actionCtrl) {
                Debug.LogError("can not find ActionController in collisionInfo");
                return;
            }
            // Only an inactive thief is activated, so the thief's OnEnable reset runs once per
            // activation and an active thief is left alone.
            if (null != m_thief && !m_thief.gameObject.activeSelf) {
                m_thief.SetActionController(actionCtrl);
                m_thief.gameObject.SetActive(true);
            }
        }

    }

	private void OnEnable()
	{
        if (null != GetComponent<Collider>()) {
            GetComponent<Collider>().enabled = true;
        }
	}
}
