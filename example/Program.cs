// The host: loads a scene, then plays the engine's part for typed commands (input, time, buttons,
// animation events) and prints what a player would see change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.SetScreen(1080, 1920);
        Scenes.Register();
        Host.LoadScene(args.Length > 0 ? int.Parse(args[0]) : 0);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length > 0)
                Commands.Execute(line);
        }
    }
}

public static class Commands
{
    static Dictionary<Text, string> _texts = new Dictionary<Text, string>();
    static Vector2 _pointer;

    public static void Execute(string line)
    {
        Console.WriteLine("> " + line.Trim());
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            Run(words);
        }
        catch (Exception e)
        {
            Console.WriteLine("Command failed: " + e.Message);
        }
        Report();
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                Frames(Mathf.RoundToInt(Number(words[1]) / Host.FrameTime));
                break;
            case "down":
                Pointer(words, true);
                Handlers<IPointerDownHandler>().ForEach(h => h.OnPointerDown(Event()));
                Handlers<IBeginDragHandler>().ForEach(h => h.OnBeginDrag(Event()));
                Frames(1);
                break;
            case "move":
                Pointer(words, true);
                Handlers<IDragHandler>().ForEach(h => h.OnDrag(Event()));
                Frames(1);
                break;
            case "up":
                // As Unity's input module does: the pointer-up first, then the end of the drag.
                Host.SetPointer(_pointer, false);
                Handlers<IPointerUpHandler>().ForEach(h => h.OnPointerUp(Event()));
                Handlers<IEndDragHandler>().ForEach(h => h.OnEndDrag(Event()));
                Frames(1);
                break;
            case "click":
                var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == words[1]);
                if (button == null)
                    Console.WriteLine("No active button " + words[1]);
                else
                    button.onClick.Invoke();
                break;
            case "send":
                var target = Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == words[1]);
                if (target == null)
                    Console.WriteLine("No active object " + words[1]);
                else
                    target.SendMessage(words[2], words.Length > 3 ? words[3] : null);
                break;
            case "pause":
                Host.Pause(true);
                break;
            case "resume":
                Host.Pause(false);
                break;
            case "key":
                Host.PressKey(Enum.Parse<KeyCode>(words[1]));
                Frames(1);
                break;
            case "show":
                Show();
                break;
            case "quit":
                break;
            default:
                Console.WriteLine("Commands: wait S, down X Y, move X Y, up, click NAME, send NAME METHOD [ARG], pause, resume, key K, show, quit");
                break;
        }
    }

    // Steps frames, reporting after each one so that short-lived pop-ups show too.
    static void Frames(int count)
    {
        for (var i = 0; i < count; i++)
        {
            Host.Step();
            Report();
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Pointer(string[] words, bool pressed)
    {
        _pointer = new Vector2(Number(words[1]), Number(words[2]));
        Host.SetPointer(_pointer, pressed);
    }

    static PointerEventData Event()
    {
        return new PointerEventData { position = _pointer };
    }

    static List<T> Handlers<T>()
    {
        return Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled).OfType<T>().ToList();
    }

    static void Show()
    {
        foreach (var go in Object.FindObjectsOfType<GameObject>().Where(g => !g.CompareTag("Untagged")))
        {
            var position = go.transform.position;
            var screen = Camera.main.WorldToScreenPoint(position);
            var fish = go.GetComponent<Fish>();
            var extra = fish == null ? "" : " group " + fish.Group + " size " + fish.Size;
            Console.WriteLine(Format("{0} [{1}] layer {2}{3} at ({4:F1}, {5:F1}, {6:F1}) screen ({7:F0}, {8:F0})",
                go.name, go.tag, go.layer, extra, position.x, position.y, position.z, screen.x, screen.y));
        }
        foreach (var text in Object.FindObjectsOfType<Text>())
            Console.WriteLine("text " + text.name + ": " + Flat(text.text) + (text.color.a > 0f ? "" : " (transparent)"));
        foreach (var image in Object.FindObjectsOfType<Image>().Where(i => i.sprite != null || i.fillAmount != 1f))
            Console.WriteLine(Format("image {0}: sprite {1}, fill {2:F2}", image.name, image.sprite == null ? "none" : image.sprite.name, image.fillAmount));
        foreach (var shape in Object.FindObjectsOfType<MeshRenderer>().Where(r => r.name == "ShapeCreator"))
            Console.WriteLine("colour " + shape.name + ": " + shape.material.color);
        foreach (var sprite in Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "Stage" || r.name == "Background"))
            Console.WriteLine("colour " + sprite.name + ": " + sprite.color);
        var saved = PlayerProgression.LoadPlayerProgress();
        Console.WriteLine(Format("saved: level {0}, best {1}, tutorial done {2}, currency {3}, sound {4}; volume {5}",
            saved.Level, saved.HighScore, saved.DidTurorial, saved.Currency, PlayerPrefs.GetInt("SoundSettings", 1), AudioListener.volume));
    }

    // Prints each visible text that changed, and each sound that started, since the last report.
    static void Report()
    {
        // Hidden and fully transparent texts count as empty, so a pop-up shown again with the same
        // words prints again; a text that empties, fades out or hides prints nothing.
        var shown = new Dictionary<Text, string>();
        foreach (var text in Object.FindObjectsOfType<Text>())
        {
            var value = text.color.a > 0f ? text.text ?? "" : "";
            shown[text] = value;
            if (value.Length > 0 && !(_texts.TryGetValue(text, out var last) && last == value))
                Console.WriteLine("text " + text.name + ": " + Flat(value));
        }
        _texts = shown;
        foreach (var source in Host.TakeStartedSounds())
            Console.WriteLine("sound " + source.name);
    }

    static string Flat(string text)
    {
        return (text ?? "").Replace("\r\n", " / ").Replace("\n", " / ");
    }

    static string Format(string format, params object[] args)
    {
        return string.Format(CultureInfo.InvariantCulture, format, args);
    }
}
