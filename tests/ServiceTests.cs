/*
 * Checks the SDK glue and support services off device: the online-config parser, ad and exit
 * callbacks, design events from the shop, the cache tool, effect rows and their pool, language
 * switching, and the audio module. Each test boots a fresh World and then calls services directly
 * or through clicks. Results are read from return values, logged lines, PlayerPrefs, the saved
 * prefs file and the live object list. The language test edits config.ini and writes the packaged
 * text back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Dalmevia;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class ServiceTests
{
    [Fact]
    public void OnlineConfigParsingAndOffDeviceSdkRules()
    {
        World.Start();
        // Entries are brace-wrapped key=value pairs. Whitespace around key and value is trimmed,
        // and only the first '=' splits, so "{k=a=b}" gives "a=b". Keys match case-sensitively,
        // and a missing key or empty text gives "".
        Assert.Equal("1", MagicSDKUtil.ParseUMengOnlineConfig("{rate_pop=5}{ rate_pop_type = 1 }", "rate_pop_type"));
        Assert.Equal("a=b", MagicSDKUtil.ParseUMengOnlineConfig("{k=a=b}", "k"));
        Assert.Equal("5", MagicSDKUtil.ParseUMengOnlineConfig("x {rate_pop=\n5\t}", "rate_pop"));
        Assert.Equal("", MagicSDKUtil.ParseUMengOnlineConfig("{AD_BANNER=1}", "ad_banner"));
        Assert.Equal("", MagicSDKUtil.ParseUMengOnlineConfig("", "ad_banner"));

        // Off device the online parameters are empty: no rate board, no icons, no ad shown.
        Assert.Equal("", MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_OPTS));
        bool fiveStar;
        Assert.False(MagicSDKUtil.ShowRateBoard(9, false, out fiveStar));
        Assert.False(fiveStar);
        // A result of -1 means no icon. The ad calls still log their AD_INTERSTITIAL lookup.
        Assert.Equal(-1, MagicSDKUtil.GetInfo2HomeIcon());
        Assert.Equal(-1, MagicSDKUtil.GetInfo2OverIcon());
        MagicSDKUtil.ShowInterstialAD(3, false);
        MagicSDKUtil.ShowBannerAD(3, false);
        Assert.True(World.Logged("AD_INTERSTITIAL = "));

        // AdjustSdk ends early without online event ids, so it is not marked initialised.
        AdjustSdk.Instance.Create();
        // ADjustLastLoginTime is the key this test uses to tell whether Create ran to its end.
        Assert.False(PlayerPrefs.HasKey(Mydefine.PlayerPrefsKey.ADjustLastLoginTime.ToString()));
    }

    [Fact]
    public void AdCallbacksAreOneShotExclusiveAndReplaced()
    {
        World.Start();
        var sdk = MagicAndroidSDK.Instance;
        string calls = "";
        // The second SetVideoCallBack replaces the first pair. After the reward fires, neither the
        // close callback nor a repeated reward runs anything.
        sdk.SetVideoCallBack(() => calls += "r1", () => calls += "c1");
        sdk.SetVideoCallBack(() => calls += "r2", () => calls += "c2");
        sdk.GetSDKMessage("onRewarded,video,x");
        sdk.GetSDKMessage("onAdClosed,video,x");
        sdk.GetSDKMessage("onRewarded,video,x");
        Assert.Equal("r2", calls);

        // The interstitial close callback is also replaced and runs once. An unknown message is
        // only logged.
        sdk.SetIntertialADClosedCallback(() => calls += "i1");
        sdk.SetIntertialADClosedCallback(() => calls += "i2");
        sdk.GetSDKMessage("onAdClosed,interstitial,x");
        sdk.GetSDKMessage("onAdClosed,interstitial,x");
        sdk.GetSDKMessage("onUnknown,banner,x");
        Assert.Equal("r2i2", calls);
        Assert.True(World.Logged("广告回调onUnknown,banner,x"));

        // The exit message is only logged.
        sdk.GetExitListenerCallBack("onExit");
        new ExitListener().onExit();
        Assert.True(World.Logged("退出回调 ： onExit"));
    }

    [Fact]
    public void HomeAndShopSendDesignEvents()
    {
        // 500 coins lets the buy succeed so the equip button can follow.
        World.Start(new { PlayerCoin = 500 });
        GameAnalytics.designEvents.Clear();
        World.Click("button_shop");
        World.Click("buy_btn");
        World.Click("equip_btn");
        // The three events arrive in click order, and Skin_equipped carries the value 2.
        Assert.Equal(new[] { "Shop_count", "Skin_purchase", "Skin_equipped" }, GameAnalytics.designEvents.Select(e => e.Key));
        Assert.Equal(2f, GameAnalytics.designEvents[2].Value);
    }

    [Fact]
    public void CacheToolShowsTheCacheSizeClearsItAndDeletesPrefs()
    {
        World.Start();
        // A 3 MB bundle fetched with a hash goes to the cache.
        string file = Path.Combine(World.DataDir, "big.bundle");
        File.WriteAllBytes(file, new byte[3 * 1024 * 1024]);
        // The file is fetched as a bundle with a hash so that it lands in the cache at 3 MB.
        var www = UnityWebRequest.GetAssetBundle(file, Hash128.Parse("0123456789abcdef0123456789abcdef"), 0);
        www.Send();
        Assert.True(www.isDone);

        // Wired as a scene would: a label and two buttons set on the component.
        var tools = new GameObject("tools");
        var label = new GameObject("label").AddComponent<Text>();
        var cache = new GameObject("cache").AddComponent<Button>();
        var data = new GameObject("data").AddComponent<Button>();
        // The object stays inactive until the label and buttons are assigned, so the component's
        // startup code runs only after they are set.
        tools.SetActive(false);
        var component = tools.AddComponent<VCleanCacheTools>();
        component._label = label;
        component._cache_btn = cache;
        component._data_btn = data;
        tools.SetActive(true);
        World.Wait(0.1f);
        // The label shows the cache size in whole Mb. The cache button empties Caching, and the
        // data button deletes all prefs and leaves the saved file empty.
        Assert.Equal("当前缓存:3Mb", label.text);
        cache.onClick.Invoke();
        Assert.Equal("当前缓存:0Mb", label.text);
        Assert.Equal(0, Caching.defaultCache.spaceOccupied);
        Assert.True(PlayerPrefs.HasKey("StartUpTimes"));
        data.onClick.Invoke();
        Assert.False(PlayerPrefs.HasKey("StartUpTimes"));
        Assert.Empty(World.SavedPrefs().Properties());
    }

    [Fact]
    public void EffectRowLoadsUnderTheEffectShowsAfterDelayStopsAfterLastTimeAndReturnsToPool()
    {
        World.Start();
        // Row 1 loads its model hidden under the effect, shows it between 0.3 and 0.7 seconds, and
        // by 2.9 seconds the effect is destroyed and the model is back under the pool root.
        var effect = new VEffect(1);
        V.Scene<HomeScene>().AddGameObject(effect);
        World.Wait(0.3f);
        Transform model = effect.transform.GetChild(0);
        Assert.Equal("effect_star", model.name);
        Assert.False(model.gameObject.activeSelf);
        World.Wait(0.4f);
        Assert.True(model.gameObject.activeSelf);
        World.Wait(2.2f);
        Assert.True(effect.isDestroyed);
        Assert.False(model.gameObject.activeSelf);
        Assert.Equal(V.Pool<VEffectPool>().poolRoot.transform, model.parent);

        var endless = new VEffect(1, false);
        V.Scene<HomeScene>().AddGameObject(endless);
        // A lastTime of -1 keeps the effect running until Stop is called.
        endless.rowData.lastTime = -1;
        World.Wait(5);
        Assert.False(endless.isDestroyed);
        Assert.True(endless.asyncGameObject.activeSelf);
        endless.Stop();
        Assert.False(endless.asyncGameObject.activeSelf);
        endless.rowData.lastTime = 2;
    }

    [Fact]
    public void ForcedChineseShowsChineseAndChangingLanguageUpdatesOpenPanelsAndIsSaved()
    {
        string file = Path.Combine(Application.streamingAssetsPath, "config.ini");
        string packaged = File.ReadAllText(file);
        // Appending FORCE_LANGUAGE to the packaged config forces Chinese on the next start.
        File.WriteAllText(file, packaged + "\nFORCE_LANGUAGE=chinese");
        try
        {
            World.Start();
            Assert.Equal("开始", World.Text("button_play_text"));
        }
        finally { File.WriteAllText(file, packaged); }

        // Without the override the game shows English. ChangeLanguage updates the open home panel
        // and is saved, so it holds after Restart.
        World.Start();
        Assert.Equal("PLAY", World.Text("button_play_text"));
        V.GameConfig().ChangeLanguage(SystemLanguage.Chinese);
        Assert.Equal("开始", World.Text("button_play_text"));
        World.Restart();
        Assert.Equal("开始", World.Text("button_play_text"));
    }

    static int Units(string clip)
    {
        // Counts only playing sources whose clip has the given name.
        return StandIn.Objects.Count(g => g.GetComponent<AudioSource>() != null && g.GetComponent<AudioSource>().clip != null
            && g.GetComponent<AudioSource>().clip.name == clip && g.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void AudioModuleCapsCopiesReplacesMusicPausesStopsCleansAndKeepsVolumes()
    {
        World.Start();
        VAudioModule audio = V.AudioModule();
        // Five plays of 10001 leave three playing click units, so copies are capped at three.
        // 10006 adds one warning.
        for (int i = 0; i < 5; i++) audio.Play(10001);
        audio.Play(10006);
        World.Wait(0.25f);
        Assert.Equal(3, Units("click"));
        Assert.Equal(1, Units("warning"));

        // Playing 20002 replaces the current music 20001 instead of layering over it.
        audio.Play(20001);
        World.Wait(0.3f);
        Assert.Equal("bgm_home", audio.currentMusic.config.path.Split('/').Last().Replace(".wav.bundle", ""));
        audio.Play(20002);
        World.Wait(0.3f);
        Assert.Equal(1, Units("bgm_game"));
        Assert.Equal(0, Units("bgm_home"));

        audio.Pause(20002);
        Assert.Equal(EAudioState.Pausing, audio.currentMusic.state);
        audio.Resume(20002);
        Assert.Equal(EAudioState.Playing, audio.currentMusic.state);

        audio.Play(10006);
        audio.Play(10007);
        World.Wait(0.25f);
        // With true, Pause leaves 10006 playing and pauses the other effects. Clean with true
        // likewise keeps 10006, while plain Clean removes it.
        audio.Pause(10006, true);
        Assert.Equal(1, Units("warning"));
        Assert.Equal(0, Units("blast"));
        audio.Resume(10007);
        Assert.Equal(1, Units("blast"));
        audio.Stop(10007);
        World.Wait(0.05f);
        Assert.Equal(0, Units("blast"));
        audio.Clean(10006, true);
        Assert.Equal(1, Units("warning"));
        audio.Clean(10006);
        Assert.Equal(0, Units("warning"));

        audio.music_volume = 0.25f;
        // After Restart the music volume of 0.25 is kept and the effect volume of 2 reads back as
        // 1.
        audio.effect_volume = 2f;
        World.Restart();
        Assert.Equal(0.25f, V.AudioModule().music_volume);
        Assert.Equal(1f, V.AudioModule().effect_volume);
    }
}
