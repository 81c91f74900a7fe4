// Stand-in for the Unity engine's services and built-in components: PlayerPrefs, Debug, Application, Resources,
// assets (TextAsset, AudioClip, Texture2D, lightmaps), Camera, audio, Animator, ParticleSystem, Collider.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    // Kept in memory, read from the file at first use and written by Save: one key per line,
    // "type<TAB>key<TAB>value", with backslash, tab and line breaks escaped.
    public static class PlayerPrefs
    {
        public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.prefs";
        static Dictionary<string, object> data;

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (File.Exists(path))
                    foreach (var p in File.ReadAllLines(path).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                    {
                        var v = Regex.Unescape(p[2]);
                        data[Regex.Unescape(p[1])] = p[0] == "int" ? int.Parse(v, CultureInfo.InvariantCulture) : v;
                    }
                return data;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Data.Remove(key);
        public static void DeleteAll() => Data.Clear();

        public static void Save() => File.WriteAllLines(path, Data.Select(kv =>
            (kv.Value is int ? "int" : "string") + "\t" + Escape(kv.Key) + "\t" +
            Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));

        // Forgets the in-memory copy, so the next use reads the file again (a restart).
        public static void Reload() => data = null;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// The context argument is ignored here, and Log, LogWarning and LogError pass
        /// logMessageReceived an empty stack trace. Unity uses the context to point at the object
        /// in the Editor and passes the caller's stack trace.
        /// </summary>
        public static void Log(object message, Object context = null) => Write(LogType.Log, message, "");
        public static void LogWarning(object message, Object context = null) => Write(LogType.Warning, message, "");
        public static void LogError(object message, Object context = null) => Write(LogType.Error, message, "");
        public static void LogException(Exception exception, Object context = null) =>
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");

        static void Write(LogType type, object message, string stackTrace)
        {
            var text = message?.ToString() ?? "Null";
            if (type == LogType.Log || type == LogType.Warning) Console.WriteLine(text);
            else Console.Error.WriteLine(text + (stackTrace == "" ? "" : "\n" + stackTrace));
            Application.Raise(text, stackTrace, type);
        }
    }

    public enum SystemLanguage { English, French, German, Japanese, Portuguese, Spanish, Unknown }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        // From the machine's UI culture.
        public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
        {
            "en" => SystemLanguage.English,
            "fr" => SystemLanguage.French,
            "de" => SystemLanguage.German,
            "ja" => SystemLanguage.Japanese,
            "pt" => SystemLanguage.Portuguese,
            "es" => SystemLanguage.Spanish,
            _ => SystemLanguage.Unknown,
        };
    }

    public static class Resources
    {
        // An asset the host registered; else Resources/<path>.txt or .xml beside the program, as a TextAsset.
        public static Object Load(string path)
        {
            if (Host.assets.TryGetValue(path, out var asset)) return asset;
            foreach (var ext in new[] { ".txt", ".xml" })
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            return null;
        }
        public static Object Load(string path, Type systemTypeInstance) { var o = Load(path); return systemTypeInstance.IsInstanceOfType(o) ? o : null; }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        /// <summary>
        /// Re-encodes text as UTF-8, so the result can differ from the file's own bytes, for
        /// example a dropped byte-order mark or another encoding. Unity returns the asset's raw
        /// bytes.
        /// </summary>
        public byte[] bytes => Encoding.UTF8.GetBytes(text);
    }

    public class AudioClip : Object { }
    public class Texture2D : Object { }
    public class LightmapData { public Texture2D lightmapFar; }
    public static class LightmapSettings { public static LightmapData[] lightmaps = new LightmapData[0]; }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Fixed at 16:9 unless it is set. Unity computes it from the viewport's width over its
        /// height.
        /// </summary>
        public float aspect = 16f / 9f;
        // The enabled camera on the first active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var g in Host.objects)
                    if (g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }
    }

    public class AudioListener : Behaviour { public static bool pause; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Both methods play nothing here. In Unity, Play starts clip on this source, and
        /// PlayOneShot plays the given clip over whatever is already playing.
        /// </summary>
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    // Play(state) takes effect the next frame; normalizedTime is the unscaled time since Play over clipLength (the UI animates while paused).
    public class Animator : Behaviour
    {
        public float clipLength = 1f;
        string state, next;
        float since, nextSince;
        int nextFrame;

        void Promote() { if (next != null && Time.frameCount > nextFrame) { state = next; since = nextSince; next = null; } }

        public void Play(string stateName) { Promote(); next = stateName; nextSince = Time.realtimeSinceStartup; nextFrame = Time.frameCount; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Promote();
            return new AnimatorStateInfo(state, (Time.realtimeSinceStartup - since) / clipLength);
        }
        /// <summary>
        /// Always false here, so a loop that waits for a transition to finish never waits. Unity
        /// reports true while a crossfade between states runs.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }
        public bool IsName(string name) => state == name;
    }

    public class ParticleSystem : Component { public float duration = 1f; }
    public class Collider : Component { }
}
