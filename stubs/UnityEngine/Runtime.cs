// Stand-in for the engine's runtime services (UnityEngine): time, input, screen, application,
// player prefs kept in the save folder, the log, GUI labels and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }

        /// <summary>A fixed step of 1 / targetFrameRate (1/60 while it is unset).</summary>
        internal static void Advance()
        {
            float step = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            deltaTime = step * timeScale;
            // realtimeSinceStartup grows by the fixed step in this stub, not by wall-clock time as
            // in Unity.
            realtimeSinceStartup += step;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public enum KeyCode { None, Escape, H, Q, UpArrow, DownArrow }

    /// <summary>One finger; the mouse mirrors it. In the editor only the mouse reports.</summary>
    public static class Input
    {
        internal static TouchPhase? touchPhase;
        internal static Vector2 mouse;
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        static bool Editor
        {
            get { return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor; }
        }

        public static Vector3 mousePosition { get { return mouse; } }
        public static int touchCount { get { return touchPhase.HasValue && !Editor ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index >= touchCount) throw new ArgumentException("Index out of bounds.");
            return new Touch { phase = touchPhase.Value, position = mouse };
        }

        /// <summary>
        /// Only button 0 ever reports here, while Unity also reports the right and middle mouse
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && touchPhase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && touchPhase == TouchPhase.Ended; }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && touchPhase.HasValue && touchPhase != TouchPhase.Ended && touchPhase != TouchPhase.Canceled;
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1080 x 1920 in this stub, while Unity reports the real
        /// display.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
        public static int targetFrameRate;

        public static void OpenURL(string url) { Console.WriteLine("[open] " + url); }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    /// <summary>Kept in playerprefs.json in the save folder, written by Save.</summary>
    public static class PlayerPrefs
    {
        static JObject prefs = new JObject();

        static string FilePath { get { return Path.Combine(Engine.SaveFolder, "playerprefs.json"); } }

        internal static void Load()
        {
            prefs = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
        }

        public static bool HasKey(string key) { return prefs[key] != null; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JToken v = prefs[key];
            return v != null && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JToken v = prefs[key];
            return v != null && v.Type == JTokenType.String ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void SetString(string key, string value) { prefs[key] = value; }

        public static void Save()
        {
            if (Engine.SaveFolder != null) File.WriteAllText(FilePath, prefs.ToString(Formatting.Indented));
        }
    }

    /// <summary>The player log: standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("ERROR: " + message); }
        public static void LogFormat(string format, params object[] args) { Console.Error.WriteLine(format, args); }
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();

        /// <summary>
        /// The position is ignored and nothing is drawn: this stub only records the text, where
        /// Unity draws the label in the given rectangle.
        /// </summary>
        public static void Label(Rect position, string text) { Engine.labels.Add(text); }
    }

    public enum HideFlags { None = 0, DontSave = 52 }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspectorAttribute : Attribute { }
}
