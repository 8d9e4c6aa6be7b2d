using Assets.Game.Scripts.Entities;
using Assets.Scripts.Managers;
using UnityEngine;
using Xunit;

public class PigeonGameTests
{
    [Fact]
    public void StartLoadsThePigeonGameWithTheTutorialForANewPlayer()
    {
        Play.Start(0);
        Play.Do("wait 0.5");

        Assert.NotNull(Play.Find<Player>());
        Assert.NotNull(Play.Find<Tutorial>());
        Assert.Empty(Object.FindObjectsOfType<Pigeon>());

        Play.Do("send Tutorial Finish");

        Assert.Equal("0", Play.Text("Score"));
    }
}
