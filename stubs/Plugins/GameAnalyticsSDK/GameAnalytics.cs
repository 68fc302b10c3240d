// Stand-in for the GameAnalytics SDK (an analytics service, not rebuilt): only the calls the
// game's AnalyticsManager makes; each logs its event and does nothing else. The enums it takes
// are the in-tree ones (002_Modules/src/GameAnalyticsSDK/GAEnums.cs).
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("GameAnalytics: design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log("GameAnalytics: design " + eventName + " = " + eventValue);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Debug.Log("GameAnalytics: progression " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Debug.Log("GameAnalytics: progression " + progressionStatus + " " + progression01 + ":" + progression02);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Debug.Log("GameAnalytics: resource " + flowType + " " + amount + " " + currency + " (" + itemType + ":" + itemId + ")");
        }
    }
}
