// The host example: plays the engine's part. It builds the boot objects the boot scene would hold,
// adds the game's entry component, runs frames and reads one command a line from standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Resets StandIn, builds the boot objects, then treats each input line as one command until
    /// input ends or "quit" is read; both ways out call Application.Quit.
    /// </summary>
    public static void Main()
    {
        StandIn.Reset(null);
        Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splitting into at most two parts keeps spaces inside the argument: "click Start
            // Game" gives the command "click" and the argument "Start Game". A blank line gives an
            // empty command, which the first case ignores.
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                case "": break;
                // The seconds are parsed with the invariant culture, so "wait 1.5" means one and a
                // half seconds on any locale; an empty or malformed number throws out of Main.
                case "wait": StandIn.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "click": Click(arg); break;
                case "tap": Tap(arg); break;
                case "show": Show(); break;
                case "quit": Application.Quit(); return;
                default: Console.WriteLine("unknown command: " + parts[0]); break;
            }
        }
        Application.Quit();
    }

    /// <summary>The boot scene's objects: Entry with Canvas, UICamera and BGCamera, then the game's entry.</summary>
    public static GameObject Boot()
    {
        var entry = new GameObject("Entry");
        var canvas = new GameObject("Canvas");
        canvas.transform.SetParent(entry.transform);
        var scaler = canvas.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(720, 1280);
        scaler.matchWidthOrHeight = 1;
        var uiCamera = new GameObject("UICamera");
        uiCamera.transform.SetParent(entry.transform);
        canvas.AddComponent<Canvas>().worldCamera = uiCamera.AddComponent<Camera>();
        // The MainCamera tag is what lets Camera.main, and so Tap, find this camera.
        var bgCamera = new GameObject("BGCamera") { tag = "MainCamera" };
        bgCamera.transform.SetParent(entry.transform);
        bgCamera.transform.position = new Vector3(0, 5, -10);
        bgCamera.AddComponent<Camera>().orthographicSize = 10;
        entry.AddComponent<BallEntry>();
        return entry;
    }

    /// <summary>
    /// Walks from t up through its parents and returns the first Canvas found, or null once it
    /// passes the root.
    /// </summary>
    static Canvas CanvasOf(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            var c = t.GetComponent<Canvas>();
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>Clicks the first button of that name, in hierarchy order, on the top panel that has one
    /// (the enabled canvas that comes last among its siblings).</summary>
    public static void Click(string name)
    {
        // Only enabled canvases on active objects count, highest sibling index first. The first
        // canvas that has an interactable button with exactly this name wins, and within it the
        // first such button in GetComponentsInChildren order.
        var button = StandIn.Objects.Select(g => g.GetComponent<Canvas>()).Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy)
            .OrderByDescending(c => c.transform.GetSiblingIndex())
            .Select(c => c.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == name && b.interactable))
            .FirstOrDefault(b => b != null);
        if (button == null) Console.WriteLine("no button " + name);
        else button.onClick.Invoke();
        // One frame runs whether or not a button was found, so the click's effects are in place
        // before the next command.
        StandIn.Frame(StandIn.FrameTime);
    }

    public static void Tap(string name)
    {
        var target = StandIn.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        if (target == null || Camera.main == null) { Console.WriteLine("nothing to tap: " + name); return; }
        // The target's world position goes through the main camera to screen coordinates, so the
        // press lands where the object is drawn.
        StandIn.Press(Camera.main.WorldToScreenPoint(target.transform.position));
        StandIn.Frame(StandIn.FrameTime);
    }

    public static void Show()
    {
        // Only enabled canvases whose names end in "_canvas" are listed, and only their active
        // direct children are printed as panels. Texts and buttons come from
        // GetComponentsInChildren, which leaves out inactive ones.
        foreach (var canvas in StandIn.Objects.Select(g => g.GetComponent<Canvas>()).Where(c => c != null && c.enabled && c.name.EndsWith("_canvas")))
        {
            foreach (Transform panel in canvas.transform)
            {
                if (!panel.gameObject.activeInHierarchy) continue;
                Console.WriteLine("panel " + panel.name);
                foreach (var t in panel.GetComponentsInChildren<Text>()) Console.WriteLine("  text " + t.name + ": " + t.text);
                foreach (var b in panel.GetComponentsInChildren<Button>()) Console.WriteLine("  button " + b.name + (b.interactable ? string.Empty : " (not interactable)"));
            }
        }
        var balls = GameObject.Find("balls");
        if (balls == null) return;
        // childCount includes inactive balls but the loop below skips them, so the count can be
        // larger than the number of ball lines printed.
        Console.WriteLine("balls " + balls.transform.childCount);
        foreach (Transform ball in balls.transform)
        {
            if (!ball.gameObject.activeInHierarchy) continue;
            var body = ball.Find("ball_emoji");
            var sprite = body == null ? null : body.GetComponent<SpriteRenderer>().sprite;
            // The cast to Vector2 drops z. A ball without a ball_emoji child prints "-" for its
            // sprite.
            Console.WriteLine("  ball " + ball.name + " " + (sprite == null ? "-" : sprite.name) + " " + (Vector2)ball.position);
        }
    }
}
