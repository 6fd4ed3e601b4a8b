// Stand-in for the Unity engine (not a Unity API): the host-facing controls the example and the
// tests use in place of the editor and player: reset, the build list of scenes, loading, frame
// steps, mouse, touches, GUI buttons, prefab assets and the kept log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        public struct LogEntry
        {
            public readonly LogType type;
            public readonly string message;
            public LogEntry(LogType type, string message) { this.type = type; this.message = message; }
            public override string ToString() { return type + ": " + message; }
        }

        internal static readonly List<LogEntry> logs = new List<LogEntry>();
        internal static readonly List<string> openedURLs = new List<string>();

        /// <summary>The fixed length of a frame, 1/30 s unless set.</summary>
        public static float FrameLength { get; set; } = 1f / 30f;

        /// <summary>Whether Debug output is also written to the console.</summary>
        public static bool EchoLogs { get; set; } = true;

        public static IReadOnlyList<LogEntry> Logs { get { return logs; } }

        public static IEnumerable<string> Errors
        {
            get { return logs.Where(l => l.type == LogType.Error || l.type == LogType.Exception).Select(l => l.message); }
        }

        public static IReadOnlyList<string> OpenedURLs { get { return openedURLs; } }

        /// <summary>Back to an empty engine: every object destroyed (OnDisable/OnDestroy run), time,
        /// input, logs, prefs, scenes, screen and layer settings cleared.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Physics.ResetLayerCollisions();
            Screen.SetResolution(1024, 768, false);
            Random.seed = 0;
            FrameLength = 1f / 30f;
            Application.SetLoaded(-1, string.Empty);
            logs.Clear();
            openedURLs.Clear();
        }

        /// <summary>Adds a scene to the build list; its builder creates what the scene file would hold.</summary>
        public static void RegisterScene(string name, Action build)
        {
            Engine.scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        /// <summary>Loads a scene now, as Application.LoadLevel does at the end of a frame.</summary>
        public static void LoadScene(string name) { Engine.LoadScene(name); }

        /// <summary>Creates objects as a scene does: Awake and OnEnable run once all of them exist.</summary>
        public static void Build(Action build) { Engine.Build(build); }

        /// <summary>A GameObject asset outside the scene, as a prefab: its scripts never run, Find does
        /// not see it, and Instantiate makes live copies. Objects made inside build belong to it.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            Engine.assetDepth++;
            try
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                return go;
            }
            finally { Engine.assetDepth--; }
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        public static void StepSeconds(float seconds)
        {
            Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameLength - 1e-4)));
        }

        /// <summary>Steps until the condition holds or maxFrames have run; tells whether it held.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Engine.Frame();
            }
            return condition();
        }

        public static void SetMouse(Vector2 screenPosition, bool leftButtonDown)
        {
            Input.mouse = new Vector3(screenPosition.x, screenPosition.y, 0f);
            Input.held[0] = leftButtonDown;
        }

        public static void SetTouches(params Touch[] touches) { Input.touchList = touches ?? new Touch[0]; }

        /// <summary>Presses the immediate-GUI button with this text: GUILayout.Button answers true for it
        /// once, in the next frame's OnGUI.</summary>
        public static void PressGUIButton(string text) { GUILayout.pressed = text; }

        /// <summary>Sends OnApplicationPause to every behaviour, as the player does when it goes to the background.</summary>
        public static void PauseApplication(bool paused) { Engine.CallOnAll("OnApplicationPause", new object[] { paused }); }
    }
}
