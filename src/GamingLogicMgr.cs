/*
 * Runs one round of play. The constructor builds the UI, effect and ball managers, hands each of
 * them this object through Init, places the dead line and may start the first-play guide. Loop
 * runs every frame: it ticks the managers, then either advances the guide or, while play is live,
 * times cycle drops and turns taps on ball colliders into explosions. Cleared balls come back
 * through AddScoreByBallCount, which raises the score and can move the fever row that sets drop
 * rate and skin. TryGameOver, Continue, EndRound and RestartGame move the round between play, the
 * continue offer, game over and a fresh start.
 */
using System.Collections.Generic;
using Dalmevia;
using UnityEngine;

/// <summary>
/// One round of play: its managers, score, fever level, cycle drops, taps, the dead line, the
/// continue offer, game over and the first-play guide.
/// </summary>
public class GamingLogicMgr : IManager
{
    private static readonly Vector2 DEAD_LINE_POS = new Vector2(0f, 7f);
    private const int GUIDE_STEPS = 3;

    private int _sceneId;
    private int _gamingScore;
    private int _level;
    /// <summary>
    /// The current fever row. UpdateDropData replaces it only when some row's range holds the
    /// score, so it keeps its last row when none matches.
    /// </summary>
    private Balls_bounce_fever_levelRowData _curDropData;
    private List<GamingMgrBase> _mgrList = new List<GamingMgrBase>();
    private GameObject _ballsParent;
    private DeadLine _deadLine;
    private float _cycleDropTime;
    private bool _isPause;
    private bool _isGameOver;
    /// <summary>
    /// _isContinueOffered keeps the continue panel from opening twice in a round, and _isContinued
    /// makes the next TryGameOver end the round; RestartGame clears both.
    /// </summary>
    private bool _isContinueOffered;
    private bool _isContinued;
    private WelcomeGuide _guide;
    private GameObject _guideParent;

    public GamingLogicMgr(int stageId)
    {
        _sceneId = stageId;
        _ballsParent = new GameObject("balls");
        // This runs while the manager list is still empty, so GetMgr<BallMgr>() inside it gives
        // null and the row is set without a notification; the null check there keeps this call
        // from failing.
        UpdateDropData();

        _mgrList.Add(new GamingUiMgr());
        _mgrList.Add(new EffectMgr());
        _mgrList.Add(new BallMgr());
        // Each manager's Init receives this object as data[0], which GamingMgrBase keeps as its
        // owner; GamingUiMgr opens the gaming panel here, so panel calls only work after this
        // line.
        Init(this);

        _deadLine = new DeadLine(DEAD_LINE_POS, this);
        StartLevel();
        if (!NormalSingleton<PlayerInfoData>.Instance.HasGuided)
        {
            BeginGuide();
        }
    }

    /// <summary>
    /// The stage row key.
    /// </summary>
    public int SceneId { get { return _sceneId; } }

    public int GamingScore { get { return _gamingScore; } }

    public Balls_bounce_fever_levelRowData CurDropData { get { return _curDropData; } }

    public void Init(params object[] data)
    {
        foreach (var mgr in _mgrList)
        {
            mgr.Init(data);
        }
    }

    public T GetMgr<T>() where T : GamingMgrBase
    {
        foreach (var mgr in _mgrList)
        {
            if (mgr is T)
            {
                return (T)mgr;
            }
        }
        return null;
    }

    public bool IsGameContinue()
    {
        return !_isPause && !_isGameOver && _guide == null;
    }

    public void Loop()
    {
        // Managers tick every frame, even while paused, over or guiding; only the drop timer and
        // taps below are gated.
        foreach (var mgr in _mgrList)
        {
            mgr.Loop();
        }

        // The press is read once, so the same press either advances the guide or hits a ball,
        // never both.
        bool pressed = Input.GetMouseButtonDown(0);
        if (_guide != null)
        {
            if (pressed)
            {
                _guide.DoNextGuide();
            }
            return;
        }
        if (!IsGameContinue())
        {
            return;
        }

        // Cycle drops come every dropTime seconds of game time, with the fever row's ball count.
        _cycleDropTime += Time.deltaTime;
        // A dropTime of zero or less turns cycle drops off for that row. The timer resets to zero
        // rather than subtracting, so overshoot is lost: with dropTime 2 and frames of 0.3 s, the
        // drop fires at 2.1 s and the next count starts again from 0.
        if (_curDropData.dropTime > 0 && _cycleDropTime >= _curDropData.dropTime)
        {
            _cycleDropTime = 0;
            GetMgr<BallMgr>().RandomDropBall(_curDropData.dropCount, _curDropData.skinType, false, isCycleDrop: true);
        }

        if (pressed && Camera.main != null)
        {
            Vector2 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The mask 1 << Layer_Ball limits the hit test to colliders on the ball layer, so taps
            // on anything else do nothing.
            Collider2D hit = Physics2D.OverlapPoint(worldPos, 1 << Mydefine.Layer_Ball);
            if (hit != null)
            {
                GetMgr<BallMgr>().CheckBallExplosion(hit.gameObject);
            }
        }
    }

    /// <summary>
    /// The score grows faster than the ball count: each ball beyond the first is worth
    /// Score_Factor more, e.g. 1 ball 10, 3 balls 59, 5 balls 144.
    /// </summary>
    public static int GetScoreByBallCount(int count)
    {
        // Count 0 gives 0 and count 1 gives 10 whatever Score_Factor is, since the factor only
        // scales count - 1; CeilToInt rounds fractional scores up.
        return Mathf.CeilToInt(count * 10 * (1 + (count - 1) * Mydefine.Score_Factor));
    }

    public void AddScoreByBallCount(int count, Vector2 worldPos, Color32 color, bool showCount)
    {
        int addScore = GetScoreByBallCount(count);
        _gamingScore += addScore;

        MGamingPanel panel = GetMgr<GamingUiMgr>().GetPanel<MGamingPanel>();
        panel.SetScore(_gamingScore);

        EffectMgr effectMgr = GetMgr<EffectMgr>();
        Vector2 screenPos = GetScreenPosWithWorldPos(worldPos);
        effectMgr.PlayScoreAddEffect(screenPos, addScore);
        // With showCount false the big-ball effect is used whatever the count; otherwise one ball
        // gets the normal effect and more balls get the link effect.
        if (!showCount)
        {
            effectMgr.PlayBigBallExplosionEffect(screenPos, color);
        }
        else if (count == 1)
        {
            effectMgr.PlayNormalExplosionEffect(screenPos, color);
        }
        else
        {
            effectMgr.PlayLinkBallExplosionEffect(screenPos, color);
        }
        if (count > 1)
        {
            panel.ShowBlastCombo(count, showCount);
        }
        UpdateDropData();
    }

    /// <summary>
    /// World point to the gaming panel's anchored position on the 720 x 1280 reference canvas.
    /// </summary>
    public Vector2 GetScreenPosWithWorldPos(Vector2 worldPos)
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
        // Screen pixels are normalized to 0..1, centred and scaled to the canvas: the screen
        // centre gives (0, 0), and a point on the right edge gives half of CanvasWidth on x.
        return new Vector2((screenPos.x / Screen.width - 0.5f) * Mydefine.CanvasWidth,
            (screenPos.y / Screen.height - 0.5f) * Mydefine.CanvasHeigth);
    }

    public void PauseGame(bool pause, bool isGameOverState)
    {
        _isPause = pause;
        // Time scale 0 also freezes Time.deltaTime, so the cycle-drop timer stops with the pause.
        Time.timeScale = pause ? 0 : 1;
        GetMgr<GamingUiMgr>().GetPanel<MGamingPanel>().SetGameState(pause && isGameOverState);
    }

    /// <summary>
    /// The first call in a round offers to continue; after the countdown ran out, or once the round
    /// was continued, the round ends.
    /// </summary>
    public void TryGameOver(bool afterCountDown)
    {
        if (_isGameOver)
        {
            return;
        }
        // The first call with afterCountDown false opens the continue panel, and later calls like
        // it do nothing. A call with afterCountDown true, or any call after Continue, ends the
        // round, and after that the _isGameOver check makes every call a no-op.
        if (!afterCountDown && !_isContinued)
        {
            if (!_isContinueOffered)
            {
                _isContinueOffered = true;
                V.UIModule<MUIModule>().OpenPanel<GameOverPanel>(false, null, false);
            }
            return;
        }
        EndRound();
    }

    private void EndRound()
    {
        _isGameOver = true;
        GetMgr<GamingUiMgr>().GetPanel<MGamingPanel>().SetGameState(true);

        PlayerInfoData player = NormalSingleton<PlayerInfoData>.Instance;
        int score = _gamingScore;
        bool isNewRecord = score > player.MaxScore;
        if (isNewRecord)
        {
            player.MaxScore = score;
        }
        int originalCoin = player.PlayerCoin;
        // Integer division gives one coin per full 100 points: 250 points give 2 coins and 99 give
        // none.
        int toAddCoin = score / 100;
        player.PlayerCoin = originalCoin + toAddCoin;
        // A negative count is treated as 0 before this round is added, the same formula StartLevel
        // uses, so a later StartLevel reports a level one higher than this round.
        player.PlayTimeTrack = Mathf.Max(0, player.PlayTimeTrack) + 1;
        MagicSingleton<MagicSdk>.Instance.failLevel(MyTools.GetCurLevelInfo(_level));

        V.UIModule<MUIModule>().OpenPanel<GameOverPanel>(false, (panel) =>
        {
            (panel as GameOverPanel).SetGameOverData(score, isNewRecord, originalCoin, toAddCoin);
        }, true);

        bool isShow5StarPanel;
        if (MagicSDKUtil.ShowRateBoard(player.PlayTimeTrack, player.HasRated, out isShow5StarPanel))
        {
            V.UIModule<MUIModule>().OpenPanel<RatePanel>(false, null, player.HasRated, isShow5StarPanel);
        }
        else
        {
            MagicSDKUtil.ShowInterstialAD(player.PlayTimeTrack, player.HasRated);
        }
    }

    /// <summary>
    /// The round goes on once: the field is cleared and refilled with the stage's empty grid.
    /// </summary>
    public void Continue()
    {
        _isContinued = true;
        var stage = GetMgr<BallMgr>().CurBallsBounceBlastStageRowData;
        GetMgr<BallMgr>().DropMutiBalls(stage.emptyDropBall[0], stage.emptyDropBall[1], _curDropData.skinType);
        V.UIModule<MUIModule>().ClosePanel<GameOverPanel>();
    }

    public void RestartGame(bool fromGameOver)
    {
        _gamingScore = 0;
        _isGameOver = false;
        _isContinueOffered = false;
        _isContinued = false;
        _cycleDropTime = 0;
        // The score is 0 by now, so this picks the row whose range holds 0. OnDropDataChanged is
        // then called outright, because UpdateDropData only notifies when the row object changes.
        UpdateDropData();
        BallMgr ballMgr = GetMgr<BallMgr>();
        ballMgr.OnDropDataChanged();
        var stage = ballMgr.CurBallsBounceBlastStageRowData;
        ballMgr.DropMutiBalls(stage.initDropBall[0], stage.initDropBall[1], _curDropData.skinType);

        V.UIModule<MUIModule>().ClosePanel(new System.Type[] { typeof(MGamingPanel) }, true);
        MGamingPanel panel = GetMgr<GamingUiMgr>().GetPanel<MGamingPanel>();
        panel.SetScore(0);
        panel.ShowWarningEffect(false);
        PauseGame(false, false);
        StartLevel();
    }

    public void BackToHome(int originalCoin, int toAddCoin)
    {
        string sceneBundlePath = V.SheetData<SceneSheetData>().key2RowDataDict[(int)global::SceneId.HomeScene].sceneBunldePath;
        V.Launch2Scene(V.SceneLoader<HomeSceneLoader>(), V.Scene<HomeScene>(), sceneBundlePath, (success) => { }, true, originalCoin, toAddCoin);
    }

    private void StartLevel()
    {
        _level = Mathf.Max(0, NormalSingleton<PlayerInfoData>.Instance.PlayTimeTrack) + 1;
        MagicSingleton<MagicSdk>.Instance.startLevel(MyTools.GetCurLevelInfo(_level));
    }

    /// <summary>
    /// The fever row whose score range holds the score; the ball manager rolls new cooldowns on a
    /// change.
    /// </summary>
    private void UpdateDropData()
    {
        Balls_bounce_fever_levelRowData found = null;
        foreach (var row in V.SheetData<Balls_bounce_fever_levelSheetData>().rows)
        {
            // Both ends are inclusive and the first matching row wins, so overlapping ranges
            // resolve to the earlier row.
            if (row.scoreRange[0] <= _gamingScore && _gamingScore <= row.scoreRange[1])
            {
                found = row;
                break;
            }
        }
        // This is a reference comparison, so the ball manager is told only when a different row
        // object is chosen.
        if (found != null && found != _curDropData)
        {
            _curDropData = found;
            BallMgr ballMgr = GetMgr<BallMgr>();
            if (ballMgr != null)
            {
                ballMgr.OnDropDataChanged();
            }
        }
    }

    private void BeginGuide()
    {
        _guideParent = new GameObject("guide");
        List<SpriteRenderer> images = new List<SpriteRenderer>();
        for (int i = 1; i <= GUIDE_STEPS; i++)
        {
            GameObject image = new GameObject("guide_" + i);
            image.transform.SetParent(_guideParent.transform);
            SpriteRenderer renderer = image.AddComponent<SpriteRenderer>();
            renderer.sprite = V.Pool<VAtlasPool>().GetSprite("common", "img_guide_" + i);
            images.Add(renderer);
        }
        _guide = new WelcomeGuide();
        _guide.BeginGuide(this, GUIDE_STEPS, images);
    }

    public void SetGuideParent(bool show)
    {
        if (_guideParent != null)
        {
            _guideParent.SetActive(show);
        }
    }

    public void OnGuideEnd()
    {
        _guide = null;
    }

    public void Clean()
    {
        foreach (var mgr in _mgrList)
        {
            mgr.Clean();
        }
        if (_deadLine != null)
        {
            _deadLine.DoDestroy();
            _deadLine = null;
        }
        if (_guideParent != null)
        {
            Object.Destroy(_guideParent);
            _guideParent = null;
        }
        _guide = null;
        Object.Destroy(_ballsParent);
        // Restores normal time in case the round was torn down while paused.
        Time.timeScale = 1;
    }
}
