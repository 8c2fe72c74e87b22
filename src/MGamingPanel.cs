/*
 * Drives the in-game overlay: the score label, a pause button that opens the pause panel, a scaled
 * pop-up for blast and combo text, and two effect nodes. _bIsGameOverState, set through
 * SetGameState, decides whether ShowWarningEffect may show the effect_jingjie node. Open, Close
 * and SetGameState switch effect_xingxing on or off. Open also resets the score and hides the
 * warning node each time the panel is shown.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MGamingPanel : VPanel {
    public UnityEngine.UI.Text _text_score;
    UnityEngine.UI.Button _button_pause;
    UnityEngine.UI.Text _text_add_score,_text_blast;
    RectTransform _effect_jingjie;
    RectTransform _effect_xingxing;

    /// <summary>
    /// Holds the running pop-up sequence so a new blast or combo can finish it before starting its
    /// own.
    /// </summary>
    Tween _ballBlasTween;

    /// <summary>
    /// Gate read by ShowWarningEffect; while it is true, the warning node is kept hidden regardless
    /// of the requested state.
    /// </summary>
    bool _bIsGameOverState = false;

    public MGamingPanel() : base("gaming_panel", int.MinValue) {
    }

    public override void DoStart() {
        base.DoStart();

        _text_score = GetComponentInNode<Text>("text_score");
        _text_blast = GetComponentInNode<Text>("text_blast");
        _text_add_score = GetComponentInNode<Text>("text_add_score");
        _button_pause = GetComponentInNode<Button>("button_pause");
        _effect_jingjie = GetComponentInNode<RectTransform>("effect_jingjie");
        _effect_xingxing = GetComponentInNode<RectTransform>("effect_xingxing");

        _text_blast.gameObject.SetActive(false);

        _button_pause.onClick.AddListener(() => {
            MagicSingleton<MagicSdk>.Instance.onEvent("Pause");
            V.AudioModule().Play(PreSetSoundType.PST_BTN_CLICK);
            V.UIModule<MUIModule>().OpenPanel<PausePanel>(true);
        });
    }

    public override void UpdateLanguage(SystemLanguage currentLanguage) {
        base.UpdateLanguage(currentLanguage);
    }

    public override void Open(bool direct = false, params object[] args) {
        base.Open(direct, args);

        _text_score.text = "0";    // 默认刚进来的分数为0
        _effect_jingjie.gameObject.SetActive(false);
        _effect_xingxing.gameObject.SetActive(true);
    }

    /// <summary>
    /// A count of 1 writes "BLAST!" and plays the sound only when enable is true. Any other count,
    /// e.g. 3, writes "COMBO X3" and plays the sound even when enable is false, but without enable
    /// the label is neither shown nor animated.
    /// </summary>
    public void ShowBlastCombo(int count, bool enable = true) {
        if (count == 1) {
            if (enable) {
                _text_blast.text = "BLAST!";
                V.AudioModule().Play(PreSetSoundType.PST_BLAST);
            }
        } else {
            _text_blast.text = "COMBO X" + count;
            V.AudioModule().Play(PreSetSoundType.PST_BLAST);
        }

        if (enable) {
            //  取消之前的动画
            _ballBlasTween.Complete();

            // Completing the previous sequence just before this fires its OnComplete, which hides
            // the label, so the label is reactivated only afterwards. White restores the alpha
            // that the last fade took to zero, and zero scale is where the pop-up starts.
            _text_blast.gameObject.SetActive(true);
            _text_blast.color = Color.white;
            _text_blast.transform.localScale = Vector3.zero;

            // Scale steps take 1.55 s in total: a pop from 0 to 1.4, a settle to 1, then a slow
            // shrink to 0.95 and 0.8. The fade starts at 1.5 s and lasts 0.5 s, so the whole
            // sequence ends at 2.0 s and then hides the label.
            _ballBlasTween = DOTween.Sequence()
                                    .Append(_text_blast.transform.DOScale(1.4f,0.25f))
                                    .Append(_text_blast.transform.DOScale(0.9f,0.15f))
                                    .Append(_text_blast.transform.DOScale(1.1f, 0.1f))
                                    .Append(_text_blast.transform.DOScale(1f, 0.1f))
                                    .Append(_text_blast.transform.DOScale(0.95f, 0.7f))
                                    .Append(_text_blast.transform.DOScale(0.8f, 0.25f))
                                    .Insert(1.5f, _text_blast.DOFade(0f, 0.5f))
                                    .OnComplete(() => {
                                        _text_blast.gameObject.SetActive(false);
                                    });
        }
    }

    public override void Close(bool direct = false) {
        _effect_xingxing.gameObject.SetActive(false);
        base.Close(direct);
    }

    public void SetScore(int curScore) {
        if (_text_score != null) {
            _text_score.text = curScore.ToString();
        }
    }

    /// <summary>
    /// Entering game-over hides both effects. Leaving it shows only effect_xingxing, and
    /// effect_jingjie stays hidden until ShowWarningEffect turns it on.
    /// </summary>
    public void SetGameState(bool bIsGameOver) {
        _bIsGameOverState = bIsGameOver;
        //  设置成GameOver的预警倒计时预警时 关闭界面上的报警
        if (_bIsGameOverState) {
            if (_effect_jingjie) {
                _effect_jingjie.gameObject.SetActive(false);
            }
            if (_effect_xingxing) {
                _effect_xingxing.gameObject.SetActive(false);
            }
        } else {
            if (_effect_xingxing) {
                _effect_xingxing.gameObject.SetActive(true);
            }
        }
    }

    public void ShowWarningEffect(bool enable) {
        //  如果现在是游戏结束状态  直接返回  不播放预警
        if (_bIsGameOverState) {
            _effect_jingjie.gameObject.SetActive(false);
            return;
        }

        _effect_jingjie.gameObject.SetActive(enable);
    }
}
