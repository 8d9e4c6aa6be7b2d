// Starts scenes through the example's own builders and commands, and reads what a player sees.
using System.Linq;
using System.Reflection;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class Play
{
    // A fresh run: nothing saved but the given progress, then the scene as the example loads it.
    public static void Start(int scene, PlayerProgression saved = null)
    {
        Host.Reset();
        if (saved != null)
            PlayerProgression.SavePlayerProgress(saved);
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

    public static T Field<T>(object target, string name)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
                return (T)field.GetValue(target);
        }
        return default;
    }
}
