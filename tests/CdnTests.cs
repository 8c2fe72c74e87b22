using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dalmevia;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The CDN is played by a static file server on 127.0.0.1 over a copy of the packaged bundles.</summary>
public sealed class LoopbackCdn : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    /// <summary>
    /// Each instance gets its own folder under the temp path, so servers from different tests never
    /// share files.
    /// </summary>
    public readonly string Root = Path.Combine(Path.GetTempPath(), "ballgame-cdn", Guid.NewGuid().ToString("N"));
    public readonly List<string> Requests = new List<string>();
    public readonly string Url;

    public LoopbackCdn()
    {
        CopyDir(Path.Combine(Application.streamingAssetsPath, "android"), Path.Combine(Root, "android"));
        // The served config sets WWW_SYNC_NUM to 30; the first test reads that value back as
        // www_max_num to prove the server config was applied.
        File.WriteAllText(Path.Combine(Root, "android/config.ini"), "WWW_SYNC_NUM=30");
        Url = "http://127.0.0.1:" + World.FreePort() + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        // Requests are answered on a background thread, so the test thread stays free to drive the
        // game.
        new Thread(Serve) { IsBackground = true }.Start();
    }

    static void CopyDir(string from, string to)
    {
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // GetContext throws once the listener is closed, and returning here ends the thread.
            try { context = listener.GetContext(); } catch { return; }
            // The unescaped path is what gets recorded, so entries look like "/android/config.ini"
            // and the tests can match them directly.
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            lock (Requests) Requests.Add(path);
            // The leading slash is trimmed because Path.Combine would otherwise treat the path as
            // rooted and drop Root.
            string file = Path.Combine(Root, path.TrimStart('/'));
            if (File.Exists(file))
            {
                byte[] bytes = File.ReadAllBytes(file);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else context.Response.StatusCode = 404;
            context.Response.Close();
        }
    }

    /// <summary>
    /// Returns the requests made since the last call and clears them, so each phase of a test sees
    /// only its own traffic.
    /// </summary>
    public string[] TakeRequests() { lock (Requests) { var all = Requests.ToArray(); Requests.Clear(); return all; } }

    /// <summary>Changes a bundle on the server (a text in it, or only its bytes) and gives it a new hash in the server's manifest.</summary>
    public void Change(string bundle, string from = null, string to = null)
    {
        string dir = Path.Combine(Root, "android/bundle_resources");
        string text = File.ReadAllText(Path.Combine(dir, bundle));
        // Without from, a space is appended so only the bytes change; with from, that text is
        // replaced by to.
        File.WriteAllText(Path.Combine(dir, bundle), from == null ? text + " " : text.Replace(from, to));
        var manifest = JObject.Parse(File.ReadAllText(Path.Combine(dir, "bundle_resources")));
        // Looks only in the first asset group's bundle list; First throws if the bundle is not
        // listed there.
        var entry = manifest["assets"][0]["bundles"].First(b => (string)b["name"] == bundle);
        // A random hash makes the client treat its cached copy as stale and download the bundle
        // again.
        entry["hash"] = Guid.NewGuid().ToString("N");
        File.WriteAllText(Path.Combine(dir, "bundle_resources"), manifest.ToString());
    }

    /// <summary>
    /// Closing the listener also ends Serve through the exception from GetContext.
    /// </summary>
    public void Dispose() { listener.Close(); }
}

public class CdnTests
{
    /// <summary>
    /// The config is written into streamingAssets for the length of run; the finally block restores
    /// the packaged text even when an assertion fails.
    /// </summary>
    static void WithConfig(string config, Action run)
    {
        string file = Path.Combine(Application.streamingAssetsPath, "config.ini");
        string packaged = File.ReadAllText(file);
        File.WriteAllText(file, config);
        try { run(); }
        finally { File.WriteAllText(file, packaged); }
    }

    [Fact]
    public void RequestModeReadsServerConfigCachesTheCdnSetThenFetchesOnlyWhatChangedAndStartsFromTheCacheWhenTheServerIsDown()
    {
        using (var cdn = new LoopbackCdn())
        {
            // Changed before the first boot, so "PLAY NOW" can only appear if the text bundle was
            // fetched from the CDN.
            cdn.Change("assets/vxlsxassets/text.asset.bundle", "\"PLAY\"", "\"PLAY NOW\"");
            WithConfig("UPDATE_MODE=Request\nCDN=" + cdn.Url, () =>
            {
                World.Start();
                Assert.True(World.IsOpen<HomePanel>());
                Assert.Equal("PLAY NOW", World.Text("button_play_text"));
                Assert.Equal(30, V.GameConfig().www_max_num);
                var first = cdn.TakeRequests();
                Assert.Contains("/android/config.ini", first);
                Assert.Contains("/android/bundle_resources/assets/vpanels/home_panel.prefab.bundle", first);
                Assert.True(VAssetsCacheState.fullRemoteAssets);
                Assert.Equal(1, PlayerPrefs.GetInt(EPlayerPrefs.Valid_full_asset_from_remote.ToString()));
                Assert.True(Caching.IsVersionCached(cdn.Url + "android/bundle_resources/assets/vpanels/home_panel.prefab.bundle",
                    V.Pool<VMainfestPool>().project2manifest[EProject.Resources].GetAssetBundleHash("assets/vpanels/home_panel.prefab.bundle")));

                // On restart, unchanged bundles come from the cache: only the version bundle and
                // the manifest are requested, and no prefab.
                World.Restart();
                Assert.True(World.IsOpen<HomePanel>());
                var second = cdn.TakeRequests();
                Assert.DoesNotContain(second, r => r.Contains("prefab"));
                Assert.Contains("/android/bundle_resources/assets/version.asset.bundle", second);
                Assert.Contains("/android/bundle_resources/bundle_resources", second);

                // Only the shop panel's bytes and hash change, so the next restart requests that
                // bundle and not the home panel.
                cdn.Change("assets/vpanels/shop_panel.prefab.bundle");
                World.Restart();
                var third = cdn.TakeRequests();
                Assert.Contains("/android/bundle_resources/assets/vpanels/shop_panel.prefab.bundle", third);
                Assert.DoesNotContain("/android/bundle_resources/assets/vpanels/home_panel.prefab.bundle", third);

                // With the server gone, the restart must start from the cached remote set and
                // still show the changed text, and no request can be recorded.
                cdn.Dispose();
                World.Restart();
                Assert.True(World.IsOpen<HomePanel>());
                Assert.Equal("PLAY NOW", World.Text("button_play_text"));
                Assert.Empty(cdn.TakeRequests());
            });
        }
    }

    /// <summary>
    /// FreePort gives a port with nothing listening, so every request to the CDN fails.
    /// </summary>
    [Fact]
    public void ServerDownRetriesAndStartsFromThePackagedAssets()
    {
        WithConfig("UPDATE_MODE=Request\nCDN=http://127.0.0.1:" + World.FreePort() + "/", () =>
        {
            World.Start();
            Assert.True(World.IsOpen<HomePanel>());
            Assert.True(World.Logged("服务器配置文件"));
            // The version bundle is tried exactly three times before the game falls back to the
            // packaged assets.
            Assert.Equal(3, UnityEngine.Debug.lines.Count(l => l.Contains("CacheUnit> 加载资源 url http") && l.Contains("version.asset.bundle")));
            Assert.False(VAssetsCacheState.fullRemoteAssets);
            Assert.Equal(0, PlayerPrefs.GetInt(EPlayerPrefs.Valid_full_asset_from_remote.ToString()));
        });
    }
}
