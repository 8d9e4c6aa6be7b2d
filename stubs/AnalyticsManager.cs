// Stand-in for the analytics SDK: events are logged instead of sent.
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public static class AnalyticsManager
    {
        public static void SendLevelUpEvent(int level)
        {
            Debug.Log("Analytics: level up " + level);
        }
    }
}
