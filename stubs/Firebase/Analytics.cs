// Stands in for Firebase Analytics: each event is logged.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => UnityEngine.Debug.Log("analytics event: " + name);

        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            UnityEngine.Debug.Log($"analytics event: {name} ({parameterName} = {parameterValue})");
    }
}
