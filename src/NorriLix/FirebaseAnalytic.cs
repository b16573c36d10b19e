/*
 * Sends analytics events to Firebase Analytics. With dimensions, it logs the event once per
 * key-value pair, each carrying only that parameter, so three dimensions log the event three
 * times; without them it logs the bare event name.
 */
using System.Collections.Generic;
using Firebase.Analytics;

namespace NorriLix
{
    public class FirebaseAnalytic : IAnalytic
    {
        public FirebaseAnalytic()
        {
        }

        public void LogEvent(string name, Dictionary<string, string> dimensions)
        {
            if (dimensions != null)
            {
                foreach (var dimension in dimensions)
                {
                    FirebaseAnalytics.LogEvent(
                        name,
                        dimension.Key,
                        dimension.Value
                    );
                }
            }
            else
            {
                FirebaseAnalytics.LogEvent(name);
            }
        }
    }
}
