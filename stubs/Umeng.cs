// Stand-in for the analytics SDK: it records what it is asked and sends nothing.
using System.Collections.Generic;

namespace Umeng
{
    public static class Analytics
    {
        public static readonly List<string> Events = new List<string>();
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { Events.Add("Start " + channelId); }
        public static void SetLogEnabled(bool value) { Events.Add("SetLogEnabled " + value); }
    }

    public static class GA
    {
        public static void StartLevel(string level) { Analytics.Events.Add("StartLevel " + level); }
    }
}
