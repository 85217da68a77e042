/*
 * Trigger that, when the player enters, disables its own collider and calls Alive on the linked
 * object's TrapAbyss, logging an error if there is none. OnEnable re-arms it.
 */
using UnityEngine;

public class TrapAbyssTrigger : MonoBehaviour {
    public GameObject m_TrapDrop;

    void OnTriggerEnter(Collider collisionInfo)
    {

        if (collisionInfo.tag.Equals(Master.Instance().MasterTag)) {
            if (null != GetComponent<Collider>()) {
                GetComponent<Collider>().enabled = false;
            }

            TrapAbyss trap = m_TrapDrop.GetComponent<TrapAbyss>();
            if(null != trap) {
                trap.Alive();
            } else {
                Debug.LogError("-----触发掉落陷阱时，找不到TrapDrop脚本");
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
