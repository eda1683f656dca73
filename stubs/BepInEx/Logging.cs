/*
 * Stand-in for the BepInEx 5 log source: each line goes to the console as "[Level:Source] message".
 */
using System;

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void LogInfo(object data) { Log("Info", data); }

        public void LogWarning(object data) { Log("Warning", data); }

        public void LogError(object data) { Log("Error", data); }

        private void Log(string level, object data)
        {
            Console.WriteLine("[" + level + ":" + SourceName + "] " + data);
        }
    }
}
