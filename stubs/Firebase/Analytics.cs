// Stands in for Firebase Analytics: each event is printed.
using System;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => Console.WriteLine("analytics event: " + name);

        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            Console.WriteLine($"analytics event: {name} ({parameterName} = {parameterValue})");
    }
}
