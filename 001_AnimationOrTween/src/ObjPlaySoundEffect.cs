/*
 * Plays an object's sound only while a camera can see it, by subscribing to the visibility events
 * of a RendererRoot found in its children. Once per second a coroutine checks the global stop flag
 * of AudioMgr and stops the source.
 */
using UnityEngine;
using System.Collections;

public class ObjPlaySoundEffect : MonoBehaviour
{
    public AudioType mMusicType;                //移动声音类型
    public AudioSource mAudioSources;           //移动声音的游戏对象
    public bool mIsLoop = true;                 //移动声音是否循环
    private RendererRoot mRendererRoot;

    #region SomeEvents
    private void EnterViewport() //当摄像机能看到的时候会运行的代码
    {
        if(mAudioSources != null)
        {
            // The sound type is mapped to an ID on each entry, and the loop flag is passed through
            // to AudioMgr.
            int nMusicID = AudioMgr.Instance().GetMusicIDByAudioType(mMusicType);
            AudioMgr.Instance().PlaySoundEffect(mAudioSources, nMusicID, mIsLoop);
        }
    }

    private void LeaveViewport() //当摄像机离开自己才会运行的代码
    {
        if (mAudioSources != null && mAudioSources.isPlaying)
        {
            mAudioSources.Stop();
        }
    }
    #endregion

    void Awake()
    {
        mRendererRoot = gameObject.GetComponentInChildren<RendererRoot>();
        if (mRendererRoot == null)
        {
            Debug.LogError(string.Format("Find RendererRoot fail!obj [{0}]", gameObject.name));
            // Without a RendererRoot the method returns before the coroutine starts, so this
            // script never starts or stops the sound.
            return;
        }

        mRendererRoot.EnterViewport += this.EnterViewport;
        mRendererRoot.LeaveViewport += this.LeaveViewport;

        if(null == mAudioSources)
        {
            Debug.LogError(string.Format("Obj [{0}] AudioSource  is null!", gameObject.name));
        }



        StartCoroutine("DleayCheckCloseSound");
    }

    private void OnDestroy() {
        StopAllCoroutines();
    }

    //每秒检查是否需要关闭声音
    IEnumerator DleayCheckCloseSound() {
        while (true) {
            if (mAudioSources != null && mAudioSources.isPlaying && AudioMgr.Instance().ISStopAllSoundEffect)
            {
                mAudioSources.Stop();
                // After the first stop the loop ends, so no further checks run for this object.
                yield break;
            }
            yield return new WaitForSeconds(1);
        }
    }
}
