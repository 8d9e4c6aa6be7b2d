/*
 * Drives the fish game through Play and Host and also calls its rules directly. It checks that
 * looping a same-coloured pair on screen merges the two fish, scores and clears the level, that
 * matches drop coins, that levels grow in colours, bad fish and rocks, and that configs and
 * progress load and save. StartFishGame stores the level in GameManager.SavedLevel before starting
 * scene 1. CircleAPair picks a pair of one colour with no other fish near it, and Loop turns that
 * pair into pointer down, move and up commands in screen pixels through Camera.main. Static event
 * handlers and Console redirection are undone in finally blocks so one test cannot leak into the
 * next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Core.HyperEngine.Scripts.Engine.Config;
using Assets.Game.Scripts.Entities;
using Assets.Game.Scripts.Logic;
using Assets.Game.Scripts.Shape;
using Assets.Scripts.Managers;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class FishGameTests
{
    [Fact]
    public void LoopsAroundTwoFishOfOneColourMergeThemAndClearingEveryColourStartsTheNextLevel()
    {
        StartFishGame(1);
        Play.Do("wait 2");

        // Makes up to 20 tries, 0.2 s apart, until an isolated pair is on screen and has been
        // looped; the fish keep moving, so a pair that is crowded now may be free later.
        for (var i = 0; i < 20 && !CircleAPair(); i++)
            Play.Do("wait 0.2");
        // A match of two scores 40, the value GetScoreFromMatch(2) gives below.
        Assert.Equal("40", Play.Text("ScorePopup"));
        Play.Do("wait 0.6");
        // ShapeCreator's material turns pure green after a loop around a valid pair; Single throws
        // unless exactly one renderer has that name.
        var verdict = Object.FindObjectsOfType<MeshRenderer>().Single(r => r.name == "ShapeCreator").material.color;
        Assert.Equal((0f, 1f, 0f), (verdict.r, verdict.g, verdict.b));
        // The pair is now one fish of Size 2, scaled up, and 9 coloured fish remain.
        var merged = Assert.Single(Swimming(), f => f.Size > 1);
        Assert.Equal(2, merged.Size);
        Assert.True(merged.transform.localScale.x > 1f);
        Assert.Equal(9, Swimming().Count(f => f.Group >= 0));

        // Loops pairs for up to 100 rounds until the level counter moves on. After a drawn loop it
        // waits 0.6 s so the merge finishes before the next selection; otherwise it waits only 0.2
        // s.
        for (var i = 0; i < 100 && FishSpawner.instance.CurrentLevel == 1; i++)
            Play.Do(CircleAPair() ? "wait 0.6" : "wait 0.2");
        Assert.Equal(2, FishSpawner.instance.CurrentLevel);
        // After 8 s, level 2 has 10 coloured fish and 2 bad fish, the same counts the
        // generated-level test expects for level 2.
        Play.Do("wait 8");
        Assert.Equal(10, Swimming().Count(f => f.Group >= 0));
        Assert.Equal(2, Swimming().Count(f => f.Group == Fish.BadFishGroup));
    }

    [Fact]
    public void MatchedFishReachingTheThresholdDropCurrencyThatALoopCollects()
    {
        StartFishGame(1);
        Play.Do("wait 2");

        // Loops pairs for at most 40 rounds until a CurrencyObject exists.
        for (var i = 0; i < 40 && Play.Find<CurrencyObject>() == null; i++)
            Play.Do(CircleAPair() ? "wait 0.6" : "wait 0.2");
        Play.Do("wait 1");
        Assert.Equal(2, Object.FindObjectsOfType<CurrencyObject>().Length);

        var coin = Play.Find<CurrencyObject>().transform;
        // Waits until the coin has come down to y 7 or lower. With q one unit below the coin, the
        // oval is centred 0.5 below it, reaches 1.5 up and down from that centre and is 1.2 wide,
        // so the coin lies inside it.
        while (coin.position.y > 7f)
            Play.Do("wait 0.1");
        Loop(coin.position, coin.position + Vector3.down);

        // The collected coin's value is saved at once, so the loaded progress holds 1000.
        Assert.Equal(1000, PlayerProgression.LoadPlayerProgress().Currency);
    }

    [Fact]
    public void TheShippedConfigSetsFishSpeedsAndTheCurrencyThreshold()
    {
        StartFishGame(1);
        Play.Do("wait 0.1");

        // Reads the shipped JSON next to the test binaries as a flat name-to-number map and
        // compares each value with the config ConfigManager loaded.
        var file = Path.Combine(AppContext.BaseDirectory, "Resources", "FishGameConfig.json");
        var shipped = JsonConvert.DeserializeObject<Dictionary<string, float>>(File.ReadAllText(file));
        var config = ConfigManager.GetLoadedConfig<FishGameConfig>();
        Assert.Equal(shipped["BadFishSpeedMultiplier"], config.BadFishSpeedMultiplier);
        Assert.Equal(shipped["GoodFishSpeedMultiplier"], config.GoodFishSpeedMultiplier);
        Assert.Equal(shipped["CombosToSpawnCurrency"], config.CombosToSpawnCurrency);
        foreach (var fish in Swimming())
        {
            // Every fish's private _baseSpeed is 5 times its group's multiplier: bad fish use
            // BadFishSpeedMultiplier and all others use GoodFishSpeedMultiplier.
            var multiplier = fish.Group == Fish.BadFishGroup ? config.BadFishSpeedMultiplier : config.GoodFishSpeedMultiplier;
            Assert.Equal(5f * multiplier, Play.Field<float>(fish, "_baseSpeed"));
        }
    }

    [Fact]
    public void MatchesScoreTheSquareOfTheCountAndClearedFishAHundredPerSize()
    {
        // A match of n fish scores 10 n², so 2 fish give 40 and 5 give 250; cleared fish give 100
        // per unit of size, so 3 give 300.
        Assert.Equal(40, ScoreLogic.GetScoreFromMatch(2));
        Assert.Equal(250, ScoreLogic.GetScoreFromMatch(5));
        Assert.Equal(300, ScoreLogic.GetScoreFromClearedFish(3));
    }

    [Fact]
    public void SelectionsCatchBadFishFirstIgnoreASingleFishRejectMixedColoursAndMergeMatchesIntoTheBiggest()
    {
        StartFishGame(1);
        Play.Do("wait 0.1");
        // Needs level 1 to have at least three group 0 fish, one group 1 fish and one bad fish.
        var reds = Swimming().Where(f => f.Group == 0).ToArray();
        var green = Swimming().First(f => f.Group == 1);
        var bad = Swimming().First(f => f.Group == Fish.BadFishGroup);
        var events = new List<string>();
        Action onBad = () => events.Add("bad");
        Action onMixed = () => events.Add("mixed");
        Action<Fish[]> onMatch = f => events.Add("match " + f.Length);
        // The events are static, so each handler is removed in finally; otherwise later tests
        // would keep appending to this list.
        GameLogic.CaughtBadFish += onBad;
        GameLogic.CaughtIncompatibleFish += onMixed;
        GameLogic.CaughtFishMatch += onMatch;
        try
        {
            // Expected in order: a bad fish alone reports bad, and so does a bad fish among
            // others, before any colour check. A single fish reports nothing, group 0 with group 1
            // is mixed, and two group 0 fish match.
            GameLogic.FishSelected(new[] { bad });
            GameLogic.FishSelected(new[] { reds[0], green, bad });
            GameLogic.FishSelected(new[] { reds[0] });
            GameLogic.FishSelected(new[] { reds[0], green });
            GameLogic.FishSelected(new[] { reds[0], reds[1] });
            Play.Do("wait 0.6");
            // reds[0] now has Size 2 and reds[2] Size 1, so reds[0] survives even though it is
            // listed second. In the first match, with equal sizes, the first listed fish survived.
            GameLogic.FishSelected(new[] { reds[2], reds[0] });
            Play.Do("wait 0.6");
        }
        finally
        {
            GameLogic.CaughtBadFish -= onBad;
            GameLogic.CaughtIncompatibleFish -= onMixed;
            GameLogic.CaughtFishMatch -= onMatch;
        }

        Assert.Equal(new[] { "bad", "bad", "mixed", "match 2", "match 2" }, events);
        Assert.Equal(3, reds[0].Size);
        // Merged-away fish are destroyed, and Unity's overloaded == makes a destroyed object
        // compare equal to null.
        Assert.True(reds[1] == null && reds[2] == null);
    }

    [Fact]
    public void SegmentsCrossOnlyWhenTheyMeetAndASquareSplitsIntoTwoTrianglesInEitherWinding()
    {
        // The two diagonals of a 2×2 square cross at (1, 1).
        Assert.True(LineUtil.LineIntersection(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0)));
        // The second segment lies on x + y = 2 but stops at (1.2, 0.8), short of the meeting point
        // (1, 1), so the segments do not cross.
        Assert.False(LineUtil.LineIntersection(new Vector2(0, 0), new Vector2(2, 2), new Vector2(2, 0), new Vector2(1.2f, 0.8f)));
        // Parallel horizontal segments never meet.
        Assert.False(LineUtil.LineIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(0, 1), new Vector2(2, 1)));
        // Overlapping collinear segments do not count as crossing.
        Assert.False(LineUtil.LineIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(1, 0), new Vector2(3, 0)));

        var square = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
        foreach (var points in new[] { square, square.Reverse().ToArray() })
        {
            // The result is two triangles as six indices over the four corners. The two indices
            // they share are opposite corners (0 and 2, or 1 and 3), so the cut runs along a
            // diagonal in either winding.
            var triangles = new Triangulator(points).Triangulate();
            Assert.Equal(6, triangles.Length);
            Assert.Equal(4, triangles.Distinct().Count());
            var diagonal = triangles.Take(3).Intersect(triangles.Skip(3)).ToArray();
            Assert.Equal(2, Math.Abs(diagonal[0] - diagonal[1]));
        }
        // Two points form no triangle, so the index array is empty.
        Assert.Empty(new Triangulator(square.Take(2).ToArray()).Triangulate());
    }

    [Fact]
    public void GeneratedLevelsGrowColoursBadFishAndRocksAndFishWrapToTheOppositeEdge()
    {
        // Each row is (level, colours, bad fish, rocks); every colour has exactly 5 fish, and
        // rocks are Fish components flagged isRock.
        foreach (var (level, colours, bad, rocks) in new[] { (2, 2, 2, 0), (6, 4, 3, 2), (9, 5, 3, 3) })
        {
            StartFishGame(level);
            Play.Do("wait 0.1");
            var counts = Swimming().Where(f => f.Group >= 0).GroupBy(f => f.Group).Select(g => g.Count());
            // Comparing with Repeat(5, colours) checks both the number of colour groups and the
            // size of each group.
            Assert.Equal(Enumerable.Repeat(5, colours), counts);
            Assert.Equal(bad, Swimming().Count(f => f.Group == Fish.BadFishGroup));
            Assert.Equal(rocks, Object.FindObjectsOfType<Fish>().Count(f => f.isRock));
        }

        // Uses the scene the loop started last, at level 9. A fish placed 3 units beyond the left
        // edge is within 1.2 of the right edge after one 0.02 s step, and a fish above the top
        // likewise reappears at the bottom.
        var b = FishSpawner.instance.WorldBounds;
        var fish = Swimming()[0].transform;
        fish.position = new Vector3(b.xMin - 3f, 0f);
        Play.Do("wait 0.02");
        Assert.InRange(fish.position.x, b.xMax - 1.2f, b.xMax + 1.2f);
        fish.position = new Vector3(0f, b.yMax + 3f);
        Play.Do("wait 0.02");
        Assert.InRange(fish.position.y, b.yMin - 1.2f, b.yMin + 1.2f);
    }

    [Fact]
    public void AFailingListenerIsLoggedOnTheContinueScreensIsolatedPathAndPropagatesWithoutIt()
    {
        // Starts scene 0 with the tutorial done and opens the continue screen directly through its
        // private field.
        Play.Start(0, new PlayerProgression { DidTurorial = true, Level = 5 });
        Play.Do("wait 0.1");
        Play.Field<ContinueScreen>(Play.Find<GameManager>(), "_continueScreen").Show(0);
        Play.Do("wait 0.1");
        var heard = new List<bool>();
        // The throwing listener is added first, so if one failure stopped the chain, hear would
        // never run.
        Action<bool> fail = _ => throw new InvalidOperationException("listener failed");
        Action<bool> hear = heard.Add;
        ContinueScreen.Continue += fail;
        ContinueScreen.Continue += hear;
        // Console output is captured to read the logged exception, and it is restored in finally
        // together with the static listeners.
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Play.Do("click SkipButton");
        }
        finally
        {
            Console.SetOut(console);
            ContinueScreen.Continue -= fail;
            ContinueScreen.Continue -= hear;
        }
        Assert.Contains("Exception: System.InvalidOperationException: listener failed", log.ToString());
        // Skip reports false to the listener that remains.
        Assert.Equal(new[] { false }, heard);

        var ran = false;
        // SafeInvoke called on a multicast delegate gives no such isolation: the first exception
        // escapes and the second handler never runs.
        Action action = () => throw new InvalidOperationException();
        action += () => ran = true;
        Assert.Throws<InvalidOperationException>(() => action.SafeInvoke());
        Assert.False(ran);
    }

    [Fact]
    public void ProgressIsSavedAndReadBackAndAConfigIsLoadedOncePerTypeFromItsResource()
    {
        // After a reset, loading gives default progress with level 0.
        Host.Reset();
        Assert.Equal(0, PlayerProgression.LoadPlayerProgress().Level);
        PlayerProgression.SavePlayerProgress(new PlayerProgression { Level = 7, HighScore = 1234, DidTurorial = true, Currency = 3000 });
        var saved = PlayerProgression.LoadPlayerProgress();
        Assert.Equal((7, 1234, true, 3000), (saved.Level, saved.HighScore, saved.DidTurorial, saved.Currency));

        // Writes a config file named after the type into Resources and deletes it in finally.
        var file = Path.Combine(AppContext.BaseDirectory, "Resources", nameof(TestConfig) + ".json");
        File.WriteAllText(file, "{ \"Lives\": 9 }");
        try
        {
            var config = ConfigManager.GetLoadedConfig<TestConfig>();
            Assert.Equal(9, config.Lives);
            // A second request returns the same instance, so loaded configs are cached per type.
            Assert.Same(config, ConfigManager.GetLoadedConfig<TestConfig>());
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// Lives defaults to 1, so reading 9 proves the JSON was applied.
    /// </summary>
    public class TestConfig : BaseGameConfiguration
    {
        public int Lives = 1;
    }

    /// <summary>
    /// The level is stored before Play.Start(1), so it is already set when the fish scene starts.
    /// </summary>
    static void StartFishGame(int savedLevel)
    {
        GameManager.SavedLevel = savedLevel;
        Play.Start(1);
    }

    /// <summary>
    /// Rocks are Fish components too and are left out here.
    /// </summary>
    static Fish[] Swimming()
    {
        return Object.FindObjectsOfType<Fish>().Where(f => !f.isRock).ToArray();
    }

    // Draws a loop round the closest on-screen pair of one colour that has no other fish near it.
    static bool CircleAPair()
    {
        var fish = Swimming();
        var b = FishSpawner.instance.WorldBounds;
        // Only fish at least 1.2 inside the world bounds qualify, which keeps the drawn oval,
        // reaching at most about 1.2 beyond the pair, within the bounds.
        var inside = new Rect(b.x + 1.2f, b.y + 1.2f, b.width - 2.4f, b.height - 2.4f);
        // Every ordered pair of two different fish sharing a Group of 0 or more is a candidate. A
        // pair is kept only if every other fish is more than 3 from the segment between them, so
        // the loop cannot enclose a third fish, and the closest such pair wins.
        var pair = (from f in fish
                    from g in fish
                    let p = f.transform.position
                    let q = g.transform.position
                    where f.Group >= 0 && f.Group == g.Group && f != g && inside.Contains(p) && inside.Contains(q)
                        && fish.All(o => o == f || o == g || Apart(o.transform.position, p, q) > 3f)
                    orderby Vector3.Distance(p, q)
                    select new[] { p, q }).FirstOrDefault();
        if (pair != null)
            Loop(pair[0], pair[1]);
        // Returns whether a loop was drawn, so callers can wait longer after one.
        return pair != null;
    }

    static float Apart(Vector3 o, Vector3 p, Vector3 q)
    {
        // Gives the distance from o to the segment p–q, with the projection parameter t clamped to
        // [0, 1] so that points beyond an end are measured to that end. For p (0,0), q (4,0) and o
        // (6,1), t = 24/16 is clamped to 1, giving the distance to q, √5 ≈ 2.24.
        var t = Mathf.Clamp01(Vector3.Dot(o - p, q - p) / (q - p).sqrMagnitude);
        return Vector3.Distance(o, p + (q - p) * t);
    }

    // Down, seven moves and up in screen pixels, round an oval reaching 1 unit past both points.
    static void Loop(Vector3 p, Vector3 q)
    {
        var along = (q - p).normalized;
        // across is along turned 90° in the x–y plane, with z dropped.
        var across = new Vector3(-along.y, along.x);
        var commands = new List<string>();
        // Places eight points 45° apart on an oval centred between p and q, with half-length half
        // their gap plus 1 and half-width 1.2. For p (0,0) and q (2,0) the points start at (3,0),
        // pass (1,1.2) and reach (-1,0) at 180°; the last move is at 315°, and up ends the stroke
        // there.
        for (var i = 0; i < 8; i++)
        {
            var angle = i * Mathf.PI / 4f;
            var world = (p + q) / 2f + along * ((q - p).magnitude / 2f + 1f) * MathF.Cos(angle) + across * 1.2f * Mathf.Sin(angle);
            // Each world point is turned into screen pixels through the main camera and rounded to
            // whole pixels for the command text.
            var point = Camera.main.WorldToScreenPoint(world);
            commands.Add((i == 0 ? "down " : "move ") + Mathf.RoundToInt(point.x) + " " + Mathf.RoundToInt(point.y));
        }
        commands.Add("up");
        Play.Do(commands.ToArray());
    }
}
