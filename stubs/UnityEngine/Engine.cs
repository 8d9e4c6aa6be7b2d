// Stand-in for Unity's player loop: scene loading, messages, coroutines, time, input, logging and saved prefs.
// Host is the entry the host program (the example, or a test) uses to load scenes, step frames and feed input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        private static readonly List<KeyValuePair<Object, float>> PendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> MethodCache = new Dictionary<string, MethodInfo>();
        private static List<AudioSource> _startedSounds = new List<AudioSource>();
        private static int _building;
        private static int? _pendingScene;

        public static void RegisterScene(int buildIndex, Action build)
        {
            Scenes[buildIndex] = build;
        }

        public static void LoadScene(int buildIndex)
        {
            foreach (var go in Objects.Where(g => g.transform.parent == null && !g.KeepOnLoad).ToList())
                DestroyNow(go);
            _building++;
            Scenes[buildIndex]();
            _building--;
            Awaken(Objects.ToList());
        }

        internal static void RequestScene(int buildIndex)
        {
            _pendingScene = buildIndex;
        }

        public static void MakePrefab(GameObject root)
        {
            foreach (var go in root.Tree())
            {
                go.IsPrefab = true;
                Objects.Remove(go);
            }
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetPointer(Vector2 position, bool pressed)
        {
            Input.mousePosition = position;
            Input.Pressed = pressed;
        }

        public static void PressKey(KeyCode key)
        {
            Input.PendingKey = key;
        }

        // Going to the background also takes the focus away; coming back gives it back.
        public static void Pause(bool paused)
        {
            Broadcast("OnApplicationFocus", !paused);
            Broadcast("OnApplicationPause", paused);
        }

        public static List<AudioSource> TakeStartedSounds()
        {
            var sounds = _startedSounds;
            _startedSounds = new List<AudioSource>();
            return sounds;
        }

        internal static void SoundStarted(AudioSource source)
        {
            _startedSounds.Add(source);
        }

        public static void Step()
        {
            // Every frame here lasts exactly FrameTime, whatever the wall clock does, so deltaTime
            // is just FrameTime times timeScale; Unity measures the real length of each frame
            // instead.
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.unscaledTime += FrameTime;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            Input.NextFrame();

            foreach (var b in Behaviours().Where(b => b.Awoken))
            {
                if (b.isActiveAndEnabled && !b.Started)
                {
                    b.Started = true;
                    Send(b, "Start");
                }
            }
            Call("Update");
            foreach (var b in Behaviours().Where(b => b.gameObject.activeInHierarchy))
            {
                foreach (var c in b.Coroutines.ToList())
                {
                    if (!c.Done && !c.Waiting())
                        c.Advance();
                }
            }
            Call("LateUpdate");

            foreach (var pending in PendingDestroys.Where(p => p.Value <= Time.time).ToList())
            {
                PendingDestroys.Remove(pending);
                DestroyNow(pending.Key);
            }
            if (_pendingScene.HasValue)
            {
                var scene = _pendingScene.Value;
                _pendingScene = null;
                LoadScene(scene);
            }
        }

        public static void Reset()
        {
            foreach (var go in Objects.Where(g => g.transform.parent == null).ToList())
                DestroyNow(go);
            PendingDestroys.Clear();
            _pendingScene = null;
            _startedSounds.Clear();
            PlayerPrefs.Values.Clear();
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Input.Pressed = false;
            Input.NextFrame();
            AudioListener.volume = 1f;
            Random.InitState(12345);
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Objects.ToList().SelectMany(g => g.Components.OfType<MonoBehaviour>().ToList()).Where(b => !b.Destroyed);
        }

        private static void Call(string message)
        {
            foreach (var b in Behaviours())
            {
                if (b.Started && b.isActiveAndEnabled)
                    Send(b, message);
            }
        }

        private static void Broadcast(string message, bool value)
        {
            foreach (var b in Behaviours())
            {
                if (b.Awoken && b.isActiveAndEnabled)
                    Send(b, message, value);
            }
        }

        // Awake, then OnEnable, for every behaviour of an active object that has not woken yet.
        internal static void Awaken(IEnumerable<GameObject> objects)
        {
            if (_building > 0)
                return;
            foreach (var go in objects.ToList())
            {
                foreach (var b in go.Components.OfType<MonoBehaviour>().ToList())
                {
                    if (go.IsPrefab || b.Awoken || b.Destroyed || !go.activeInHierarchy)
                        continue;
                    b.Awoken = true;
                    Send(b, "Awake");
                    if (b.enabled && go.activeInHierarchy)
                        Send(b, "OnEnable");
                }
            }
        }

        // Calls a message found by name on the behaviour's type or its bases, whatever its access.
        internal static bool Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var key = behaviour.GetType().FullName + "." + message + "/" + args.Length;
            if (!MethodCache.TryGetValue(key, out var method))
            {
                for (var t = behaviour.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                MethodCache[key] = method;
            }
            if (method == null)
                return false;
            try
            {
                var parameters = method.GetParameters();
                method.Invoke(behaviour, args.Select((a, i) => a is string s ? Convert.ChangeType(s, parameters[i].ParameterType) : a).ToArray());
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj != null)
                PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            if (obj is GameObject root)
            {
                var tree = root.Tree().ToList();
                if (root.activeInHierarchy)
                    tree.Where(g => g.activeInHierarchy).SelectMany(g => g.Components.OfType<MonoBehaviour>()).ToList().ForEach(b => b.Deactivated());
                foreach (var b in tree.SelectMany(g => g.Components.OfType<MonoBehaviour>()).ToList())
                {
                    if (b.Awoken)
                        Send(b, "OnDestroy");
                }
                root.transform.SetParent(null, false);
                foreach (var go in tree)
                {
                    go.Destroyed = true;
                    go.Components.ForEach(c => c.Destroyed = true);
                    Objects.Remove(go);
                }
                return;
            }
            if (obj is MonoBehaviour behaviour && behaviour.gameObject.activeInHierarchy)
                behaviour.Deactivated();
            if (obj is MonoBehaviour destroyed && destroyed.Awoken)
                Send(destroyed, "OnDestroy");
            obj.Destroyed = true;
            (obj as Component)?.gameObject.Components.Remove((Component)obj);
        }

        // Instantiate: clones the original's whole tree into the scene, copying serialized fields and pointing
        // references to objects inside the tree at their clones.
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            _building++;
            var clone = CloneTree(source, parent, map);
            clone.name = source.name + " (Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
            {
                foreach (var field in Fields.Serialized(pair.Key.GetType()))
                    field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
            }
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            _building--;
            Awaken(clone.Tree());
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf)
                go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            go.transform.SetParent(parent, false);
            foreach (var component in source.Components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                go.Attach(copy);
                map[component] = copy;
            }
            foreach (var child in source.transform.Children.ToList())
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>
        /// Only Object references and arrays of Object elements are remapped or rebuilt here. Any
        /// other reference value, such as a List, an array of another element type or a
        /// serializable class instance, is given to the clone as the same instance, so the original
        /// and the clone share it. Unity's Instantiate gives the clone its own copy of that
        /// serialized data.
        /// </summary>
        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out var clone) ? clone : o;
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// This follows the simulated unscaled time, so it moves only when Host.Step runs; Unity
        /// reads the real clock here.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        A = 97
    }

    public static class Input
    {
        internal static bool Pressed;
        internal static KeyCode PendingKey;
        private static bool _wasPressed;
        private static bool _down;
        private static bool _up;
        private static KeyCode _key;

        public static Vector3 mousePosition { get; internal set; }

        internal static void NextFrame()
        {
            _down = Pressed && !_wasPressed;
            _up = !Pressed && _wasPressed;
            _wasPressed = Pressed;
            _key = PendingKey;
            PendingKey = KeyCode.None;
        }

        /// <summary>
        /// Only button 0 is tracked here, and any other button always gives false; Unity reports
        /// the right and middle buttons as well.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && _down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && _up;
        }

        /// <summary>
        /// Only one key per frame can count as pressed here, the last one given to Host.PressKey
        /// before the frame; Unity reports every key pressed in that frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && _key == key;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public static class Application
    {
        /// <summary>
        /// This only logs the address to the console; Unity asks the platform to open it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard output here, while Unity writes them to its own console and log
        /// file.
        /// </summary>
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    // Saved preferences, kept in memory for the run.
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _current;
        private float _waitUntil;
        private int _frame;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal bool Waiting()
        {
            if (Time.frameCount <= _frame)
                return true;
            switch (_current)
            {
                case WaitForSeconds _:
                    return Time.time < _waitUntil;
                case CustomYieldInstruction custom:
                    return custom.keepWaiting;
                case Coroutine other:
                    return !other.Done;
                default:
                    return false;
            }
        }

        // Runs the routine up to its next yield; a yielded IEnumerator runs nested inside it.
        internal void Advance()
        {
            while (!Done)
            {
                bool moved;
                try
                {
                    moved = _stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _stack.Clear();
                    moved = false;
                }
                if (Done)
                    return;
                if (!moved)
                {
                    if (_stack.Count > 0)
                        _stack.Pop();
                    if (_stack.Count > 0)
                        continue;
                    Done = true;
                    _owner.Coroutines.Remove(this);
                    return;
                }
                _current = _stack.Peek().Current;
                if (_current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _frame = Time.frameCount;
                if (_current is WaitForSeconds wait)
                    _waitUntil = Time.time + wait.Seconds;
                return;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped here, while Unity's RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped here, while Unity's HeaderAttribute keeps it in its header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The types are dropped here, while Unity's RequireComponent keeps them so that adding the
        /// component also adds the ones it needs.
        /// </summary>
        public RequireComponent(params Type[] types)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // As in Unity, the load happens at the end of the frame.
        public static void LoadScene(int sceneBuildIndex)
        {
            Host.RequestScene(sceneBuildIndex);
        }
    }
}
