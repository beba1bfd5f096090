// Stand-in for the Unity engine's services and value types (Application, Debug, Screen, Input,
// Animator, JsonUtility, Color, Vector2/3, Quaternion, Mathf, Sprite, yield instructions and the
// inspector attributes): only what SchoolApp's scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's engine services and value types so the scripts run without the engine. Logs
    /// go to standard error and to logMessageReceived, Quit and OpenURL only record the request for
    /// Player, and JsonUtility runs on Newtonsoft.Json.
    /// </summary>
    public enum LogType { Error, Log, Exception }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { WindowsPlayer, LinuxPlayer }
    public enum KeyCode { Return, Delete, C, V, LeftControl }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string data;
        /// <summary>The folder SchoolApp_Data beside the running exe; tests may set it.</summary>
        public static string dataPath
        {
            get => data ?? Path.Combine(Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? typeof(Application).Assembly).Location), "SchoolApp_Data");
            // Settable only here; Unity's Application.dataPath is read-only.
            set => data = value;
        }
        public static string productName => "SchoolApp";
        public static string version => "1.0.0.0";
        public static RuntimePlatform platform => Environment.OSVersion.Platform == PlatformID.Unix ? RuntimePlatform.LinuxPlayer : RuntimePlatform.WindowsPlayer;
        public static bool isEditor => false;
        /// <summary>
        /// Settable only here; Unity's internetReachability is read-only.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static event Action quitting;
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Only flags the request: Player raises quitting at the end of a frame and the process
        /// goes on, while Unity's Quit ends the player.
        /// </summary>
        public static void Quit() => Player.RequestQuit();
        internal static void RaiseQuitting() => quitting?.Invoke();
        internal static void ResetEvents() { quitting = null; logMessageReceived = null; }
        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        /// <summary>Hands the address to the desktop's opener, or prints it where there is none.</summary>
        public static void OpenURL(string url)
        {
            Player.LastOpenedUrl = url;
            Console.Error.WriteLine("[open] " + url);
            if (File.Exists("/usr/bin/xdg-open"))
                try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/xdg-open", "\"" + url + "\"") { UseShellExecute = false }); }
                catch (Exception e) { Console.Error.WriteLine("[open] " + e.Message); }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString(), Environment.StackTrace, LogType.Log);
        public static void LogError(object message) => Write(message?.ToString(), Environment.StackTrace, LogType.Error);
        public static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);

        static void Write(string message, string stackTrace, LogType type)
        {
            Console.Error.WriteLine(type == LogType.Exception ? $"[{type}] {message}\n{stackTrace}" : $"[{type}] {message}");
            Application.RaiseLog(message, stackTrace, type);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once here; Unity applies a resolution change when the current frame
            // ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; } = new Vector3(100, 100, 0);
        public static bool anyKeyDown => held.Count > 0;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        /// <summary>
        /// Same as GetKey here; Unity's GetKeyDown is true only in the frame the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => held.Contains(key);
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        [NonSerialized] public string state;
        [NonSerialized] public List<string> triggers = new List<string>();
        [NonSerialized] public Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        public void Play(string stateName) => state = stateName;
    }

    public class Sprite : Object { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public static class JsonUtility
    {
        /// <summary>Public fields only, enums as numbers.</summary>
        class PublicFieldsResolver : DefaultContractResolver
        {
            /// <summary>
            /// Private fields marked SerializeField are left out here, while Unity's JsonUtility
            /// writes them.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new PublicFieldsResolver() };

        public static string ToJson(object obj, bool prettyPrint = false) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color black => new Color(0, 0, 0);
        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);

        /// <summary>
        /// Exact comparison here; Unity's Color == tolerates a tiny difference.
        /// </summary>
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object other) => other is Color c && this == c;
        public override int GetHashCode() => (r, g, b, a).GetHashCode();
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1 };
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Round(float f) => (float)Math.Round(f);
    }

    public class WaitForEndOfFrame { }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) => this.header = header;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type;
        public RequireComponent(Type requiredComponent) => m_Type = requiredComponent;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Stand-in: SchoolApp imports this namespace but calls none of it.</summary>
    public static class SceneManager { }
}

namespace UnityEngine.Windows
{
    /// <summary>Stand-in: SchoolApp imports this namespace but calls none of it.</summary>
    public static class Crypto { }
}

namespace AOT
{
    /// <summary>Stand-in: SchoolApp imports this namespace but calls none of it.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute { }
}
