/*
 * Drives a panel with two modes, picked by the bool passed to Open. One is a game-over view with
 * score, best score, a coin count-up, and replay, home and audio buttons. The other is a continue
 * view that pauses the game and runs a five-second countdown with a watch-ad button. Controls are
 * looked up by node name in DoStart, and the other methods rely on those fields. Each button acts
 * only after the shared click-scale tween ends. In continue mode Close unpauses the game; when the
 * countdown ends the panel closes and game over is requested half a second later, while the ad
 * button cancels both steps and resumes the run.
 */
using UnityEngine;
using Dalmevia;
using UnityEngine.UI;
using DG.Tweening;

public class GameOverPanel : VPanel
{
    public GameOverPanel() : base("gameover_panel", (int)VUIModuleManagerID.Normal)
    {
    }

    private Text _text_title;
    private Text _button_replay_text;
    private Text _text_new_record;
    private Text _text_your_score;
    private Text _text_best;

    private Text _text_cur_score, _text_new_record_score;
    private Button _button_replay, _button_home, _button_sfx,_button_bgm;
    private Image _img_bgm, _img_sfx;
    private Text _continue_text_title, _button_watch_ad_text;

    private Text _text_coin, _text_add, _text_to_add_coin;
    /// <summary>
    /// Length of the continue countdown in seconds, used as both the slider's max value and the
    /// tween duration.
    /// </summary>
    private const float COUNT_DOWN_TIME = 5f;
    /// <summary>
    /// True for the game-over view and false for the continue view; set in Open and read by Close
    /// to decide whether to unpause.
    /// </summary>
    private bool _bIsGameOver;
    private Button _button_watch_ad;
    private Slider _count_down_slider;
    /// <summary>
    /// Handles kept so StopDeadCountDown can kill the countdown and the delayed game-over call.
    /// </summary>
    private DG.Tweening.Tween _deadCountDownTween, _delayGameOverTween;

    private RectTransform _score_normal, _score_new_record;

    private RectTransform _gameOverBG, _continueBG;
    private RectTransform _coin_bg;

    public override void DoStart()
    {
        base.DoStart();

        _text_title = this.GetComponentInNode<Text>("text_title");
        _button_replay_text = this.GetComponentInNode<Text>("button_replay_text");
        _text_new_record = this.GetComponentInNode<Text>("text_new_record");
        _text_your_score = this.GetComponentInNode<Text>("text_your_score");
        _text_new_record_score = this.GetComponentInNode<Text>("text_new_record_score");
        _text_best = this.GetComponentInNode<Text>("text_best");
        _text_cur_score = this.GetComponentInNode<Text>("text_cur_score");

        _text_coin = this.GetComponentInNode<Text>("text_coin");
        _text_add = this.GetComponentInNode<Text>("text_add");
        _text_to_add_coin = this.GetComponentInNode<Text>("text_to_add_coin");

        _button_replay = this.GetComponentInNode<Button>("button_replay");
        _button_home = this.GetComponentInNode<Button>("button_home");
        _button_sfx = this.GetComponentInNode<Button>("button_sfx");

        _button_bgm = this.GetComponentInNode<Button>("button_bgm");
        _img_bgm = this.GetComponentInNode<Image>("img_bgm");
        _img_sfx = this.GetComponentInNode<Image>("img_sfx");

        _score_normal = this.GetComponentInNode<RectTransform>("score_normal");
        _score_new_record = this.GetComponentInNode<RectTransform>("score_new_record");


        _gameOverBG = this.GetComponentInNode<RectTransform>("GameOverBG");
        _continueBG = this.GetComponentInNode<RectTransform>("ContinueBG");

        _coin_bg = this.GetComponentInNode<RectTransform>("coin_bg");

        _continue_text_title = this.GetComponentInNode<Text>("continue_text_title");
        _button_watch_ad_text = this.GetComponentInNode<Text>("button_watch_ad_text");
        _count_down_slider = this.GetComponentInNode<Slider>("count_down_slider");

        _button_watch_ad = this.GetComponentInNode<Button>("button_watch_ad");

        // Watch-ad cancels the countdown and resumes the run through StopDeadCountDown.
        _button_watch_ad.onClick.AddListener(() =>
        {
            _button_watch_ad.gameObject.DoClickScale(() =>
            {
                StopDeadCountDown();
            });
        });

        // Replay logs an event, restarts the game, then closes; in continue mode Close also
        // unpauses.
        _button_replay.onClick.AddListener(() =>
        {
            _button_replay.gameObject.DoClickScale(() =>
            {
                MagicSingleton<MagicSdk>.Instance.onEvent("Replay_score");

                V.Scene<NormalGamingScene>().GamingLogicMgr.RestartGame(true);
                Close();
            });
        });

        // Each audio toggle flips the stored flag, whose setter also changes the volume, then
        // redraws both icons and logs "1" for on or "2" for off.
        _button_bgm.onClick.AddListener(() =>
        {
            _button_bgm.gameObject.DoClickScale(() =>
            {
                NormalSingleton<PlayerInfoData>.Instance.IsBGMOn = !NormalSingleton<PlayerInfoData>.Instance.IsBGMOn;

                RefreshAudioSetting();

                MagicSingleton<MagicSdk>.Instance.onEvent("Music_score", NormalSingleton<PlayerInfoData>.Instance.IsBGMOn ? "1" : "2");
            });
        });

        _button_sfx.onClick.AddListener(() =>
        {
            _button_sfx.gameObject.DoClickScale(() =>
            {
                NormalSingleton<PlayerInfoData>.Instance.IsSFXOn = !NormalSingleton<PlayerInfoData>.Instance.IsSFXOn;

                RefreshAudioSetting();

                MagicSingleton<MagicSdk>.Instance.onEvent("Sound_score", NormalSingleton<PlayerInfoData>.Instance.IsSFXOn ? "1" : "2");
            });
        });

        _button_home.onClick.AddListener(() =>
        {
            _button_home.gameObject.DoClickScale(() =>
            {
                MagicSingleton<MagicSdk>.Instance.onEvent("Back_score");

                // Closes this panel and then every other panel before the home scene loads.
                Close();
                V.UIModule<MUIModule>().ClosePanel(null, true);

                // Looks up the home scene's bundle path in the scene sheet row keyed by
                // SceneId.HomeScene.
                string sceneBundlePath = V.SheetData<SceneSheetData>(string.Empty).key2RowDataDict[(int)SceneId.HomeScene].sceneBunldePath;
                V.Launch2Scene(V.SceneLoader<HomeSceneLoader>(), V.Scene<HomeScene>(), sceneBundlePath, (success) => { });
            });
        });
    }

    public override void UpdateLanguage(SystemLanguage currentLanguage)
    {
        base.UpdateLanguage(currentLanguage);

        // Reads each label from the language table by key, using the Text fields found in DoStart.
        _text_title.text = VTools.GetLanguageText((int)LanguageKey.Game_Over);
        _button_replay_text.text = VTools.GetLanguageText((int)LanguageKey.Continue);
        _text_new_record.text = VTools.GetLanguageText((int)LanguageKey.New_Record);
        _text_your_score.text = VTools.GetLanguageText((int)LanguageKey.Your_Score);
        _continue_text_title.text = VTools.GetLanguageText((int)LanguageKey.Best_Break);
        _button_watch_ad_text.text = VTools.GetLanguageText((int)LanguageKey.Gift);
    }

    public void SetGameOverData(int curScore, bool isNewRecord,int originalCoin,int toAddCoin)
    {
        // Only one score layout is shown, and both score texts get the same value so either layout
        // reads right.
        _score_normal.gameObject.SetActive(!isNewRecord);
        _score_new_record.gameObject.SetActive(isNewRecord);

        // The best score is read from PlayerInfoData at call time, so it shows whatever MaxScore
        // is stored at that moment.
        _text_best.text = "BEST:" + NormalSingleton<PlayerInfoData>.Instance.MaxScore;

        _text_add.text = "+";
        _text_cur_score.text = _text_new_record_score.text = curScore.ToString();

        PlayCoinAddAnimation(originalCoin, toAddCoin);
    }

    private void PlayCoinAddAnimation(int originalCoin,int toAddCoin)
    {
        // Shows the starting balance and the pending amount before any animation.
        _text_coin.text = originalCoin.ToString();
        _text_to_add_coin.text = toAddCoin.ToString();

        // With nothing to add, the "+" and the amount are blanked and the balance stays at
        // originalCoin.
        if (toAddCoin == 0)
        {
            _text_to_add_coin.text =  string.Empty;
            _text_add.text = string.Empty;
            return;
        }

        // After a 0.5s wait both texts scramble-count over 1.2s: 120 coins plus 30 moves the
        // balance text to 150 and the amount text to 0, then the amount and the "+" are cleared.
        DOVirtual.DelayedCall(.5f, () =>
        {
            int target_left_coin = originalCoin + toAddCoin;

            int left = 0;
            _text_coin.DOText(target_left_coin.ToString(), 1.2f, false, ScrambleMode.Numerals).SetEase(Ease.Linear).OnComplete(() =>
            {
                _text_coin.text = target_left_coin.ToString();
            });

            _text_to_add_coin.DOText(left.ToString(), 1.2f, false, ScrambleMode.Numerals).SetEase(Ease.Linear).OnComplete(() =>
            {
                _text_to_add_coin.text = string.Empty;
                _text_add.text = string.Empty;
            });
        });
    }


    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);

        // args[0] must be a bool: true opens the game-over view and false the continue view; a
        // missing or non-bool argument throws.
        _bIsGameOver = (bool)args[0];

        _gameOverBG.gameObject.SetActive(_bIsGameOver);
        _continueBG.gameObject.SetActive(!_bIsGameOver);

        if (_bIsGameOver)
        {
            RefreshAudioSetting();
        }
        else
        {
            // Pauses the game before the countdown starts; Close undoes this pause.
            V.Scene<NormalGamingScene>().GamingLogicMgr.PauseGame(true, true);
            BeginDeadCountDown();
        }
    }

    public override void Close(bool direct = false)
    {
        // Only the continue view paused the game, so only it unpauses here.
        if (!_bIsGameOver)
        {
            V.Scene<NormalGamingScene>().GamingLogicMgr.PauseGame(false, true);
        }
        _gameOverBG.gameObject.SetActive(false);
        _continueBG.gameObject.SetActive(false);
        base.Close(direct);
    }

    private void RefreshAudioSetting()
    {
        // Picks the on or off icons from the "common" atlas according to the stored flags.
        _img_sfx.sprite = V.Pool<VAtlasPool>().GetSprite("common",NormalSingleton<PlayerInfoData>.Instance.IsSFXOn? "btn_sound_on":"btn_sound_off");
        _img_bgm.sprite = V.Pool<VAtlasPool>().GetSprite("common", NormalSingleton<PlayerInfoData>.Instance.IsBGMOn ? "btn_music_on" : "btn_music_off");
    }

    private void BeginDeadCountDown()
    {
        _count_down_slider.maxValue = COUNT_DOWN_TIME;
        _count_down_slider.value = _count_down_slider.maxValue;
     

        // Counts the slider from 5 to 0 over 5s; SetUpdate(true) lets it run while the game is
        // paused. The countdown sound plays each time the value passes a whole second.
        _deadCountDownTween = DOVirtual.Float(_count_down_slider.maxValue, 0, _count_down_slider.maxValue, (value) =>
          {
              // Compares whole seconds before and after each step: moving from 4.02 to 3.98 gives
              // 4 and 3, so the sound plays, which happens on dropping below 5, 4, 3, 2 and 1.
              if ((int)value != (int)_count_down_slider.value)
                  V.AudioModule().Play((int)BasicAudioId.Countdown);
              _count_down_slider.value = value;
          }).SetEase(Ease.Linear).SetUpdate(true).OnComplete(()=> {

              // When time runs out the panel closes, which unpauses the game, and TryGameOver
              // follows 0.5s later.
              Close(true);
              _delayGameOverTween = DOVirtual.DelayedCall(0.5f, ()=> {
                  V.Scene<NormalGamingScene>().GamingLogicMgr.TryGameOver(true);
              });
          });
    }

    private void StopDeadCountDown()
    {
        // Shows a video ad only when one is available; the run continues either way.
        if(MagicSingleton<MagicSdk>.Instance.HasVideo())
        {
            MagicSingleton<MagicSdk>.Instance.ShowVideo();
        }

        // Killing the countdown stops it from closing the panel and scheduling game over, and the
        // delayed game-over call is killed too in case it is already pending.
        if (_deadCountDownTween!= null)
        {
            _deadCountDownTween.Kill();
            _deadCountDownTween = null;
        }

        if( _delayGameOverTween!= null)
        {
            _delayGameOverTween.Kill();
        }

        V.Scene<NormalGamingScene>().GamingLogicMgr.Continue();

        MagicSingleton<MagicSdk>.Instance.onEvent("Video_cotinue");

    }
}
