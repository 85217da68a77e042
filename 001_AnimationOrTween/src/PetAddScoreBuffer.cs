/*
 * A timed buffer that sets Master.CurPetScoreMultiple and shows a HUD tip and a game effect while
 * it lasts. The multiple defaults to 2, and InitBuffer can replace it. Start runs after
 * AddComponent returns, so it sees the value from an InitBuffer call made right after adding. When
 * the time is up or ForceStop is called, Update sets the multiple back to 1, hides the tips and
 * destroys the component.
 */
using UnityEngine;

public class PetAddScoreBuffer : Buffer
{
    private Game m_Game = null;
    private GameUI m_GameUI = null;
    private int m_scoreMultiple = 2;

    public override BufferType GetBufferType()
    {
        return BufferType.BUF_PET_ADD_SCORE;
    }

    public override bool ISDebuff()
    {
        return false;
    }

    public override bool ISForever()
    {
        return false;
    }

    public override void ForceStop()
    {
        m_IsDone = true;
    }

    public class PetAddScoreInitData : BufferInitData
    {
        public PetAddScoreInitData(float time, int scoreMultiple) : base(time)
        {
            m_scoreMultiple = scoreMultiple;
        }

        public int m_scoreMultiple;
    }

    public override void InitBuffer(BufferInitData data)
    {
        // Any other init data type is logged and ignored, which keeps the default multiple of 2
        // and skips base.InitBuffer.
        PetAddScoreInitData realDate = data as PetAddScoreInitData;

        if (realDate == null)
        {
            Debug.LogError("conver to AddSpeedInitData fail");
            return;
        }

        base.InitBuffer(data);

        // set the ScoreMultiple.
        m_scoreMultiple = realDate.m_scoreMultiple;
    }
    void Awake()
    {
        m_passTime = 0.0f;
        m_IsDone = false;
    }
    void Start()
    {
        Master.Instance().CurPetScoreMultiple = m_scoreMultiple;
        ShowTips(true);
    }

    /// <summary>
    /// Tips on the HUD.
    /// </summary>
    /// <param name="isShow"></param>
    private void ShowTips(bool isShow)
    {
        // Looks up the Game object, its GameSceneUIMgr, the GameUI object and the Game component
        // in that order, caching the two components. If any step fails, nothing is shown, and the
        // lookup is tried again on the next call.
        if (m_Game == null || m_GameUI == null)
        {
            GameObject game = GameObject.Find("Game");
            if (null == game)
            {
                return;
            }

            GameSceneUIMgr GSUMgr = game.GetComponent<GameSceneUIMgr>();
            if (GSUMgr == null)
            {
                return;
            }

            GameObject gameUI = GSUMgr.GetGameUI();
            if (gameUI == null)
            {
                return;
            }
            m_GameUI = gameUI.GetComponent<GameUI>();
            if (m_GameUI == null)
            {
                return;
            }

            m_Game = game.GetComponent<Game>();
            if (m_Game == null)
            {
                return;
            }
        }

        m_GameUI.ShowPetAddScoreTips(isShow);
        m_Game.ShowPetAddScoreEffect(isShow);
    }

    /// <summary>
    /// This is empty because the multiple and tips are reset only in Update's done branch.
    /// Destroying this component any other way leaves them set.
    /// </summary>
    void OnDestroy()
    {
    }

    void Update()
    {
        if (m_IsDone)
        {
            Master.Instance().CurPetScoreMultiple = 1;
            ShowTips(false);
            Destroy(this);
            return;
        }

        m_passTime += Time.deltaTime;

        if (m_passTime >= GetTime())
        {
            m_IsDone = true;
            m_passTime = 0.0f;
        }
    }
}
