/*
 * Checks the round lifecycle in the running game: pause and continue, restart and home with their
 * coin payouts, the dead-line warning and game over, the continue offer and its countdown, the end
 * screen's record and sound toggles, and the first-game guide. Tests act through World clicks and
 * waits, direct calls such as AddScoreByBallCount and TryGameOver, and fixed runs of StandIn. They
 * read results from panel state, label text, PlayerInfoData and Time.timeScale. Each test boots
 * its own world, so coin and score figures follow from the prefs it passes in.
 */
using System.Linq;
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
    /// <summary>
    /// The scene is looked up on each read, so the value stays current after a restart or replay.
    /// </summary>
    static GamingLogicMgr Logic { get { return V.Scene<NormalGamingScene>().GamingLogicMgr; } }
    /// <summary>
    /// Takes the first child of the balls root without checking that it is active.
    /// </summary>
    static Transform AnyBall() { return GameObject.Find("balls").transform.GetChild(0); }
    /// <summary>
    /// Each step is 0.02 seconds, so Steps(20) runs 0.4 seconds. It returns n.
    /// </summary>
    static int Steps(int n) { StandIn.Run(n * 0.02f); return n; }

    [Fact]
    public void PauseStopsPlayContinueResumesRestartPaysAndHomeCountsCoinsUp()
    {
        PlayTests.StartPlaying(new { HasGuided = 1, PlayerCoin = 7 });
        World.Click("button_pause");
        Assert.True(World.IsOpen<PausePanel>());
        // While paused, time is frozen, so a tap and ten seconds of frames change neither the ball
        // count nor the score.
        Assert.Equal(0f, Time.timeScale);
        int balls = GameObject.Find("balls").transform.childCount;
        Program.Tap(AnyBall().name);
        World.Wait(10);
        Assert.Equal(balls, GameObject.Find("balls").transform.childCount);
        Assert.Equal(0, Logic.GamingScore);

        World.Click("button_continue");
        Assert.False(World.IsOpen<PausePanel>());
        Assert.Equal(1f, Time.timeScale);

        // One pop of ten balls with the flag set scores 523, the figure the later coin and record
        // checks build on.
        Logic.AddScoreByBallCount(10, Vector2.zero, new Color32(), true);
        Assert.Equal(523, Logic.GamingScore);
        World.Click("button_pause");
        World.Click("button_restart");
        // Restarting pays out: 7 saved coins become 12, so the 523-point round earned 5.
        Assert.Equal(12, PlayerInfoData.Instance.PlayerCoin);
        Assert.Equal(0, Logic.GamingScore);
        Assert.Equal("0", World.Text("text_score"));
        // Restart also puts the fever row back to key 1 and refills the field to 30.
        Assert.Equal(1, Logic.CurDropData.key);
        Assert.Equal(30, GameObject.Find("balls").transform.childCount);
        Assert.Equal(1f, Time.timeScale);

        Logic.AddScoreByBallCount(10, Vector2.zero, new Color32(), true);
        World.Click("button_pause");
        Program.Click("button_home");
        // Home is clicked without World's wait, and frames are then run one at a time, up to 300,
        // until the home panel opens. This lets the money label be read before its count-up ends.
        for (int i = 0; i < 300 && !World.IsOpen<HomePanel>(); i++) StandIn.Frame(StandIn.FrameTime);
        Assert.False(World.IsOpen<PausePanel>());
        // The coins are saved at once (12 + 5 = 17), while the label starts at 12 with "+5"
        // pending. Two seconds later it reads 17 and the pending label is empty.
        Assert.Equal(17, PlayerInfoData.Instance.PlayerCoin);
        Assert.Equal("+5", World.Text("text_to_add_money"));
        Assert.Equal("12", World.Text("text_money"));
        World.Wait(2);
        Assert.Equal("17", World.Text("text_money"));
        Assert.Equal("", World.Text("text_to_add_money"));
    }

    [Fact]
    public void DeadLineWarnsAfterTwentyStepsClearsOnLeavingAndOffersToContinuePastOneHundredFifty()
    {
        PlayTests.StartPlaying();
        Transform ball = AnyBall();
        Vector3 home = ball.position;
        // A ball moved to y = 7 sits past the dead line.
        ball.position = new Vector3(0, 7, 0);
        // After 10 steps (0.2 s) there is no warning yet. By 40 steps the warning effect, the
        // "warning" clip and a dead line wider than 11 units have appeared.
        Steps(10);
        Assert.Null(World.Find("effect_jingjie"));
        Steps(30);
        Assert.NotNull(World.Find("effect_jingjie"));
        Assert.Contains(StandIn.Objects, g => g.GetComponent<AudioSource>() != null && g.GetComponent<AudioSource>().clip != null && g.GetComponent<AudioSource>().clip.name == "warning");
        float width = StandIn.Objects.First(g => g.name == "DeadLine").GetComponent<SpriteRenderer>().size.x;
        Assert.True(width > 11);
        // Moving the ball back clears the warning within two steps.
        ball.position = home;
        Steps(2);
        Assert.Null(World.Find("effect_jingjie"));

        ball.position = new Vector3(0, 7, 0);
        // After 160 steps over the line the round ends with the continue offer rather than the
        // game-over view, and time is frozen.
        Steps(160);
        Assert.True(World.IsOpen<GameOverPanel>());
        Assert.NotNull(World.Find("ContinueBG"));
        Assert.Null(World.Find("GameOverBG"));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Logic.IsGameContinue());
    }

    /// <summary>
    /// Reads the sprite name of a UI Image and is used for the toggle icons.
    /// </summary>
    static string Sprite(string image) { return World.Find(image).GetComponent<Image>().sprite.name; }

    [Fact]
    public void ContinueOfferCountsDownAndWatchingContinuesTheRoundOnce()
    {
        PlayTests.StartPlaying();
        // With false, the first try opens the continue offer, not the final game-over view.
        Logic.TryGameOver(false);
        World.Wait(1);
        Assert.True(World.IsOpen<GameOverPanel>());
        Assert.Equal("BEAT YOUR BEST!", World.Text("continue_text_title"));
        var slider = World.Find("count_down_slider").GetComponent<Slider>();
        Assert.Equal(5f, slider.maxValue);
        // One second into a five-second countdown the slider sits near 4.
        Assert.InRange(slider.value, 3.5f, 4.5f);
        // The countdown ticks once a second, not on every frame.
        int ticks = 0;
        bool was = false;
        // A tick is counted on each change from not playing to playing of a "countdown" clip, so
        // rising edges are counted rather than frames.
        for (int i = 0; i < 120; i++)
        {
            StandIn.Frame(StandIn.FrameTime);
            bool now = StandIn.Objects.Any(g => g.GetComponent<AudioSource>() != null && g.GetComponent<AudioSource>().clip != null && g.GetComponent<AudioSource>().clip.name == "countdown" && g.GetComponent<AudioSource>().isPlaying);
            if (now && !was) ticks++;
            was = now;
        }
        Assert.Equal(2, ticks);

        // Watching the ad resumes time and the round, and gives the field the 18-ball empty grid.
        // Six more seconds pass without the offer coming back.
        World.Click("button_watch_ad");
        Assert.False(World.IsOpen<GameOverPanel>());
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Logic.IsGameContinue());
        Assert.Equal(18, GameObject.Find("balls").transform.childCount);
        World.Wait(6);
        Assert.False(World.IsOpen<GameOverPanel>());

        // Once continued, the next try ends the round.
        Logic.TryGameOver(false);
        World.Wait(1);
        Assert.True(World.IsOpen<GameOverPanel>());
        Assert.NotNull(World.Find("GameOverBG"));
        Assert.False(Logic.IsGameContinue());
    }

    [Fact]
    public void CountdownRunningOutEndsTheRoundWithScoreRecordCoinsAndToggles()
    {
        // A saved best of 300 is below the 523 this round scores, so a new record is expected.
        PlayTests.StartPlaying(new { HasGuided = 1, PlayerCoin = 40, MaxScore = 300 });
        Logic.AddScoreByBallCount(10, Vector2.zero, new Color32(), true);
        Logic.TryGameOver(false);
        World.Wait(1);
        Assert.True(World.IsOpen<GameOverPanel>());
        // Another 4.5 seconds runs out the countdown (1 + 4.5 past the 5-second maximum) and
        // closes the offer. One second later the game-over view opens.
        World.Wait(4.5f);
        Assert.False(World.IsOpen<GameOverPanel>());
        World.Wait(1);
        Assert.True(World.IsOpen<GameOverPanel>());
        Assert.NotNull(World.Find("GameOverBG"));
        Assert.Null(World.Find("ContinueBG"));
        Assert.Equal("GAME OVER", World.Text("text_title"));
        // The record view replaces score_normal. The best becomes 523, coins go from 40 to 45, and
        // one play is tracked.
        Assert.Equal("523", World.Text("text_new_record_score"));
        Assert.Null(World.Find("score_normal"));
        Assert.Equal("BEST:523", World.Text("text_best"));
        Assert.Equal(523, PlayerInfoData.Instance.MaxScore);
        Assert.Equal(45, PlayerInfoData.Instance.PlayerCoin);
        Assert.Equal(1, PlayerInfoData.Instance.PlayTimeTrack);
        World.Wait(2);
        Assert.Equal("45", World.Text("text_coin"));

        // Each toggle swaps its icon and sets its volume to 0, and the sound toggle also saves
        // IsSFXOn as false.
        Assert.Equal("btn_music_on", Sprite("img_bgm"));
        World.Click("button_bgm");
        Assert.Equal("btn_music_off", Sprite("img_bgm"));
        Assert.Equal(0f, V.AudioModule().music_volume);
        World.Click("button_sfx");
        Assert.Equal("btn_sound_off", Sprite("img_sfx"));
        Assert.Equal(0f, V.AudioModule().effect_volume);
        Assert.False(PlayerInfoData.Instance.IsSFXOn);

        // Replay closes the panel and starts a new round with the score at 0.
        World.Click("button_replay");
        Assert.False(World.IsOpen<GameOverPanel>());
        Assert.True(Logic.IsGameContinue());
        Assert.Equal(0, Logic.GamingScore);

        // A round under the best score shows the normal score; home goes back home.
        Logic.TryGameOver(true);
        World.Wait(1);
        Assert.NotNull(World.Find("score_normal"));
        Assert.Equal("BEST:523", World.Text("text_best"));
        World.Click("button_home", 3);
        Assert.True(World.IsOpen<HomePanel>());
        Assert.Equal("45", World.Text("text_money"));
    }

    [Fact]
    public void FirstGameShowsTheGuideStepByStepThenPlayStartsAndLaterGamesHaveNone()
    {
        // Empty prefs leave HasGuided unset, so the guide starts and the round is held.
        PlayTests.StartPlaying(new { });
        Assert.NotNull(World.Find("guide_1"));
        Assert.Null(World.Find("guide_2"));
        Assert.False(Logic.IsGameContinue());
        int score = Logic.GamingScore;
        // Taps during the guide add no score. Each one fades out the current step and shows the
        // next.
        Program.Tap(AnyBall().name);
        World.Wait(1.2f);
        Assert.Equal(score, Logic.GamingScore);
        Assert.Equal(0f, World.Find("guide_1").GetComponent<SpriteRenderer>().color.a);
        Assert.NotNull(World.Find("guide_2"));
        Program.Tap(AnyBall().name);
        World.Wait(1.2f);
        Assert.NotNull(World.Find("guide_3"));
        Program.Tap(AnyBall().name);
        World.Wait(0.1f);
        // The third tap saves HasGuided and lets play start, and the guide object is gone 3.5
        // seconds later.
        Assert.True(PlayerInfoData.Instance.HasGuided);
        Assert.True(Logic.IsGameContinue());
        World.Wait(3.5f);
        Assert.Null(World.Find("guide"));

        // Restart keeps the data folder, so the saved flag skips the guide.
        World.Restart();
        World.Click("button_play", 5);
        Assert.Null(World.Find("guide"));
        Assert.True(Logic.IsGameContinue());
    }
}
