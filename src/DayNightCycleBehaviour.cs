using UnityEngine;

/// <summary>
/// A clock of dayLength seconds: the first half is day, the next fifth evening and the rest night;
/// when day comes back the sleeping creatures wake up.
/// </summary>
public class DayNightCycleBehaviour : MonoBehaviour
{
    public enum TimeOfDay { daytime, Evening, nighttime }

    public static DayNightCycleBehaviour instance;
    public TimeOfDay timeOfDay = TimeOfDay.daytime;
    public float dayLength = 600f;
    private float clock;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        clock = (clock + Time.deltaTime) % dayLength;
        TimeOfDay now = TimeOfDay.nighttime;
        if (clock < dayLength * 0.5f)
        {
            now = TimeOfDay.daytime;
        }
        else if (clock < dayLength * 0.7f)
        {
            now = TimeOfDay.Evening;
        }

        if (now == TimeOfDay.daytime && timeOfDay != TimeOfDay.daytime)
        {
            NPCMovementManager.instance.WakeUp();
        }
        timeOfDay = now;
    }
}
