/*
 * Thank-you dialog shown after rating or mailing. DoStart finds three labels and the OK button,
 * and UpdateLanguage fills the labels from language texts. OK closes the panel once the
 * click-scale callback fires, and Open and Close add nothing to the base behavior.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;
public class RateThanksPanel : VPanel {

    Text _text_title;
    Text _text_thanks;
    UnityEngine.UI.Text _button_ok_text;
    UnityEngine.UI.Button _button_ok;

    public RateThanksPanel() : base("rate_thanks_panel", int.MinValue) {
    }

    public override void DoStart() {
        base.DoStart();
        _text_title = GetComponentInNode<UnityEngine.UI.Text>("text_title");
        _text_thanks= GetComponentInNode<UnityEngine.UI.Text>("text_thanks");
        _button_ok_text = GetComponentInNode<UnityEngine.UI.Text>("button_ok_text");
        _button_ok = GetComponentInNode<UnityEngine.UI.Button>("button_ok");

        _button_ok.onClick.AddListener(() => {
            MyTools.DoClickScale(_button_ok.gameObject, () => {
                // Closing waits for DoClickScale to call back, so the panel stays up while the
                // button's scale effect plays.
                this.Close();
            });
        });
    }

    public override void UpdateLanguage(SystemLanguage currentLanguage) {
        base.UpdateLanguage(currentLanguage);
        _text_title.text = VTools.GetLanguageText(10015);
        _text_thanks.text = VTools.GetLanguageText(10016);
        _button_ok_text.text = VTools.GetLanguageText(10017);
    }

    public override void Open(bool direct = false, params object[] args) {
        base.Open(direct, args);
        
    }

    public override void Close(bool direct = false) {

        base.Close(direct);
    }
}
