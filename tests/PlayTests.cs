using System.Collections.Generic;
using System.Linq;
using Dalmevia;
using UnityEngine;
using Xunit;

public class PlayTests
{
    static List<Transform> Balls()
    {
        return GameObject.Find("balls").transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).ToList();
    }

    static string Sprite(Transform ball) { return ball.Find("ball_emoji").GetComponent<SpriteRenderer>().sprite.name; }

    /// <summary>The balls linked to one ball: same type, trigger roots overlapping, directly or through others.</summary>
    static List<Transform> Chain(Transform start, List<Transform> balls)
    {
        var chain = new List<Transform> { start };
        for (int i = 0; i < chain.Count; i++)
            foreach (var b in balls)
                if (!chain.Contains(b) && Sprite(b) == Sprite(chain[i]) && ((Vector2)b.position - (Vector2)chain[i].position).magnitude < 1.4f)
                    chain.Add(b);
        return chain;
    }

    public static void StartPlaying(object prefs = null)
    {
        World.Start(prefs ?? new { HasGuided = 1 });
        World.Click("button_play", 5);
    }

    [Fact]
    public void StartShowsHomeWithCoinsAndPlayText()
    {
        World.Start(new { PlayerCoin = 250 });
        Assert.True(World.IsOpen<HomePanel>());
        Assert.False(World.IsOpen<VFirstLoadingPanel>());
        Assert.Equal("250", World.Text("text_money"));
        Assert.Equal("PLAY", World.Text("button_play_text"));
    }

    [Fact]
    public void TapPopsTheTouchingBallsOfOneTypeAndScores()
    {
        StartPlaying();
        Assert.True(World.IsOpen<MGamingPanel>());
        Assert.Equal("0", World.Text("text_score"));
        var balls = Balls();
        Assert.Equal(30, balls.Count);
        Assert.All(balls, b => Assert.StartsWith("img_ball_", Sprite(b)));

        Transform target = balls.First(b => Chain(b, balls).Count > 1 && Chain(b, balls).Count < 5);
        var chain = Chain(target, balls).Select(b => b.name).ToList();
        Program.Tap(target.name);
        World.Wait(0.1f);

        Assert.Empty(Balls().Where(b => chain.Contains(b.name)));
        Assert.Equal(GamingLogicMgr.GetScoreByBallCount(chain.Count).ToString(), World.Text("text_score"));
        // The refill: fewer popped balls bring more new ones (one popped brings four).
        Assert.Equal(30 - chain.Count + (5 - chain.Count), Balls().Count);
    }
}
