// Stand-in for the Unity engine (not Unity itself): Time, Input, Screen, Application, Debug,
// PlayerPrefs, Resources and Social, with values the host sets through EngineHost.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            // The step is the host's fixed FrameLength rather than measured wall time as in Unity,
            // so every frame adds the same amount to time and timeSinceLevelLoad.
            deltaTime = EngineHost.FrameLength;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset() { time = deltaTime = timeSinceLevelLoad = 0f; frameCount = 0; }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static readonly bool[] held = new bool[3];
        private static readonly bool[] _wasHeld = new bool[3], _down = new bool[3], _up = new bool[3];
        internal static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return held[button]; }
        /// <summary>True only in the frame the button went down.</summary>
        public static bool GetMouseButtonDown(int button) { return _down[button]; }
        public static bool GetMouseButtonUp(int button) { return _up[button]; }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static int touchCount { get { return touchList.Length; } }

        internal static void BeginFrame()
        {
            for (int i = 0; i < held.Length; i++)
            {
                _down[i] = held[i] && !_wasHeld[i];
                _up[i] = !held[i] && _wasHeld[i];
                _wasHeld[i] = held[i];
            }
        }

        internal static void Reset()
        {
            mouse = Vector3.zero;
            for (int i = 0; i < held.Length; i++) held[i] = _wasHeld[i] = _down[i] = _up[i] = false;
            touchList = new Touch[0];
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
        public static bool fullScreen { get; set; }

        /// <summary>The display's modes, smallest first; the last is the desktop size.</summary>
        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of three modes, whatever the display; Unity reports the modes the
                // monitor supports.
                return new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 },
                               new Resolution { width = 1280, height = 1024 } };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Application
    {
        public static int loadedLevel { get; private set; } = -1;
        public static string loadedLevelName { get; private set; } = string.Empty;
        public static int levelCount { get { return Engine.scenes.Count; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return false; } }
        /// <summary>The retail PC build.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

        internal static void SetLoaded(int index, string name) { loadedLevel = index; loadedLevelName = name; }

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadLevel(string name) { Engine.pendingLoad = name; }

        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= Engine.scenes.Count)
            {
                Debug.LogError("Level with index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            LoadLevel(Engine.scenes[index].Key);
        }

        public static bool CanStreamedLevelBeLoaded(string levelName) { return Engine.scenes.Any(s => s.Key == levelName); }
        public static bool CanStreamedLevelBeLoaded(int levelIndex) { return levelIndex >= 0 && levelIndex < Engine.scenes.Count; }

        /// <summary>No browser here: the address is logged and kept.</summary>
        public static void OpenURL(string url)
        {
            EngineHost.openedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>
        /// Only sends OnApplicationQuit to behaviours on active objects and the run goes on,
        /// whereas Unity's player shuts down.
        /// </summary>
        public static void Quit() { Engine.CallOnAll("OnApplicationQuit", null); }
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed false here; Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            EngineHost.logs.Add(new EngineHost.LogEntry(type, text));
            if (EngineHost.EchoLogs) Console.WriteLine("[" + type + "] " + text);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception); }
        /// <summary>
        /// Both overloads draw nothing; in Unity the line shows in the Scene view, and in the Game
        /// view when gizmos are on.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
        /// <summary>
        /// Writes nothing, so values last only for the process; Unity's Save writes them to disk.
        /// </summary>
        public static void Save() { }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Reads assets from the Resources folder beside the program.</summary>
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(folder)) return null;
            string file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
            // Only a TextAsset is made, so asking for a type a TextAsset can't be assigned to
            // gives null even when the file exists; Unity loads assets of every kind.
            if (file == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            byte[] data = File.ReadAllBytes(file);
            return new TextAsset { name = Path.GetFileName(path), text = System.Text.Encoding.UTF8.GetString(data) };
        }
    }

    /// <summary>No sign-in service here: the local user is the OS user.</summary>
    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        private sealed class LocalUser : ILocalUser
        {
            public string userName { get { return Environment.UserName; } }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
    }
}
