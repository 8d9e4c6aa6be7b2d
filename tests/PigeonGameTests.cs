/*
 * Plays the pigeon game in scene 0 through Play commands and Host steps and checks what the player
 * sees. Dragging on the pad moves the player and grows the bubble, and releasing a big enough
 * bubble jumps onto pigeons; catches score and complete levels, and a boss comes every tenth
 * level. Deaths lead to the continue and game-over screens, and the lobby, tutorial, pause and
 * debug controls are covered too. Most tests begin with StartAt, which saves progress with the
 * tutorial done so the level starts at once. The helpers cancel pigeons' tweens and move them
 * under the player, so catches and deaths do not depend on where pigeons wander.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Game.Scripts.Entities;
using Assets.Scripts.Managers;
using Jell.Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PigeonGameTests
{
    [Fact]
    public void StartLoadsThePigeonGameAtTheSavedLevelAndPigeonsFlyIn()
    {
        StartAt(5);

        // With the tutorial marked done, no Tutorial exists, and the HUD starts at score 0 and the
        // saved level.
        Assert.NotNull(Play.Find<Player>());
        Assert.Null(Play.Find<Tutorial>());
        Assert.Equal("0", Play.Text("Score"));
        Assert.Equal("5", Play.Text("LevelText"));
        // Pigeons arrive only after some time, so 1.5 s passes before they are checked.
        Play.Do("wait 1.5");
        Assert.NotEmpty(Object.FindObjectsOfType<Pigeon>());
    }

    [Fact]
    public void DraggingOnThePadMovesThePlayerAndGrowsTheBubble()
    {
        StartAt(5);

        // Dragging up and to the right on screen moves the player towards positive x and z in the
        // world, and holding for 1 s grows the bubble past size 3.
        Play.Do("down 540 960", "move 700 1100", "wait 1");

        var position = Play.Find<Player>().transform.position;
        Assert.True(position.x > 1f && position.z > 1f, position.ToString());
        Assert.True(Play.Find<Bubble>().BubbleSize > 3f);
    }

    [Fact]
    public void ABigBubbleJumpsAndCatchesThePigeonsBelowASmallOneOnlyStopsGrowing()
    {
        StartAt(5);
        // A 0.3 s hold leaves the bubble too small to jump: the body stays at height 1.5, the
        // indicator shrinks to zero and no JumpSound starts.
        Play.Do("wait 6", "down 540 960", "move 545 960", "wait 0.3", "up", "wait 0.7");

        Assert.Equal(1.5f, Named("Body").transform.position.y, 2);
        Assert.Equal(Vector3.zero, Named("BubbleIndicator").transform.localScale);
        Assert.DoesNotContain(Host.TakeStartedSounds(), s => s.name == "JumpSound");

        var caught = JumpOntoPigeons();

        Assert.True(caught.Count >= 2, caught.Count + " caught");
        // n caught pigeons score 10 n², so 3 give 90, shown with N0 grouping. The notifier puts
        // the count and the score on two lines joined by \r\n.
        var score = caught.Count * caught.Count * 10;
        Assert.Equal(score.ToString("N0"), Play.Text("Score"));
        Assert.Equal(caught.Count + " Pigeons\r\n" + score, Play.Text("ScoreNotifier"));
        Play.Do("wait 0.5");
        // Half a second later, every caught pigeon is flying above height 2.
        Assert.All(caught, p => Assert.True(p.IsFlying && p.transform.position.y > 2f));
    }

    [Fact]
    public void CatchingTheRequiredPigeonsCompletesTheLevel()
    {
        StartAt(1);
        // After 7 s three pigeons are expected on the ground. Catching them finishes level 1:
        // level 2 is saved at once, the level-up texts follow, and after 2 s more the HUD shows
        // level 2 with 3 next.
        Play.Do("wait 7");

        Assert.Equal(3, JumpOntoPigeons().Count);

        Assert.Equal(2, PlayerProgression.LoadPlayerProgress().Level);
        Assert.Equal("Level 2", Play.Text("LevelUpText"));
        Play.Do("wait 1.5");
        Assert.Equal("Well Done!", Play.Text("LevelUpNotifier"));
        Play.Do("wait 2");
        Assert.Equal("2", Play.Text("LevelText"));
        Assert.Equal("3", Play.Text("NextLevelText"));
        Assert.Equal("Level 2", Play.Text("LevelNotifier"));
    }

    [Fact]
    public void EveryTenthLevelABossFliesInCatchingItCompletesTheLevel()
    {
        StartAt(10);

        // Level 10 is a boss level, so the boss is present from the start and the HUD says Boss.
        Assert.NotNull(Play.Find<Boss>());
        Assert.Equal("Boss", Play.Text("LevelText"));
        Assert.Equal("Boss Fight!", Play.Text("LevelNotifier"));
        Play.Do("wait 2");
        // Escaping and coming back keeps one step loop: the boss's routines never pile up.
        var boss = Play.Find<Boss>().GetComponent<Pigeon>();
        for (var i = 0; i < 12; i++)
        {
            Play.Do("wait 1");
            // Coroutines is read by reflection as an ICollection and sampled once a second for 12
            // s.
            Assert.InRange(Play.Field<ICollection>(boss, "Coroutines").Count, 0, 2);
        }

        // Catching the boss ends the level and saves 11. After 4 s the next level shows, the stage
        // takes the colour (0.6, 0.9, 0.6) and no boss is left.
        Assert.Contains(JumpOntoPigeons(), p => p.IsBoss);

        Assert.Equal(11, PlayerProgression.LoadPlayerProgress().Level);
        Play.Do("wait 4");
        Assert.Equal("11", Play.Text("LevelText"));
        Assert.Equal(new Color(0.6f, 0.9f, 0.6f), Named("Stage").GetComponent<SpriteRenderer>().color);
        Assert.Null(Play.Find<Boss>());
    }

    [Fact]
    public void ABossLandingOnThePlayerEndsTheRunOnce()
    {
        StartAt(10);
        Play.Do("wait 2");
        var player = Play.Find<Player>();
        var died = 0;
        player.Died += () => died++;
        var boss = Play.Find<Boss>();
        // With its tweens cancelled, the boss stays where it is put until Jump moves it.
        LeanTween.cancel(boss.gameObject);
        boss.transform.position = new Vector3(3f, 0f, 0f);

        boss.GetComponent<Jumper>().Jump();
        Play.Do("wait 2.1");

        // Died fires once for the landing, and calling Die again on a dead player does not fire it
        // again.
        Assert.Equal(1, died);
        player.Die();
        Assert.Equal(1, died);
        // A dead player ignores dragging: the position stays at the origin and the continue screen
        // appears.
        Play.Do("down 540 960", "move 700 960", "wait 1");
        Assert.Equal(Vector3.zero, player.transform.position);
        Assert.True(Shown("ContinueScreen"));
    }

    [Fact]
    public void APigeonTouchingTheGrowingBubbleEndsTheRunWithOneContinueThenGameOver()
    {
        StartAt(5);
        Play.Do("wait 4");
        // A pigeon under the player while the bubble is still growing kills the player.
        PigeonTouchesTheGrowingBubble();

        Assert.True(Play.Find<Player>().IsDead);
        Play.Do("wait 1");
        Assert.True(Shown("ContinueScreen"));
        Assert.Equal("0", Play.Text("ContinueScore"));

        // The rewarded-video button logs its call, closes the offer and revives the player.
        Assert.Contains("Rewarded video shown", Log("click RVButton"));
        Assert.False(Shown("ContinueScreen"));
        Assert.False(Play.Find<Player>().IsDead);
        Play.Do("wait 4");
        Assert.False(Shown("GameOverScreen"));
        // The second death in the same run gets no offer: 60 single steps never find the continue
        // screen, and game over shows a score and best of 0.
        PigeonTouchesTheGrowingBubble();
        var offered = false;
        for (var i = 0; i < 60; i++)
        {
            Host.Step();
            offered |= Shown("ContinueScreen");
        }

        Assert.False(offered);
        Assert.True(Shown("GameOverScreen"));
        Assert.Equal("0", Play.Text("GameOverScore"));
        Assert.Equal("0", Play.Text("GameOverBest"));

        // One step after BackToLobby a GameStarter exists and no Player does; 0.1 s later the
        // Player is back and the game-over screen is gone.
        Play.Do("click BackToLobbyButton");
        Host.Step();
        Assert.NotNull(Play.Find<GameStarter>());
        Assert.Null(Play.Find<Player>());
        Play.Do("wait 0.1");
        Assert.NotNull(Play.Find<Player>());
        Assert.False(Shown("GameOverScreen"));
    }

    [Fact]
    public void TheTutorialShowsForANewPlayerFinishStartsLevelOneAndTheLobbyShowsItAgain()
    {
        // Play.Start without saved progress gives a new player, so the tutorial opens with no game
        // UI and no pigeons.
        Play.Start(0);
        Play.Do("wait 0.5");

        Assert.NotNull(Play.Find<Tutorial>());
        Assert.False(Shown("GameUI"));
        Assert.Empty(Object.FindObjectsOfType<Pigeon>());

        // Sending Finish to the Tutorial marks it done in saved progress and starts level 1 with
        // pigeons within 5 s.
        Play.Do("send Tutorial Finish", "wait 5");

        Assert.True(PlayerProgression.LoadPlayerProgress().DidTurorial);
        Assert.Null(Play.Find<Tutorial>());
        Assert.Equal("1", Play.Text("LevelText"));
        Assert.NotEmpty(Object.FindObjectsOfType<Pigeon>());

        // The TutorialButton brings the tutorial back and clears the game again.
        Play.Do("click TutorialButton", "wait 0.1");
        Assert.NotNull(Play.Find<Tutorial>());
        Assert.False(Shown("GameUI"));
        Assert.Empty(Object.FindObjectsOfType<Pigeon>());

        // Finishing again starts level 1 anew, and a catch still counts once.
        Play.Do("send Tutorial Finish", "wait 10", "down 540 960", "move 545 960", "wait 0.7", "up", "wait 1.4");
        // Only one grounded pigeon is moved under the player for this landing, so one catch scores
        // 10 and fills the bar to one third, consistent with level 1 needing 3 pigeons.
        PutUnderThePlayer(Grounded().Take(1).ToList());
        Play.Do("wait 0.2");
        Assert.Equal("10", Play.Text("Score"));
        Assert.Equal(1f / 3f, Named("ProgressBar").GetComponent<Image>().fillAmount, 3);
        Assert.Equal("1", Play.Text("LevelText"));
    }

    [Fact]
    public void PausingMidDragJumpsResumingCountsDownWithTimeFrozenButNotOnTheGameOverScreen()
    {
        StartAt(5);
        // The drag is still held when pause arrives, and the logged JumpSound shows that pausing
        // makes the player jump.
        Play.Do("down 540 960", "move 560 960", "wait 1.2");

        Assert.Contains("sound JumpSound", Log("pause"));
        // Resuming shows a countdown from 3 that falls by one each second while timeScale stays 0;
        // once the countdown is gone, timeScale returns to 1.
        Play.Do("resume");
        Assert.Equal("3", Play.Text("Countdown"));
        Assert.Equal(0f, Time.timeScale);
        Play.Do("wait 1.1");
        Assert.Equal("2", Play.Text("Countdown"));
        Play.Do("wait 1");
        Assert.Equal("1", Play.Text("Countdown"));
        Assert.Equal(0f, Time.timeScale);
        Play.Do("wait 1");
        Assert.False(Shown("Countdown"));
        Play.Do("wait 1.1");
        Assert.Equal(1f, Time.timeScale);

        // Once the run has ended on the game-over screen, pause and resume bring no countdown and
        // leave timeScale at 1.
        EndTheRun();
        Play.Do("pause", "resume");
        Assert.False(Shown("Countdown"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LobbyButtonsToggleTheSavedSoundOpenTheRatePageAndHideOnATouch()
    {
        StartAt(5);

        // The sound setting is kept across a scene reload: volume 0 and the SoundOff sprite.
        Play.Do("click SoundButton");
        SharedUi.instance.ReloadGameScene();
        Play.Do("wait 0.1");
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("SoundOff", Named("SoundButton").GetComponent<Image>().sprite.name);
        Play.Do("click SoundButton");
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal("SoundOn", Named("SoundButton").GetComponent<Image>().sprite.name);

        // The rate button's Application.OpenURL call is checked through the console output.
        Assert.Contains("Application.OpenURL: https://example.com/pigeon-game", Log("click RateUsButton"));

        // A touch at (540, 600) hides the lobby buttons.
        Play.Do("down 540 600", "up");
        Assert.False(Shown("LobbyButtons"));
    }

    [Fact]
    public void TheDebugPanelOpensClosesAndTurnsAdsOnAndOff()
    {
        StartAt(5);

        // The panel starts with ads on, and each AdsButton click flips both
        // IronSourceManager.Deliver and the label.
        Play.Do("click DebugToggle");
        Assert.True(Shown("Panel"));
        Assert.Equal("Ads On", Play.Text("AdsButtonText"));
        Play.Do("click AdsButton");
        Assert.Equal("Ads Off", Play.Text("AdsButtonText"));
        Assert.False(IronSourceManager.instance.Deliver);
        Play.Do("click AdsButton");
        Assert.Equal("Ads On", Play.Text("AdsButtonText"));
        Assert.True(IronSourceManager.instance.Deliver);
        Play.Do("click DebugToggle");
        Assert.False(Shown("Panel"));
    }

    [Fact]
    public void ANewBestIsSavedAndShownOnTheGameOverScreen()
    {
        // Starts at level 8 with a saved best of 300. After 11.6 s ten grounded pigeons are
        // expected, and catching them in one jump scores 10 × 10² = 1000, a new best shown on game
        // over.
        StartAt(8, 300);
        Play.Do("wait 11.6");

        Assert.Equal(10, JumpOntoPigeons().Count);

        Assert.Equal(1000.ToString("N0"), Play.Text("Score"));
        EndTheRun();
        Assert.Equal(1000.ToString("N0"), Play.Text("GameOverScore"));
        Assert.Equal(1000.ToString("N0"), Play.Text("GameOverBest"));

        // Play again resets the score to 0, and a run that ends at 0 keeps the saved best of 1000.
        Play.Do("click PlayAgainButton", "wait 0.1");
        Assert.False(Shown("GameOverScreen"));
        Assert.Equal("0", Play.Text("Score"));
        EndTheRun();
        Assert.Equal("0", Play.Text("GameOverScore"));
        Assert.Equal(1000.ToString("N0"), Play.Text("GameOverBest"));
    }

    static void StartAt(int level, int best = 0)
    {
        // Saves progress with the tutorial done and the given level and best, starts scene 0 and
        // lets 0.1 s pass.
        Play.Start(0, new PlayerProgression { DidTurorial = true, Level = level, HighScore = best });
        Play.Do("wait 0.1");
    }

    static GameObject Named(string name)
    {
        // Returns the first object with that name, or null when none is found.
        return Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == name);
    }

    static bool Shown(string name)
    {
        // If FindObjectsOfType skips inactive objects, as Unity's does, a deactivated object
        // counts as not shown.
        return Named(name) != null;
    }

    static List<Pigeon> Grounded()
    {
        // Only pigeons on layer 8 are returned; the helpers below move these under the player.
        return Object.FindObjectsOfType<Pigeon>().Where(p => p.gameObject.layer == 8).ToList();
    }

    // Cancelling the pigeons' step tweens keeps them where they are put.
    static void PutUnderThePlayer(List<Pigeon> pigeons)
    {
        foreach (var pigeon in pigeons)
        {
            LeanTween.cancel(pigeon.gameObject);
            pigeon.transform.position = Player.instance.transform.position;
        }
    }

    // Grows the bubble just past the jump size and jumps; just before the landing every grounded
    // pigeon is put under the player.
    static List<Pigeon> JumpOntoPigeons()
    {
        // Presses, moves 5 pixels, holds 0.7 s and releases, then allows 1.4 s in the air before
        // moving the pigeons; the last 0.2 s lets the landing count them. The list is taken before
        // landing, so callers check exactly those pigeons.
        Play.Do("down 540 960", "move 545 960", "wait 0.7", "up", "wait 1.4");
        var pigeons = Grounded();
        PutUnderThePlayer(pigeons);
        Play.Do("wait 0.2");
        return pigeons;
    }

    static void PigeonTouchesTheGrowingBubble()
    {
        // The pointer stays down, so the bubble is still growing when the pigeon arrives; the
        // release comes only after 0.1 s.
        Play.Do("down 540 960", "move 545 960");
        PutUnderThePlayer(Grounded().Take(1).ToList());
        Play.Do("wait 0.1", "up");
    }

    static void EndTheRun()
    {
        // Dies, waits 1 s for the continue offer and skips it to reach game over.
        Player.instance.Die();
        Play.Do("wait 1", "click SkipButton");
    }

    /// <summary>
    /// Runs the commands with Console redirected and returns what they printed; the original writer
    /// is restored in finally even if a command throws.
    /// </summary>
    static string Log(params string[] commands)
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Play.Do(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
