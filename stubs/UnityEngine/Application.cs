// Stand-in for UnityEngine's Application, Debug (to the console), PlayerPrefs (a file under persistentDataPath),
// SceneManagement, Screen, Input (no input unless a test sets it), SystemInfo, Caching and the Android bridge.
// SAGA_DATA_PATH points persistentDataPath at another folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WP8Player = 20 }

    public enum StackTraceLogType { None, ScriptOnly, Full }

    public enum LogType { Error, Warning, Log, Exception }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        // the desktop player; a test may set it to play the game as on a device
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isPlaying { get { return true; } }
        public static string version { get; set; } = "1.0.0";
        public static string bundleIdentifier { get; set; } = "com.saga.game";
        public static StackTraceLogType stackTraceLogType { get; set; } = StackTraceLogType.ScriptOnly;
        // the game server stand-in is in-process, so it is always reachable; a test may set it otherwise
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// This is the folder of the running program here, unlike Unity, where dataPath is the
        /// game's data folder inside the build.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("SAGA_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Saga");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string loadedLevelName { get { return Engine.ActiveSceneName; } }
        public static event Action<string, string, LogType> logMessageReceived;

        internal static void Log(string message, LogType type)
        {
            // The stack trace argument is always empty here, whereas Unity passes the stack trace
            // of the logged message.
            logMessageReceived?.Invoke(message, "", type);
        }

        public static void LoadLevel(int index)
        {
            Engine.RequestLoad(index, index.ToString());
        }

        public static void LoadLevel(string name)
        {
            Engine.RequestLoad(Engine.SceneIndex(name), name);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            return Engine.RequestLoad(index, index.ToString());
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Engine.RequestLoad(Engine.SceneIndex(name), name);
        }

        public static void OpenURL(string url)
        {
            // The URL is only logged here; Unity opens it in the system browser or the app that
            // handles it.
            Debug.Log("[Application.OpenURL] " + url);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here, unlike Unity, where it is true only in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log)
                Console.WriteLine(text);
            else
                Console.Error.WriteLine(type + ": " + text);
            Application.Log(text, type);
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }
    }

    // Kept in the file "PlayerPrefs.txt" under persistentDataPath, one "type key value" line each, written at each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length == 2)
                                values[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
                        }
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        // Forgets what was read, so that the next call reads the file again (as a new start of the game does).
        public static void Reload()
        {
            values = null;
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
                Save();
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 160f;
    }

    public enum TouchPhase { Began, Moved, Ended }

    public enum KeyCode { None = 0, Return = 13 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // No device: no touch, no key and no mouse button is down unless a test sets these.
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();
        public static readonly bool[] MouseButtons = new bool[3];
        public static readonly bool[] MouseButtonsDown = new bool[3];
        public static readonly bool[] MouseButtonsUp = new bool[3];

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return KeysUp.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return MouseButtons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return MouseButtonsDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return MouseButtonsUp[button];
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string deviceName { get { return Environment.MachineName; } }
        /// <summary>
        /// The machine name stands here for the device identifier, so every run on one host gets
        /// the same value; Unity gives an identifier for the device itself.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        /// <summary>
        /// Only the core count is reported here, not the processor's name that Unity gives.
        /// </summary>
        public static string processorType { get { return Environment.ProcessorCount + " cores"; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
        public static string graphicsDeviceName { get { return "none"; } }
        public static string graphicsDeviceVendor { get { return "none"; } }
        public static string graphicsDeviceVersion { get { return "none"; } }
        public static int graphicsShaderLevel { get { return 0; } }
    }

    public static class Caching
    {
        public static bool CleanCache()
        {
            // Nothing is deleted here and success is always reported; Unity clears its cache of
            // downloaded asset bundles.
            return true;
        }
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            // Only Unity's built-in layers are known here, so a layer name defined in the project
            // gives -1 even where Unity would find it.
            return Array.IndexOf(layers, layerName);
        }
    }

    // No Java here: the Android bridge answers with empty values.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestLoad(sceneBuildIndex, sceneBuildIndex.ToString());
        }
    }
}

namespace UnityEngine.CrashLog
{
    // Crash reporting prints what it would send.
    public static class CrashReporting
    {
        public static void Init(string appKey, string version, string userId)
        {
            Debug.Log("[CrashReporting] init version " + version + " user " + userId);
        }
    }
}
