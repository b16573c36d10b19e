// Stands in for the Unity engine's Application, Screen, QualitySettings, Debug, Resources and TextAsset.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, WebGLPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        /// <summary>
        /// Always Android, unlike Unity, which reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// The device's network: NotReachable while the server that FOOTPATH_SERVER names takes no
        /// connection. A value the host sets holds instead, until Reset.
        /// </summary>
        public static NetworkReachability internetReachability
        {
            get => reachability ?? (ServerTakesConnections() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
            set => reachability = value;
        }
        static NetworkReachability? reachability;

        static bool ServerTakesConnections()
        {
            string server = Environment.GetEnvironmentVariable("FOOTPATH_SERVER");
            if (string.IsNullOrEmpty(server)) return true;
            var uri = new Uri(server);
            using var client = new System.Net.Sockets.TcpClient();
            try { return client.ConnectAsync(uri.Host, uri.Port).Wait(1000); }
            catch (AggregateException) { return false; }
        }

        /// <summary>The data folder: setting FOOTPATH_DATA, else "data" under the current directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("FOOTPATH_DATA");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Every Debug message, as Unity hands them on (message, stack trace, type).</summary>
        public static event Action<string, string, LogType> logMessageReceived;
        internal static void Logged(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);

        /// <summary>Records the last URL opened (nothing else opens).</summary>
        public static string lastOpenedURL { get; private set; }
        public static void OpenURL(string url) { lastOpenedURL = url; Console.WriteLine("[Application] OpenURL " + url); }

        internal static void Reset() { reachability = null; targetFrameRate = -1; lastOpenedURL = null; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 and settable, unlike Unity, whose Screen.width and height are
        /// read-only and give the real window size.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class QualitySettings
    {
        static int level = 5;
        /// <summary>
        /// A fixed list here; in Unity the names and the starting level come from the project's
        /// quality settings.
        /// </summary>
        public static readonly string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = Mathf.Clamp(index, 0, names.Length - 1);
        /// <summary>
        /// The argument is ignored, while Unity leaves out the expensive changes when it is false.
        /// </summary>
        public static void DecreaseLevel(bool applyExpensiveChanges) => SetQualityLevel(level - 1);
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("[Exception] " + exception);
            Application.Logged(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }
        /// <summary>
        /// Draws nothing; Unity draws the ray in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            if (type == LogType.Log) Console.WriteLine(text);
            else Console.Error.WriteLine($"[{type}] {text}");
            Application.Logged(text, "", type);
        }
    }

    /// <summary>A data file from Resources; .text is its content.</summary>
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    /// <summary>Loads the data files copied beside the program, under Resources/ (.json, .txt or .bytes), as TextAssets.</summary>
    public static class Resources
    {
        static readonly string[] extensions = { ".json", ".txt", ".bytes" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Only TextAssets load and any other type gives null, unlike Unity, which loads an
            // asset of the type asked for.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            foreach (var ext in extensions)
                if (File.Exists(baseName + ext))
                    return new TextAsset(File.ReadAllBytes(baseName + ext)) { name = Path.GetFileName(path) };
            return null;
        }
    }
}
