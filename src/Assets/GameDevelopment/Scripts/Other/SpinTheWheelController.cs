/*
 * Runs a wheel of fortune with two cooldowns: a free spin every 24 hours and a spin for a
 * SpinAgain rewarded video every videoSpinCooldown seconds. Start rebuilds both countdowns from
 * timestamps saved in PlayerPrefs, and Update counts them down each frame. RefreshState turns the
 * countdowns and the ad's readiness into wheelState and secondsToNewSpin, and raises the two
 * events for the UI. A click either spins at once for free or asks AdsManager for the video, whose
 * reward calls back VideoWatched to spin. Spin draws a weighted prize and the coroutine turns the
 * wheel to it, then opens the collect dialog. Closing that dialog, reported through
 * UIManager.closeDialog, is what grants the prize, so UIManager.instance must exist before Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Economy;
using Economy.Rewards;
using UnityEngine;

// Runs the wheel: one free spin a day, then spins for a rewarded video with a cooldown; the wheel turns to the prize,
// SpinCollectRewardDialog shows it and its Collect grants it.
public class SpinTheWheelController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; AdsManager.GiveReward reaches VideoWatched through it.
    /// </summary>
    public static SpinTheWheelController instance;

    public enum WheelState
    {
        Disabled,
        FreeSpinAvailable,
        VideoAvailable,
        TimeLocked
    }

    /// <summary>
    /// The order is the wheel layout: prize i sits at 360 * i / Count degrees. The probabilities
    /// are relative weights and need not add up to 1.
    /// </summary>
    public List<RewardableItem> prizes;
    /// <summary>
    /// Seconds; 30 * 60 is 1800, that is 30 minutes.
    /// </summary>
    public float videoSpinCooldown = 30 * 60;
    public Transform wheel;
    public float spinSeconds = 4f;
    public int spinTurns = 5;

    public WheelState wheelState;
    public float secondsToNewSpin;

    public event Action wheelStateChanged;
    public event Action wheelTimeChanged;

    /// <summary>
    /// 24 * 60 * 60 is 86400 seconds, one day.
    /// </summary>
    const float FreeSpinCooldown = 24 * 60 * 60;
    /// <summary>
    /// Each key holds DateTime.ToBinary() of the last spin as a decimal string, read back by
    /// SecondsLeft.
    /// </summary>
    const string LastFreeSpinKey = "SpinTheWheel_LastFreeSpin";
    const string LastVideoSpinKey = "SpinTheWheel_LastVideoSpin";

    float secondsToFreeSpin;
    float secondsToVideoSpin;
    bool spinning;
    RewardableItem prizeToCollect;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        secondsToFreeSpin = SecondsLeft(LastFreeSpinKey, FreeSpinCooldown);
        secondsToVideoSpin = SecondsLeft(LastVideoSpinKey, videoSpinCooldown);

        // RefreshState raises wheelStateChanged only when the state differs from the field's
        // current value, so the event is raised here once more to give listeners the first state
        // even when it did not change.
        RefreshState();
        if (wheelStateChanged != null)
            wheelStateChanged();

        UIManager.instance.closeDialog.AddListener(DialogClosed);
    }

    void Update()
    {
        // Unscaled time keeps the countdowns running while timeScale is 0, and Max holds them at
        // zero instead of going negative.
        secondsToFreeSpin = Mathf.Max(0f, secondsToFreeSpin - Time.unscaledDeltaTime);
        secondsToVideoSpin = Mathf.Max(0f, secondsToVideoSpin - Time.unscaledDeltaTime);

        RefreshState();
    }

    /// <summary>
    /// Remaining cooldown from the saved timestamp, never below 0. A key that was never saved gives
    /// 0, so the first free spin is available at once. Example: last spin 1000 s ago with cooldown
    /// 1800 gives 800.
    /// </summary>
    float SecondsLeft(string key, float cooldown)
    {
        if (!PlayerPrefs.HasKey(key))
            return 0f;

        DateTime lastSpin = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(key)));
        return Mathf.Max(0f, cooldown - (float)DateTime.Now.Subtract(lastSpin).TotalSeconds);
    }

    void RefreshState()
    {
        WheelState newState;
        float newSeconds;

        // Precedence: a due free spin wins, then a running video cooldown, then whether a video is
        // loaded.
        if (secondsToFreeSpin <= 0f)
        {
            newState = WheelState.FreeSpinAvailable;
            newSeconds = 0f;
        }
        else if (secondsToVideoSpin > 0f)
        {
            newState = WheelState.TimeLocked;
            // Counts down to whichever spin comes first. Example: video in 600 s and free in 5000
            // s gives 600.
            newSeconds = Mathf.Min(secondsToVideoSpin, secondsToFreeSpin);
        }
        else if (Ads.AdsManager.instance.IsRewardedVideoReady(AdPlacementSettings.Location.SpinAgain))
        {
            newState = WheelState.VideoAvailable;
            newSeconds = secondsToFreeSpin;
        }
        else
        {
            newState = WheelState.Disabled;
            newSeconds = secondsToFreeSpin;
        }

        // Whole seconds are compared, so wheelTimeChanged fires about once a second. For example,
        // 599.9 to 599.2 fires nothing, while 599.01 to 598.99 fires.
        bool timeChanged = (int)newSeconds != (int)secondsToNewSpin;
        secondsToNewSpin = newSeconds;

        if (newState != wheelState)
        {
            Debug.Log("SpinTheWheel - state " + newState);
            wheelState = newState;
            if (wheelStateChanged != null)
                wheelStateChanged();
        }

        if (timeChanged && wheelState == WheelState.TimeLocked && wheelTimeChanged != null)
            wheelTimeChanged();
    }

    // Spin button of SpinTheWheelDialog.
    public void SpinButtonClicked()
    {
        // Clicks during the turning coroutine are ignored, so a second spin cannot start over the
        // first.
        if (spinning)
            return;

        switch (wheelState)
        {
            case WheelState.FreeSpinAvailable:
                // The timestamp is saved at the click, so the 24 hours run from the start of the
                // spin.
                PlayerPrefs.SetString(LastFreeSpinKey, DateTime.Now.ToBinary().ToString());
                secondsToFreeSpin = FreeSpinCooldown;
                Spin();
                break;
            case WheelState.VideoAvailable:
                // The null item makes AdsManager.GiveReward route by the SpinAgain location to
                // VideoWatched. If no video is ready, AdsManager only requests one and nothing
                // spins.
                Ads.AdsManager.instance.PlayVideoForItem(null, AdPlacementSettings.Location.SpinAgain);
                break;
            default:
                Debug.Log("SpinTheWheel - no spin available: " + wheelState);
                break;
        }
    }

    // Called by AdsManager when the SpinAgain video was watched.
    public void VideoWatched()
    {
        PlayerPrefs.SetString(LastVideoSpinKey, DateTime.Now.ToBinary().ToString());
        secondsToVideoSpin = videoSpinCooldown;
        Spin();
    }

    public void Spin()
    {
        float totalProbability = 0f;
        for (int i = 0; i < prizes.Count; i++)
        {
            totalProbability += prizes[i].probability;
        }

        // Weighted draw. Example: weights 1 and 3 with pick 2.5: 2.5 is not below 1, so pick drops
        // to 1.5, which is below 3, giving index 1.
        float pick = UnityEngine.Random.Range(0f, totalProbability);
        // Default for a pick that equals the total, which Random.Range can return, or for rounding
        // that lets the loop run through without a match.
        int prizeIndex = prizes.Count - 1;
        for (int i = 0; i < prizes.Count; i++)
        {
            if (pick < prizes[i].probability)
            {
                prizeIndex = i;
                break;
            }
            pick -= prizes[i].probability;
        }

        // Refreshes at once so the state already reflects the cooldown just set, before the next
        // Update.
        RefreshState();
        StartCoroutine(SpinWheel(prizeIndex));
    }

    // The wheel turns a few times and stops with the prize's segment at the top.
    IEnumerator SpinWheel(int prizeIndex)
    {
        spinning = true;
        RewardableItem prize = prizes[prizeIndex];
        // Absolute angle from zero, so every spin ends on its prize whatever the previous spin
        // left. Example: 5 turns, 8 prizes, index 3 gives 1800 + 135 = 1935 degrees.
        float endAngle = 360f * spinTurns + 360f * prizeIndex / prizes.Count;
        float time = 0f;
        while (time < spinSeconds)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp01(time / spinSeconds);
            // Ease-out cubic, 1 - (1 - t)^3. At t = 0.5 the wheel has covered 0.875 of endAngle.
            wheel.localEulerAngles = new Vector3(0f, 0f, endAngle * (1f - (1f - t) * (1f - t) * (1f - t)));
            yield return null;
        }

        // Needs at least one entry in prize.rewards.
        Debug.Log("SpinTheWheel - prize " + prize.rewards[0].itemType + " x" + prize.rewards[0].amount);
        spinning = false;
        // Kept for DialogClosed, and shared through Constants with the collect dialog.
        prizeToCollect = prize;
        Constants.rewardableItemStatic = prize;
        UIManager.instance.showDialog.Invoke(DialogIDs.SpinCollectRewardDialog);
    }

    // Collect (or back) closes SpinCollectRewardDialog: the prize is granted.
    void DialogClosed(DialogIDs id)
    {
        // Other dialogs are ignored, and a null prize means it was already granted, so repeated
        // closes grant nothing.
        if (id != DialogIDs.SpinCollectRewardDialog || prizeToCollect == null)
            return;

        EconomyManager.instance.RewardItem(prizeToCollect);
        prizeToCollect = null;
    }
}
