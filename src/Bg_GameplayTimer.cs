/*
 * Counts down a per-level time limit and shows it as mm:ss text. StartTimer takes the level's
 * starting value from timerLvls and runs StartTimerCo, which waits a delay, then subtracts frame
 * time until zero, where TimeIsUp reports a failed level and swaps dialogs. Below ten seconds the
 * text animator is enabled and a ten-second ticking sound starts once per run, gated by the sound
 * flag. StopTimer and ResumeTime pause and restart the countdown from currentTime and also pause
 * or resume the current bat path in Bg_Troubles; both return early on levels whose timer flag is
 * false.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class Bg_GameplayTimer : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; other scripts reach the timer through this, and the last instance to wake
    /// replaces any earlier one.
    /// </summary>
    public static Bg_GameplayTimer instance;

    [System.Serializable]
    public struct TimeLvl
    {
        public bool timer;
        public float timerStartingValues;
    }
    /// <summary>
    /// Indexed by level index; timer marks whether the level is timed and timerStartingValues gives
    /// its length in seconds.
    /// </summary>
    public System.Collections.Generic.List<TimeLvl> timerLvls;

    public float currentTime;
    public int timeReduceAmmount;
    public bool startTimer;
    public TextMeshProUGUI timerText;
    Animator textAnim;
    IEnumerator startTimerCo;
    Coroutine playTicking;
    public Color startTimerColor;
    public Color endTimerColor;
    public bool gameplay = true;
    /// <summary>
    /// Makes the ticking coroutine start once per countdown; cleared by StartTimer, StopTimer and
    /// TimeIsUp.
    /// </summary>
    bool sound;

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        textAnim = timerText.GetComponent<Animator>();
    }

    public void StartTimer(int lvlIndex)
    {
        if (startTimerCo != null) { Debug.Log("Stop Timer : StartTimer()"); StopCoroutine(startTimerCo); }
        timerText.color = startTimerColor;
        Debug.Log("Current level index: " + lvlIndex.ToString());
        sound = false;
        // The countdown begins only after a 2 second delay, during which the full time is shown.
        startTimerCo = StartTimerCo(timerLvls[lvlIndex].timerStartingValues, 2);
        StartCoroutine(startTimerCo);
    }

    IEnumerator StartTimerCo(float duration, float delay)
    {
        textAnim.enabled = false;
        timerText.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
        Debug.Log("StartTimerCo : StartTimer()");
        currentTime = duration;
        DisplayTime(currentTime);
        yield return new WaitForSeconds(delay);
        // Example: starting at 90 the text reads 01:30; after 80.5 s it reads 00:09, the animator
        // turns on and ticking starts.
        while (currentTime > 0)
        {
            Mathf.Clamp(currentTime -= Time.deltaTime, 0, float.PositiveInfinity);
            DisplayTime(currentTime);
            if (currentTime < 10)
            {
                textAnim.enabled = true;
                if (sound == false)
                {
                    sound = true;
                    if (playTicking != null) { StopCoroutine(playTicking); }
                    playTicking = null;
                    playTicking = StartCoroutine(PlayTicking());
                }
            }
            yield return null;
        }
        TimeIsUp();
    }

    IEnumerator PlayTicking()
    {
        timerText.color = endTimerColor;
        SoundManager.instance.PlaySound(SoundItem.time_clock_tick, true, 1f);
        yield return new WaitForSeconds(10f);
        SoundManager.instance.StopSound(SoundItem.time_clock_tick);
    }
    void DisplayTime(float timeToDisplay)
    {
        // Example: 75.4 gives minutes 1 and seconds 15, shown as 01:15; negative input is clamped
        // to 00:00.
        float minutes = Mathf.Clamp(Mathf.FloorToInt(timeToDisplay / 60), 0, 60);
        float seconds = Mathf.Clamp(Mathf.FloorToInt(timeToDisplay % 60), 0, 60);
        string formattedTime = string.Format("{0:00}:{1:00}", minutes, seconds);
        if (timerText != null) { timerText.text = formattedTime; }
    }

    public void ReduceTime()
    {
        // If a countdown is running and this drives currentTime to zero or below, the loop ends at
        // its next check and TimeIsUp is called.
        currentTime -= timeReduceAmmount;
    }

    public void TimeIsUp()
    {
        SoundManager.instance.StopSound(SoundItem.time_clock_tick);
        sound = false;
        if (playTicking != null) { StopCoroutine(playTicking); }
        textAnim.enabled = false;
        SELDELOR.Achievements.AchievementsManager.Instance.CompleteActions(SELDELOR.Achievements.AchievementsManager.AchievementType.LevelFailed, 1);
        UIManager.instance.showDialog.Invoke(DialogIDs.LevelLost);
        UIManager.instance.closeDialog.Invoke(DialogIDs.GamePlayMenu);
    }
    public void StopTimer()
    {
        if (timerLvls[LevelOrder.instance.GetCurrentLevelIndex()].timer == false) { return; }
        Debug.Log("Stop Level Timer");
        if (startTimerCo != null) { Debug.Log("Stop Timer : StopTimer()"); StopCoroutine(startTimerCo); sound = false; if (playTicking != null) { StopCoroutine(playTicking); } SoundManager.instance.StopSound(SoundItem.time_clock_tick); Bg_Troubles.instance.pauseBat = false;
            Bg_Troubles.instance.bezierPath[Bg_Troubles.instance.randomPath].Pause();
        }
    }
    public void ResumeTime()
    {
        if (timerLvls[LevelOrder.instance.GetCurrentLevelIndex()].timer == false) { return; }
        Debug.Log("ResumeTime");
        if (startTimerCo != null) { Debug.Log("Stop Timer : ResumeTime()"); StopCoroutine(startTimerCo); }
        // Resumes from the remaining currentTime after a 1 s delay rather than from the level's
        // full value.
        startTimerCo = StartTimerCo(currentTime, 1f);
        StartCoroutine(startTimerCo);
        Bg_Troubles.instance.pauseBat = true;
        Bg_Troubles.instance.bezierPath[Bg_Troubles.instance.randomPath].Resume();
    }
}
