// Starts scenes through the example's own builders and commands, and reads what a player sees.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class Play
{
    public static void Start(int scene)
    {
        Host.Reset();
        Scenes.Register();
        Host.LoadScene(scene);
    }

    public static void Do(params string[] commands)
    {
        foreach (var command in commands)
            Commands.Execute(command);
    }

    public static string Text(string name)
    {
        return Object.FindObjectsOfType<Text>().First(t => t.name == name).text;
    }

    public static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }
}
