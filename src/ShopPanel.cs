/*
 * Shop screen listing ball skins from the item sheet. On the first RefreshShop it creates one
 * BallSkinShopItem per row under the "Content" node, ordered by productOrder; every refresh then
 * updates the coin label and calls RefreshItem on each existing item. The not-enough-coins overlay
 * is hidden on each Open, is shown through ShowCoinNotEnoughPanel, and its OK button hides it
 * again.
 */
using Dalmevia;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class ShopPanel : VPanel {

    RectTransform _shop_bg;
    RectTransform _not_enough_panel;
    UnityEngine.UI.Button _button_cant_afford_ok;
    UnityEngine.UI.Button _button_back;
    Dictionary<int, Balls_bounce_blast_itemRowData> _dataDict;

    UnityEngine.UI.Text _no_coin_text,_button_cant_afford_ok_text;
    UnityEngine.UI.Text _text_money;
    UnityEngine.UI.Text _text_title;

    List<BallSkinShopItem> _ballSkinShopItems = new List<BallSkinShopItem>();

    public ShopPanel() : base("shop_panel", int.MinValue) {
    }
    /// <summary>
    /// Loads the sheet's dictionary on first read. A set value replaces it, and setting null makes
    /// the next read load from the sheet again.
    /// </summary>
    public Dictionary<int, Balls_bounce_blast_itemRowData> DataDict {
        get {
            if (_dataDict==null) {
                _dataDict = V.SheetData<Balls_bounce_blast_itemSheetData>().key2RowDataDict;
            }
            return _dataDict;
        }

        set {
            _dataDict = value;
        }
    }

    public override void DoStart() {
        base.DoStart();

        _shop_bg = GetComponentInNode<RectTransform>("Content");
        _not_enough_panel= GetComponentInNode<RectTransform>("not_enough_panel");
        _button_cant_afford_ok = GetComponentInNode<Button>("button_cant_afford_ok");
        _button_back = GetComponentInNode<Button>("button_back");
        _no_coin_text= GetComponentInNode<Text>("no_coin_text");
        _text_title= GetComponentInNode<Text>("text_title");
        _text_money = GetComponentInNode<Text>("text_money");
        _button_cant_afford_ok_text= GetComponentInNode<Text>("button_cant_afford_ok_text");
        _button_cant_afford_ok = GetComponentInNode<Button>("button_cant_afford_ok");


        _button_cant_afford_ok.onClick.AddListener(() => {
            MyTools.DoClickScale(_button_cant_afford_ok.gameObject, () => {
                ShowCoinNotEnoughPanel(false);
            });
        });
        
        // Back skips the click-scale step; it closes the shop before reopening the home panel.
        _button_back.onClick.AddListener(() => {
            this.Close();
            V.AudioModule().Play(PreSetSoundType.PST_BTN_CLICK);
            V.UIModule<MUIModule>().OpenPanel<HomePanel>();
        });
    }

    public override void UpdateLanguage(SystemLanguage currentLanguage) {
        base.UpdateLanguage(currentLanguage);
        _button_cant_afford_ok_text.text= VTools.GetLanguageText(10021);
        _no_coin_text.text= VTools.GetLanguageText(10022);
        _text_title.text= VTools.GetLanguageText(10023);
    }

    public override void Open(bool direct, params object[] args) {
        base.Open(direct, args);
        _not_enough_panel.gameObject.SetActive(false);
        RefreshShop();
        
    }

    public override void Close(bool direct = false) {
        base.Close(direct);
    }

    public void RefreshShop() {
        _text_money.text = PlayerInfoData.Instance.PlayerCoin.ToString();
        //  第一次刷新时创建  之后就先刷新数据  再重排序
        if (_ballSkinShopItems.Count==0) {
            int orderCount = 1;
            // Each pass scans the dictionary for the row whose productOrder equals orderCount, so
            // orders 1, 2, 3 are added in that order whatever the dictionary order. Orders must
            // run from 1 without gaps or repeats: a pass with no match leaves orderCount
            // unchanged, so no row after a gap is ever added, and of two rows sharing an order
            // only one is added.
            for (int j = 0; j < DataDict.Count; j++) {
                foreach (var item in DataDict) {
                    if (item.Value.productOrder==orderCount) {
                        _ballSkinShopItems.Add(new BallSkinShopItem(_shop_bg.transform, item.Value));
                        orderCount++;
                        break;
                    }
                }
            }

        }

        foreach (var item in _ballSkinShopItems) {
            item.RefreshItem();  
        }

    }

    public void ShowCoinNotEnoughPanel(bool enable) {
        _not_enough_panel.gameObject.SetActive(enable);
    }

}
