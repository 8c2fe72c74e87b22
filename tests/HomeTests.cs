/*
 * Drives the home screen through the UI the way a player would, by clicking named objects and
 * reading texts and sprites. It covers the sound toggle and its persistence across a restart, the
 * rate panel's thanks, rate, mail and star paths, and the shop's buy, refuse and equip flow up to
 * the next game. Results are read from PlayerInfoData, PlayerPrefs, the logged OpenURL lines, the
 * analytics events and the scene objects.
 */
using System.Linq;
using Dalmevia;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
    /// <summary>
    /// Reads the name of the sprite on the Image of a named object; it fails if the object, its
    /// Image or its sprite is missing.
    /// </summary>
    static string ImageSprite(string name) { return World.Find(name).GetComponent<Image>().sprite.name; }

    [Fact]
    public void SoundToggleMutesGlobalVolumeSwitchesTheIconAndIsKeptAfterRestart()
    {
        World.Start();
        Assert.Equal("btn_sound_on", ImageSprite("img_sfx"));
        World.Click("button_sfx");
        Assert.False(PlayerInfoData.Instance.IsGlobalMusicOn);
        Assert.Equal(0f, V.AudioModule().golbalVolume);
        Assert.Equal("btn_sound_off", ImageSprite("img_sfx"));

        // After the restart the icon and the zero volume are still in place, so the mute setting
        // is persisted and reapplied on boot.
        World.Restart();
        Assert.Equal("btn_sound_off", ImageSprite("img_sfx"));
        Assert.Equal(0f, V.AudioModule().golbalVolume);
        World.Click("button_sfx");
        Assert.Equal("btn_sound_on", ImageSprite("img_sfx"));
        Assert.Equal(1f, V.AudioModule().golbalVolume);
    }

    [Fact]
    public void RatePanelThanksRateAndMailPaths()
    {
        World.Start();
        World.Click("button_rate");
        Assert.True(World.IsOpen<RatePanel>());
        Assert.Equal("RATE US", World.Text("text_title"));
        // Opened from the home button, the panel shows its normal layout without the star
        // background.
        Assert.Null(World.Find("star_bg"));
        World.Click("button_thanks");
        Assert.False(World.IsOpen<RatePanel>());
        // Closing through thanks does not count as rating.
        Assert.False(PlayerInfoData.Instance.HasRated);

        World.Click("button_rate");
        // After the first click opens the panel, the second click on button_rate rates: HasRated
        // becomes true and the store page URL is logged.
        World.Click("button_rate");
        Assert.True(PlayerInfoData.Instance.HasRated);
        Assert.True(World.Logged("OpenURL https://play.google.com/store/apps/details?id=com.dalmevia.ballpop"));
        Assert.True(World.IsOpen<RateThanksPanel>());
        Assert.Equal("Thanks for your feedback!", World.Text("text_thanks"));
        World.Click("button_ok");
        Assert.False(World.IsOpen<RateThanksPanel>());

        World.Click("button_rate");
        // The mail path also ends on the thanks panel, after a mailto URL is opened.
        World.Click("button_mail");
        Assert.True(World.Logged("OpenURL mailto:"));
        Assert.True(World.IsOpen<RateThanksPanel>());
    }

    [Fact]
    public void StarsShowOnlyForNotRatedButEmailedAndLowStarsOnlyMarkRated()
    {
        World.Start();
        // Opened this way, the panel shows the star layout instead of the normal one.
        V.UIModule<MUIModule>().OpenPanel<RatePanel>(false, null, false, true);
        World.Wait(1);
        Assert.NotNull(World.Find("star_bg"));
        Assert.Null(World.Find("normal_bg"));
        // Three stars fill up to the third star, mark the player as rated without opening the
        // store, and after a wait swap the rate panel for the thanks panel.
        Program.Click("star_grey_3");
        Assert.NotNull(World.Find("star_yellow_3"));
        Assert.Null(World.Find("star_yellow_4"));
        Assert.True(PlayerInfoData.Instance.HasRated);
        Assert.False(World.Logged("OpenURL https"));
        World.Wait(1);
        Assert.False(World.IsOpen<RatePanel>());
        Assert.True(World.IsOpen<RateThanksPanel>());

        V.UIModule<MUIModule>().OpenPanel<RatePanel>(false, null, false, true);
        World.Wait(1);
        // Four stars do open the store page.
        World.Click("star_grey_4");
        Assert.True(World.Logged("OpenURL https"));
    }

    [Fact]
    public void ShopListsSkinsBuysWithCoinsRefusesWithoutEquipsAndTheNextGameUsesTheSkin()
    {
        // Starts with 150 coins, which is enough for one skin and not for two.
        World.Start(new { PlayerCoin = 150, HasGuided = 1 });
        // Clearing the recorded events lets the following checks see only what the shop itself
        // logs.
        GameAnalytics.designEvents.Clear();
        World.Click("button_shop");
        Assert.True(World.IsOpen<ShopPanel>());
        Assert.False(World.IsOpen<HomePanel>());
        Assert.Contains(GameAnalytics.designEvents, e => e.Key == "Shop_count");
        var names = World.Find("Content").GetComponentsInChildren<Text>().Where(t => t.name == "skin_name_text").Select(t => t.text);
        Assert.Equal(new[] { "Classic", "Ocean", "Candy", "Night", "Mint" }, names);
        Assert.NotNull(World.Find("equipped_img"));

        // Buying the second skin costs 100 (150 to 50), sets its unlock key, refreshes the coin
        // text and logs the purchase with value 2.
        World.Click("buy_btn", 1);
        Assert.Equal(50, PlayerInfoData.Instance.PlayerCoin);
        Assert.Equal(1, PlayerPrefs.GetInt("10002_unlock"));
        Assert.Equal("50", World.Text("text_money"));
        Assert.Contains(GameAnalytics.designEvents, e => e.Key == "Skin_purchase" && e.Value == 2);

        // With 50 coins left, the next purchase is refused: the not-enough panel opens and the
        // coins stay as they were.
        World.Click("buy_btn");
        Assert.NotNull(World.Find("not_enough_panel"));
        Assert.Equal(50, PlayerInfoData.Instance.PlayerCoin);
        World.Click("button_cant_afford_ok");
        Assert.Null(World.Find("not_enough_panel"));

        World.Click("equip_btn");
        Assert.Equal(10002, PlayerInfoData.Instance.CurEquipBallStyleId);
        World.Click("button_back");
        Assert.True(World.IsOpen<HomePanel>());

        World.Click("button_play", 5);
        // The next game takes its background colour from the equipped skin's entry and loads that
        // skin's atlas.
        Assert.Equal((Color)Mydefine.Skin_Color_Dict[10002], Camera.main.backgroundColor);
        var ball = GameObject.Find("balls").transform.GetChild(0);
        Assert.Equal("img_ball_", ball.Find("ball_emoji").GetComponent<SpriteRenderer>().sprite.name.Substring(0, 9));
        Assert.Equal("img_light", ball.Find("ball_light").GetComponent<SpriteRenderer>().sprite.name);
        Assert.NotNull(V.Pool<VAtlasPool>().GetAsset("bundle_resources/assets/vatlases/ball_skin_10002.prefab.bundle"));
    }
}
