/*
 * One analytics sink that sends each named event with string dimensions.
 */
using System.Collections.Generic;

namespace NorriLix
{
    public interface IAnalytic
    {
        void LogEvent(string name, Dictionary<string, string> dimensions);
    }
}
