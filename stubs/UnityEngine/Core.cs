// Stand-in for Unity's core services: Time on a fixed frame clock, Debug to standard error, Application
// and PlayerPrefs over GAME_DATA_DIR, Resources over the folder beside the binaries, Screen, Input fed by
// the console player, the yield instructions and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime => Engine.FrameTime;
        internal static void Advance(float dt) => time += dt;
        internal static void Reset() => time = 0;
    }

    public static class Debug
    {
        public static bool Quiet;
        static void Write(string kind, object message)
        {
            if (!Quiet) Console.Error.WriteLine($"[{kind}] {message}");
        }
        public static void Log(object message) => Write("log", message);
        public static void LogWarning(object message) => Write("warning", message);
        /// <summary>
        /// Unlike Unity's Debug, errors and exceptions are also collected in Engine.Errors, and
        /// Quiet silences the printing.
        /// </summary>
        public static void LogError(object message) { Engine.Errors.Add(message?.ToString()); Write("error", message); }
        public static void LogException(Exception e) { Engine.Errors.Add(e.ToString()); Write("exception", e); }
    }

    public static class Application
    {
        /// <summary>
        /// Fixed values here; Unity reports whether it runs in the editor and takes the version
        /// from the player settings.
        /// </summary>
        public static bool isEditor => false;
        public static string version => "1.0";
        public static int targetFrameRate { get; set; }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                var dir = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") is string d && d != "" ? d : "SaveData");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// Prints the link instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine($"OpenURL: {url}");
    }

    /// <summary>Kept as "key\tvalue" lines in GAME_DATA_DIR/PlayerPrefs.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs");
        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values.Clear();
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath).Where(l => l.Contains('\t')))
                            values[line.Substring(0, line.IndexOf('\t'))] = line.Substring(line.IndexOf('\t') + 1);
                }
                return values;
            }
        }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] data) { bytes = data; text = Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
        public string text { get; }
        public byte[] bytes { get; }
    }

    /// <summary>Loads files below Resources/ beside the binaries: .wav as AudioClip, anything else as TextAsset.</summary>
    public static class Resources
    {
        static string Find(string path)
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full));
        }
        public static Object Load(string path)
        {
            var file = Find(path);
            if (file == null) return null;
            // Only .wav files become clips here; other audio files load as TextAssets, where Unity
            // would give an AudioClip.
            if (file.EndsWith(".wav")) return new AudioClip(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait 1080 by 1920 screen, unlike Unity's real device size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 320f;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Fed by the console player: a tap holds the mouse button down for one frame.</summary>
    public static class Input
    {
        static bool down;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) => button == 0 && down;
        /// <summary>
        /// Never any touches here; taps come only as the mouse button.
        /// </summary>
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static void Tap(float x, float y) { mousePosition = new Vector3(x, y, 0); down = true; }
        internal static void EndFrame() => down = false;
        internal static void Clear() => down = false;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always finished here, where a Unity operation completes over later frames.
        /// </summary>
        public bool isDone { get; protected set; } = true;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    /// <summary>
    /// The order argument is dropped, so it sets no script order here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public sealed class DefaultExecutionOrder : Attribute { public DefaultExecutionOrder(int order) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public readonly RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad) { this.loadType = loadType; }
    }
}
