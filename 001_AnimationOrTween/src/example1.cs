using UnityEngine;

/// <summary>
/// Test behaviour that nudges the object forward while the A key is used.
/// </summary>
public class example1 : MonoBehaviour
{
    private float speed = 50.0f;

	// Use this for initialization
	void Start () {

	}

    // Update is called once per frame
    void Update()
    {
        // GetKeyDown is true only on the frame the key goes down, so each press moves the object
        // once, about speed*deltaTime units.
        if (Input.GetKeyDown(KeyCode.A))
        {
            transform.Translate(Vector3.forward * speed * Time.deltaTime);
        }
    }
}
