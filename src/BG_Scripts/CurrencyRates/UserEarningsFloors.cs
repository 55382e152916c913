/*
 * Represents one revenue milestone as a dollar threshold with an event name.
 * LogAppropriateEventIfNeeded logs the event once per device and records that in a PlayerPrefs
 * flag keyed by the event name.
 */
using UnityEngine;

public class UserEarningsFloors
{
    private float user_floor_value;

    private string event_name;

    private const string logFloorPrefsKeyPrefix = "logFloorPrefsKeyPrefix_";

    public UserEarningsFloors(float userFloorValue, string eventName)
    {
        user_floor_value = userFloorValue;
        event_name = eventName;
    }

    public float UserFloorValue => user_floor_value;
    public string EventName => event_name;

    private string LogFloorPrefsKey => logFloorPrefsKeyPrefix + event_name;

    public void LogAppropriateEventIfNeeded()
    {
        if (!PlayerPrefs.HasKey(LogFloorPrefsKey))
        {
            if(EventLoggingController.instance != null)
            {
                EventLoggingController.instance.LogEventForUserEarningsFloors(event_name);
            }
            // The flag is set even without a logging controller, so the milestone counts as done
            // although no event was sent.
            PlayerPrefs.SetInt(LogFloorPrefsKey, 1);

            PlayerPrefs.Save();
        }
    }
}
