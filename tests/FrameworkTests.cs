using System.IO;
using System.Linq;
using Dalmevia;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void BootCachesPackAssetsRunsTheLaunchLoaderAndServesSheetsTextsAndPrefabs()
    {
        World.Start();
        // The pack-asset cache state recorded a full local set and cached the bundles with their hashes.
        Assert.True(PlayerPrefs.HasKey(EPlayerPrefs.Valid_full_manifest_version_code.ToString()));
        Assert.True(Caching.defaultCache.spaceOccupied > 0);
        // The launch loader loaded the manifest and the sheets; LaunchComplete opened home.
        Assert.NotNull(V.Pool<VMainfestPool>().project2manifest[EProject.Resources]);
        Assert.Equal(22, V.SheetData<Dalmevia.TextSheetData>().rows.Count);
        Assert.Equal("PLAY", VTools.GetLanguageText(10001));
        Assert.True(World.IsOpen<HomePanel>());

        string path = "bundle_resources/assets/vmodels/item_score_add.prefab.bundle";
        string loaded = null;
        V.Pool<VPrefabPool>().PreInstances(path, 2, (p, args) => loaded = p);
        World.Wait(0.2f);
        Assert.Equal(path, loaded);
        GameObject a = V.Pool<VPrefabPool>().GetInstance(path), b = V.Pool<VPrefabPool>().GetInstance(path);
        Assert.NotSame(a, b);
        Assert.NotNull(a.transform.Find("text_add_score"));
    }

    [Fact]
    public void PoolsReuseInstancesAndAtlasSpritesAndLoaderGivesUpAfterThreeFailures()
    {
        World.Start();
        // A retrieved instance is parked inactive under the pool root and handed out again.
        string path = "bundle_resources/assets/vcomponents/effect_drop.prefab.bundle";
        V.Pool<VPrefabPool>().PreInstances(path, 1);
        World.Wait(0.2f);
        GameObject first = V.Pool<VPrefabPool>().GetInstance(path);
        V.Pool<VPrefabPool>().RetrieveInstance(first);
        Assert.False(first.activeSelf);
        Assert.Equal(V.Pool<VPrefabPool>().poolRoot.transform, first.transform.parent);
        Assert.Same(first, V.Pool<VPrefabPool>().GetInstance(path));
        // An object that the pool did not make is destroyed, not kept.
        var stranger = new GameObject("stranger");
        V.Pool<VPrefabPool>().RetrieveInstance(stranger);
        World.Wait(0.1f);
        Assert.True(stranger == null);
        // The empty-object pool needs no asset.
        Assert.NotNull(V.Pool<VGameObjectPool>().GetInstance());
        // Atlas sprites by name, null for a name the atlas lacks.
        Assert.Equal("btn_sound_off", V.Pool<VAtlasPool>().GetSprite("common", "btn_sound_off").name);
        Assert.Null(V.Pool<VAtlasPool>().GetSprite("common", "no_such_sprite"));

        // A bundle that can be had neither from the cache nor from disk fails three times, then
        // completes with no asset, and later requests for it complete at once.
        Caching.ClearCache();
        string file = Path.Combine(Application.streamingAssetsPath, "android/bundle_resources/assets/veffects/effect_star.prefab.bundle");
        File.Move(file, file + ".away");
        try
        {
            string effect = "bundle_resources/assets/veffects/effect_star.prefab.bundle";
            int calls = 0;
            V.Pool<VEffectPool>().LoadAsset(effect, (p, args) => calls++);
            World.Wait(1);
            Assert.Equal(1, calls);
            Assert.Null(V.Pool<VEffectPool>().GetAsset(effect));
            Assert.Equal(1, UnityEngine.Debug.lines.Count(l => l.Contains("加载资源出错") && l.Contains("effect_star")));
        }
        finally
        {
            File.Move(file + ".away", file);
        }

        // A bundle asked for as cached and, while it loads, again as a dependency stays only in
        // the cache, so the idle release of dependencies leaves it loaded.
        string line = "bundle_resources/assets/vmodels/dead_line.prefab.bundle";
        V.LoadModule().LoadBundle(VTools.GetAssetDependInfoList(line)[0], null, false, true, true);
        V.LoadModule().LoadBundle(VTools.GetAssetDependInfoList(line)[0], null, true);
        World.Wait(2);
        Assert.Null(V.LoadModule().GetDependBundle(line));
        Assert.True(V.LoadModule().GetCacheBundle(line).bundle != null);
    }

    [Fact]
    public void GameMachineEntersTheCacheStateAgainComparesVersionsAndEndsALoadThatCannotStart()
    {
        World.Start();
        var machine = V.GameMachine<VGameMachine>();
        bool? cached = null;
        machine.Enter<VPackAssetsCacheState>(new VGameStateArgs(ok => cached = ok, 0, 1));
        World.Wait(2);
        Assert.True(cached);

        var a = ScriptableObject.CreateInstance<VAssetsVersionInfo>();
        var b = ScriptableObject.CreateInstance<VAssetsVersionInfo>();
        a.supportMinVersionCode = "2.0";
        b.supportMinVersionCode = "1.5";
        Assert.True(a > b);
        Assert.True(b < a);
        Assert.False(b > a);
        Assert.False(a < b);

        // A loader that is not the registered one cannot start, so loading ends with false.
        bool? loaded = null;
        machine.Enter<VLoadingState>(new LoadingStateArgs(new VSingleSceneLoader(), ok => loaded = ok));
        World.Wait(1);
        Assert.False(loaded);
        Assert.False(machine.isInState<VLoadingState>());
    }

    [Fact]
    public void AudioUnitPlaysItsRowAndGoesBackToSleeping()
    {
        World.Start();
        var click = V.Pool<VSheetDataPool>().GetSheet<Dalmevia.AudioSheetData>().GetRowData(10001);
        var unit = new VAudio();
        unit.AttachClip(click);
        Assert.Equal(EAudioState.Loading, unit.state);
        for (int i = 0; i < 20; i++) { StandIn.Frame(StandIn.FrameTime); unit.DoUpdate(); }
        Assert.Equal(EAudioState.Playing, unit.state);
        for (int i = 0; i < 30; i++) { StandIn.Frame(StandIn.FrameTime); unit.DoUpdate(); }
        Assert.Equal(EAudioState.Sleeping, unit.state);

        // With except set and the music's id, the effects pause or stop and the music plays on.
        V.AudioModule().Play(20001);
        V.AudioModule().Play(10004);
        World.Wait(0.2f);
        System.Func<int> playing = () => StandIn.Objects.SelectMany(g => g.GetComponents<AudioSource>()).Count(s => s.isPlaying);
        Assert.Equal(2, playing());
        V.AudioModule().Pause(20001, true);
        Assert.Equal(EAudioState.Playing, V.AudioModule().currentMusic.state);
        Assert.Equal(1, playing());
        V.AudioModule().Clean(20001, true);
        Assert.Equal(EAudioState.Playing, V.AudioModule().currentMusic.state);
    }
}
