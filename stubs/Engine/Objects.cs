// Plain stand-in for the Unity engine, not the engine: objects, the GameObject tree, components and
// their lifecycle messages. Only what the game's scripts call, plus the small runtime that runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;

        public string name
        {
            get => this is Component c && c.gameObject != null ? c.gameObject.name : _name;
            set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else _name = value; }
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().Name})";

        public static Object FindObjectOfType(Type type) => (Object)Live().FirstOrDefault(type.IsInstanceOfType);
        public static T FindObjectOfType<T>() where T : class => Live().OfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : class => Live().OfType<T>().ToArray();
        static IEnumerable<Component> Live() =>
            GameObject.all.ToArray().Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.ToArray()).Where(c => !c.destroyed);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Serialization.CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            GameObject root = CloneTree(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c) Serialization.CopyFields(c, pair.Value, map, 0);
            root.name = source.name + "(Clone)";
            root.transform.Attach(parent);
            if (root.activeInHierarchy) Lifecycle.Activate(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { activeSelfFlag = source.activeSelfFlag };
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.Attach(clone.transform);
            return clone;
        }

        // Deferred to the end of the current frame step when called inside one, immediate otherwise.
        public static void Destroy(Object obj)
        {
            if (!obj) return;
            // In Unity, actual destruction is always delayed until after the current Update loop;
            // here it happens at once when no frame step is running.
            if (PlayerLoop.inStep) { if (!PlayerLoop.pendingDestroy.Contains(obj)) PlayerLoop.pendingDestroy.Add(obj); }
            else DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Lifecycle.Deactivate(go);
                go.transform.Attach(null);
                var tree = new List<GameObject>();
                go.Collect(tree);
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray())
                    {
                        (c as MonoBehaviour)?.StopAllCoroutines();
                        if (c.awoken && !c.destroyed) Lifecycle.Send(c, "OnDestroy");
                    }
                foreach (var g in tree)
                {
                    foreach (var c in g.components) c.destroyed = true;
                    g.destroyed = true;
                }
                GameObject.all.RemoveAll(g => g.destroyed);
            }
            else if (obj is Component c)
            {
                // Unity refuses to destroy a Transform and logs an error; here the call just
                // returns without any message.
                if (c is Transform) return;
                if (c is Behaviour b && b.enableSent) { b.enableSent = false; Lifecycle.Send(c, "OnDisable"); }
                (c as MonoBehaviour)?.StopAllCoroutines();
                if (c.awoken) Lifecycle.Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject here gets a RectTransform; in Unity, new GameObject creates a plain
            // Transform.
            transform = new RectTransform { gameObject = this, awoken = true };
            components.Add(transform);
            all.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (now && !was) Lifecycle.Activate(this);
            else if (was && !now) Lifecycle.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) Lifecycle.Wake(c);
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var tree = new List<GameObject>();
            Collect(tree);
            return tree.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found) return found;
            return default;
        }

        internal void Collect(List<GameObject> tree)
        {
            tree.Add(this);
            foreach (var child in transform.children) child.gameObject.Collect(tree);
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool enableSent;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                m_Enabled = value;
                if (destroyed || !awoken || !gameObject.activeInHierarchy) return;
                if (value && !enableSent) { enableSent = true; Lifecycle.Send(this, "OnEnable"); }
                else if (!value && enableSent) { enableSent = false; Lifecycle.Send(this, "OnDisable"); }
            }
        }
        public bool isActiveAndEnabled => m_Enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Coroutine.running.Add(co);
            co.Advance();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
        public void StopAllCoroutines() { foreach (var co in Coroutine.running.Where(c => c.owner == this).ToArray()) co.Stop(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// Unity calls Awake and OnEnable on a newly created ScriptableObject; this stub sends
        /// neither message.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class Transform : Component
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 position
        {
            get => parentT == null ? m_LocalPosition : parentT.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation => parentT == null ? m_LocalRotation : parentT.rotation * m_LocalRotation;
        public Vector3 lossyScale => parentT == null ? m_LocalScale : Vector3.Scale(parentT.lossyScale, m_LocalScale);

        // Local to world: scale, rotate, translate, then the parent's transform.
        public Vector3 TransformPoint(Vector3 p)
        {
            var q = m_LocalRotation * Vector3.Scale(p, m_LocalScale) + m_LocalPosition;
            return parentT == null ? q : parentT.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = Quaternion.Inverse(m_LocalRotation) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - m_LocalPosition);
            return new Vector3(Div(q.x, m_LocalScale.x), Div(q.y, m_LocalScale.y), Div(q.z, m_LocalScale.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform parent => parentT;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetAsFirstSibling() => Move(0);
        public void SetAsLastSibling() => Move(int.MaxValue);
        void Move(int index)
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Min(index, parentT.children.Count), this);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentT) return;
            for (var t = newParent; t != null; t = t.parentT)
                if (t == this) throw new InvalidOperationException("A transform can't be its own ancestor.");
            bool was = gameObject.activeInHierarchy;
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            Attach(newParent);
            if (worldPositionStays)
            {
                if (newParent != null)
                {
                    Vector3 s = newParent.lossyScale;
                    m_LocalScale = new Vector3(Div(worldScale.x, s.x), Div(worldScale.y, s.y), Div(worldScale.z, s.z));
                    m_LocalRotation = Quaternion.Inverse(newParent.rotation) * worldRotation;
                }
                else { m_LocalScale = worldScale; m_LocalRotation = worldRotation; }
                position = worldPosition;
            }
            bool now = gameObject.activeInHierarchy;
            if (now && !was) Lifecycle.Activate(gameObject);
            else if (was && !now) Lifecycle.Deactivate(gameObject);
        }

        // Moves in the tree without any message.
        internal void Attach(Transform newParent)
        {
            parentT?.children.Remove(this);
            parentT = newParent;
            newParent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            // Here anchoredPosition is just the x and y of localPosition; in Unity it is measured
            // from the anchor reference point, so the two can differ.
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    // Sends lifecycle messages: instance methods found by name, the most-derived declaration wins.
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string message, int argCount)
        {
            if (cache.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == message && !m.IsAbstract && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount);
            return cache[(type, message)] = found;
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            var method = Find(c.GetType(), message, args.Length);
            if (method == null) return;
            try
            {
                var result = method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Here any message whose method returns an IEnumerator is started as a coroutine;
                // Unity does this only for some messages, such as Start, and not for Awake.
                if (result is IEnumerator routine && c is MonoBehaviour mb && mb) mb.StartCoroutine(routine);
            }
            catch (Exception e) { PlayerLoop.Report(e); }
        }

        // Awake once, then OnEnable if enabled; for a component of an object active in hierarchy.
        internal static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !b.enableSent && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableSent = true;
                Send(c, "OnEnable");
            }
        }

        // The newly active subtree, depth-first pre-order.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelfFlag && go.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                (c as MonoBehaviour)?.StopAllCoroutines();
                if (c is Behaviour b && b.enableSent) { b.enableSent = false; Send(c, "OnDisable"); }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelfFlag) Deactivate(child.gameObject);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    /// <summary>
    /// The tooltip text is dropped here; Unity's TooltipAttribute keeps it in its tooltip field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
