// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): keeps the design events the game sends, for
// the host to read, instead of sending them to a server.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<(string eventName, float? eventValue)> events = new List<(string, float?)>();

        public static void NewDesignEvent(string eventName) => events.Add((eventName, null));
        public static void NewDesignEvent(string eventName, float eventValue) => events.Add((eventName, eventValue));
    }
}
