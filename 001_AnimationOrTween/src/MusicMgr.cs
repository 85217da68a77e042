/*
 * Plays a game's background music and sound effects from clips stored under Resources/Musics, each
 * named by an integer ID. In Start, LoadMusicData loads a MusicData table from the "MusicDatabase"
 * object. GetMusicIDByAudioType then maps each AudioType to an ID, except that gold and star
 * pickups step through seven-clip lists while pickups come in quick succession. GetAudioClip loads
 * each clip once and caches it by ID. Each effect type gets its own AudioSource on a persistent
 * "Music" GameObject, which also holds the background source. LoadMusicData must run before any
 * effect plays, because GetAudioSource adds components to that GameObject.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Serializable table of clip IDs, one per sound; each ID becomes the resource path
/// "Musics/&lt;id&gt;", and an ID of -1 makes the play methods return without loading anything.
/// </summary>
[Serializable]
public class MusicData
{
    public int iBackHall;
    public int iBackOver;
    public int iBackAward;
    public int iBossComeon;
    public int iBossAttack;
    public int iBossHurt;
    public int iBossDie;
    public int iRoleAttackBoss;
    public int iPickupBox;
    public int iBufAbnormal;
    public int iBufShield;
    public int iBufGold;
    public int iBufAirplane;
    public int iBufMagnet;
    public int iBufAddSpeed;
    public int iRoleHurt;
    public int iMonsterRun;
    public int iMonsterFly;
    public int iHitMonster;
    public int iTrapMutou;
    public int iTrapShiTou;
    public int iTrapDiXian;
    public int iTanHuang;
    public int iDianJu;
    public int iZhongBai;
    public int iShiZhu;
    public int iGblGold;
    public int iGblDieGold;
    public int iGblTaopao;
    public int iQiuQian;
    public int iMengMa;
    public int iRoleDieBoss;
    public int iBufShieldZhuangji;
    public int iPigrun;
    public int iRoleThrowAxe;
    public int iGameStar;
    public int iReportStar;
    public int iPauseGame;
    public int iRobberCommon;
    public int iRobberGrip;
    public int iRobberRunAway;
    public int iPickUpDiamond;
    /// <summary>
    /// Seven clips per list are expected: GetMusicIDByAudioType picks from a list only when it
    /// holds exactly seven entries, otherwise the pickup resolves to ID 0.
    /// </summary>
    public List<int> mPickupGoldList = new List<int>();
    public List<int> mPickupStarList = new List<int>();
}

public class AudioMgr : MonoBehaviour 
{

    /// <summary>
    /// Cached singleton, filled on the first Instance() call.
    /// </summary>
    private static AudioMgr sInstance = null;

    /// <summary>
    /// Set at the end of LoadMusicData; Start skips loading once it is true.
    /// </summary>
    private bool mbIsInitialized = false;

    private GameObject mMusicObj = null;

    /// <summary>
    /// Set true by StopAllSoundEffect and readable or writable through ISStopAllSoundEffect.
    /// </summary>
    private bool mIsStopAllSoundEffect = false;

	/// <summary>
	/// Time.time of the previous gold and star pickup and the list position reached; compared with
	/// fTimeLag to decide whether a pickup continues a streak.
	/// </summary>
	private float fGoldTimeBegin = 0.0f;
	private float fStarTimeBegin = 0.0f;
	private int iGoldIndex = 0;
	private int iStarIndex = 0;
	
	/// <summary>
	/// Creates the instance through KernelManager on the first call and returns the cached one
	/// afterwards.
	/// </summary>
	public static AudioMgr Instance()
	{
		if (sInstance == null)
		{
			sInstance = KernelManager.Instance().AddKernel<AudioMgr>();
		}
		return sInstance;
	}
	
	public bool IsInitialized()
	{
		return mbIsInitialized;
	}

	/// <summary>
	/// Background music source; LoadMusicData replaces it with a component added to the "Music"
	/// GameObject.
	/// </summary>
	private AudioSource mBackGroundAudioSources = new AudioSource();

    /// <summary>
    /// One AudioSource per effect type, created on demand by GetAudioSource, so sounds of different
    /// types play on separate sources.
    /// </summary>
    private Dictionary<AudioType, AudioSource> mSoundEffectAudioSources = new Dictionary<AudioType, AudioSource>();

    /// <summary>
    /// Cache of loaded clips keyed by ID; only successful loads are stored.
    /// </summary>
    private Dictionary<int, AudioClip> mAudioClip = new Dictionary<int, AudioClip>();

    public bool ISStopAllSoundEffect
    {
        set { mIsStopAllSoundEffect = value; }
        get { return mIsStopAllSoundEffect; }
    }

    private MusicData mMusicData = new MusicData();

	/// <summary>
	/// Seconds allowed between two gold or star pickups for the second one to advance to the next
	/// clip of its list.
	/// </summary>
	float fTimeLag = 0.3f;


    /// <summary>
    /// Resolves the type to an ID through the data table, then loads and starts that clip.
    /// </summary>
    public void PlayBackGroundMusic(AudioType MusicType)
    {
        int nMusicID = GetMusicIDByAudioType(MusicType);
        LoadBackGroundMusic(nMusicID);
    }

    /// <summary>
    /// Plays the given ID directly, bypassing the table lookup.
    /// </summary>
    public void PlayBackGroundMusic(AudioType MusicType, int nMusicID)
    {
        LoadBackGroundMusic(nMusicID);
    }

    /// <summary>
    /// Loads Musics/&lt;id&gt; straight from Resources without the clip cache and sets it looping.
    /// On failure the error is logged and the source keeps its previous clip, which the final play
    /// call then starts if nothing is playing.
    /// </summary>
    private void LoadBackGroundMusic(int nMusicID)
    {
        string strResName = "Musics/" + nMusicID.ToString();

        AudioClip audioClip = Resources.Load(strResName, typeof(AudioClip)) as AudioClip;

        if (audioClip != null)
        {
            mBackGroundAudioSources.clip = audioClip;
            mBackGroundAudioSources.loop = true;
        }
        else
        {
            Debug.LogError("load background music id: " + nMusicID + " failed");
        }
        
        PlayBackGroundMusic();
    }

    private void LoopBackGroundMusic(bool bLoop)
    {
        mBackGroundAudioSources.loop = bLoop;
    }

    public void StopBackGroundMusic()
    {
        if (mBackGroundAudioSources.isPlaying)
        {
            mBackGroundAudioSources.Stop();
        }
    }

    public void PauseBackGroundMusic()
    {
        if (mBackGroundAudioSources.isPlaying)
        {
            mBackGroundAudioSources.Pause();
        }
    }

    /// <summary>
    /// Starts only when idle, so calling it while music plays does not restart the track.
    /// </summary>
    public void PlayBackGroundMusic()
    {
        if (!mBackGroundAudioSources.isPlaying)
        {
            mBackGroundAudioSources.Play();
        }
    }

    /// <summary>
    /// A volume in (0, 1] is applied only while the music is playing; any other value, such as 0 or
    /// 1.5, sets the volume to 1 whether or not music is playing.
    /// </summary>
    public void SetBackGroundMusicVolume(float fVolume)
    {
        if (fVolume > 0 && fVolume <= 1.0f)
        {
            if (mBackGroundAudioSources.isPlaying)
            {
                mBackGroundAudioSources.volume = fVolume;
            }
        }
        else
        {
            mBackGroundAudioSources.volume = 1.0f;
        }
    }

    /// <summary>
    /// Maps a sound type to its clip ID from mMusicData. Types without a case, and the stage
    /// background, return 0, and role-specific types get their ID from Master. For gold and star
    /// pickups the lookup also advances the streak state, so calling it changes later results even
    /// if nothing is played.
    /// </summary>
    public int GetMusicIDByAudioType(AudioType musicType)
    {
        int nMusicID = 0;

        switch (musicType)
        {
            case AudioType.AD_BACKGROUND_HALL:
                {
                    nMusicID = mMusicData.iBackHall;
                }
                break;
            case AudioType.AD_BACKGROUND_STAGE:
                {
                    // 关卡音乐暂时不用
                }
                break;
            case AudioType.AD_BACKGROUND_OVER:
                {
                    nMusicID = mMusicData.iBackOver;
                }
                break;
            case AudioType.AD_BACKGROUND_AWARD:
                {
                    nMusicID = mMusicData.iBackAward;
                }
                break ;
            case AudioType.AD_BOSS_COMEON:
                {
                    nMusicID = mMusicData.iBossComeon;
                }
                break;
            case AudioType.AD_BOSS_ATTACK:
                {
                    nMusicID = mMusicData.iBossAttack;
                }
                break;
            case AudioType.AD_BOSS_HURT:
                {
                    nMusicID = mMusicData.iBossHurt;
                }
                break;
            case AudioType.AD_BOSS_DIE:
                {
                    nMusicID = mMusicData.iBossDie;
                }
                break;
            case AudioType.AD_ROLE_ATTACK_BOSS:
                {
                    nMusicID = mMusicData.iRoleAttackBoss;
                }
                break;
            case AudioType.AD_PICKUP_GOLD:
                {
					// Streak example with fTimeLag 0.3: pickups at t = 1.0, 1.2 and 1.4 get
					// indices 0, 1 and 2; a pickup at 1.8 comes 0.4 s after the previous one, so
					// the index resets to 0. The gap is measured from the last pickup, not from
					// the first of the streak.
					if (Time.time - fGoldTimeBegin > fTimeLag) {
						iGoldIndex = 0;
					} else {
						// The index stops at 6, so the seventh and later rapid pickups keep
						// repeating the last clip. The modulo below is skipped when the list is empty.
						if (iGoldIndex != 6) {
							iGoldIndex ++;
						}
						if (mMusicData.mPickupGoldList.Count > 0) {
							// With a seven-entry list the index never exceeds 6, so the modulo
							// leaves it unchanged; with a shorter list it wraps, e.g. index 3 with
							// three entries becomes 0.
							iGoldIndex = iGoldIndex % mMusicData.mPickupGoldList.Count;
						}
					}

					// Recorded after the gap check, so the next pickup's gap is measured from this
					// one.
					fGoldTimeBegin = Time.time;

					// Only a list of exactly seven clips is used; any other count leaves the ID at
					// 0 even though the index still advances.
					if (mMusicData.mPickupGoldList.Count == 7) {
						nMusicID = mMusicData.mPickupGoldList[iGoldIndex];
					}
                }
                break;
            case AudioType.AD_PICKUP_STAR:
                {
					// Same streak logic as gold pickups, with its own timestamp and index.
					if (Time.time - fStarTimeBegin > fTimeLag) {
						iStarIndex = 0;
					} else {
						if (iStarIndex != 6) {
							iStarIndex ++;
						}
						if (mMusicData.mPickupStarList.Count > 0) {
							iStarIndex = iStarIndex % mMusicData.mPickupStarList.Count;
						}
					}
					
					fStarTimeBegin = Time.time;

					if (mMusicData.mPickupStarList.Count == 7) {
						nMusicID = mMusicData.mPickupStarList[iStarIndex];
					}
                }
                break;
            case AudioType.AD_PICKUP_BOX:
                {
                    nMusicID = mMusicData.iPickupBox;
                }
                break;
            case AudioType.AD_BUF_ABNORMAL:
                {
                    nMusicID = mMusicData.iBufAbnormal;
                }
                break;
            case AudioType.AD_BUF_AIRPLANE:
                {
                    nMusicID = mMusicData.iBufAirplane;
                }
                break;
            case AudioType.AD_BUF_DOUBLEGOLD:
                {
                    nMusicID = mMusicData.iBufGold;
                }
                break;
            case AudioType.AD_BUF_MAGNET:
                {
                    nMusicID = mMusicData.iBufMagnet;
                }
                break;
            case AudioType.AD_BUF_ADDSPEED:
                {
                    nMusicID = mMusicData.iBufAddSpeed;
                }
                break;
            case AudioType.AD_BUF_SHIELD:
                {
                    nMusicID = mMusicData.iBufShield;
                }
                break;
            case AudioType.AD_ROLE_HURT:
                {
                    nMusicID = mMusicData.iRoleHurt;
                }
                break;
            case AudioType.AD_MONSTER_RUN:
                {
                    nMusicID = mMusicData.iMonsterRun;
                }
                break;
            case AudioType.AD_MONSTER_FLY:
                {
                    nMusicID = mMusicData.iMonsterFly;
                }
                break;
            case AudioType.AD_HIT_MOSTER:
                {
                    nMusicID = mMusicData.iHitMonster;
                }
                break;
            case AudioType.AD_TRAP_MUTOU:
                {
                    nMusicID = mMusicData.iTrapMutou;
                }
                break;
            case AudioType.AD_TRAP_SHITOU:
                {
                    nMusicID = mMusicData.iTrapShiTou;
                }
                break;
            case AudioType.AD_TRAP_DIXIAN:
                {
                    nMusicID = mMusicData.iTrapDiXian;
                }
                break;
            case AudioType.AD_TANHUANG:
                {
                    nMusicID = mMusicData.iTanHuang;
                }
                break;
            case AudioType.AD_DIANJU:
                {
                    nMusicID = mMusicData.iDianJu;
                }
                break;
            case AudioType.AD_ZHONGBAI:
                {
                    nMusicID = mMusicData.iZhongBai;
                }
                break;
            case AudioType.AD_SHIZHU:
                {
                    nMusicID = mMusicData.iShiZhu;
                }
                break;
            case AudioType.AD_GBL_GOLD:
                {
                    nMusicID = mMusicData.iGblGold;
                }
                break;
            case AudioType.AD_GBL_DIE_GOLD:
                {
                    nMusicID = mMusicData.iGblDieGold;
                }
                break;
            case AudioType.AD_GBL_TAOPAO:
                {
                    nMusicID = mMusicData.iGblTaopao;
                }
                break;
            case AudioType.AD_QIUQIAN:
                {
                    nMusicID = mMusicData.iQiuQian;
                }
                break;
            case AudioType.AD_MENGMA:
                {
                    nMusicID = mMusicData.iMengMa;
                }
                break;
            case AudioType.AD_ROLE_DIE_BOSS:
                {
                    nMusicID = mMusicData.iRoleDieBoss;
                }
                break;
            case AudioType.AD_BUF_SHIELD_ZHUANGJI:
                {
                    nMusicID = mMusicData.iBufShieldZhuangji;
                }
                break;
            case AudioType.AD_PIG_RUN:
                {
                    nMusicID = mMusicData.iPigrun;
                }
                break;
            case AudioType.AD_ROLE_THROW_AXE:
                {
                    nMusicID = mMusicData.iRoleThrowAxe;
                }
                break;
            case AudioType.AD_GAMEUI_STAR:
                {
                    nMusicID = mMusicData.iGameStar;
                }
                break;
            case AudioType.AD_REPORT_STAR:
                {
                    nMusicID = mMusicData.iReportStar;
                }
                break;
            case AudioType.AD_PAUSE_GAME:
                {
                    nMusicID = mMusicData.iPauseGame;
                }
                break;
            case AudioType.AD_ROBBER_COMMON:
                {
                    nMusicID = mMusicData.iRobberCommon;
                }
                break;
            case AudioType.AD_ROBBER_GRIP:
                {
                    nMusicID = mMusicData.iRobberGrip;
                }
                break;
            case AudioType.AD_ROBBER_RUNAWAY:
                {
                    nMusicID = mMusicData.iRobberRunAway;
                }
                break;
            case AudioType.AD_PICKUP_DIAMOND:
                {
                    nMusicID = mMusicData.iPickUpDiamond;
                }
                break;
            // These role-related types share one lookup: Master.Instance().GetRoleSoundEffectID
            // supplies the ID for the given type.
            case AudioType.AD_ROLE_SELECT:
            case AudioType.AD_ROLE_ADDSPEED:
            case AudioType.AD_ROLE_JUMP_BALLON:
            case AudioType.AD_ROLE_BOSS_COMMON:
            case AudioType.AD_ROLE_STAGE3STARS:
            case AudioType.AD_ROLE_USE_SKILL:
            case AudioType.AD_ROLE_ROLLERCAR:
                {
                    //过滤，统一处理
                    nMusicID = Master.Instance().GetRoleSoundEffectID(musicType);
                }
                break;
            // Unlisted types fall through with ID 0.
            default:
                break;
        }

        return nMusicID;
    }

    /// <summary>
    /// Returns the source for this type, adding a new AudioSource to the Music object the first
    /// time a type is requested; mMusicObj must already be set by LoadMusicData.
    /// </summary>
    public AudioSource GetAudioSource(AudioType musicType)
    {
        if (mSoundEffectAudioSources.ContainsKey(musicType))
        {
            return mSoundEffectAudioSources[musicType];
        }
        mSoundEffectAudioSources.Add(musicType, mMusicObj.AddComponent<AudioSource>());
        return mSoundEffectAudioSources[musicType];
    }

    /// <summary>
    /// Loads and caches a clip by ID. -1 returns null without loading; a failed load logs an error,
    /// is not cached, and is tried again on the next request.
    /// </summary>
    public AudioClip GetAudioClip(int nEffectID)
    {
        if (nEffectID == -1)
        {
            return null;
        }

        if (mAudioClip.ContainsKey(nEffectID))
        {
            return mAudioClip[nEffectID];
        }

        string strResName = "Musics/" + nEffectID.ToString();

        AudioClip audioClip = Resources.Load(strResName, typeof(AudioClip)) as AudioClip;

        if (audioClip != null)
        {
            mAudioClip.Add(nEffectID, audioClip);
        }
        else
        {
            Debug.LogError(string.Format("-----Not exist Music ID[{0}] Res[{1}] AudioClip", nEffectID, strResName));
        }

        return audioClip;
    }

    /// <summary>
    /// Resolves the ID, gets the per-type source and plays the clip once on top of whatever that
    /// source is already playing.
    /// </summary>
    public void PlaySoundEffect(AudioType soundType)
    {
        int nEffectID = GetMusicIDByAudioType(soundType);
        if (nEffectID == -1)
        {
            return;
        }

        AudioSource audiosource = GetAudioSource(soundType);

        PlaySoundEffect(audiosource, nEffectID);
    }

    /// <summary>
    /// Plays the clip as a one-shot at full volume, so repeated calls overlap rather than cut each
    /// other off; a null source or an unloadable clip is ignored.
    /// </summary>
    public void PlaySoundEffect(AudioSource audiosource, int nEffectID)
    {
        if (nEffectID == -1)
        {
            return;
        }

        if (audiosource != null)
        {
            AudioClip audioClip = GetAudioClip(nEffectID);

            if (audioClip != null)
            {
                audiosource.volume = 1.0f;
                audiosource.PlayOneShot(audioClip);
            }
        }
    }

    /// <summary>
    /// With bLoop the clip replaces the source's current clip and loops until stopped; without it
    /// the call behaves like the two-argument overload.
    /// </summary>
    public void PlaySoundEffect(AudioSource audiosource, int nEffectID, bool bLoop)
    {
        if (nEffectID == -1)
        {
            return;
        }

        if (null != audiosource)
        {
            AudioClip audioClip = GetAudioClip(nEffectID);

            if (null != audioClip)
            {
                if (bLoop)
                {
                    audiosource.clip = audioClip;
                    audiosource.volume = 1.0f;
                    audiosource.loop = true;
                    audiosource.Play();
                }
                else
                {
                    audiosource.volume = 1.0f;
                    audiosource.PlayOneShot(audioClip);
                }
            }
        }
    }

    /// <summary>
    /// Stops every per-type source created so far and raises the stop flag; the background source
    /// is not in this dictionary and keeps playing.
    /// </summary>
    public void StopAllSoundEffect()
    {
        foreach (KeyValuePair<AudioType, AudioSource> info in mSoundEffectAudioSources)
        {
            info.Value.Stop();
        }

        mIsStopAllSoundEffect = true;
    }

	/// <summary>
	/// Loads the music table once: fetches the "MusicDatabase" object, applies it, then releases it
	/// through LoadAssetManager.
	/// </summary>
	void Start () 
	{
        if (!mbIsInitialized)
        {
            MusicDataBase musicData = LoadAssetManager.Instance().GetDataBaseObj("MusicDatabase") as MusicDataBase;
            LoadMusicData(musicData);
            LoadAssetManager.Instance().ReleaseDBObj("MusicDatabase");
        }
	}
	
    /// <summary>
    /// Finds or creates the persistent Music GameObject; the AudioListener and DontDestroyOnLoad
    /// are applied only when it is created here.
    /// </summary>
    public void LoadMusicData(MusicDataBase data)
    {
        mMusicObj = GameObject.Find("Music");
        if (null == mMusicObj)
        {
            mMusicObj = new GameObject("Music");
            GameObject.DontDestroyOnLoad(mMusicObj);

            mMusicObj.AddComponent<AudioListener>();
        }


        // Adds a new background source on each call.
        mBackGroundAudioSources = mMusicObj.AddComponent<AudioSource>();

        // Forgets earlier per-type sources, so GetAudioSource adds fresh components for types
        // requested afterwards.
        mSoundEffectAudioSources.Clear();

        // The table is replaced before preloading, so the IDs below come from the new data.
        mMusicData = data.mDataBase;

        #region preDown the musicvoice
        // Preloads every effect clip into the cache; background IDs are left out because
        // LoadBackGroundMusic loads them directly. IDs of -1 are skipped, and missing clips log an
        // error.
        GetAudioClip(mMusicData.iBossComeon);
        GetAudioClip(mMusicData.iBossAttack);
        GetAudioClip(mMusicData.iBossHurt);
        GetAudioClip(mMusicData.iBossDie);
        GetAudioClip(mMusicData.iRoleAttackBoss);
        GetAudioClip(mMusicData.iPickupBox);
        GetAudioClip(mMusicData.iBufAbnormal);
        GetAudioClip(mMusicData.iBufShield);
        GetAudioClip(mMusicData.iBufGold);
        GetAudioClip(mMusicData.iBufAirplane);
        GetAudioClip(mMusicData.iBufMagnet);
        GetAudioClip(mMusicData.iBufAddSpeed);
        GetAudioClip(mMusicData.iRoleHurt);
        GetAudioClip(mMusicData.iMonsterRun);
        GetAudioClip(mMusicData.iMonsterFly);
        GetAudioClip(mMusicData.iHitMonster);
        GetAudioClip(mMusicData.iTrapMutou);
        GetAudioClip(mMusicData.iTrapShiTou);
        GetAudioClip(mMusicData.iTrapDiXian);
        GetAudioClip(mMusicData.iTanHuang);
        GetAudioClip(mMusicData.iDianJu);
        GetAudioClip(mMusicData.iZhongBai);
        GetAudioClip(mMusicData.iShiZhu);
        GetAudioClip(mMusicData.iGblGold);
        GetAudioClip(mMusicData.iGblDieGold);
        GetAudioClip(mMusicData.iGblTaopao);
        GetAudioClip(mMusicData.iQiuQian);
        GetAudioClip(mMusicData.iMengMa);
        GetAudioClip(mMusicData.iRoleDieBoss);
        GetAudioClip(mMusicData.iBufShieldZhuangji);
        GetAudioClip(mMusicData.iPigrun);
        GetAudioClip(mMusicData.iRoleThrowAxe);
        GetAudioClip(mMusicData.iGameStar);
        GetAudioClip(mMusicData.iReportStar);
        GetAudioClip(mMusicData.iPauseGame);
        GetAudioClip(mMusicData.iRobberCommon);
        GetAudioClip(mMusicData.iRobberGrip);
        GetAudioClip(mMusicData.iRobberRunAway);
        GetAudioClip(mMusicData.iPickUpDiamond);

		// Each pickup-list entry is cached too, so streak clips play without a load on the first
		// pickup.
		for (int i=0; i<mMusicData.mPickupGoldList.Count;++i) {
			GetAudioClip(mMusicData.mPickupGoldList[i]);
		}
		for (int i=0; i<mMusicData.mPickupStarList.Count;++i) {
			GetAudioClip(mMusicData.mPickupStarList[i]);
		}
        #endregion
        // Set only after everything is loaded, so Start will not run this again.
        mbIsInitialized = true;
        
    }
}
