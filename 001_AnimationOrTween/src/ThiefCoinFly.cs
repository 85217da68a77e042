/*
 * Moves a spawned coin in two phases. First it flies along the direction given to InitOri while
 * its speed decays, then it homes in on the target object until within one unit and destroys
 * itself.
 */
using UnityEngine;

public class ThiefCoinFly : MonoBehaviour {
    public float m_acceleration = 60;
    public float m_attraction = 30;
    public float m_resistance = 5;

    private Vector3 m_ori;
    private GameObject m_MasterObj;

    private float m_passTime;
    /// <summary>
    /// Call right after spawning: without a target, Update destroys the coin on its next frame.
    /// </summary>
    public void InitOri(Vector3 ori, int goldNum, GameObject masterObj)
    {
        m_ori = ori;
        m_MasterObj = masterObj;
        m_passTime = 0;
    }

	private void OnDestroy()
	{
        Debug.Log("coin Destory is run");
	}

	private void OnDisable()
	{
        Debug.Log("coin OnDisable is run");
    }


	void Start() {
    }

    void Update() {
        m_passTime += Time.deltaTime;
        if (null == m_MasterObj) {
            Debug.LogError("masterObj is null");
            Destroy(gameObject);
            return;
        }

        // sqrMagnitude < 1 means within one unit. The time guard keeps a coin spawned at its
        // target from vanishing at once.
        if((transform.position - m_MasterObj.transform.position).sqrMagnitude < 1 && m_passTime > 1) {
            Debug.Log("哥布林金币被玩家吸收");
            Destroy(gameObject);
            return;
        }
        

        // With the defaults, 60 falling at 5 per second, the outward phase lasts (60 - 20) / 5 = 8
        // seconds. Thief sets 30, which gives 2 seconds.
        if (m_acceleration > 20) {
            m_acceleration = m_acceleration - Time.deltaTime * m_resistance;
            transform.Translate(m_ori * m_acceleration * Time.deltaTime,Space.World);
        }
        else
        {
            m_ori = m_MasterObj.transform.position - transform.position;
            m_ori.Normalize();
            transform.Translate(m_ori * m_attraction * Time.deltaTime, Space.World);
        }
    }
}
