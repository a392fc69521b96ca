// Stand-in for the Unity engine's runtime: Time, Input, Application, PlayerPrefs, Debug and the settings classes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

    public enum KeyCode { None, Escape, LeftArrow, RightArrow }

    public static class Time
    {
        private static readonly Stopwatch swClock = Stopwatch.StartNew();
        public static float timeScale = 1f;

        /// <summary>One frame lasts 1 / captureFramerate seconds of game time.</summary>
        public static int captureFramerate = 60;
        public static float deltaTime { get; private set; }
        /// <summary>
        /// This always equals deltaTime, whereas Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get { return (float)swClock.Elapsed.TotalSeconds; } }

        /// <summary>
        /// Every frame adds timeScale / captureFramerate to the time, which is 1/60 s by default,
        /// however much real time has passed; in Unity, captureFramerate defaults to 0, and
        /// deltaTime then follows real time.
        /// </summary>
        internal static void Advance()
        {
            deltaTime = timeScale / captureFramerate;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            captureFramerate = 60;
            deltaTime = 0;
            time = 0;
        }
    }

    public static class Input
    {
        private static HashSet<KeyCode> hsPending = new HashSet<KeyCode>();
        private static HashSet<KeyCode> hsDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode _key)
        {
            return hsDown.Contains(_key);
        }

        /// <summary>The key is down during the next frame.</summary>
        public static void PressKey(KeyCode _key)
        {
            hsPending.Add(_key);
        }

        internal static void BeginFrame()
        {
            hsDown = hsPending;
            hsPending = new HashSet<KeyCode>();
        }
    }

    public static class Application
    {
        /// <summary>
        /// This is fixed at LinuxPlayer here, while Unity reports the platform that is actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate = -1;
        internal static bool bQuitRequested;

        public static bool isQuitRequested { get { return bQuitRequested; } }

        /// <summary>
        /// The path comes from PERSISTENT_DATA_PATH or the working directory, not from a
        /// per-platform application folder as in Unity.
        /// </summary>
        public static string persistentDataPath
        {
            get { return Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Directory.GetCurrentDirectory(); }
        }

        public static void ExternalCall(string _sFunction, params object[] _tArgs)
        {
            Console.WriteLine("Application.ExternalCall " + _sFunction + "(" + string.Join(", ", _tArgs) + ")");
        }

        public static void OpenURL(string _sUrl)
        {
            Console.WriteLine("Application.OpenURL " + _sUrl);
        }

        /// <summary>
        /// Unity's Quit ends the player, but here it only prints and sets the flag that stops the
        /// frame loop in Program.Main.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            bQuitRequested = true;
        }
    }

    /// <summary>Values kept in PlayerPrefs.txt under persistentDataPath, so they outlast a launch.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> dValues;
        private static string sLoadedPath;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (dValues == null || sLoadedPath != FilePath)
                {
                    sLoadedPath = FilePath;
                    dValues = File.Exists(sLoadedPath)
                        ? File.ReadAllLines(sLoadedPath).Select(l => l.Split('\t')).Where(t => t.Length == 2)
                              .ToDictionary(t => Uri.UnescapeDataString(t[0]), t => Uri.UnescapeDataString(t[1]))
                        : new Dictionary<string, string>();
                }
                return dValues;
            }
        }

        public static int GetInt(string _sKey, int _iDefault = 0)
        {
            return Values.TryGetValue(_sKey, out string s) && int.TryParse(s, out int i) ? i : _iDefault;
        }

        public static string GetString(string _sKey, string _sDefault = "")
        {
            return Values.TryGetValue(_sKey, out string s) ? s : _sDefault;
        }

        public static void SetInt(string _sKey, int _iValue)
        {
            SetString(_sKey, _iValue.ToString());
        }

        /// <summary>
        /// Every change is written to the file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetString(string _sKey, string _sValue)
        {
            if (Values.TryGetValue(_sKey, out string s) && s == _sValue) return;
            Values[_sKey] = _sValue;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        }
    }

    public static class Debug
    {
        public static void Log(object _message)
        {
            Console.WriteLine(_message);
        }

        public static void LogError(object _message)
        {
            Console.WriteLine("Error: " + _message);
        }
    }

    public static class RenderSettings
    {
        public static float fogStartDistance;
        public static float fogEndDistance;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }
}
