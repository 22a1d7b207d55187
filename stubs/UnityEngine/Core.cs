// Stand-in for the game engine's object model (UnityEngine): objects, game objects, components,
// transforms, behaviours with their messages (Awake, OnEnable, Start, Update, OnDisable,
// OnDestroy, OnApplicationFocus, OnApplicationQuit) and coroutines. The frame loop that
// drives them is EngineHost (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns; a destroyed object compares equal to null.</summary>
    public class Object
    {
        internal bool destroyed;
        string m_Name;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>Deep copy of a game object, components and children included, as a new root.</summary>
        public static GameObject Instantiate(GameObject original) => EngineHost.Clone(original, null);

        /// <summary>Deep copy placed under parent, keeping the original's local position.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent) => EngineHost.Clone(original, parent);

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj) => EngineHost.DestroyLater(obj);

        /// <summary>The first T on an active object, in creation order; null when none.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var c in EngineHost.components)
                if (!c.destroyed && c is T t && c.gameObject.activeInHierarchy)
                    return t;
            return null;
        }
    }

    /// <summary>An object of the scene: a name, a transform, components, active or not.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool isTemplate;
        readonly Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false)
        {
            EngineHost.roots.Add(this);
        }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            isTemplate = template;
            m_Transform = new RectTransform();
            m_Transform.owner = this;
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfField;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isTemplate) return false;
                for (Transform t = m_Transform; t != null; t = t.parentT)
                    if (!t.owner.activeSelfField) return false;
                return true;
            }
        }

        /// <summary>Activates or deactivates the object; OnEnable/OnDisable go to the subtree whose state changes.</summary>
        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            bool now = activeInHierarchy;
            if (was != now) EngineHost.HierarchyActiveChanged(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds a component; on an active object it gets Awake and OnEnable at once.</summary>
        public Component AddComponent(Type type)
        {
            var c = EngineHost.AttachRaw(this, type);
            if (c == null) return null;
            if (!isTemplate) EngineHost.components.Add(c);
            if (activeInHierarchy) EngineHost.NotifyEnable(c);
            return c;
        }

        public T GetComponent<T>()
        {
            if (m_Transform is T t) return t;
            foreach (var c in components)
                if (c is T ct && !c.destroyed) return ct;
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            if (type.IsInstanceOfType(m_Transform)) return m_Transform;
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            if (m_Transform is T t) list.Add(t);
            foreach (var c in components)
                if (c is T ct && !c.destroyed) list.Add(ct);
            return list.ToArray();
        }

        /// <summary>The first T on this object or its descendants (active ones unless includeInactive).</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.Count > 0 ? list[0] : default(T);
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.m_Transform.children)
                Collect(child.owner, includeInactive, list);
        }

        /// <summary>
        /// An active object by name, in scene order; a name with '/' is a path whose first part is
        /// any active object's name.
        /// </summary>
        public static GameObject Find(string name)
        {
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in EngineHost.SceneOrder())
            {
                if (go.name != first || !go.activeInHierarchy) continue;
                if (slash < 0) return go;
                Transform t = go.transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }

    /// <summary>A part of a game object.</summary>
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool enableSent;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T[] GetComponents<T>() => owner.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
    }

    /// <summary>
    /// Place in the hierarchy and position. World space is screen pixels (origin bottom left); a
    /// world position is the parent's world position plus the local position (rotation and scale
    /// are kept but do not move children).
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos = Vector3.zero;

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.position + localPos; }
            set { localPos = parentT == null ? value : value - parentT.position; }
        }

        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z);

        public void Translate(float x, float y, float z) => localPos = localPos + new Vector3(x, y, z);

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Moves this object under parent (null: to the roots), keeping its world position if asked.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            GameObject go = owner;
            bool was = go.activeInHierarchy;
            Vector3 world = position;
            if (parentT != null) parentT.children.Remove(this);
            else EngineHost.roots.Remove(go);
            parentT = parent;
            if (parent != null) parent.children.Add(this);
            else EngineHost.roots.Add(go);
            if (worldPositionStays) position = world;
            bool now = go.activeInHierarchy;
            if (was != now) EngineHost.HierarchyActiveChanged(go, now);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>A descendant by a slash-separated path of child names (inactive ones included).</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children)
                    if (c.owner.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>The children, as a copy, so the loop may destroy or move them.</summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    /// <summary>A transform with a size (the scene list's rect= or size=; a root without one has the screen's size).</summary>
    public class RectTransform : Transform
    {
        internal bool hasSize;
        internal Vector2 size;

        public Vector2 sizeDelta
        {
            get { return hasSize || parentT != null ? size : new Vector2(Screen.width, Screen.height); }
            set { size = value; hasSize = true; }
        }

        /// <summary>The rectangle around the centre pivot, in local units.</summary>
        public Rect rect
        {
            get
            {
                Vector2 s = sizeDelta;
                return new Rect(-s.x / 2f, -s.y / 2f, s.x, s.y);
            }
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (owner == null || !owner.activeInHierarchy || !awoken) return;
                if (value) EngineHost.NotifyEnable(this);
                else EngineHost.NotifyDisable(this);
            }
        }
    }

    /// <summary>Base of the scripts: engine messages by method name, coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine up to its first yield now, then once a frame as its yields allow.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutine(routine);

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in EngineHost.coroutines)
                if (c.owner == this && c.routine == routine) EngineHost.StopCoroutine(c);
        }

        public void StopAllCoroutines()
        {
            foreach (var c in EngineHost.coroutines)
                if (c.owner == this) EngineHost.StopCoroutine(c);
        }

        /// <summary>The scripts schedule no Invoke, so there is none to cancel.</summary>
        public void CancelInvoke() { }
    }

    /// <summary>Base of what a coroutine may yield.</summary>
    public class YieldInstruction { }

    /// <summary>A running coroutine, as StartCoroutine returns it.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
        internal Coroutine nested;
    }

    /// <summary>Resumes the coroutine once the given seconds of engine time have passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Like WaitForSeconds; the stand-in has one clock.</summary>
    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    /// <summary>An operation that finishes later; a coroutine may wait for it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool doneField;

        public virtual bool isDone => doneField;
    }
}
