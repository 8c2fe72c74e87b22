/*
 * Builds one row of the ball-skin shop from a pooled prefab and a data row, and handles buying and
 * equipping that skin. Ownership is kept in PlayerPrefs under "<productID>_unlock", and the
 * equipped skin in PlayerInfoData.CurEquipBallStyleId. RefreshItem reads those two stores to
 * decide which of the buy button, USE button and equipped badge are shown. Both button handlers
 * end by asking ShopPanel to refresh.
 */
using DG.Tweening;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class BallSkinShopItem : VSyncGamObject
{
    private Button _buy_btn;

    private Button _equip_btn;

    private Text _equip_btn_text;

    private Text _skin_name_text;

    private Text _buy_btn_text;

    private Image _equipped_img;

    private Image _bg;

    private Balls_bounce_blast_itemRowData _data;

    public BallSkinShopItem(Transform parent, Balls_bounce_blast_itemRowData data)
        : base("bundle_resources/assets/vcomponents/ball_skin_shop_item.prefab.bundle", V.Pool<VPrefabPool>())
    {
        transform.SetParent(parent);
        transform.localScale = Vector3.one;

        _bg = transform.GetComponent<Image>();
        _buy_btn = transform.Find("buy_btn").GetComponent<Button>();
        _equip_btn = transform.Find("equip_btn").GetComponent<Button>();
        _equip_btn_text = transform.Find("equip_btn/equip_btn_text").GetComponent<Text>();
        _skin_name_text = transform.Find("skin_name_text").GetComponent<Text>();
        _buy_btn_text = transform.Find("buy_btn/img_coin/buy_btn_text").GetComponent<Text>();
        _equipped_img = transform.Find("equipped_img").GetComponent<Image>();
        _data = data;
        // The background is looked up in the "shop" atlas by product ID, so productID 10003 reads
        // "shop_skin/img_skin_10003".
        _bg.sprite = V.Pool<VAtlasPool>().GetSprite("shop", "shop_skin/img_skin_" + data.productID);
        _skin_name_text.text = _data.productName;
        _buy_btn_text.text = _data.productPrice.ToString();
        _equip_btn_text.text = "USE";
        // The equip work runs inside DoClickScale's callback. It stores the skin as equipped, logs
        // to both analytics sinks with the ID minus 10000 (10003 is logged as 3), then refreshes
        // the shop.
        _equip_btn.onClick.AddListener(() => MyTools.DoClickScale(_equip_btn.gameObject, () =>
        {
            NormalSingleton<PlayerInfoData>.Instance.CurEquipBallStyleId = _data.productID;
            MagicSingleton<MagicSdk>.Instance.onEvent("Skin_equipped", (_data.productID - 10000).ToString());
            GameAnalytics.NewDesignEvent("Skin_equipped", _data.productID - 10000);
            V.UIModule<MUIModule>().GetPanel<ShopPanel>().RefreshShop();
        }, true));

        _buy_btn.onClick.AddListener(() => 
        {
            V.AudioModule().Play(10002);
            // Only unlockCondition 0 is a coin purchase; for any other value the click only plays
            // the sound.
            switch (_data.unlockCondition)
            {
                case 0:
                    // Equal coins are enough: 500 coins buys a skin priced 500 and leaves 0. The
                    // unlock flag is written and the price deducted before the effect starts.
                    if (NormalSingleton<PlayerInfoData>.Instance.PlayerCoin >= _data.productPrice)
                    {
                        MagicSingleton<MagicSdk>.Instance.onEvent("Skin_purchase", (_data.productID - 10000).ToString());
                        GameAnalytics.NewDesignEvent("Skin_purchase", _data.productID - 10000);
                        PlayerPrefs.SetInt(_data.productID + "_unlock", 1);
                        NormalSingleton<PlayerInfoData>.Instance.PlayerCoin -= _data.productPrice;
                        // The shop refresh is attached as the completion callback of the tween
                        // that PlayBuySuccessEffect returns.
                        PlayBuySuccessEffect().OnComplete(() =>
                        {
                            V.UIModule<MUIModule>().GetPanel<ShopPanel>().RefreshShop();
                        });
                    }
                    else
                    {
                        V.UIModule<MUIModule>().GetPanel<ShopPanel>().ShowCoinNotEnoughPanel(true);
                    }
                    break;
                case 1:
                    break;
            }
        });
    }

    /// <summary>
    /// Disables the buy button so it can't be pressed again mid-animation. Then shrinks it linearly
    /// to zero over 0.25 s and returns that tween for the caller to chain onto.
    /// </summary>
    private Tween PlayBuySuccessEffect()
    {
        _buy_btn.interactable = false;
        return _buy_btn.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.Linear).OnComplete(() =>
        {
            _equipped_img.transform.localScale = Vector3.zero;
            _equipped_img.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.Linear).OnComplete(() =>
            {
                _buy_btn.interactable = true;
                _buy_btn.transform.localScale = Vector3.one;
                _buy_btn.gameObject.SetActive(false);
            });
        });
    }

    public void RefreshItem()
    {
        // A skin counts as owned if it is unlocked by default or bought; productID 10003 checks
        // the key "10003_unlock".
        bool isUnlocked = _data.isUnlockDefault == 1 || PlayerPrefs.GetInt(_data.productID + "_unlock", 0) == 1;
        _buy_btn.gameObject.SetActive(!isUnlocked);
        // Both owned-only widgets are hidden first, so a locked skin shows just the buy button. An
        // owned skin then shows the badge if it is the current one, else the USE button.
        _equipped_img.gameObject.SetActive(false);
        _equip_btn.gameObject.SetActive(false);
        if (isUnlocked)
        {
            bool isNowUse = NormalSingleton<PlayerInfoData>.Instance.CurEquipBallStyleId == _data.productID;
            _equipped_img.gameObject.SetActive(isNowUse);
            _equip_btn.gameObject.SetActive(!isNowUse);
        }
    }

    public override void DoDestroy()
    {
        base.DoDestroy();
    }
}
