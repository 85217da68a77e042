using UnityEngine;

public class RoadBossSendTrigger : MonoBehaviour 
{
    public float m_fristTime;
    public float m_secondSpeed;
    public float m_thirdSpeed;
    public float m_liveTime;
    public RoadChannel m_channel;
    public string m_name;
    /// <summary>
    /// Spawn chance in percent out of 0..100, checked by CreateSmallMonster.
    /// </summary>
    public int m_rate = 50;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
