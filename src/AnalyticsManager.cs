// Stand-in for the game's analytics service: events are printed instead of being sent.
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager instance;
    public int levelCount;

    void Awake()
    {
        instance = this;
    }

    public void LogEvent(string eventName)
    {
        Debug.Log("analytics: " + eventName);
    }

    /// <summary>
    /// Counts one more finished exercise and logs it as a level.
    /// </summary>
    public void LevelFunnel()
    {
        levelCount++;
        LogEvent("level " + levelCount);
    }
}
