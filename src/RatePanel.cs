/*
 * Rating prompt with five tappable stars and rate, mail and decline buttons. Open picks either a
 * star layout or a plain layout from two flags in its arguments, and Close resets the layout and
 * unlights every star so the next Open starts clean. A star tap or the rate button goes through
 * OnRate, which marks the player as rated and, after 0.25 s, swaps this panel for RateThanksPanel.
 * Mailing does the same delayed swap without marking a rating.
 */
using Dalmevia;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
public class RatePanel : VPanel {

    Text _text_title;
    Text _text_fun;
    UnityEngine.UI.Text _button_mail_text,_button_rate_text, _button_thanks_text;
    List<UnityEngine.UI.Button> _button_star_list = new List<UnityEngine.UI.Button>();
    UnityEngine.UI.Button _button_rate;
    UnityEngine.UI.Button _button_mail;
    UnityEngine.UI.Button _button_thanks;

    RectTransform _other_widget_rectTrans;
    RectTransform _star_bg;
    RectTransform _normal_bg;

    /// <summary>
    /// Yellow star images, with index 0 holding star 1; STAR_NUM is a const, so it can size this
    /// array even though it is declared below.
    /// </summary>
    UnityEngine.UI.Image[] _content_star_Array = new UnityEngine.UI.Image[STAR_NUM];

    const int STAR_NUM = 5;
    /// <summary>
    /// The lowest star count that counts as a real rating and opens the store page.
    /// </summary>
    const int STAR_RATE = 4;

    public RatePanel() : base("rate_panel", int.MinValue) {
    }

    public override void DoStart() {
        base.DoStart();
        _text_title = GetComponentInNode<UnityEngine.UI.Text>("text_title");
        _text_fun= GetComponentInNode<UnityEngine.UI.Text>("text_fun");
        _button_mail_text = GetComponentInNode<UnityEngine.UI.Text>("button_mail_text");
        _button_thanks_text = GetComponentInNode<UnityEngine.UI.Text>("button_thanks_text");
        _button_rate_text = GetComponentInNode<UnityEngine.UI.Text>("button_rate_text");
        _button_rate = GetComponentInNode<UnityEngine.UI.Button>("button_rate");
        _button_mail = GetComponentInNode<UnityEngine.UI.Button>("button_mail");
        _button_thanks = GetComponentInNode<UnityEngine.UI.Button>("button_thanks");

        _other_widget_rectTrans = GetComponentInNode<RectTransform>("other_parent");
        _star_bg = GetComponentInNode<RectTransform>("star_bg");
        _normal_bg = GetComponentInNode<RectTransform>("normal_bg");

        // Runs from 1 so that i matches the node names star_grey_1 to star_grey_5 and
        // star_yellow_1 to star_yellow_5.
        for (int i = 1; i <= STAR_NUM; i++) {
            var itemBg = GetComponentInNode<Button>("star_grey_" + i);
            _button_star_list.Add(itemBg);
            _content_star_Array[i - 1] = GetComponentInNode<Image>("star_yellow_" + i);
            // A copy is made per iteration because the for variable is shared by all the lambdas;
            // without it, every listener would read 6 after the loop and index past the array.
            var index = i;
            itemBg.onClick.AddListener(() => {
                // Tapping star 3 lights yellow stars 0 to 2 and calls OnRate(false), since 3 < 4;
                // star 4 or 5 calls OnRate(true). Stars lit here stay lit until Close.
                int curCount = index;
                for (int j = 0; j < curCount; j++) {
                    _content_star_Array[j].gameObject.SetActive(true);
                }

                OnRate(curCount >= STAR_RATE);

            });
        }

        _button_thanks.onClick.AddListener(() => {
            MyTools.DoClickScale(_button_thanks.gameObject, () => {
                //  关闭界面
                MagicSingleton<MagicSdk>.Instance.onEvent("No_rate");
                this.Close();
            });
        });

        _button_rate.onClick.AddListener(() => {
            MyTools.DoClickScale(_button_rate.gameObject, () => {
                OnRate(true);
                MagicSingleton<MagicSdk>.Instance.onEvent("Rate_rate");
            });
        });

        _button_mail.onClick.AddListener(() => {
            MyTools.DoClickScale(_button_mail.gameObject, () => {
                //  发送邮件
                MagicSDKUtil.SendEmailToUS();

                MagicSingleton<MagicSdk>.Instance.onEvent("Mail_rate");

                DOVirtual.DelayedCall(0.25f,()=>{
                    this.Close();
                    V.UIModule<MUIModule>().OpenPanel<RateThanksPanel>();
                }
                );

            });
        });
    }

    public override void UpdateLanguage(SystemLanguage currentLanguage) {
        base.UpdateLanguage(currentLanguage);
        _text_title.text = VTools.GetLanguageText(10010);
        _text_fun.text=VTools.GetLanguageText(10011);
        _button_mail_text.text = VTools.GetLanguageText(10013);
        _button_thanks_text.text = VTools.GetLanguageText(10014);
        _button_rate_text.text = VTools.GetLanguageText(10012);
    }

    /// <summary>
    /// HasRated is set for every rating, including low star counts; only a real rating opens the
    /// store. Closing this panel and opening the thanks panel is delayed by 0.25 s.
    /// </summary>
    void OnRate(bool isRealRate) {
        //  打开AppStore进行评分
        PlayerInfoData.Instance.HasRated = true;
        if (isRealRate) {
            MagicSDKUtil.OpenAppStoreURL();     // 评分
        }

        DOVirtual.DelayedCall(0.25f, () => {
            this.Close();
            V.UIModule<MUIModule>().OpenPanel<RateThanksPanel>();
            }
        );

    }

    public override void Open(bool direct = false, params object[] args) {
        base.Open(direct, args);

        // At least two bool arguments are required; missing or non-bool values make this throw.
        bool hasRated = (bool)args[0];
        bool hasEmailed = (bool)args[1];
        // The star layout is used only when the player has not rated yet but has emailed; the
        // widgets then move down to y -92. In every other case the plain layout is shown with the
        // widgets at y 0.
        if (hasRated || (!hasEmailed)) {
            _star_bg.gameObject.SetActive(false);
            _normal_bg.gameObject.SetActive(true);
            _other_widget_rectTrans.anchoredPosition = new Vector2(_other_widget_rectTrans.anchoredPosition.x, 0f);
        } else {
            _star_bg.gameObject.SetActive(true);
            _normal_bg.gameObject.SetActive(false);
            _other_widget_rectTrans.anchoredPosition = new Vector2(_other_widget_rectTrans.anchoredPosition.x, -92f);
        }

    }

    /// <summary>
    /// Everything Open or a star tap changed is undone before base.Close, so the layout does not
    /// depend on the previous visit.
    /// </summary>
    public override void Close(bool direct = false) {
        _star_bg.gameObject.SetActive(false);
        _normal_bg.gameObject.SetActive(false);
        _other_widget_rectTrans.anchoredPosition = new Vector2(_other_widget_rectTrans.anchoredPosition.x, 0f);
        for (int i = 0; i < _content_star_Array.Length; i++) {
            _content_star_Array[i].gameObject.SetActive(false);
        }
        base.Close(direct);
    }


}
