// Stand-in for the GameAnalytics SDK: a design event prints `analytics NAME` instead of being sent.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName) { PlayerLoop.Print("analytics " + eventName); }

        public static void NewDesignEvent(string eventName, float eventValue) { PlayerLoop.Print("analytics " + eventName); }
    }
}
