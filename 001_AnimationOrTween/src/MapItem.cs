/*
 * Map pickup that acts when the master's collider enters its trigger, applying an effect chosen by
 * m_type and then destroying itself. Buff types add a buffer to the master's BufferController and
 * initialise it with m_time and the other inspector values. The treasure box and weapon types
 * instead place an object fetched by m_name. Start preloads that named asset for four of the
 * types, and Update removes a weapon pickup once the boss has been killed.
 */
using UnityEngine;
using System.Collections;

public class MapItem : MonoBehaviour
{
    public MapItemType m_type;
    public float m_time = 60.0f;
    public string m_name = "Pig01";
    public float m_speed = 10.0f;
    public float m_height = 5.0f;

    void OnTriggerEnter(Collider collisionInfo)
    {
        // Only the master's tag counts; other colliders are ignored. If the BufferController is
        // missing, nothing is applied and the pickup remains.
        if (collisionInfo.gameObject.tag.Equals(Master.Instance().MasterTag))
        {
            BufferController masterBuffer = collisionInfo.gameObject.GetComponent<BufferController>();
            if (masterBuffer == null)
            {
                Debug.LogError("GameObject have not BufferController");
                return;
            }

            switch (m_type)
            {
                case MapItemType.MAP_ITEM_KONG_KIM:
                    {
                        // AddBuffer may return null. In that case no buffer is initialised, but
                        // the pickup is still destroyed below.
                        Buffer kongBuf = masterBuffer.AddBuffer(BufferType.BUF_ABNORMAL);
                        if (kongBuf != null)
                        {
                            kongBuf.InitBuffer(new KongKimBuffer.KongKimBufferInitData(m_time, m_speed, m_name));
                        }
                    }
                    break;
                case MapItemType.MAP_ITEM_DOUBLE_COIN:
                    {
                        Buffer coinBuf = masterBuffer.AddBuffer(BufferType.BUF_DOUBLEGOLD);
                        if (coinBuf != null)
                        {
                            coinBuf.InitBuffer(new Buffer.BufferInitData(m_time));
                        }
                    }
                    break;
                case MapItemType.MAP_ITEM_MAGNET:
                    {
                        Buffer magnetBuf = masterBuffer.AddBuffer(BufferType.BUF_MAGNET);
                        if (magnetBuf != null)
                        {
                            // A kart ID of 0 skips the mount check. If the mount's second
                            // attribute is extra magnet time, its value is added to m_time; for
                            // example, 60 plus a value of 10 gives a 70-second magnet.
                            int curKartID = Master.Instance().GetPerpetualQuality().CurKartID;
                            if (curKartID != 0 && MountManager.Instance().GetMountAttributeTwoType(curKartID) == MountAttributeType.MOUNT_ATTRIBUTE_ADD_MAGNET_TIME)
                            {
                                m_time += MountManager.Instance().GetMountAttributeTwoValue(curKartID);
                            }
                            magnetBuf.InitBuffer(new Buffer.BufferInitData(m_time));
                        }
                    }
                    break;
                case MapItemType.MAP_ITEM_AIRPLANE:
                    {
                        Buffer plane = masterBuffer.AddBuffer(BufferType.BUF_AIRPLANE);
                        if (plane != null)
                        {
                            plane.InitBuffer(new AirPlaneBuffer.AirPlaneInitData(m_time, m_speed, m_height, m_name));
                        }
                    }
                    break;
                case MapItemType.MAP_ITEM_SHIELD:
                    {
                        Buffer Shield = masterBuffer.AddBuffer(BufferType.BUF_SHIELD);
                        if (Shield != null)
                        {
                            Shield.InitBuffer(new Buffer.BufferInitData(m_time));
                        }
                    }
                    break;
                case MapItemType.MAP_ITEM_TREASURE_BOX:
                    {
                        // Places the object fetched by name at this pickup's position and plays
                        // the box pickup sound.
                        GameObject box = LoadAssetManager.Instance().GetGameObj(m_name);
                        Vector3 pos = this.transform.position;
                        box.transform.position = pos;
                        
                        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_PICKUP_BOX);
                    }
                    break;
                case MapItemType.MAP_ITEM_WEAPON:
                    {
                        GameObject axe = LoadAssetManager.Instance().GetGameObj(m_name);
                        if (axe != null)
                        {
                            // The axe starts from the master's position and rotation.
                            axe.transform.position = collisionInfo.transform.position;
                            axe.transform.rotation = collisionInfo.transform.rotation;
                        }
                        // The master's ActionController performs the attack; a missing controller
                        // is only logged.
                        ActionController actionController = collisionInfo.gameObject.GetComponent<ActionController>();
                        if (actionController != null)
                        {
                            actionController.Attack();
                        }
                        else
                        {
                            Debug.LogError("get ActionController fail");
                        }

                        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_ROLE_THROW_AXE);
                    }

                    break;
                default:
                    break;
            }

            // destory
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        // KONG_KIM and AIRPLANE preload their asset under this pickup's parent; the treasure box
        // and weapon preload under the pickup itself. Other types load nothing.
        switch (m_type)
        {
            case MapItemType.MAP_ITEM_KONG_KIM:
            case MapItemType.MAP_ITEM_AIRPLANE:
                StartCoroutine(LoadEntityHold(m_name));
                break;
            case MapItemType.MAP_ITEM_TREASURE_BOX:
            case MapItemType.MAP_ITEM_WEAPON:
                StartCoroutine(LoadEntity(m_name));
                break;
        }
    }

    /// <summary>
    /// Waits for the asynchronous load, then keeps the object hidden as a child of this pickup, so
    /// it is destroyed together with the pickup.
    /// </summary>
    IEnumerator LoadEntity(string name)
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(name));
        GameObject entity = LoadAssetManager.Instance().GetGameObj(name);
        entity.SetActive(false);
        entity.transform.parent = this.transform;
    }

    /// <summary>
    /// Same as LoadEntity, except the object is parented to this pickup's parent, so it remains
    /// after the pickup itself is destroyed.
    /// </summary>
    IEnumerator LoadEntityHold(string name)
    {
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(name));
        GameObject entity = LoadAssetManager.Instance().GetGameObj(name);
        entity.SetActive(false);
        entity.transform.parent = this.transform.parent;
    }

    // Update is called once per frame
    void Update()
    {
        switch (m_type)
        {
            case MapItemType.MAP_ITEM_WEAPON:
                {
                    // 击杀boss后,删除武器
                    if (Master.Instance().IsKillBoss)
                    {
                        // Deactivating first hides it at once, since Destroy only takes effect at
                        // the end of the frame.
                        gameObject.SetActive(false);
                        Destroy(this.gameObject);
                    }
                }
                break;
            default:
                break;
        }
    }
}
