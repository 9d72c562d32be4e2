using System;

namespace LANNOTRA
{
    /// <summary>
    /// Passes configuration events (e.g. "Host WDT Timeout") to the calling program.
    /// </summary>
    public static class EventCenter
    {
        /// <summary>level, title, message</summary>
        public static event Action<int, string, string> ConfigEventRaised;

        public static void ConfigEvent(int level, string title, string message)
        {
            Action<int, string, string> handler = ConfigEventRaised;
            if (handler != null) handler(level, title, message);
        }
    }
}
