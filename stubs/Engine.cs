// Stand-in for the game engine's scripting API (UnityEngine): no renderer, physics or sound output,
// only the members that the game's scripts and the host call. Engine is the loop that the host runs.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            // The cast means only GameObjects can be cloned here. Unity's Instantiate also takes a
            // component, clones its whole object and returns the matching component.
            var clone = Clone((GameObject) original, null, map);
            foreach (var component in map.Values.OfType<Component>())
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out var copy))
                            field.SetValue(component, copy);
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (var behaviour in Engine.Behaviours(clone))
            {
                behaviour.awoken = true;
                Engine.Call(behaviour, "Awake");
            }
            return clone;
        }

        static GameObject Clone(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var clone = (GameObject) original.MemberwiseClone();
            clone.components = new List<Component>();
            map[original] = clone;
            foreach (var component in original.components)
            {
                var copy = (Component) component.MemberwiseClone();
                copy.gameObject = clone;
                if (copy is MonoBehaviour behaviour) behaviour.awoken = behaviour.started = false;
                if (copy is Renderer renderer) renderer.own = false;
                if (copy is Transform transform)
                {
                    clone.transform = transform;
                    transform.children = new List<Transform>();
                    transform.parentTransform = null;
                    transform.parent = parent;
                }
                map[component] = copy;
                clone.components.Add(copy);
            }
            Engine.scene.Add(clone);
            foreach (var child in original.transform.children) Clone(child.gameObject, clone.transform, map);
            return clone;
        }

        /// <summary>
        /// Destroy acts at once, removing the object from the scene mid-frame. Unity delays actual
        /// destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (!o) return;
            o.destroyed = true;
            if (o is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToList()) Destroy(child.gameObject);
                foreach (var component in gameObject.components) component.destroyed = true;
                gameObject.transform.parent = null;
                Engine.scene.Remove(gameObject);
            }
            else if (o is Component component) component.gameObject.components.Remove(component);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();
        bool activeSelfValue = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value) => activeSelfValue = value;

        public void SetActiveRecursively(bool value)
        {
            activeSelfValue = value;
            foreach (var child in transform.children) child.gameObject.SetActiveRecursively(value);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var own = GetComponent<T>();
            return own != null ? own : transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (var component in components.ToList())
                if (Engine.Method(component.GetType(), methodName) is MethodInfo method)
                {
                    received = true;
                    Engine.Call(component, methodName, method.GetParameters().Length == 0 ? null : new[] { value });
                }
            // With no receiver, this stub only logs a line. Unity's default SendMessage reports it
            // as an error.
            if (!received) Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
        }

        public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
    }

    public class WaitForEndOfFrame
    {
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 positionValue;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 eulerAngles;

        public Vector3 position
        {
            get => positionValue;
            set
            {
                var offset = value - positionValue;
                positionValue = value;
                foreach (var child in children) child.position += offset;
            }
        }

        public Quaternion rotation { get => new Quaternion { eulerAngles = eulerAngles }; set => eulerAngles = value.eulerAngles; }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public void Rotate(Vector3 angles) => eulerAngles += angles;
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);
        public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name);
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    /// <summary>
    /// This stub's rotation holds only Euler angles, and identity is all zeros. Unity's Quaternion
    /// holds x, y, z and w.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => default;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black => new Color(0, 0, 0);
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override string ToString() => $"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public const float PI = (float) Math.PI;
        public static float Round(float f) => (float) Math.Round(f);
        public static float Cos(float f) => (float) Math.Cos(f);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();
        public static int Range(int min, int max) => generator.Next(min, max);
    }

    public static class Time
    {
        public static float time, deltaTime, timeScale = 1;
    }

    public enum KeyCode { V, Escape }

    public static class Input
    {
        public static bool multiTouchEnabled = true;
        public static bool GetKeyUp(KeyCode key) => Engine.keys.Contains(key);
    }

    public static class Screen
    {
        public static int width = 800, height = 480;
        public static float dpi = 160;
    }

    public static class SystemInfo
    {
        public static string deviceModel = "PC";
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Application
    {
        public static string persistentDataPath = ".";

        public static void LoadLevel(string name) => Engine.pendingLevel = name;

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Engine.quit = true;
        }

        public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL " + url);

        public static void CaptureScreenshot(string filename, int superSize)
        {
            var path = Path.Combine(persistentDataPath, filename);
            Directory.CreateDirectory(persistentDataPath);
            // The file is an all-black PNG of the screen size times superSize. Unity writes what
            // was rendered.
            File.WriteAllBytes(path, Engine.BlankPng(Screen.width * superSize, Screen.height * superSize));
            Console.WriteLine($"Application.CaptureScreenshot {path} ({Screen.width * superSize}x{Screen.height * superSize})");
        }
    }

    // A real HTTP GET in the background. WWW_HOST (host:port) replaces the address's host and port;
    // without it nothing is reached, as on an offline phone.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> download;

        public WWW(string url)
        {
            var host = Environment.GetEnvironmentVariable("WWW_HOST");
            if (string.IsNullOrEmpty(host))
            {
                download = Task.FromException<byte[]>(new HttpRequestException("no connection"));
                return;
            }
            var address = new UriBuilder(url);
            var parts = host.Split(':');
            address.Host = parts[0];
            address.Port = parts.Length > 1 ? int.Parse(parts[1]) : 80;
            download = client.GetByteArrayAsync(address.Uri);
            Engine.downloads.Add(download);
        }

        public bool isDone => download.IsCompleted;
        public string error => download.IsFaulted ? download.Exception.InnerException.Message : null;
        public string text => Encoding.UTF8.GetString(download.Result);

        /// <summary>
        /// This stub takes only width and height, from bytes 16 to 23 of the data, and decodes no
        /// pixels, unlike Unity, which loads the image. A failed or shorter download gives an 8x8
        /// texture.
        /// </summary>
        public Texture2D texture => download.IsCompletedSuccessfully && download.Result.Length >= 24
            ? new Texture2D(BinaryPrimitives.ReadInt32BigEndian(download.Result.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(download.Result.AsSpan(20)))
            : new Texture2D(8, 8);
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// The format and mipmap arguments are ignored in this stub, while Unity uses them for the
        /// texture's layout.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        // The screen is never drawn on, so what is read is black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < source.height && destY + y < height; y++)
                for (int x = 0; x < source.width && destX + x < width; x++)
                    pixels[(destY + y) * width + destX + x] = Color.black;
        }

        /// <summary>
        /// This stub's Apply does nothing. Unity's Apply uploads changed pixels to the graphics
        /// card.
        /// </summary>
        public void Apply()
        {
        }

        public Color GetPixel(int x, int y) => pixels[((y % height + height) % height) * width + (x % width + width) % width];
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);
        public Texture mainTexture;
        internal Material Copy() => (Material) MemberwiseClone();
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        internal bool own;

        public Material material
        {
            get
            {
                if (!own && sharedMaterial is not null) sharedMaterial = sharedMaterial.Copy();
                own = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                own = true;
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Light : Component
    {
        public float intensity = 1;
    }

    public class GUITexture : Component
    {
        public Color color;
    }

    public class Collision
    {
    }

    public class AudioSource : Component
    {
        public bool isPlaying;

        public void Play() => Set(true, "play");
        public void Pause() => Set(false, "pause");
        public void Stop() => Set(false, "stop");

        void Set(bool playing, string what)
        {
            isPlaying = playing;
            Console.WriteLine($"AudioSource {name}: {what}");
        }
    }

    public enum ProceduralPropertyType { Float, Color4, Enum }

    public class ProceduralPropertyDescription
    {
        public string name;
        public ProceduralPropertyType type;
        public bool hasRange;
        public float minimum, maximum;
        public string[] enumOptions;
    }

    public class ProceduralMaterial : Material
    {
        public ProceduralPropertyDescription[] properties;
        public Dictionary<string, object> values = new Dictionary<string, object>();
        public bool texturesOutdated;

        public ProceduralPropertyDescription[] GetProceduralPropertyDescriptions() => properties;
        public float GetProceduralFloat(string name) => values.TryGetValue(name, out var v) ? (float) v : 0;
        public Color GetProceduralColor(string name) => values.TryGetValue(name, out var v) ? (Color) v : default;
        public int GetProceduralEnum(string name) => values.TryGetValue(name, out var v) ? (int) v : 0;
        public void SetProceduralFloat(string name, float value) => Set(name, value);
        public void SetProceduralColor(string name, Color value) => Set(name, value);
        public void SetProceduralEnum(string name, int value) => Set(name, value);
        /// <summary>
        /// RebuildTextures only clears the flag and generates no textures, unlike Unity, which
        /// regenerates them.
        /// </summary>
        public void RebuildTextures() => texturesOutdated = false;

        void Set(string name, object value)
        {
            values[name] = value;
            texturesOutdated = true;
        }
    }

    // Immediate-mode GUI: a control returns its current value unless the host gave input for it this
    // frame, found by a button's text or by the Label just before it.
    public static class GUI
    {
        public static void Window(int id, Rect clientRect, Action<int> function, string text)
        {
            GUILayoutUtility.top = clientRect.y;
            function(id);
        }

        public static bool Button(Rect position, string text) => Engine.gui.ContainsKey(text);
    }

    public static class GUILayout
    {
        internal static string label;

        static bool Given(out string value) => Engine.gui.TryGetValue(label ?? "", out value);

        public static Vector2 BeginScrollView(Vector2 scrollPosition) => scrollPosition;

        public static void EndScrollView()
        {
        }

        public static void Label(string text)
        {
            label = text;
            GUILayoutUtility.last = new Rect(0, GUILayoutUtility.top += 20, 280, 20);
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue) =>
            Given(out var given) ? Math.Clamp(float.Parse(given), leftValue, rightValue) : value;

        public static bool RepeatButton(Texture image)
        {
            if (!Given(out var given)) return false;
            var point = (given ?? "0,0").Split(',');
            Event.current.mousePosition = new Vector2(float.Parse(point[0]), float.Parse(point[1]));
            return true;
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount) => Given(out var given) ? int.Parse(given) : selected;
    }

    public static class GUILayoutUtility
    {
        internal static float top;
        internal static Rect last;
        public static Rect GetLastRect() => last;
    }

    public class Event
    {
        public static Event current = new Event();
        public Vector2 mousePosition;
    }

    // The engine's loop, run by the host: levels, frames, and input for the next frame.
    public static class Engine
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static List<(MonoBehaviour owner, IEnumerator routine)> nextFrame = new List<(MonoBehaviour, IEnumerator)>(), endOfFrame = new List<(MonoBehaviour, IEnumerator)>();
        static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), queuedKeys = new HashSet<KeyCode>();
        internal static Dictionary<string, string> gui = new Dictionary<string, string>(), queuedGui = new Dictionary<string, string>();
        internal static List<Task> downloads = new List<Task>();
        internal static string pendingLevel;
        public static bool quit;

        public static IEnumerable<GameObject> Scene => scene;

        public static void Register(string level, Action build) => levels[level] = build;

        public static void Load(string level)
        {
            foreach (var gameObject in scene.ToList()) Object.Destroy(gameObject);
            invokes.Clear();
            nextFrame.Clear();
            endOfFrame.Clear();
            levels[level]();
        }

        // Takes a prefab and its children out of the scene.
        public static void Prefab(GameObject prefab)
        {
            scene.Remove(prefab);
            foreach (var child in prefab.transform.children) Prefab(child.gameObject);
        }

        public static void Key(KeyCode key) => queuedKeys.Add(key);
        public static void Gui(string control, string value) => queuedGui[control] = value;

        public static void Frame(float seconds = 1 / 60f)
        {
            // Frames run faster than real time, so downloads in flight finish before the next one.
            try
            {
                Task.WaitAll(downloads.ToArray(), 5000);
            }
            catch (AggregateException)
            {
            }
            downloads.RemoveAll(d => d.IsCompleted);
            (keys, queuedKeys) = (queuedKeys, keys);
            (gui, queuedGui) = (queuedGui, gui);
            queuedKeys.Clear();
            queuedGui.Clear();
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (var behaviour in Live())
                if (!behaviour.awoken && Alive(behaviour))
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
            foreach (var behaviour in Live())
                if (!behaviour.started && Alive(behaviour))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            foreach (var behaviour in Live())
                if (Alive(behaviour)) Call(behaviour, "Update");

            foreach (var due in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(due);
                if (due.owner) Call(due.owner, due.method);
            }
            ResumeAll(ref nextFrame);
            foreach (var behaviour in Live())
                if (Alive(behaviour)) Call(behaviour, "OnGUI");
            ResumeAll(ref endOfFrame);

            if (pendingLevel != null)
            {
                var level = pendingLevel;
                pendingLevel = null;
                Load(level);
            }
        }

        static bool Alive(MonoBehaviour behaviour) => behaviour && behaviour.gameObject.activeInHierarchy;

        static List<MonoBehaviour> Live() => scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        internal static IEnumerable<MonoBehaviour> Behaviours(GameObject root) =>
            root.activeInHierarchy ? root.components.OfType<MonoBehaviour>().Concat(root.transform.children.SelectMany(c => Behaviours(c.gameObject))).ToList() : Enumerable.Empty<MonoBehaviour>();

        static void ResumeAll(ref List<(MonoBehaviour owner, IEnumerator routine)> waiting)
        {
            var now = waiting;
            waiting = new List<(MonoBehaviour, IEnumerator)>();
            foreach (var (owner, routine) in now)
                if (owner) Resume(owner, routine);
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext()) (routine.Current is WaitForEndOfFrame ? endOfFrame : nextFrame).Add((owner, routine));
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e);
            }
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
            return methods[(type, name)] = found;
        }

        internal static void Call(Component target, string name, object[] arguments = null)
        {
            try
            {
                Method(target.GetType(), name)?.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Exception: " + e.InnerException);
            }
        }

        internal static byte[] BlankPng(int width, int height)
        {
            var pixels = new MemoryStream();
            using (var deflate = new ZLibStream(pixels, CompressionLevel.Fastest))
                deflate.Write(new byte[(width * 3 + 1) * height]);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian(data.Length));
            png.Write(body);
            png.Write(BigEndian((int) ~crc));
        }

        static byte[] BigEndian(int value) => new[] { (byte) (value >> 24), (byte) (value >> 16), (byte) (value >> 8), (byte) value };
    }
}

namespace UnityScript.Lang
{
    // Stand-in for the scripting language's dynamic array.
    public class Array
    {
        readonly List<object> items = new List<object>();
        public void Push(object value) => items.Add(value);
        public int length => items.Count;
        public object this[int index] { get => items[index]; set => items[index] = value; }
    }
}

namespace Boo.Lang.Runtime
{
    // Stand-in for the scripting runtime's conversion helper.
    public static class RuntimeServices
    {
        public static object Coerce(object value, Type toType) => toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType);
    }
}
