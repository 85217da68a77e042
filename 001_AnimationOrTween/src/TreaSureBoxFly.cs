/*
 * Animates a collected treasure box from its world position to a fixed sprite on the game UI, then
 * counts it and destroys itself. Start finds the UI camera and the target sprite, maps the box's
 * screen position into UI-camera space, reparents the box beside the target and derives a constant
 * speed on each axis so it arrives in m_flyTime seconds. If any lookup fails, the box is counted
 * and destroyed at once.
 */
using UnityEngine;

public class TreaSureBoxFly : MonoBehaviour {
    public float m_flyTime;
    private float m_speedX = 0;
    private float m_speedY = 0;

    private Animator m_animator;
    private Vector3 m_end;
    private GameObject m_endObj;

    private float m_passTime;

    private GameUI m_gameUI;

    private GameObject m_cameraObj;
    private Camera m_camera;


    private bool Init()
    {
        m_gameUI = GameObject.Find("GameUI").GetComponent<GameUI>();
        if(null == m_gameUI) {
            Debug.LogError("get m_gameUI is fail");
            return false;
        }

        Utility.InitGameObject("Camera", m_gameUI.transform, ref m_cameraObj);
        if (null == m_cameraObj) {
            Debug.LogError("get m_cameraObj is fail");
            return false;
        }

        Utility.InitComponent(m_cameraObj, ref m_camera);
        if (null == m_camera) {
            Debug.LogError("get m_camera is fail");
            return false;
        }

        Utility.InitGameObject("Camera/Panel/Anchor_Top/Sprite", m_gameUI.transform, ref m_endObj);
        if (null == m_endObj)
        {
            Debug.LogError("get gameobject is fail");
            return false;
        }

        // Local position is usable because the box is later reparented under the same parent,
        // which puts both positions in the same space.
        m_end = m_endObj.transform.localPosition;

        m_passTime = 0;

        return true;
    }

    private void ArriveEnd()
    {
        Master.Instance().CurTreasureBoxNum++;
        Destroy(gameObject);
    }

    void Start () {
        bool res = Init();
        if (!res) {
            ArriveEnd();
            return;
        }


        Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        // Depth is zeroed so only the screen x and y are carried into the UI camera.
        screenPos.z = 0;
        Vector3 worldPos = m_camera.ScreenToWorldPoint(screenPos);
        transform.parent = m_endObj.transform.parent;
        transform.position = worldPos;


        // For example, 200 units to cover in an m_flyTime of 0.5 gives 400 units per second.
        // m_flyTime must be nonzero.
        m_speedX = (m_end.x - transform.localPosition.x) / m_flyTime;
        m_speedY = (m_end.y - transform.localPosition.y) / m_flyTime;

    }

    void Update () {
        m_passTime += Time.deltaTime;
        // Snaps to the end 0.1 seconds early, so with an m_flyTime of 0.5 the box lands after
        // about 0.4 seconds.
        if(m_passTime >= m_flyTime - 0.1) {
            transform.localPosition = m_end;
            ArriveEnd();
        }
        else {
            Vector3 pos = transform.localPosition;
            pos.x += m_speedX * Time.deltaTime;
            pos.y += m_speedY * Time.deltaTime;
            transform.localPosition = pos;
        }
	}
}
