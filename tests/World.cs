using System;
using System.IO;
using System.Linq;
using Dalmevia;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does, in a fresh engine world with its own data folder.</summary>
public static class World
{
    public static string DataDir;

    /// <summary>Boots BallEntry and runs frames until home; prefs are written first as saved data.</summary>
    public static void Start(object prefs = null, int seed = 1)
    {
        DataDir = Path.Combine(Path.GetTempPath(), "ballgame-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        if (prefs != null) File.WriteAllText(Path.Combine(DataDir, "playerprefs.json"), JObject.FromObject(prefs).ToString());
        UnityEngine.Debug.echo = false;
        StandIn.Reset(DataDir);
        UnityEngine.Random.InitState(seed);
        UnityEngine.Debug.lines.Clear();
        Program.Boot();
        StandIn.Run(3);
    }

    /// <summary>Restarts the program on the same data folder, as a new start after quit.</summary>
    public static void Restart()
    {
        Application.Quit();
        StandIn.Reset(DataDir);
        Program.Boot();
        StandIn.Run(3);
    }

    public static void Wait(float seconds) { StandIn.Run(seconds); }

    public static void Click(string name, float wait = 1f) { Program.Click(name); StandIn.Run(wait); }

    /// <summary>An active object by name, looked for first on the enabled canvases from the top one down.</summary>
    public static GameObject Find(string name)
    {
        var onCanvas = StandIn.Objects.Select(g => g.GetComponent<Canvas>()).Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy)
            .OrderByDescending(c => c.transform.GetSiblingIndex())
            .SelectMany(c => c.GetComponentsInChildren<Transform>()).FirstOrDefault(t => t.name == name);
        return onCanvas != null ? onCanvas.gameObject : StandIn.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public static string Text(string name) { return Find(name).GetComponent<Text>().text; }

    public static bool IsOpen<T>() where T : VPanel, new()
    {
        VPanel panel = V.UIModule().GetPanel<T>();
        return panel != null && panel.canvas != null && panel.canvas.enabled;
    }

    public static bool Logged(string part) { return UnityEngine.Debug.lines.Any(l => l.Contains(part)); }

    /// <summary>A port on 127.0.0.1 that nothing listens on.</summary>
    public static int FreePort()
    {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public static JObject SavedPrefs() { return JObject.Parse(File.ReadAllText(Path.Combine(DataDir, "playerprefs.json"))); }
}
