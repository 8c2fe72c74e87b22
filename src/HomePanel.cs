/*
 * Shows the home screen and routes the player from it. Widgets are fetched by node name once in
 * DoStart, and each button's action runs only after MyTools.DoClickScale invokes its callback.
 * Play starts the gaming scene and closes this panel, Shop swaps this panel for the shop, Rate
 * opens the rating panel on top, and the sound button flips the stored music flag. Open reads an
 * optional argument list to either show the stored coin total or animate a coin gain, and it
 * always refreshes the sound icon.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameAnalyticsSDK;

public class HomePanel : VPanel {
    UnityEngine.UI.Text _button_play_text;
    UnityEngine.UI.Text _text_money,_text_to_add_money;
    UnityEngine.UI.Button _button_play;
    UnityEngine.UI.Image _img_sfx;
    UnityEngine.UI.Button _button_rate;
    UnityEngine.UI.Button _button_sfx;
    UnityEngine.UI.Button _button_shop;
    ProductSheetData _productSheetData;

    public HomePanel() : base("home_panel", int.MinValue) { }

    public override void DoStart() {
        base.DoStart();

        _button_play_text = GetComponentInNode<UnityEngine.UI.Text>("button_play_text");
        _text_money= GetComponentInNode<UnityEngine.UI.Text>("text_money");
        _text_to_add_money= GetComponentInNode<UnityEngine.UI.Text>("text_to_add_money");
        _button_play = GetComponentInNode<UnityEngine.UI.Button>("button_play");
        _button_sfx= GetComponentInNode<UnityEngine.UI.Button>("button_sfx");
        _button_rate= GetComponentInNode<UnityEngine.UI.Button>("button_rate");
        _button_shop = GetComponentInNode<UnityEngine.UI.Button>("button_shop");
        _img_sfx = GetComponentInNode<UnityEngine.UI.Image>("img_sfx");

        _button_play.onClick.AddListener(() => {
            MyTools.DoClickScale(_button_play.gameObject, () => {
                MagicSingleton<MagicSdk>.Instance.onEvent("Play_main");

                var mainSceneSheetData = V.SheetData<SceneSheetData>();
                // The gaming scene's key must exist in the scene sheet or the dictionary lookup
                // throws before the scene launches.
                var sceneRow = mainSceneSheetData.key2RowDataDict[(int)SceneId.GamingScene];
                var sceneBundlePath = sceneRow.sceneBunldePath;
                // The completion callback given to Launch2Scene is empty, so nothing here reacts
                // to the launch outcome; the panel closes right after the call returns.
                V.Launch2Scene(V.SceneLoader<GamingSceneLoader>(), V.Scene<NormalGamingScene>(), sceneBundlePath, (success) => { });

                this.Close();
            });

        });

        _button_rate.onClick.AddListener(() => {
            MyTools.DoClickScale(_button_rate.gameObject, () => {
                MagicSingleton<MagicSdk>.Instance.onEvent("Rate");
                V.UIModule<MUIModule>().OpenPanel<RatePanel>(false, null, true, false);
            });
        });

        _button_shop.onClick.AddListener(() => {
            MyTools.DoClickScale(_button_shop.gameObject, () => {
                // The home panel is closed before the shop opens, so the two are never shown
                // together; the shop's back button reopens this panel.
                this.Close();
                GameAnalytics.NewDesignEvent("Shop_count");
                V.UIModule<MUIModule>().OpenPanel<ShopPanel>();
            });
        });

        _button_sfx.onClick.AddListener(() => {
            MyTools.DoClickScale(_button_sfx.gameObject, () => {

                // The flag is flipped before the icon refresh and the event, so both see the new
                // value: turning sound on sends "1", turning it off sends "2".
                PlayerInfoData.Instance.IsGlobalMusicOn = !PlayerInfoData.Instance.IsGlobalMusicOn;
                RefreshAudioSetting();
                MagicSingleton<MagicSdk>.Instance.onEvent("Sound_main", PlayerInfoData.Instance.IsGlobalMusicOn ? "1" : "2");
            });
        });
    }

    public override void UpdateLanguage(SystemLanguage currentLanguage) {
        base.UpdateLanguage(currentLanguage);

        _button_play_text.text = VTools.GetLanguageText(10001);
    }

    void RefreshAudioSetting() {
        // Both sprites come from the "common" atlas, and the choice follows the stored flag, so
        // the icon also stays correct when Open calls this.
        _img_sfx.sprite = V.Pool<VAtlasPool>().GetSprite("common", PlayerInfoData.Instance.IsGlobalMusicOn ? "btn_sound_on" : "btn_sound_off"); 
    }

    /// <summary>
    /// With no arguments, or with args[0] false, the stored PlayerCoin is shown. With args[0] true,
    /// args[1] and args[2] must be ints (the balance before the gain and the gain) and are animated
    /// instead; a wrong type makes the cast throw.
    /// </summary>
    public override void Open(bool direct = false, params object[] args) {
        base.Open(direct, args);
        if (args.Length>0) {
            bool isExit = (bool)args[0];
            if (isExit) {
                int originalCoin = (int)args[1];
                int toAddCoin = (int)args[2];
                PlayCoinAddAnimation(originalCoin, toAddCoin);
            } else {
                _text_money.text = PlayerInfoData.Instance.PlayerCoin.ToString();
            }
        } else {
            _text_money.text = PlayerInfoData.Instance.PlayerCoin.ToString();
        }
        RefreshAudioSetting();
    }
    /// <summary>
    /// Only the two labels change here; PlayerCoin itself is never written. Example: 250 and 12
    /// first show "250" and "+12". After 0.5 s both count over 1.2 s to "262" and "+0", and then
    /// the gain label is cleared.
    /// </summary>
    void PlayCoinAddAnimation(int originalCoin,int toAddCoin) {
        _text_money.text = originalCoin.ToString();
        _text_to_add_money.text = "+" + toAddCoin.ToString();

        // A zero gain skips the tween entirely, so a "+0" label is never shown and the money label
        // stays at the original value.
        if (toAddCoin==0) {
            _text_to_add_money.text = string.Empty;
            return;
        }
        Tween tween = DOVirtual.DelayedCall(0.5f, () => {
            //处理数据
            int target_left_coin = originalCoin + toAddCoin;
            int target_to_add_coin = 0;
            // OnComplete writes the final text again so the label ends on the exact number after
            // the scrambled numeral frames.
            _text_money.DOText(target_left_coin.ToString(), 1.2f, false, ScrambleMode.Numerals).SetEase(Ease.Linear).OnComplete(() => {
                _text_money.text = target_left_coin.ToString();
            });
            _text_to_add_money.DOText("+"+target_to_add_coin.ToString(), 1.2f, false, ScrambleMode.Numerals).SetEase(Ease.Linear).OnComplete(() => {
                _text_to_add_money.text = string.Empty;
            });

        });

    }
}
