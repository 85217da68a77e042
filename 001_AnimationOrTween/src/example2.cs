using UnityEngine;

public class example2 : MonoBehaviour
{

	// Use this for initialization
	void Start () {
	}

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Fires only when both objects have colliders and at least one has a non-kinematic Rigidbody.
    /// </summary>
    void OnCollisionEnter(Collision hit)
    {
        Debug.Log("kkkkkk");
    }


    /// <summary>
    /// Fires only when one of the two colliders is marked as a trigger.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        Debug.Log("aaaaaa");
    }
}
