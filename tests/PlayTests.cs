/*
 * Checks the home screen and the tap rules of the ball game by driving the running program through
 * World, Program and StandIn. Balls reads the active children of the "balls" root, Sprite reads a
 * ball's type from its emoji sprite name, and Chain grows a linked group so a test can predict
 * which balls a tap pops. StartPlaying boots with the guide marked done and presses play.
 * PlayRuleTests reuses these helpers, kills balls directly through BallMgr and checks the refill,
 * cooldown, big-ball, combo and fever-row drop rules. Every test boots a fresh world, so the
 * starting field follows the seed passed in.
 */
using System.Collections.Generic;
using System.Linq;
using Dalmevia;
using UnityEngine;
using Xunit;

public class PlayTests
{
    internal static List<Transform> Balls()
    {
        // Only children active in the hierarchy count, so inactive balls left under the root are
        // skipped.
        return GameObject.Find("balls").transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).ToList();
    }

    internal static string Sprite(Transform ball) { return ball.Find("ball_emoji").GetComponent<SpriteRenderer>().sprite.name; }

    /// <summary>The balls linked to one ball: same type, trigger roots overlapping, directly or through others.</summary>
    internal static List<Transform> Chain(Transform start, List<Transform> balls)
    {
        var chain = new List<Transform> { start };
        // The list is also the work queue: the index walks it while matches are appended, so balls
        // found late are still scanned. Contains keeps duplicates out, which caps the list at
        // balls.Count. Centres closer than 1.4 count as touching, so balls at (0,0) and (1,1),
        // 1.41 apart, do not link.
        for (int i = 0; i < chain.Count; i++)
            foreach (var b in balls)
                if (!chain.Contains(b) && Sprite(b) == Sprite(chain[i]) && ((Vector2)b.position - (Vector2)chain[i].position).magnitude < 1.4f)
                    chain.Add(b);
        return chain;
    }

    internal static void StartPlaying(object prefs = null, int seed = 1)
    {
        // Passing prefs replaces this default as a whole, so callers that still want the guide
        // skipped must include HasGuided themselves. The click then runs five seconds of frames
        // before returning.
        World.Start(prefs ?? new { HasGuided = 1 }, seed);
        World.Click("button_play", 5);
    }

    [Fact]
    public void StartShowsHomeWithCoinsAndPlayText()
    {
        // World.Start has already run three seconds of frames, so the loading panel is closed by
        // now and the saved coin count shows on the home label.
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
        // The default seed starts the round with 30 balls.
        Assert.Equal(30, balls.Count);
        Assert.All(balls, b => Assert.StartsWith("img_ball_", Sprite(b)));

        // A chain of two to four takes the normal pop path. Five or more clears the whole type,
        // which PlayRuleTests checks separately.
        Transform target = balls.First(b => Chain(b, balls).Count > 1 && Chain(b, balls).Count < 5);
        // Names are captured before the tap because Balls() is read again afterwards.
        var chain = Chain(target, balls).Select(b => b.name).ToList();
        Program.Tap(target.name);
        World.Wait(0.1f);

        Assert.DoesNotContain(Balls(), b => chain.Contains(b.name));
        // For a chain of 3 the score is GetScoreByBallCount(3), and the next check expects 30 − 3
        // + (5 − 3) = 29 balls.
        Assert.Equal(GamingLogicMgr.GetScoreByBallCount(chain.Count).ToString(), World.Text("text_score"));
        // The refill: fewer popped balls bring more new ones (one popped brings four).
        Assert.Equal(30 - chain.Count + (5 - chain.Count), Balls().Count);
    }
}

/// <summary>
/// Rule checks that call GamingLogicMgr and BallMgr directly instead of only tapping. Logic looks
/// up the current scene on each read, so it follows a restarted world.
/// </summary>
public class PlayRuleTests
{
    static GamingLogicMgr Logic { get { return V.Scene<NormalGamingScene>().GamingLogicMgr; } }
    static List<Transform> Balls() { return PlayTests.Balls(); }
    static string Sprite(Transform ball) { return PlayTests.Sprite(ball); }
    static void KillAllBut(params Transform[] keep)
    {
        // Each ball not kept has its emoji child sent to BallMgr.OnBallDead, which leaves the kept
        // balls without neighbours.
        foreach (var b in Balls().Where(b => !keep.Contains(b))) Logic.GetMgr<BallMgr>().OnBallDead(b.Find("ball_emoji").gameObject);
    }
    static IEnumerable<string> PlayingClips()
    {
        // Lists the clip of every live AudioSource that has one, whether or not it is playing.
        return StandIn.Objects.Select(g => g.GetComponent<AudioSource>()).Where(s => s != null && s.clip != null).Select(s => s.clip.name);
    }

    [Fact]
    public void ChainOfFiveClearsTheTypeWithComboEffectsAndSounds()
    {
        // Seed 3 is used because this test needs a field that holds a chain of at least five;
        // First throws if none exists.
        PlayTests.StartPlaying(null, 3);
        var balls = Balls();
        Transform target = balls.First(b => PlayTests.Chain(b, balls).Count >= 5);
        string type = Sprite(target);
        // Every ball of the tapped type is expected to go, not only the chain. No refill follows,
        // so the count drops by exactly that many.
        var ofType = balls.Where(b => Sprite(b) == type).Select(b => b.name).ToList();
        Program.Tap(target.name);
        World.Wait(0.2f);

        Assert.DoesNotContain(Balls(), b => ofType.Contains(b.name));
        Assert.Equal(30 - ofType.Count, Balls().Count);
        Assert.Equal(GamingLogicMgr.GetScoreByBallCount(ofType.Count), Logic.GamingScore);
        // Seven balls of the type give "COMBO X7", and a "+score" text on the gaming panel shows
        // the total.
        Assert.Equal("COMBO X" + ofType.Count, World.Text("text_blast"));
        Assert.Contains(World.Find("gaming_panel").GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "+" + Logic.GamingScore);
        Assert.Contains("blast", PlayingClips());
        Assert.Contains("explosion", PlayingClips());
        Assert.Contains(StandIn.Objects, g => g.name == "ExplosionDropItem" && g.activeInHierarchy);
        Assert.Contains(StandIn.Objects, g => g.name == "LinkBallExplosionItem" && g.activeInHierarchy);
    }

    [Fact]
    public void RefillCooldownEmptyFieldBigBallsFeverLevelsAndCycleDrops()
    {
        PlayTests.StartPlaying();
        var logic = Logic;
        var ballMgr = logic.GetMgr<BallMgr>();
        // A new round starts on fever row key 1.
        Assert.Equal(1, logic.CurDropData.key);

        // One popped ball brings four; within the quarter-second cooldown a pop brings none,
        // and an emptied field gets the stage's empty grid (6 x 3).
        var lone = Balls().First(b => Balls().All(o => o == b || Sprite(o) != Sprite(b) || ((Vector2)o.position - (Vector2)b.position).magnitude >= 1.4f));
        KillAllBut(lone);
        Program.Tap(lone.name);
        Assert.Equal(4, Balls().Count);
        var last = Balls()[0];
        KillAllBut(last);
        // CheckBallExplosion is called with no frames run since the tap, so the quarter-second
        // cooldown is still active.
        ballMgr.CheckBallExplosion(last.Find("ball_emoji").gameObject);
        Assert.Equal(18, Balls().Count);

        // After the fever row's number of pops a big ball drops instead of the refill.
        World.Wait(0.5f);
        // Setting the counter to 1 makes the next single pop the one that triggers the big ball.
        ballMgr.Ball_one_coolDown_count = 1;
        int before = Balls().Count;
        var single = Balls().First(b => Balls().All(o => o == b || Sprite(o) != Sprite(b) || ((Vector2)o.position - (Vector2)b.position).magnitude >= 1.4f));
        Program.Tap(single.name);
        // The big ball is the only one with scale above 1.5. It takes the refill's place, so one
        // ball is popped and one is added and the count stays at before.
        var big = Balls().Single(b => b.localScale.x > 1.5f);
        Assert.Equal(1.78f, big.localScale.x, 2);
        Assert.Equal(before, Balls().Count);
        // A big ball alone counts as five balls.
        int score = logic.GamingScore;
        KillAllBut(big);
        // The wait clears the cooldown so the tap on the big ball is not ignored.
        World.Wait(0.5f);
        Program.Tap(big.name);
        Assert.Equal(score + GamingLogicMgr.GetScoreByBallCount(5), logic.GamingScore);

        // Entering the next fever row changes the drop data; cycle drops follow its count and time.
        logic.AddScoreByBallCount(10, Vector2.zero, new Color32(1, 2, 3, 255), true);
        // Adding score for ten balls moves the round to fever row key 2.
        Assert.Equal(2, logic.CurDropData.key);
        World.Wait(0.5f);
        before = Balls().Count;
        // Waiting one dropTime should add exactly one batch of dropCount balls.
        World.Wait(logic.CurDropData.dropTime);
        Assert.Equal(before + logic.CurDropData.dropCount, Balls().Count);
    }
}
