/*
 * Forwards analytics events to the Facebook SDK, copying the string dimensions into the
 * object-valued parameter dictionary FB.LogAppEvent takes. Events are dropped silently while the
 * SDK is not initialized.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

namespace NorriLix
{
    public class FacebookAnalytic : IAnalytic
    {
        public FacebookAnalytic()
        {
        }

        public void LogEvent(string name, Dictionary<string, string> dimensions)
        {
            if (FB.IsInitialized)
            {
                if (dimensions != null)
                {
                    var data = new Dictionary<string, object>();
                    dimensions.ToList().ForEach(i =>
                    {
                        data.Add(i.Key, i.Value);
                    });
                    FB.LogAppEvent(name, null, data);
                }
                else
                {
                    FB.LogAppEvent(name);
                }
            }
        }
    }
}
