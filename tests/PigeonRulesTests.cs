/*
 * Checks the pigeon game's rules by starting scene 0 at chosen levels and reading the resulting
 * spawner, boss, theme and HUD state. Level restarts the game with the tutorial done and returns
 * the spawner's private _currentLevelData, so every case begins from a fresh scene. The later
 * tests follow a run to game over and check which progress is saved. Die gives each
 * continue-screen case a fresh death with the offer still unused.
 */
using System.Linq;
using Assets.Game.Scripts.Entities;
using Assets.Game.Scripts.Logic;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PigeonRulesTests
{
    [Fact]
    public void SpawnerTakesLevelDataFromTheTableGrowsItPastTheTableAndMakesBossesWithCyclingSkins()
    {
        // Level 5 needs 11 pigeons, allows at most 7 on screen and has no boss.
        var inside = Level(5);
        Assert.Equal(11, inside.RequiredPigeons);
        Assert.Equal(7, inside.MaxPigeonsOnScreen);
        Assert.Null(Play.Find<Boss>());

        // Level 23 lies past the table and is expected to have spawn rate 1.34, 16 pigeons on
        // screen and 21 required.
        var past = Level(23);
        Assert.Equal(1.34f, past.SpawnRate, 3);
        Assert.Equal(16, past.MaxPigeonsOnScreen);
        Assert.Equal(21, past.RequiredPigeons);

        // Boss levels 10, 50 and 60 have skins 0, 4 and 0, consistent with (level / 10 − 1) mod 5.
        // All seven body parts carry the skin number and are active.
        foreach (var (level, max, skin) in new[] { (10, 5, 0), (50, 9, 4), (60, 10, 0) })
        {
            Assert.Equal(max, Level(level).MaxPigeonsOnScreen);
            var body = Play.Find<Boss>().transform.GetChild(0);
            Assert.Equal(7, body.childCount);
            for (var i = 0; i < 7; i++)
            {
                Assert.EndsWith(skin.ToString(), body.GetChild(i).name);
                Assert.True(body.GetChild(i).gameObject.activeSelf);
            }
        }
    }

    [Fact]
    public void BossIdChoosesItsBehavioursAndDifficultyShortensItsTimings()
    {
        // The boss id is level / 10; E, L and J mark an enabled Escaper, EggsLayer and Jumper.
        var enabled = new[] { "E", "EL", "EJ", "EL", "ELJ" };
        for (var id = 1; id <= 5; id++)
        {
            Level(id * 10);
            var boss = Play.Find<Boss>();
            var escaper = boss.GetComponent<Escaper>();
            var layer = boss.GetComponent<EggsLayer>();
            var jumper = boss.GetComponent<Jumper>();
            Assert.Equal(enabled[id - 1], (escaper.enabled ? "E" : "") + (layer.enabled ? "L" : "") + (jumper.enabled ? "J" : ""));
            // The divisor is 1 + level × 0.02. At level 30 it is 1.6, giving stay and jump gaps of
            // 1.25 s, laying every 0.375 s and a bubble of 20.8. At level 50 it is 2, and the
            // bubble is capped at min(25, 26) = 25.
            var divisor = 1f + id * 10 * 0.02f;
            Assert.Equal(2f / divisor, escaper.StayTime, 3);
            Assert.Equal(0.6f / divisor, layer.LayEvery, 3);
            Assert.Equal(2f / divisor, jumper.TimeBetweenJumps, 3);
            Assert.Equal(Mathf.Min(25f, 13f * divisor), jumper.BubbleSize, 3);

            // Id 6 enables none of the three behaviours.
            boss.SetBossBahavior(6);
            Assert.False(escaper.enabled || layer.enabled || jumper.enabled);
        }
    }

    [Fact]
    public void StageColoursAndLevelIndicatorFollowTheBlockOfTenLevels()
    {
        // Each case is (level, colour set, boss bar fill, avatar, level text, next text,
        // notifier). The set and avatar follow the block (level − 1) / 10: sets alternate 0 and 1
        // and avatars run Boss1 to Boss5, so 25 (block 2) gets set 0 and Boss3, and 51 (block 5)
        // gets set 1 and Boss1. The fill is (level mod 10) / 10, which is 0 on a boss level.
        var cases = new[]
        {
            (9, 0, 0.9f, "Boss1", "9", "Boss", "Level 9"),
            (10, 0, 0f, "Boss1", "Boss", "11", "Boss Fight!"),
            (11, 1, 0.1f, "Boss2", "11", "12", "Level 11"),
            (25, 0, 0.5f, "Boss3", "25", "26", "Level 25"),
            (50, 0, 0f, "Boss5", "Boss", "51", "Boss Fight!"),
            (51, 1, 0.1f, "Boss1", "51", "52", "Level 51")
        };
        foreach (var (level, set, fill, avatar, name, next, notifier) in cases)
        {
            Level(level);
            var themes = Play.Find<StageThemes>();
            // The stage and background renderers are private fields of StageThemes, read by
            // reflection.
            Assert.Equal(themes.colorSets[set].StageColor, Play.Field<SpriteRenderer>(themes, "_stage").color);
            Assert.Equal(themes.colorSets[set].BackColor, Play.Field<SpriteRenderer>(themes, "_background").color);
            Assert.Equal(fill, Image("BossProgressBar").fillAmount, 3);
            Assert.Equal(avatar, Image("BossAvatar").sprite.name);
            Assert.Equal(name, Play.Text("LevelText"));
            Assert.Equal(next, Play.Text("NextLevelText"));
            Assert.Equal(notifier, Play.Text("LevelNotifier"));
        }
    }

    [Fact]
    public void LowerScoreKeepsTheBestAndCurrencyAddsToWhatIsSavedNow()
    {
        Play.Start(0, new PlayerProgression { DidTurorial = true, Level = 1, HighScore = 1000, Currency = 500 });
        // Starts with a saved best of 1000 and 500 currency; one pigeon caught scores 10.
        Play.Do("wait 4", "down 540 600", "move 685 760", "wait 0.7", "up", "wait 2");
        Assert.Equal("10", Play.Text("Score"));

        // A lower final score leaves the saved best at 1,000.
        Play.Do("send Player Die", "wait 1", "click SkipButton");

        Assert.Equal("10", Play.Text("GameOverScore"));
        Assert.Equal("1,000", Play.Text("GameOverBest"));
        Assert.Equal(1000, PlayerProgression.LoadPlayerProgress().HighScore);

        // Scene 1 is loaded to make two coins from its spawner's prefab. Each coin adds 1000 to
        // the currency already saved, so 500 + 2 × 1000 = 2500, and the best is untouched.
        Host.LoadScene(1);
        var prefab = Play.Field<CurrencyObject>(Play.Find<CurrencySpawner>(), "_currencyPrefab");
        var coins = new[] { Object.Instantiate(prefab), Object.Instantiate(prefab) };
        Play.Do("wait 0.1");
        coins[0].Collected();
        coins[1].Collected();

        var saved = PlayerProgression.LoadPlayerProgress();
        Assert.Equal(2500, saved.Currency);
        Assert.Equal(1000, saved.HighScore);
    }

    [Fact]
    public void ReplayingALevelBelowTheSavedProgressSavesNothingAndShowsNoWellDone()
    {
        Play.Start(0, new PlayerProgression { DidTurorial = true, Level = 5 });
        // Sending LevelDown at level 5 is expected to end with Well Done! and level 6 saved.
        Play.Do("wait 0.1", "send PigeonSpawner LevelDown", "wait 2");
        Assert.Equal("Well Done!", Play.Text("LevelUpNotifier"));
        Assert.Equal(6, PlayerProgression.LoadPlayerProgress().Level);

        // After two LevelUp sends, the notifier is fully transparent and both the saved and
        // current level are still 6.
        Play.Do("wait 2", "send PigeonSpawner LevelUp", "send PigeonSpawner LevelUp", "wait 2");

        Assert.Equal(0f, Object.FindObjectsOfType<Text>().First(t => t.name == "LevelUpNotifier").color.a);
        Assert.Equal(6, PlayerProgression.LoadPlayerProgress().Level);
        Assert.Equal(6, Play.Find<PigeonSpawner>().CurrentLevel);
    }

    [Fact]
    public void ContinueOfferTimesOutSkipsOrContinuesOnce()
    {
        Die();
        // The offer is still up at 3.5 s and gone by 4 s, with game over in its place.
        Play.Do("wait 3.5");
        Assert.NotNull(Play.Find<ContinueScreen>());
        Play.Do("wait 0.5");
        Assert.Null(Play.Find<ContinueScreen>());
        Assert.NotNull(Play.Find<GameOverScreen>());

        Die();
        // Skip goes straight to game over.
        Play.Do("click SkipButton");
        Assert.Null(Play.Find<ContinueScreen>());
        Assert.NotNull(Play.Find<GameOverScreen>());

        Die();
        // The rewarded video revives the player and closes both screens; the next death in that
        // run shows no offer.
        Play.Do("click RVButton", "wait 0.1");
        Assert.Null(Play.Find<ContinueScreen>());
        Assert.Null(Play.Find<GameOverScreen>());
        Assert.False(Player.instance.IsDead);

        Play.Do("send Player Die", "wait 1");
        Assert.Null(Play.Find<ContinueScreen>());
        Assert.NotNull(Play.Find<GameOverScreen>());
    }

    static LevelData Level(int level)
    {
        Play.Start(0, new PlayerProgression { DidTurorial = true, Level = level });
        Play.Do("wait 0.1");
        return Play.Field<LevelData>(Play.Find<PigeonSpawner>(), "_currentLevelData");
    }

    static void Die()
    {
        // Restarting at level 5 gives a run whose continue is unused; the offer appears 1 s after
        // the death.
        Level(5);
        Play.Do("send Player Die", "wait 1");
        Assert.NotNull(Play.Find<ContinueScreen>());
    }

    static Image Image(string name)
    {
        // First throws when no Image has the name, so the test fails at that point.
        return Object.FindObjectsOfType<Image>().First(i => i.name == name);
    }
}
