// Stand-in for the Unity engine (UnityEngine): objects and components, the lifecycle messages, coroutines,
// a frame loop that the host drives, math types, Application, Cursor, audio and texture handles.
// Not Unity itself: a plain engine, just enough for the game's scripts to run as they do in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    /// <summary>The engine's part that the host drives: the scene's objects, the frame loop and the log.</summary>
    public static class Engine
    {
        public static readonly List<GameObject> Objects = new List<GameObject>();
        public static Action<string> Output;
        public static Action<string> SceneBuilder;
        public static string SceneName = "";
        internal static int Frame;
        internal static bool Loading;
        internal static string PendingScene;
        internal static readonly List<Coroutine> Routines = new List<Coroutine>();
        internal static event Action<float> Tick;

        public static void Write(string line)
        {
            Output?.Invoke(line);
        }

        /// <summary>Unloads the scene (all but DontDestroyOnLoad objects), builds the named one, then wakes it.</summary>
        public static void LoadScene(string name)
        {
            foreach (var go in Objects.Where(o => o.transform.parent == null && !o.keep).ToList())
                Object.Destroy(go);
            SceneName = name;
            Loading = true;
            try { SceneBuilder?.Invoke(name); }
            finally { Loading = false; }
            foreach (var go in Objects.ToList())
                go.Refresh(true);
            Write("scene: " + name);
        }

        public static void Step(float deltaTime)
        {
            Frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var c in behaviours.Where(c => !c.started))
                if (!c.destroyed && c.gameObject.activeInHierarchy) { c.started = true; c.Send("Start"); }
            foreach (var c in behaviours)
                if (!c.destroyed && c.started && c.gameObject.activeInHierarchy) c.Send("Update");
            RunRoutines(false);
            Tick?.Invoke(deltaTime);
            RunRoutines(true);
            if (PendingScene != null)
            {
                var scene = PendingScene;
                PendingScene = null;
                LoadScene(scene);
            }
        }

        private static void RunRoutines(bool endOfFrame)
        {
            foreach (var c in Routines.ToList())
            {
                if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; Routines.Remove(c); continue; }
                if ((c.wait is WaitForEndOfFrame) != endOfFrame || c.frame == Frame && !endOfFrame) continue;
                if (c.wait is WaitForSeconds w && Time.time < c.until - 1e-4f) continue;
                if (c.wait is Coroutine inner && !inner.done) continue;
                c.Advance();
                if (c.done) Routines.Remove(c);
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a message method as Unity does: the most derived declaration, whatever its access.</summary>
        public static void Send(this Component c, string message)
        {
            if (!Messages.TryGetValue((c.GetType(), message), out var m))
            {
                for (var t = c.GetType(); m == null && t != typeof(Component); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                Messages[(c.GetType(), message)] = m;
            }
            try { m?.Invoke(c, null); }
            catch (TargetInvocationException e) { Write("exception in " + c.GetType().Name + "." + message + ": " + e.InnerException); }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Write("debug: " + message);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 1 and read-only in this stub, unlike Unity, where timeScale can be set and
        /// scales Time.deltaTime.
        /// </summary>
        public static float timeScale { get; } = 1f;
        public static float time { get; internal set; }
    }

    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        public static implicit operator bool(Object exists) => exists != null && !exists.destroyed;

        public static T Instantiate<T>(T original) where T : Object
        {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) return (T)original.MemberwiseClone();
            var map = new Dictionary<Object, Object>();
            var clone = go.CloneInto(null, map);
            clone.name += "(Clone)";
            foreach (var c in map.Values.OfType<Component>())
                foreach (var f in Fields(c.GetType()))
                {
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    else if (f.GetValue(c) is Array a && a.GetType().GetElementType().IsSubclassOf(typeof(Object)))
                    {
                        var copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var m)) copy.SetValue(m, i);
                        f.SetValue(c, copy);
                    }
                }
            clone.Refresh(false);
            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }

        internal Object Copy() => (Object)MemberwiseClone();

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>
        /// Destruction happens at once in this stub, unlike Unity, which destroys the object at the
        /// end of the current frame. A component passed on its own is only flagged as destroyed
        /// here: it gets no OnDisable or OnDestroy and stays in its object's component list, while
        /// Unity sends those messages and removes it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var go = obj as GameObject;
            if (go == null) { obj.destroyed = true; return; }
            go.transform.parent?.children.Remove(go.transform);
            foreach (var g in go.Tree().ToList())
            {
                foreach (var c in g.components)
                {
                    if (c.enabledCalled) { c.enabledCalled = false; c.Send("OnDisable"); }
                    if (c.awoken) c.Send("OnDestroy");
                    c.destroyed = true;
                }
                g.destroyed = true;
                Engine.Objects.Remove(g);
            }
        }

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).keep = true;

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() =>
            Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();

        public override string ToString() => name;
    }

    public class ScriptableObject : Object { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, isPrefab;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeInHierarchy => !destroyed && !isPrefab && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>A scene object, or a prefab (an asset outside the scene) when prefab is true. UI objects get a RectTransform.</summary>
        public GameObject(string name, Transform parent = null, bool ui = false, bool prefab = false)
        {
            this.name = name;
            isPrefab = prefab || parent != null && parent.gameObject.isPrefab;
            transform = ui ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (!isPrefab) Engine.Objects.Add(this);
            transform.SetParent(parent, false);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Refresh(false, c);
            return c;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            foreach (var g in Tree().ToList()) g.Refresh(true);
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.Tree())
                    yield return g;
        }

        internal void Refresh(bool onlySelf, Component only = null)
        {
            if (Engine.Loading) return;
            foreach (var g in onlySelf ? new[] { this } : Tree().ToArray())
                foreach (var c in g.components.ToList())
                {
                    if (only != null && c != only || c is Transform || c.destroyed) continue;
                    if (g.activeInHierarchy)
                    {
                        if (!c.awoken) { c.awoken = true; c.Send("Awake"); }
                        if (!c.enabledCalled && g.activeInHierarchy) { c.enabledCalled = true; c.Send("OnEnable"); }
                    }
                    else if (c.enabledCalled) { c.enabledCalled = false; c.Send("OnDisable"); }
                }
        }

        internal GameObject CloneInto(Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name, parent, transform is RectTransform) { tag = tag, activeSelf = activeSelf };
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localScale = transform.localScale;
            if (transform is RectTransform r) ((RectTransform)clone.transform).size = r.size;
            map[this] = clone;
            map[transform] = clone.transform;
            foreach (var c in components.Where(c => !(c is Transform)))
            {
                var copy = (Component)c.Copy();
                copy.gameObject = clone;
                copy.awoken = copy.started = copy.enabledCalled = copy.destroyed = false;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in transform.children)
                child.gameObject.CloneInto(clone.transform, map);
            return clone;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        /// <summary>As in Unity, objects inactive in the hierarchy are skipped unless includeInactive is set.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
    }

    public class Component : Object
    {
        internal bool awoken, started, enabledCalled;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public new string name { get => gameObject?.name; set => gameObject.name = value; }
        public override string ToString() => name;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool isActiveAndEnabled => gameObject.activeInHierarchy && enabledCalled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            c.Advance();
            if (!c.done) Engine.Routines.Add(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            Engine.Routines.Remove(routine);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool done;
        internal float until;
        internal int frame;

        internal void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                wait = top.Current;
                frame = Engine.Frame;
                if (wait is IEnumerator nested) { stack.Push(nested); continue; }
                if (wait is WWW) continue;
                if (wait is WaitForSeconds w) until = Time.time + w.seconds;
                return;
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    /// <summary>Reads a local file (file:// URL) at once.</summary>
    public class WWW : IDisposable
    {
        private byte[] _bytes;
        private readonly string _path;

        public WWW(string url)
        {
            _path = url.StartsWith("file://") ? url.Substring(7) : url;
            _bytes = File.ReadAllBytes(_path);
        }

        /// <summary>Takes the size from the JPEG's frame header; the pixels are not decoded.</summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
            texture.name = Path.GetFileName(_path);
            for (int i = 2; i + 8 < _bytes.Length; i += 2 + (_bytes[i + 2] << 8 | _bytes[i + 3]))
                if (_bytes[i] == 0xFF && _bytes[i + 1] >= 0xC0 && _bytes[i + 1] <= 0xC2)
                {
                    texture.height = _bytes[i + 5] << 8 | _bytes[i + 6];
                    texture.width = _bytes[i + 7] << 8 | _bytes[i + 8];
                    return;
                }
        }

        /// <summary>Releases the downloaded bytes.</summary>
        public void Dispose() => _bytes = null;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 eulerAngles { get; set; }
        public Quaternion rotation => new Quaternion(eulerAngles.z);

        /// <summary>
        /// World position here is the parent's position plus the local offset, ignoring the
        /// parents' rotation and scale, which Unity applies.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var world = position;
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays) position = world;
            gameObject.Refresh(false);
        }

        public Transform GetChild(int index) => children[index];
        public int childCount => children.Count;
    }

    public class RectTransform : Transform
    {
        public Vector2 size = new Vector2(100, 100);
        /// <summary>
        /// The rect is placed as if the pivot were at its centre, while Unity places it by the
        /// RectTransform's own pivot.
        /// </summary>
        public Rect rect => new Rect(-size.x / 2, -size.y / 2, size.x, size.y);
        /// <summary>
        /// This only sets the local position and has no getter, unlike Unity, where
        /// anchoredPosition is measured from the anchors and can be read.
        /// </summary>
        public Vector2 anchoredPosition { set => localPosition = value; }

        /// <summary>Layout is immediate here, so there is nothing left to update.</summary>
        public void ForceUpdateRectTransforms() { }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");

        /// <summary>A fixed view: one world unit is 100 pixels, the world's origin at the centre of a 1920x1080 screen.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => new Vector3(position.x * 100 + 960, position.y * 100 + 540, 0);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Only logs in this stub, while Unity's Animator switches to the named state.
        /// </summary>
        public void Play(string stateName)
        {
            Engine.Write("animation: " + name + " " + stateName);
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool mute { get; set; }
    }

    public class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }

        /// <summary>
        /// The format and mipChain arguments are ignored in this stub, while Unity uses them to lay
        /// out the texture's data.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }
    }

    public enum TextureFormat { ARGB32 }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is ignored here, unlike Unity, which stores it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { rect = rect, name = texture.name };
    }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        /// <summary>
        /// Only logs the texture's name in this stub, and hotspot and cursorMode are ignored, while
        /// Unity changes the cursor with them.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Engine.Write("cursor: " + (texture == null ? "system" : texture.name));
        }
    }

    public static class Screen
    {
        private static bool _fullScreen = true;

        public static bool fullScreen
        {
            get => _fullScreen;
            // Only stores and logs the value in this stub, while Unity switches the display mode.
            set { _fullScreen = value; Engine.Write("screen: " + (value ? "full screen" : "window")); }
        }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// Always false in this stub, while Unity gives true when running in the editor.
        /// </summary>
        public static bool isEditor => false;

        public static RuntimePlatform platform =>
            OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Fixed in this stub, while Unity returns the product name set in the project's player
        /// settings.
        /// </summary>
        public static string productName => "Game";

        /// <summary>
        /// This stub searches upward from the program's folder, unlike Unity, where the path is
        /// fixed by the platform and the build.
        /// </summary>
        public static string streamingAssetsPath
        {
            get
            {
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "StreamingAssets")))
                        return Path.Combine(dir.FullName, "StreamingAssets");
                return "StreamingAssets";
            }
        }

        /// <summary>
        /// Unity builds this path per platform and includes the company name as well as the product
        /// name, unlike this stub.
        /// </summary>
        public static string persistentDataPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", productName);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            var d = Distance(current, target);
            if (d <= maxDistanceDelta || d == 0) return target;
            return new Vector2(current.x + (target.x - current.x) / d * maxDistanceDelta, current.y + (target.y - current.y) / d * maxDistanceDelta);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    /// <summary>A rotation about the z axis, the only one a 2D game uses.</summary>
    public struct Quaternion
    {
        private readonly float _degrees;
        public Quaternion(float degrees) { _degrees = degrees; }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            var r = rotation._degrees * Math.PI / 180;
            return new Vector3((float)(point.x * Math.Cos(r) - point.y * Math.Sin(r)), (float)(point.x * Math.Sin(r) + point.y * Math.Cos(r)), point.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color clear => new Color(0, 0, 0, 0);
        public static Color white => new Color(1, 1, 1);
        public static Color Lerp(Color x, Color y, float t) => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        public override string ToString() => $"#{(int)(r * 255):X2}{(int)(g * 255):X2}{(int)(b * 255):X2}{(a < 1 ? ((int)(a * 255)).ToString("X2") : "")}";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 min => new Vector2(x, y);
        public Vector2 max => new Vector2(x + width, y + height);
    }
}
