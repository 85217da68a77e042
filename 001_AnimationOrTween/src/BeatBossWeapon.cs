/*
 * Self-destroying projectile: it is removed when it touches a collider tagged "MapBoss", or once
 * m_lifeTime seconds have passed since it began updating.
 */
using UnityEngine;

public class BeatBossWeapon : MonoBehaviour {

    float m_passTime =0.0f;
    public float m_speedMove = 10.0f;
    public float m_gravite = 10.0f;
    public float m_speedUp = 10.0f;

    public float m_lifeTime = 3.0f;


    public void Init(Vector3 direct)
    {
        Debug.Log("init direct");
    }
    void OnTriggerEnter(Collider collisionInfo)
    {
        if (collisionInfo.tag.Equals("MapBoss"))
        {
            Destroy(this.gameObject);
        }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // With the default 3.0, destruction happens on the first frame at or past 3 seconds.
        m_passTime += Time.deltaTime;
        if (m_passTime >= m_lifeTime)
        {
            Destroy(this.gameObject);
        }
	}
}
