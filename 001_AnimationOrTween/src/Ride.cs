/*
 * Mounts the character on a horse model for RideTime seconds. On Start, a coroutine loads the
 * model by HorseName, hides the kart and parents the horse under this object. It then moves the
 * Avatar child onto the horse's Bip001 bone and sets the Ride animator bool. Update counts elapsed
 * time and destroys the component at RideTime. OnDestroy moves the avatar back, re-enables the
 * kart, destroys the horse, clears Ride and reports the Ride action ended. Falling is not paused
 * here.
 */
using System.Collections;
using UnityEngine;

public class Ride : MonoBehaviour
{
    private static readonly string s_strRideNodeName = "Bip001";

    private ActionController m_action = null;

    private GameObject m_Master = null;
    private GameObject m_Horse = null;
    private Transform m_RideNode = null;

    private float m_fRideTime = 0f;
    private float m_fTime = 0f;

    private string m_strHorseName = string.Empty;
    private string m_strRideAnimationName = string.Empty;

    public float RideTime
    {
        get { return m_fRideTime; }
        set { m_fRideTime = value; }
    }

    public string HorseName
    {
        get { return m_strHorseName; }
        set { m_strHorseName = value; }
    }

    public string RideAnimationName
    {
        get { return m_strRideAnimationName; }
        set { m_strRideAnimationName = value; }
    }

    IEnumerator LoadHorse()
    {
        m_action = this.gameObject.GetComponentInChildren<ActionController>();

        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(HorseName));
        m_Horse = LoadAssetManager.Instance().GetGameObj(HorseName);
        // On load failure m_Horse stays null, so OnDestroy skips the restore steps and only clears
        // Ride and reports the end.
        if (m_Horse == null)
        {
            Object.Destroy(this);
            yield break;
        }

        if (m_action.KartNode != null)
        {
            m_action.KartNode.SetActive(false);
        }

        // The loaded model takes Master's HorseTag as both its name and its tag.
        m_Horse.name = Master.Instance().HorseTag;
        m_Horse.tag = Master.Instance().HorseTag;
        m_Horse.transform.parent = this.transform;
        m_Horse.transform.localPosition = Vector3.zero;
        m_Horse.transform.localRotation = Quaternion.identity;
        m_Horse.transform.localScale = Vector3.one;

        Transform[] pairents = m_Horse.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < pairents.Length; ++i)
        {
            if (pairents[i].name.Equals(s_strRideNodeName))
            {
                m_RideNode = pairents[i];
                break;
            }
        }

        // When the bone is missing the horse is already loaded. OnDestroy therefore still destroys
        // it and shows the kart, but the avatar was never moved.
        if (m_RideNode == null)
        {
            Debug.LogError("Can't find '" + s_strRideNodeName + "' node in '" + HorseName + "' model!");
            Object.Destroy(this);
            yield break;
        }

        Transform masterTrans = this.gameObject.transform.FindChild(Master.Instance().AvatarTag);
        if (masterTrans == null)
        {
            Debug.LogError("Can't find 'Avatar' node in 'Master' node!");
            Object.Destroy(this);
            yield break;
        }

        m_Master = masterTrans.gameObject;
        m_Master.transform.parent = m_RideNode;
        m_Master.transform.localPosition = Vector3.zero;
        m_Master.transform.localRotation = Quaternion.identity;
        m_Master.transform.localScale = Vector3.one;

        m_action.GetAvatarAnimator().SetBool("Ride", true);
    }

    void Start()
    {
        StartCoroutine(LoadHorse());
    }

    void OnDestroy()
    {
        if (m_Horse != null)
        {
            if (m_Master != null)
            {
                m_Master.transform.parent = this.transform;
                m_Master.transform.localPosition = Vector3.zero;
                m_Master.transform.localRotation = Quaternion.identity;
                m_Master.transform.localScale = Vector3.one;
            }

            if (m_action.KartNode != null)
            {
                m_action.KartNode.SetActive(true);
                Animator animator = m_action.GetKartAnimator();
                
                if (animator != null)
                {                    
                    // The kart was inactive while riding, so its Speed integer is refreshed from
                    // the current speed.
                    animator.SetInteger("Speed", (int)Master.Instance().CurSpeed);
                }
            }

            Object.Destroy(m_Horse);
        }

        m_action.GetAvatarAnimator().SetBool("Ride", false);
        m_action.OnActionEnded(ActionController.ActionType.Ride);
    }

    void Update()
    {
        m_fTime += Time.timeScale == 0f ? 0f : Time.smoothDeltaTime;
        // The timer includes loading frames. A RideTime of zero ends the ride on the first Update.
        if (m_fTime >= RideTime)
        {
            Object.Destroy(this);
            m_fTime = 0f;
        }
    }
}
