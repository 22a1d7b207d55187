// Stand-in for the game engine's services (UnityEngine): time, input, screen, application,
// cursor, log, random numbers, resources and assets (text, audio, sprites), audio sources, the
// camera, 2D hit tests, and the Android bridge classes. Only the members the scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>Engine time: every frame lasts exactly 1/60 s.</summary>
    public static class Time
    {
        public static float deltaTime => 1f / 60f;

        /// <summary>Seconds of engine time at the current frame.</summary>
        public static float time => (float)(EngineHost.frame / 60.0);
    }

    /// <summary>Keyboard, mouse and joystick, as EngineHost feeds them.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => EngineHost.mousePosition;

        public static bool GetMouseButtonDown(int button) => button == 0 && EngineHost.mouseDown;

        public static bool GetMouseButtonUp(int button) => button == 0 && EngineHost.mouseUp;

        public static bool GetMouseButton(int button) => button == 0 && EngineHost.mouseHeld;

        public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);

        /// <summary>A pressed key is held for its one frame only.</summary>
        public static bool GetKey(KeyCode key) => EngineHost.keysDown.Contains(key);

        /// <summary>"Horizontal" and "Vertical": the joystick's axes.</summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Horizontal") return EngineHost.axisHorizontal;
            if (axisName == "Vertical") return EngineHost.axisVertical;
            throw new ArgumentException($"Input Axis {axisName} is not setup.");
        }

        /// <summary>A joystick button held (e.g. "Fire2").</summary>
        public static bool GetButton(string buttonName) => EngineHost.buttonsHeld.Contains(buttonName);

        public static string[] GetJoystickNames() => (string[])EngineHost.joystickNames.Clone();
    }

    /// <summary>The screen: 1080 x 1920 portrait.</summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 1080;

        public static int height { get; internal set; } = 1920;

        public static int sleepTimeout { get; set; } = -2;

        /// <summary>Sets the screen size; full screen or not makes no difference here.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>
    /// The player: its data folder (the host sets dataPath to the install layout), platform,
    /// product name, and Quit.
    /// </summary>
    public static class Application
    {
        public static string productName { get; set; } = "Launcher";

        /// <summary>The player's version (the host may set it).</summary>
        public static string version { get; set; } = "1.0";

        public static string dataPath { get; set; } =
            Directory.GetCurrentDirectory().Replace('\\', '/') + "/" + productName + "_Data";

        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName).Replace('\\', '/');

        /// <summary>Where the player runs: a Windows player on Windows, else a Linux player.</summary>
        public static RuntimePlatform platform { get; set; } =
            Environment.OSVersion.Platform == PlatformID.Win32NT ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        public static bool runInBackground { get; set; }

        /// <summary>Ends the loop at the end of the frame: OnApplicationQuit, then EngineHost.Running is false.</summary>
        public static void Quit() => EngineHost.RequestQuit();
    }

    /// <summary>The mouse cursor.</summary>
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    /// <summary>The log: standard output, errors prefixed "ERROR: ".</summary>
    public static class Debug
    {
        static readonly object sync = new object();

        static void Write(string prefix, object message)
        {
            lock (sync)
            {
                Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
                Console.Out.Flush();
            }
        }

        public static void Log(object message) => Write("", message);

        public static void LogError(object message) => Write("ERROR: ", message);

        public static void LogException(Exception exception) => Write("ERROR: ", exception);
    }

    /// <summary>Random numbers from a fixed seed, so runs repeat.</summary>
    public static class Random
    {
        internal static System.Random rng = new System.Random(0);

        /// <summary>An int from min (inclusive) to max (exclusive).</summary>
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }

    /// <summary>
    /// Assets under the resources folder (EngineHost.ResourcesFolder), by path without extension:
    /// TextAsset from a text or .bytes file, AudioClip from an audio placeholder (clip name = file
    /// name), Sprite as a blank placeholder named after the path's last part, GameObject from the
    /// scene list's Prefab/ lines.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static readonly string[] textExt = { ".bytes", ".txt", ".json", ".xml", ".csv", ".html", ".htm", ".yaml" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".bmp", ".gif" };

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        static Object Load(string path, Type type)
        {
            if ((type == typeof(Object) || type == typeof(GameObject)) && EngineHost.prefabs.TryGetValue(path, out var prefab))
                return prefab;
            string file = FindFile(path, type);
            if (file != null) return Asset(file, path, type == typeof(Object) ? KindOf(file) : type);
            if (type == typeof(Sprite)) return Cached(path, typeof(Sprite), () => new Sprite { name = LastPart(path) });
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        /// <summary>Everything under the folder (subfolders included), in file name order.</summary>
        static Object[] LoadAll(string path, Type type)
        {
            var list = new List<Object>();
            if (type == typeof(Object) || type == typeof(GameObject))
                list.AddRange(EngineHost.prefabs.Where(p => p.Key.StartsWith(path.TrimEnd('/') + "/")).OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => (Object)p.Value));
            string dir = Path.Combine(EngineHost.ResourcesFolder ?? "", path);
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                    .Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal))
                {
                    Type kind = KindOf(file);
                    if (!type.IsAssignableFrom(kind)) continue;
                    string rel = Path.Combine(path, file.Substring(dir.Length).TrimStart('/', '\\'));
                    rel = Path.ChangeExtension(rel, null).Replace('\\', '/');
                    list.Add(Asset(file, rel, kind));
                }
            }
            return list.ToArray();
        }

        /// <summary>Nothing is held that could be unloaded; the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { doneField = true };

        static string LastPart(string path) => path.Substring(path.LastIndexOf('/') + 1);

        static Type KindOf(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (textExt.Contains(ext)) return typeof(TextAsset);
            if (imageExt.Contains(ext)) return typeof(Sprite);
            return typeof(AudioClip);
        }

        static string FindFile(string path, Type type)
        {
            if (EngineHost.ResourcesFolder == null) return null;
            string full = Path.Combine(EngineHost.ResourcesFolder, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            return Directory.GetFiles(dir)
                .Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"))
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => type == typeof(Object) || type.IsAssignableFrom(KindOf(f)));
        }

        static Object Asset(string file, string path, Type kind)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (kind == typeof(TextAsset)) return Cached(path, kind, () => new TextAsset(File.ReadAllBytes(file)) { name = name });
            if (kind == typeof(Sprite)) return Cached(path, kind, () => new Sprite { name = name });
            return Cached(path, kind, () => new AudioClip { name = name });
        }

        static Object Cached(string path, Type kind, Func<Object> make)
        {
            string key = kind.Name + ":" + path;
            if (!cache.TryGetValue(key, out var o)) cache[key] = o = make();
            return o;
        }
    }

    /// <summary>A text or binary asset.</summary>
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public byte[] bytes => m_Bytes;

        public string text => new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF');
    }

    /// <summary>A sound (a placeholder: silent, no length).</summary>
    public class AudioClip : Object { }

    /// <summary>An image (a blank placeholder with a name).</summary>
    public class Sprite : Object { }

    /// <summary>Plays a clip; placeholders are silent, so a clip that does not loop ends at once.</summary>
    public class AudioSource : Behaviour
    {
        bool m_Playing;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        /// <summary>Only a looping clip is still playing after Play returns.</summary>
        public bool isPlaying => m_Playing && clip != null && loop;

        public void Play() => m_Playing = true;

        public void Stop() => m_Playing = false;

        void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }
    }

    /// <summary>The camera; world space is screen space.</summary>
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object; null when the scene has none.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in EngineHost.components)
                    if (c is Camera cam && !cam.destroyed && cam.enabledField && cam.gameObject.activeInHierarchy) return cam;
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    /// <summary>A 2D hit area.</summary>
    public class Collider2D : Behaviour
    {
        internal Rect area;

        /// <summary>The hit area in world space: the scene rectangle offset by the object's world position.</summary>
        internal Rect WorldArea
        {
            get
            {
                Vector3 p = transform.position;
                return new Rect(area.x + p.x, area.y + p.y, area.width, area.height);
            }
        }
    }

    /// <summary>A rectangular hit area (the scene list's rect=).</summary>
    public class BoxCollider2D : Collider2D { }

    /// <summary>One hit of a 2D hit test.</summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public Transform transform => collider?.transform;
    }

    /// <summary>
    /// 2D hit tests. The stand-in tests the point origin only (the callers cast with a zero
    /// direction): the enabled hit areas of active objects that hold it, topmost first (the last
    /// in scene order is drawn on top).
    /// </summary>
    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var all = RaycastAll(origin, direction);
            return all.Length > 0 ? all[0] : default(RaycastHit2D);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var go in EngineHost.SceneOrder())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is Collider2D col && col.enabledField && !col.destroyed && col.WorldArea.Contains(origin))
                        hits.Add(new RaycastHit2D { collider = col });
            }
            hits.Reverse();
            return hits.ToArray();
        }
    }
}

namespace UnityEngine
{
    /// <summary>An object of the Android Java runtime; there is none off Android, so every use throws.</summary>
    public class AndroidJavaObject
    {
        internal AndroidJavaObject() { }

        public void Call(string methodName, params object[] args) => throw Unsupported();

        internal static Exception Unsupported() => new PlatformNotSupportedException("Android Java objects exist only on Android.");
    }

    /// <summary>A class of the Android Java runtime; there is none off Android, so every use throws.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) => throw Unsupported();

        public T GetStatic<T>(string fieldName) => throw Unsupported();
    }
}
