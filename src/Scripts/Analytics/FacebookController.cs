using UnityEngine;


public class FacebookController : MonoBehaviour
{
    public static FacebookController instance = null;

    float tempTimescale;

    void Awake()
    {
    }

    private void InitCallback()
    {

    }

    /// <summary>
    /// Saves the current time scale before pausing, so showing the game restores whatever scale was
    /// in effect, not a fixed 1.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            tempTimescale = Time.timeScale;
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = tempTimescale;
        }
    }

    public void LogEvent(string s1, string s2)
    {
    }
}
