// Stand-in for Unity's object model: objects, game objects, components, transforms and behaviours.
// Nothing is rendered; the frame loop and the message calls live in Host (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool Destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = a is null || a.Destroyed;
            var bNull = b is null || b.Destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Host.Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Host.Clone(original, parent, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Host.Clone(original, null, position, rotation);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            Host.Destroy(obj, t);
        }

        /// <summary>
        /// DontDestroyOnLoad here marks the root of any object's hierarchy and casts every
        /// non-GameObject to Component. Unity instead accepts any Object, and for an object that is
        /// not a root it only logs a warning and keeps nothing.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.KeepOnLoad = true;
        }

        /// <summary>
        /// Only the GameObjects in Host.Objects and their components are searched here, so a
        /// ScriptableObject or other loaded object that Unity would find is never returned.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in Host.Objects)
            {
                if (go.Destroyed || !go.activeInHierarchy)
                    continue;
                if (go is T t)
                    found.Add(t);
                found.AddRange(go.Components.OfType<T>());
            }
            return found.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        private bool _activeSelf = true;
        internal readonly List<Component> Components = new List<Component>();
        internal bool IsPrefab;
        internal bool KeepOnLoad;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Attach(new Transform());
            Host.Objects.Add(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == _activeSelf)
                return;
            var tree = Tree().Where(g => g.activeInHierarchy).ToList();
            if (!value)
            {
                foreach (var go in tree)
                    go.Components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Deactivated());
            }
            _activeSelf = value;
            if (!value)
                return;
            foreach (var go in Tree().Where(g => g.activeInHierarchy).ToList())
                go.Components.OfType<MonoBehaviour>().Where(b => b.Awoken && b.enabled).ToList().ForEach(b => Host.Send(b, "OnEnable"));
            Host.Awaken(Tree());
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in transform.Children.ToList())
            {
                foreach (var go in child.gameObject.Tree())
                    yield return go;
            }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
            if (component is Transform t)
                transform = t;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Host.Awaken(new[] { this });
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined just gives false, unlike
        /// Unity, which logs an error.
        /// </summary>
        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public void SendMessage(string methodName, object value = null)
        {
            var received = false;
            foreach (var behaviour in Components.OfType<MonoBehaviour>().ToList())
                received |= Host.Send(behaviour, methodName, value == null ? new object[0] : new[] { value });
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public bool CompareTag(string value)
        {
            return gameObject.CompareTag(value);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled)
                    return;
                _enabled = value;
                if (this is MonoBehaviour b && b.Awoken && gameObject.activeInHierarchy)
                    Host.Send(b, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;
        internal readonly List<Coroutine> Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
                return;
            routine.Done = true;
            Coroutines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.ForEach(c => c.Done = true);
            Coroutines.Clear();
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal void Deactivated()
        {
            if (Awoken && enabled)
                Host.Send(this, "OnDisable");
            StopAllCoroutines();
        }
    }

    public class Transform : Component
    {
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public Transform root => _parent == null ? this : _parent.root;

        public int childCount => Children.Count;

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        /// <summary>
        /// With worldPositionStays the stub keeps world position and rotation but not scale, while
        /// Unity also adjusts localScale so the world scale stays the same.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            _parent?.Children.Remove(this);
            _parent = newParent;
            _parent?.Children.Add(this);
            if (!worldPositionStays)
                return;
            position = worldPosition;
            rotation = worldRotation;
        }

        /// <summary>
        /// Scaling by lossyScale before rotating matches Unity only when no rotation in the parent
        /// chain sits below an uneven scale; in that case Unity's full matrix would skew the point.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        private static float Divide(float value, float by)
        {
            return by == 0f ? 0f : value / by;
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        public void Rotate(Vector3 axis, float angle)
        {
            _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
        }
    }

    /// <summary>
    /// The body is empty, so none of Unity's RectTransform members, such as anchors or sizeDelta,
    /// exist here, and it acts as a plain Transform.
    /// </summary>
    public class RectTransform : Transform
    {
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// This is a plain constructor call, so Awake and OnEnable, which Unity calls on a new
        /// ScriptableObject, are never sent.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        // Resources are files under the program's Resources folder, found by name without extension.
        public static T Load<T>(string path) where T : Object
        {
            var folder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
            var file = System.IO.Directory.Exists(folder)
                ? System.IO.Directory.GetFiles(folder, path + ".*").FirstOrDefault()
                : null;
            // Any type other than TextAsset gives null here, even when the file exists, while
            // Unity loads any asset type stored under a Resources folder.
            if (file == null || typeof(T) != typeof(TextAsset))
                return null;
            return new TextAsset(System.IO.File.ReadAllText(file)) { name = path } as T;
        }
    }

    internal static class Fields
    {
        // The fields a scene file would save: public or [SerializeField], from the type down to Behaviour.
        internal static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (var t = type; t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
                }
            }
        }
    }
}
