// Stand-in for the game engine's player loop and scene loading (UnityEngine): EngineHost runs the
// frames (Start, Update, coroutines, deferred Destroy), loads the plain scene list
// (Launcher.scene) that stands in for the engine's scene, feeds input, and prints the text screen
// that stands in for the renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// The host's handle on the engine: load the scene list, step frames (exactly 1/60 s of engine
    /// time each), press keys, tap, read the text screen.
    /// </summary>
    public static class EngineHost
    {
        // The launcher's worker threads (the log's save thread) may reach a Singleton and so add an
        // object while the frame loop walks the scene: these two lists are read from snapshots.
        internal static readonly SyncList<GameObject> roots = new SyncList<GameObject>();
        internal static readonly SyncList<Component> components = new SyncList<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<UnityWebRequest> requests = new List<UnityWebRequest>();

        internal static int frame;
        static bool inStep;
        static bool quitRequested;
        static bool focusSent;

        // Input: what the host queued for the next frames, and what this frame sees.
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Queue<Vector2> taps = new Queue<Vector2>();
        static bool tapUpNext;
        internal static Vector3 mousePosition;
        internal static bool mouseDown, mouseUp, mouseHeld;
        internal static string[] joystickNames = new string[0];
        internal static float axisHorizontal, axisVertical;
        internal static readonly HashSet<string> buttonsHeld = new HashSet<string>();

        /// <summary>False once Application.Quit was called (after OnApplicationQuit).</summary>
        public static bool Running { get; private set; } = true;

        /// <summary>The folder Resources.Load reads (set by LoadScene).</summary>
        public static string ResourcesFolder { get; set; }

        /// <summary>
        /// Builds the objects of the scene list (see Launcher.scene), then sends Awake and OnEnable
        /// to the components of active objects, in line order.
        /// </summary>
        public static void LoadScene(string scenePath, string resourcesFolder)
        {
            ResourcesFolder = resourcesFolder;
            SceneLoader.Load(scenePath);
        }

        /// <summary>
        /// One frame: web requests started earlier finish, input for this frame, Start for new
        /// components, OnApplicationFocus(true) after the very first Starts, Update,
        /// coroutines, deferred Destroy; then OnApplicationQuit if Application.Quit was called.
        /// </summary>
        public static void Step()
        {
            if (!Running) return;
            inStep = true;
            try
            {
                frame++;
                FinishRequests();
                AdvanceInput();
                RunStarts();
                if (!focusSent)
                {
                    focusSent = true;
                    foreach (var c in components.ToArray())
                        if (c is MonoBehaviour && c.awoken && !c.destroyed && c.owner.activeInHierarchy)
                            Send(c, "OnApplicationFocus", true);
                }
                foreach (var c in components.ToArray())
                    if (c is MonoBehaviour mb && mb.started && mb.enabledField && !mb.destroyed && mb.owner.activeInHierarchy)
                        Send(mb, "Update");
                RunCoroutines();
                ProcessDestroys();
            }
            finally
            {
                inStep = false;
            }
            if (quitRequested) Quit();
        }

        /// <summary>Steps frames for the given seconds of engine time (no real waiting).</summary>
        public static void RunSeconds(float seconds)
        {
            int n = (int)Math.Round(seconds * 60.0);
            for (int i = 0; i < n && Running; i++) Step();
        }

        /// <summary>The key is down (GetKeyDown and GetKey) during the next frame only.</summary>
        public static void PressKey(KeyCode key) => nextKeys.Add(key);

        /// <summary>
        /// Mouse button 0 goes down at (x, y) (pixels, origin bottom left) in the next free frame
        /// and up the frame after; queued taps follow one another.
        /// </summary>
        public static void Tap(float x, float y) => taps.Enqueue(new Vector2(x, y));

        /// <summary>Joystick state until changed: connected names, the two axes (-1..1), buttons held (e.g. "Fire2").</summary>
        public static void SetJoystick(string[] names, float horizontal, float vertical, params string[] buttons)
        {
            joystickNames = names ?? new string[0];
            axisHorizontal = horizontal;
            axisVertical = vertical;
            buttonsHeld.Clear();
            foreach (var b in buttons) buttonsHeld.Add(b);
        }

        /// <summary>
        /// The renderer's stand-in: in scene order, "[name]" for each active object with an
        /// enabled Image and "path: text" for each with an enabled Text holding text (line
        /// breaks written as \n), one a line.
        /// </summary>
        public static string ScreenText()
        {
            var sb = new StringBuilder();
            foreach (var go in SceneOrder())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is Image img && img.enabledField && !img.destroyed)
                    {
                        sb.Append('[').Append(go.name).Append("]\n");
                        break;
                    }
                foreach (var c in go.components)
                    if (c is Text t && t.enabledField && !t.destroyed && !string.IsNullOrEmpty(t.text))
                    {
                        sb.Append(PathOf(go)).Append(": ").Append(t.text.Replace("\r\n", "\n").Replace("\n", "\\n")).Append('\n');
                        break;
                    }
            }
            return sb.ToString();
        }

        /// <summary>Destroys everything and starts the clock, input and quit state afresh (tests).</summary>
        public static void Reset()
        {
            foreach (var go in SceneOrder().Concat(prefabs.Values).ToList()) MarkDestroyed(go);
            roots.Clear();
            components.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            prefabs.Clear();
            lock (requests) requests.Clear();
            Resources.cache.Clear();
            frame = 0;
            quitRequested = false;
            focusSent = false;
            Running = true;
            nextKeys.Clear();
            keysDown.Clear();
            taps.Clear();
            tapUpNext = false;
            mousePosition = Vector3.zero;
            mouseDown = mouseUp = mouseHeld = false;
            SetJoystick(null, 0f, 0f);
            Screen.width = 1080;
            Screen.height = 1920;
            Cursor.visible = true;
            Random.rng = new System.Random(0);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            go.transform.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transform.children) MarkDestroyed(child.owner);
        }

        internal static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parentT; t != null; t = t.parentT) path = t.owner.name + "/" + path;
            return path;
        }

        /// <summary>Every scene object, depth first, roots in creation order, children in sibling order.</summary>
        internal static List<GameObject> SceneOrder()
        {
            var list = new List<GameObject>();
            foreach (var r in roots) AddTree(r, list);
            return list;
        }

        static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var c in go.transform.children) AddTree(c.owner, list);
        }

        // ---- input ----

        static void AdvanceInput()
        {
            keysDown.Clear();
            keysDown.UnionWith(nextKeys);
            nextKeys.Clear();
            mouseDown = mouseUp = false;
            if (tapUpNext)
            {
                tapUpNext = false;
                mouseUp = true;
                mouseHeld = false;
            }
            else if (taps.Count > 0)
            {
                Vector2 p = taps.Dequeue();
                mousePosition = new Vector3(p.x, p.y, 0f);
                mouseDown = true;
                mouseHeld = true;
                tapUpNext = true;
            }
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.ContainsGenericParameters);
                if (m != null) break;
            }
            methodCache[key] = m;
            return m;
        }

        /// <summary>Calls the message method if the component has one; an exception is logged, as the engine does.</summary>
        internal static object Send(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), message, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        internal static void NotifyEnable(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c.destroyed || !c.owner.activeInHierarchy) return;
            if (c is Behaviour b && b.enabledField && !c.enableSent)
            {
                c.enableSent = true;
                Send(c, "OnEnable");
            }
        }

        internal static void NotifyDisable(Component c)
        {
            if (!c.enableSent) return;
            c.enableSent = false;
            Send(c, "OnDisable");
        }

        /// <summary>The subtree of go became active (or inactive) in the hierarchy.</summary>
        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                if (active) NotifyEnable(c);
                else NotifyDisable(c);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.owner.activeSelfField) HierarchyActiveChanged(child.owner, active);
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                bool any = false;
                foreach (var c in components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.started && mb.awoken && mb.enabledField && !mb.destroyed && mb.owner.activeInHierarchy)
                    {
                        mb.started = true;
                        any = true;
                        if (Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                    }
                }
                if (!any) break;
            }
        }

        internal static void RequestQuit()
        {
            if (inStep) quitRequested = true;
            else Quit();
        }

        static void Quit()
        {
            quitRequested = false;
            if (!Running) return;
            foreach (var c in components.ToArray())
                if (c.awoken && !c.destroyed) Send(c, "OnApplicationQuit");
            Running = false;
        }

        // ---- components, cloning, destroying ----

        internal static Component AttachRaw(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            return c;
        }

        /// <summary>Deep copy of src under parent (null: a root); references inside the copied tree point into the copy.</summary>
        internal static GameObject Clone(GameObject src, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            GameObject copy = CloneTree(src, map, pairs);
            copy.name = src.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            if (parent != null)
            {
                copy.transform.parentT = parent;
                parent.children.Add(copy.transform);
            }
            else roots.Add(copy);
            var tree = new List<GameObject>();
            AddTree(copy, tree);
            foreach (var go in tree) components.AddRange(go.components);
            if (copy.activeInHierarchy) HierarchyActiveChanged(copy, true);
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, false) { activeSelfField = src.activeSelfField };
            var st = (RectTransform)src.transform;
            var dt = (RectTransform)go.transform;
            dt.localPos = st.localPos;
            dt.localScale = st.localScale;
            dt.localRotation = st.localRotation;
            dt.size = st.size;
            dt.hasSize = st.hasSize;
            map[src] = go;
            map[st] = dt;
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                var copy = AttachRaw(go, c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.owner, map, pairs);
                cc.transform.parentT = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        /// <summary>Copies the fields the engine would serialize (all of the engine's own; public or [SerializeField] ones of scripts).</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engine = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    object v = f.GetValue(from);
                    if (v is Object o && !(o is null) && map.TryGetValue(o, out var mapped)) v = mapped;
                    else if (v is Array a)
                    {
                        var arr = (Array)a.Clone();
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) is Object e && map.TryGetValue(e, out var me)) arr.SetValue(me, i);
                        v = arr;
                    }
                    // A List or other non-array reference value is passed over as the same
                    // instance, so the copy shares it with the original. Unity's Instantiate gives
                    // the copy its own serialized lists and [Serializable] class instances.
                    f.SetValue(to, v);
                }
            }
            if (from is Behaviour fb) ((Behaviour)to).enabledField = fb.enabledField;
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject go) DestroyObject(go, true);
                else if (obj is Transform t) DestroyObject(t.owner, true);
                else if (obj is Component c) DestroyComponent(c);
                else obj.destroyed = true;
            }
        }

        static void DestroyObject(GameObject go, bool detach)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyObject(child.owner, false);
            foreach (var c in go.components.ToArray()) DestroyComponent(c);
            if (detach)
            {
                Transform p = go.transform.parentT;
                if (p != null) p.children.Remove(go.transform);
                else roots.Remove(go);
            }
            go.transform.destroyed = true;
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            NotifyDisable(c);
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
            c.owner.components.Remove(c);
            components.Remove(c);
            foreach (var co in coroutines)
                if (co.owner == c) co.done = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            // Nothing checks whether the owner is active before the routine starts. Unity refuses
            // to start a coroutine on an inactive game object and logs an error.
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            for (; co != null; co = co.nested) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            object current;
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
                current = co.routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.done = true;
                return;
            }
            co.wait = current;
            co.waitFrame = frame;
            co.nested = null;
            // Both wait kinds count the same engine time. In Unity, WaitForSecondsRealtime counts
            // unscaled real time instead.
            if (current is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
            else if (current is WaitForSecondsRealtime wr) co.waitUntil = Time.time + wr.seconds;
            else if (current is IEnumerator inner)
            {
                co.nested = StartCoroutine(co.owner, inner);
                co.wait = co.nested;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.wait is Coroutine child) return child.done;
            if (frame <= co.waitFrame) return false;
            if (co.wait is WaitForSeconds || co.wait is WaitForSecondsRealtime) return Time.time >= co.waitUntil - 1e-4f;
            if (co.wait is AsyncOperation op) return op.isDone;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                // Only destruction ends a coroutine here, so it keeps running while its game
                // object is inactive. Unity stops all of a behaviour's coroutines when its game
                // object is deactivated.
                if (co.owner.destroyed)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- web requests ----

        internal static void AddRequest(UnityWebRequest r)
        {
            lock (requests) requests.Add(r);
        }

        /// <summary>Requests sent before this frame finish now, so results do not depend on timing.</summary>
        static void FinishRequests()
        {
            UnityWebRequest[] pending;
            lock (requests)
            {
                pending = requests.ToArray();
                requests.Clear();
            }
            foreach (var r in pending) r.Finish();
        }

        // ---- scene list ----

        static class SceneLoader
        {
            internal static void Load(string scenePath)
            {
                var byPath = new Dictionary<string, GameObject>();
                var created = new List<GameObject>();
                var sets = new List<(GameObject go, string spec, int line)>();
                string[] lines = File.ReadAllLines(scenePath);
                for (int n = 0; n < lines.Length; n++)
                {
                    string line = lines[n].Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    string[] parts = line.Split(new[] { " | " }, StringSplitOptions.None);
                    string path = parts[0].Trim();
                    bool template = path.StartsWith("Prefab/");
                    int slash = path.LastIndexOf('/');
                    string name = slash < 0 ? path : path.Substring(slash + 1);
                    string parentPath = slash < 0 ? null : path.Substring(0, slash);
                    GameObject parent = null;
                    if (parentPath != null && parentPath != "Prefab" && !byPath.TryGetValue(parentPath, out parent))
                        throw new FormatException($"{scenePath}:{n + 1}: parent '{parentPath}' is not on an earlier line");

                    var go = new GameObject(name, template);
                    if (parent != null)
                    {
                        go.transform.parentT = parent.transform;
                        parent.transform.children.Add(go.transform);
                    }
                    else if (template) prefabs[path] = go;
                    else roots.Add(go);

                    string comps = parts.Length > 1 ? parts[1].Trim() : "-";
                    foreach (string cn in comps.Split(','))
                    {
                        string typeName = cn.Trim();
                        if (typeName.Length == 0 || typeName == "-") continue;
                        Type type = FindComponentType(typeName);
                        if (type == null)
                        {
                            Debug.LogError($"{scenePath}:{n + 1}: no component type named {typeName}");
                            continue;
                        }
                        AttachRaw(go, type);
                    }

                    for (int i = 2; i < parts.Length; i++)
                    {
                        string field = parts[i].TrimStart();
                        if (field.Trim() == "inactive") go.activeSelfField = false;
                        else if (field.StartsWith("rect="))
                        {
                            float[] v = Floats(field.Substring(5), scenePath, n);
                            var box = (BoxCollider2D)AttachRaw(go, typeof(BoxCollider2D));
                            box.area = new Rect(v[0], v[1], v[2], v[3]);
                            ((RectTransform)go.transform).sizeDelta = new Vector2(v[2], v[3]);
                        }
                        else if (field.StartsWith("size="))
                        {
                            float[] v = Floats(field.Substring(5), scenePath, n);
                            ((RectTransform)go.transform).sizeDelta = new Vector2(v[0], v[1]);
                        }
                        else if (field.StartsWith("text="))
                        {
                            Text text = go.GetComponent<Text>();
                            if (text == null) Debug.LogError($"{scenePath}:{n + 1}: text= on an object without Text");
                            else text.text = field.Substring(5).Replace("\\n", "\n");
                        }
                        else if (field.StartsWith("set=")) sets.Add((go, field.Substring(4).Trim(), n + 1));
                        else Debug.LogError($"{scenePath}:{n + 1}: unknown field '{field}'");
                    }
                    byPath[path] = go;
                    created.Add(go);
                }

                foreach (var (go, spec, line) in sets) ApplySet(go, spec, byPath, $"{scenePath}:{line}");

                foreach (var go in created)
                    if (!go.isTemplate) components.AddRange(go.components);
                foreach (var go in created)
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (var c in go.components.ToArray())
                        if (!c.destroyed && go.activeInHierarchy) NotifyEnable(c);
                }
            }

            static float[] Floats(string s, string file, int n)
            {
                try
                {
                    return s.Split(',').Select(x => float.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
                }
                catch (FormatException)
                {
                    throw new FormatException($"{file}:{n + 1}: bad numbers '{s}'");
                }
            }

            /// <summary>set=Component.field=PATH: the field (any access) gets the object at PATH, its transform or its component of the field's type.</summary>
            static void ApplySet(GameObject go, string spec, Dictionary<string, GameObject> byPath, string where)
            {
                int eq = spec.IndexOf('=');
                int dot = eq < 0 ? -1 : spec.LastIndexOf('.', eq);
                if (eq < 0 || dot < 0) throw new FormatException($"{where}: set= needs Component.field=PATH");
                string compName = spec.Substring(0, dot).Trim();
                string fieldName = spec.Substring(dot + 1, eq - dot - 1).Trim();
                string targetPath = spec.Substring(eq + 1).Trim();
                Component comp = go.components.FirstOrDefault(c => c.GetType().Name == compName);
                if (comp == null) throw new FormatException($"{where}: no component {compName} on this line");
                if (!byPath.TryGetValue(targetPath, out var target)) throw new FormatException($"{where}: no object {targetPath}");
                for (Type t = comp.GetType(); t != null; t = t.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    FieldInfo f = t.GetField(fieldName, flags);
                    PropertyInfo p = f == null ? t.GetProperty(fieldName, flags) : null;
                    Type ft = f?.FieldType ?? p?.PropertyType;
                    if (ft == null) continue;
                    object value;
                    if (ft == typeof(GameObject)) value = target;
                    else if (typeof(Component).IsAssignableFrom(ft)) value = target.GetComponent(ft);
                    else throw new FormatException($"{where}: {compName}.{fieldName} is not an object field");
                    if (f != null) f.SetValue(comp, value);
                    else p.SetValue(comp, value);
                    return;
                }
                throw new FormatException($"{where}: {compName} has no field {fieldName}");
            }

            /// <summary>The engine's own types first (UnityEngine, UnityEngine.UI), then any component type of that simple name.</summary>
            static Type FindComponentType(string name)
            {
                Assembly engine = typeof(Object).Assembly;
                foreach (string ns in new[] { "UnityEngine", "UnityEngine.UI" })
                {
                    Type t = engine.GetType(ns + "." + name);
                    if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
                }
                Type found = Search(AppDomain.CurrentDomain.GetAssemblies(), name);
                if (found != null) return found;
                // Script assemblies beside the engine that nothing has loaded yet.
                var more = new List<Assembly>();
                foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory)
                    .Where(f => f.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)))
                {
                    try { more.Add(Assembly.LoadFrom(file)); }
                    catch (Exception) { }
                }
                return Search(more, name);
            }

            static Type Search(IEnumerable<Assembly> assemblies, string name)
            {
                foreach (var a in assemblies)
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                        if (t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters) return t;
                }
                return null;
            }
        }
    }

    /// <summary>A list that threads may change while another enumerates a snapshot of it.</summary>
    internal class SyncList<T> : IEnumerable<T>
    {
        readonly List<T> items = new List<T>();

        public void Add(T item) { lock (items) items.Add(item); }
        public void AddRange(IEnumerable<T> range) { lock (items) items.AddRange(range); }
        public bool Remove(T item) { lock (items) return items.Remove(item); }
        public void Clear() { lock (items) items.Clear(); }
        public T[] ToArray() { lock (items) return items.ToArray(); }
        public IEnumerator<T> GetEnumerator() { return ((IEnumerable<T>)ToArray()).GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
