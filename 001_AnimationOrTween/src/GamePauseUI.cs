/*
 * Pauses the run: Start freezes time and blocks the four swipe directions, and the screen offers
 * resume or quit. Resume hides the panel and runs a 3-2-1 countdown timed in real seconds, since
 * scaled time is stopped, then destroys itself. Quit opens the report, closes the game UI and
 * stops the player's actions. OnDestroy is the one place that restores time and input, and it
 * skips that while finger guiding is active.
 */
using UnityEngine;
using System.Collections;

public class GamePauseUI : MonoBehaviour {
	private GameObject				mBtnPause					= null;
	private GameObject				mBtnEnd						= null;
	private GameObject				mBackGround					= null;

	private UILabel					mPauseTime					= null;

	private ActionController		maction						= null;
	private GameSceneUIMgr			mUIMgr						= null;

    private StatisticManager        m_StatisticManager          = null;

	/// <summary>
	/// Cancels a running countdown and brings the whole panel back, returning the screen to how it
	/// looked when first opened.
	/// </summary>
	public void Reset() {
		StopCoroutine("DelayShowCountDown");
		mPauseTime.text = string.Empty;
		mBackGround.SetActive(true);
		mBtnPause.SetActive(true);
		mBtnEnd.SetActive(true);
	}

	private void OnBtnPause(GameObject obj) {
		StartCoroutine("DelayShowCountDown");
		mBackGround.SetActive(false);
		mBtnPause.SetActive(false);
	}

	/// <summary>
	/// Opens the report before destroying itself; time and input come back only in OnDestroy.
	/// </summary>
	private void OnBtnEnd(GameObject obj) {
		if(mUIMgr != null) {
			mUIMgr.OpenGameReport();
			mUIMgr.CloseGameUI();
		}
		if(maction != null) {
			maction.StopAllActions();
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Hides quit so the run can't be ended mid-countdown; destroying the object at the end runs
	/// OnDestroy, which resumes play.
	/// </summary>
	IEnumerator DelayShowCountDown() {
		mBtnEnd.SetActive(false);
		mPauseTime.text = "3";
        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_PAUSE_GAME);
		yield return WaitForRealSeconds(1f);
		mPauseTime.text = "2";
        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_PAUSE_GAME);
		yield return WaitForRealSeconds(1f);
		mPauseTime.text = "1";
        AudioMgr.Instance().PlaySoundEffect(AudioType.AD_PAUSE_GAME);
		yield return WaitForRealSeconds(1f);
		Destroy(gameObject);
	}

    /// <summary>
    /// WaitForSeconds follows scaled time, which stands still while timeScale is 0, so this waits
    /// on the real clock instead.
    /// </summary>
    Coroutine WaitForRealSeconds(float time)
    {
        return StartCoroutine(Wait(time));
    }

    /// <summary>
    /// Checks the real clock once per frame until the given seconds have passed.
    /// </summary>
    IEnumerator Wait(float time)
    {
        float current = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - current < time)
        {
            yield return 0;
        }
    }

	// Use this for initialization
	void Start () {
		Utility.InitGameObject("Camera/Panel/Ok", transform, ref mBtnPause);
		Utility.InitGameObject("Camera/Panel/Quit", transform, ref mBtnEnd);
		Utility.InitComponent<UILabel>("Camera/Panel/CountDown", transform, ref mPauseTime);
		Utility.InitGameObject("Camera/Panel/Background", transform, ref mBackGround);

		if(null == mBtnPause || null == mBtnPause || null == mBackGround || null == mBtnEnd) {
			Debug.LogError(string.Format("-----GamePauseUI obj is null"));
			Destroy(gameObject);
			return;
		}
		mPauseTime.text = string.Empty;
		UIEventListener.Get(mBtnPause).onClick += OnBtnPause;
		UIEventListener.Get(mBtnEnd).onClick += OnBtnEnd;

		// Stops scaled time and locks all four swipe directions until OnDestroy restores them.
		Time.timeScale = 0f;
        GameObject goMaster = GameObject.FindGameObjectWithTag(Master.Instance().MasterTag);
        if (goMaster != null) {
            maction = goMaster.GetComponent<ActionController>();
			if(maction != null) {
				maction.IsAcceptFingerUp = false;
				maction.IsAcceptFingerDown = false;
				maction.IsAcceptFingerLeft = false;
				maction.IsAcceptFingerRight = false;
			}
        }

		GameObject gameObj = GameObject.Find("Game");
		if(null != gameObj) {
			mUIMgr = gameObj.GetComponent<GameSceneUIMgr>();
		}

		if(null == maction || null == mUIMgr) {
			Debug.LogError(string.Format("PauseUI find ActionController or GameSceneUIMgr fail!"));
		}

        //数据统计
        m_StatisticManager = StatisticManager.Instance();

        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.GamePause);
        }
	}

    private void OnDestroy()
    {

        if (!Game.s_bIsFingerGuiding) //不在触摸教学中才恢复Time
        {
            Time.timeScale = 1f;

            if (maction != null)
            {
                maction.IsAcceptFingerUp = true;
                maction.IsAcceptFingerDown = true;
                maction.IsAcceptFingerLeft = true;
                maction.IsAcceptFingerRight = true;
            }
        }

        //数据统计
        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.GamePause);
        }
    }
}
