/*
 * Pause menu shown over the game. Opening it pauses the gaming logic and closing it resumes the
 * logic, so every path that calls Close also unpauses. Restart and Home both turn the current
 * score into coins at one coin per 100 points before leaving, while Continue only closes. Title
 * and button labels come from language texts in UpdateLanguage.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : VPanel {
    Text _text_title;
    UnityEngine.UI.Button _button_restart;
    UnityEngine.UI.Button _button_continue;
    UnityEngine.UI.Button _button_home;
    UnityEngine.UI.Text _button_restart_text;
    UnityEngine.UI.Text _button_continue_text;
    UnityEngine.UI.Text _button_home_text;

    public PausePanel() : base("pause_panel", int.MinValue) {
    }

    public override void DoStart() {
        base.DoStart();
        _text_title = GetComponentInNode<Text>("text_title");
        _button_continue_text = GetComponentInNode<Text>("button_continue_text");
        _button_restart_text = GetComponentInNode<Text>("button_restart_text");
        _button_home_text = GetComponentInNode<Text>("button_home_text");

        _button_restart = GetComponentInNode<UnityEngine.UI.Button>("button_restart");
        _button_continue = GetComponentInNode<UnityEngine.UI.Button>("button_continue");
        _button_home = GetComponentInNode<UnityEngine.UI.Button>("button_home");

        _button_restart.onClick.AddListener(() => {
            MyTools.DoClickScale(_button_restart.gameObject, OnRestartBtnClick);
        });

        _button_continue.onClick.AddListener(() => {
            MyTools.DoClickScale(_button_continue.gameObject, () => {
                MagicSingleton<MagicSdk>.Instance.onEvent("Continue_pause");
                this.Close();
            });
        });

        _button_home.onClick.AddListener(() => {
            MyTools.DoClickScale(_button_home.gameObject, OnHomeBtnClick);
        });
    }

    public override void UpdateLanguage(SystemLanguage currentLanguage) {
        base.UpdateLanguage(currentLanguage);

        _text_title.text = VTools.GetLanguageText(10002);
        _button_restart_text.text = VTools.GetLanguageText(10003);             //菜单界面的RestartText
        _button_continue_text.text = VTools.GetLanguageText(10004);            //菜单界面的ContinueText
        _button_home_text.text = VTools.GetLanguageText(10020); // "Home";
    }

    public override void Open(bool direct, params object[] args) {
        // The game is paused before base.Open runs, and in Close the resume comes after
        // base.Close.
        V.Scene<NormalGamingScene>().GamingLogicMgr.PauseGame(true, false);
        base.Open(direct, args);
    }

    public override void Close(bool direct = false) {
        base.Close(direct);
        V.Scene<NormalGamingScene>().GamingLogicMgr.PauseGame(false, false);
    }

    void OnRestartBtnClick() {
        MagicSingleton<MagicSdk>.Instance.onEvent("Restart_pause");

        // Integer division: a score of 1250 adds 12 coins, and a score of 99 adds none.
        PlayerInfoData.Instance.PlayerCoin += V.Scene<NormalGamingScene>().GamingLogicMgr.GamingScore / 100;
        UnityEngine.Debug.Log("得到金币" + V.Scene<NormalGamingScene>().GamingLogicMgr.GamingScore / 100);

        // Close runs after RestartGame, so the resume call in the Close override follows the
        // restart.
        V.Scene<NormalGamingScene>().GamingLogicMgr.RestartGame(false);
        this.Close();
    }

    void OnHomeBtnClick() {
        MagicSingleton<MagicSdk>.Instance.onEvent("Home_pause");

        // The balance is captured before the award, so BackToHome receives the old balance and the
        // increment (e.g. 40 and 12, while the stored balance becomes 52). This is the same pair
        // HomePanel.Open reads from args[1] and args[2].
        int originalCoin = PlayerInfoData.Instance.PlayerCoin;
        int toAddCoin = V.Scene<NormalGamingScene>().GamingLogicMgr.GamingScore / 100;
        PlayerInfoData.Instance.PlayerCoin += toAddCoin;
        UnityEngine.Debug.Log("得到金币" + V.Scene<NormalGamingScene>().GamingLogicMgr.GamingScore / 100);

        V.UIModule<MUIModule>().ClosePanel(null, true);
        V.Scene<NormalGamingScene>().GamingLogicMgr.BackToHome(originalCoin, toAddCoin);

    }
}
