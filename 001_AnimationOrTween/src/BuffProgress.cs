/*
 * Keeps a row of buff countdown items in step with the buff controller found on the master-tagged
 * object. Start, and then each Update until it succeeds, looks up that controller and subscribes
 * three handlers, and OnDestroy removes them again. An add event for one of four buff types waits
 * one frame, reads the buff's time and forever flag, then either restarts the matching child item
 * or clones mItem under mItemParent. Delete events mark matching items to stop, and each item then
 * destroys itself and asks mUIGrid to reposition.
 */
using UnityEngine;
using System.Collections;

public class BuffProgress : MonoBehaviour
{
    public GameObject mItem = null;
    public Transform mItemParent = null;
    public UIGrid mUIGrid = null;

    private BufferController mBufferController = null;

    /// <summary>
    /// Searches the children for the first item of this type. A timed buff restarts that item in
    /// place. A forever buff marks it stopped and returns, so forever buffs never get an entry
    /// here. Only a timed buff with no existing entry reaches the clone step.
    /// </summary>
    private void UpdateBuffer(BufferType buffType, float fTime, bool bForever)
    {
        bool bNewObj = true;
        for (int i = 0; i < mItemParent.childCount; ++i)
        {
            Transform trChild = mItemParent.GetChild(i);

            BuffProgressItem itemCon = trChild.GetComponent<BuffProgressItem>();
            if (itemCon != null && itemCon.EBuffType == buffType)
            {
                // Update
                if (bForever)
                {
                    itemCon.ForceStop();
                }
                else
                {
                    itemCon.InitData(buffType, fTime, bForever, mUIGrid);
                    bNewObj = false;
                }

                break;
            }
        }

        if (bForever)
        {
            return;
        }

        if (!bNewObj)
        {
            return;
        }


        // Instantiate a new one
        GameObject newItemObj = Object.Instantiate(mItem) as GameObject;
        if (newItemObj == null)
        {
            Debug.LogError(string.Format("-----GameObject.Instantiate obj fail Buff[{0}]", buffType));
            return;
        }

        // The parent is set first so that the position and scale below apply in the parent's local
        // space. The clone starts at the parent's origin at unit scale, before the grid lays it
        // out.
        newItemObj.transform.parent = mItemParent;
        newItemObj.transform.localPosition = Vector3.zero;
        newItemObj.transform.localScale = new Vector3(1, 1, 1);

        newItemObj.SetActive(true);

        BuffProgressItem conNew = newItemObj.GetComponent<BuffProgressItem>();
        if (conNew != null)
        {
            conNew.InitData(buffType, fTime, bForever, mUIGrid);
        }

        if (mUIGrid != null)
        {
            // Flags the grid to lay out its children again so the new entry takes a slot.
            mUIGrid.repositionNow = true;
        }
    }

    /// <summary>
    /// Only the first matching child is stopped, and the item destroys itself on its own next
    /// Update.
    /// </summary>
    private void DelBuffer(BufferType type)
    {
        for (int i = 0; i < mItemParent.childCount; ++i)
        {
            Transform trChild = mItemParent.GetChild(i);

            BuffProgressItem itemCon = trChild.GetComponent<BuffProgressItem>();
            if (itemCon != null && itemCon.EBuffType == type)
            {
                itemCon.ForceStop();
                break;
            }
        }
    }

    private void OnBuffAddEvent(BufferType type)
    {
        // Other buff types are ignored, so only these four ever get a progress entry.
        if (type == BufferType.BUF_DOUBLEGOLD || type == BufferType.BUF_SHIELD 
            || type == BufferType.BUF_MAGNET || type == BufferType.BUF_AIRPLANE) 
        {
            StartCoroutine(DelayUpdateBuffAddEvent(type));
        }
    }

    IEnumerator DelayUpdateBuffAddEvent(BufferType type)
    {
        // The buffer is read one frame after the event, so the time and flag come from the
        // controller's state on the next frame rather than at the moment the event fired.
        yield return null;

        if (mBufferController != null)
        {
            Buffer buff = mBufferController.GetBuffer(type);
            if (buff != null)
            {
                float fTime = buff.GetTime();
                bool bForever = buff.ISForever();
                UpdateBuffer(type, fTime, bForever);
            }
        }
    }

    private void OnBuffDelEvent(BufferType type)
    {
        if(type == BufferType.BUF_DOUBLEGOLD || type == BufferType.BUF_SHIELD 
            || type == BufferType.BUF_MAGNET || type == BufferType.BUF_AIRPLANE) 
        {
            DelBuffer(type);
        }
    }

    /// <summary>
    /// Stops every child item regardless of buff type, and each one removes itself on its next
    /// Update.
    /// </summary>
    private void OnBuffDelAllEvent(bool bValue)
    {
        for (int i = 0; i < mItemParent.childCount; ++i)
        {
            Transform trChild = mItemParent.GetChild(i);

            BuffProgressItem itemCon = trChild.GetComponent<BuffProgressItem>();
            if (itemCon != null)
            {
                itemCon.ForceStop();
            }
        }
    }

    private void Start()
    {
        InitBufferController();
    }

    private void InitBufferController()
    {
        // Returning early keeps the handlers from being subscribed twice, because Update calls
        // this again while the controller is still null.
        if (mBufferController != null)
        {
            return;
        }

        GameObject master = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
        if (master != null)
        {
            mBufferController = master.GetComponent<BufferController>();
            if (null != mBufferController)
            {
                mBufferController.OnBuffAddEvent += OnBuffAddEvent;
                mBufferController.OnBuffDelEvent += OnBuffDelEvent;
                mBufferController.OnBuffDelAllEvent += OnBuffDelAllEvent;
            }
        }
    }

    private void Update()
    {
        if (mBufferController == null)
        {
            InitBufferController();
        }
    }

    /// <summary>
    /// Removing the handlers stops the controller from calling into this component after it is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (null != mBufferController)
        {
            mBufferController.OnBuffAddEvent -= OnBuffAddEvent;
            mBufferController.OnBuffDelEvent -= OnBuffDelEvent;
            mBufferController.OnBuffDelAllEvent -= OnBuffDelAllEvent; 
        }
    }
}
