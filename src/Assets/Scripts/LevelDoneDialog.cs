/*
 * Runs the end-of-level dialog. On enable it ends gameplay audio through MixerController, wires
 * the home, continue, play-next and extras buttons, closes an open help dialog, and fills the
 * title, look and reward text from the static levelDoneState. The reward is granted only when the
 * dialog is disabled, through EconomyManager, from rewardItem or rewardItemSkipped depending on
 * levelDoneState. DoubleReward doubles the amount stored in that item in place and counts the
 * shown number up. OnDisable then grants the item and writes the base amount back. Listeners added
 * in OnEnable are removed in OnDisable, keeping one subscription per opening.
 */
using System.Collections;
using System.Collections.Generic;
using Ads;
using Economy;
using Economy.Rewards;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelDoneDialog : MonoBehaviour
{
    public static LevelDoneDialog instance;

    public static int levelIndex;

    public TextMeshProUGUI levelDoneTextMeshPro;
    public TextMeshProUGUI levelDoneTextMeshProWithoutAd;
    public TextMeshProUGUI levelSkippedTextMeshPro;

    public Button playNextBtn;
    public Button extrasBtn;
    public Button contunueBtn;
    public Button homeBtn;

    public GameObject dialogWithAd;
    public GameObject dialogWhithoutAd;

    public TextMeshProUGUI rewardTextMeshPro;
    public TextMeshProUGUI rewardTextMeshProWithoutAd;

    public RewardableItem rewardItem;
    public RewardableItem rewardItemSkipped;
    /// <summary>
    /// Base reward amount that is shown and later written back to the reward item in OnDisable;
    /// reset to zero after each closing.
    /// </summary>
    private int reward;

    public SkeletonGraphic catSpineAnim;
    public SkeletonGraphic horns1Anim;
    public SkeletonGraphic horns2Anim;
    private Vector3 playBtnPos = new Vector3(0,0,0);

    public GameObject wonAnimation;

    /// <summary>
    /// Set from outside before the dialog opens and read in both OnEnable and OnDisable. Changing
    /// it while the dialog is open would grant and restore a different item than the one shown. As
    /// a static field it defaults to FirstTime.
    /// </summary>
    public static LevelDoneState levelDoneState;

    private bool rewardDoubled;

    private Coroutine countUpCoroutine;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        MixerController.instance.GamePlayEnded();

        homeBtn.onClick.AddListener(LevelOrder.instance.LevelCompletedDialogHome);
        contunueBtn.onClick.AddListener(LevelOrder.instance.LevelCompletedDialogClosed);
        // LevelCompletedDialogClosed is added before PlayNextButtonClicked, so on a click it runs
        // first.
        contunueBtn.onClick.AddListener(PlayNextButtonClicked);
        playNextBtn.onClick.AddListener(LevelOrder.instance.LevelCompletedDialogClosed);
        playNextBtn.onClick.AddListener(PlayNextButtonClicked);
        extrasBtn.onClick.AddListener(ExtraButtonClicked);

        FixHelpDialog();

        CheckAds();
        SetDialogTitle();
        SetDialogLook();

        SetReward();
    }

    private void SetReward()
    {
        // Both labels get the same number, but reward is only filled in when rewardTextMeshPro is
        // assigned.
        if (rewardTextMeshPro != null)
        {
            if (levelDoneState == LevelDoneState.FirstTime)
            {
                reward = rewardItem.rewards[0].amount;
            }
            else
            {
                reward = rewardItemSkipped.rewards[0].amount;
            }
            
            rewardTextMeshPro.text = reward.ToString();
            rewardTextMeshProWithoutAd.text = reward.ToString();
        }
    }

    private void SetDialogLook()
    {
        Debug.Log("SetDialogLook: " + levelDoneState);
        // FirstTime and NthTime share the won look. Every other state, Skipped here, hides the cat
        // and the win animation and shows only the skipped title.
        switch(levelDoneState)
        {
            case LevelDoneState.FirstTime:
                catSpineAnim.transform.parent.gameObject.SetActive(true);
                wonAnimation.SetActive(true);
                levelDoneTextMeshPro.gameObject.SetActive(true);
                levelDoneTextMeshProWithoutAd.gameObject.SetActive(true);
                levelSkippedTextMeshPro.gameObject.SetActive(false);
                break;
            case LevelDoneState.NthTime:
                catSpineAnim.transform.parent.gameObject.SetActive(true);
                wonAnimation.SetActive(true);
                levelDoneTextMeshPro.gameObject.SetActive(true);
                levelDoneTextMeshProWithoutAd.gameObject.SetActive(true);
                levelSkippedTextMeshPro.gameObject.SetActive(false);
                break;
            default:
                catSpineAnim.transform.parent.gameObject.SetActive(false);
                wonAnimation.SetActive(false);
                levelDoneTextMeshPro.gameObject.SetActive(false);
                levelDoneTextMeshProWithoutAd.gameObject.SetActive(false);
                levelSkippedTextMeshPro.gameObject.SetActive(true);
                break;
        }
    }

    private void SetDialogTitle()
    {
        if (levelDoneTextMeshPro != null)
        {
            // GetCurrentLevelIndex is zero-based, so index 4 shows "LEVEL 5 DONE!".
            levelDoneTextMeshPro.text = "LEVEL " + (LevelOrder.instance.GetCurrentLevelIndex() + 1) + " DONE!";
        }
        if (levelSkippedTextMeshPro != null)
        {
            levelSkippedTextMeshPro.text = "LEVEL " + (LevelOrder.instance.GetCurrentLevelIndex() + 1) + " SKIPPED!";
        }
    }

    private static void FixHelpDialog()
    {
        // HelpDialog.instance is checked for null before its GameObject is read, so a scene
        // without a help dialog only logs.
        if (HelpDialog.instance != null && HelpDialog.instance.gameObject.activeInHierarchy)
        {
            Debug.Log("HelpDialog Close help on level finish");
            UIManager.instance.closeDialog.Invoke(DialogIDs.HelpDialog);
        }
        else
        {
            Debug.Log("HelpDialog no help");
        }
    }

    private void CheckAds()
    {
        Debug.Log("<color=cyan> GetCurrentLevelIndex </color>" + LevelOrder.instance.GetCurrentLevelIndex());
        Debug.Log("<color=cyan> Skipped </color>" + levelDoneState);

        // Every state ends in the same layout, with only the continue button and the no-ad dialog
        // visible; levelDoneState is only logged here.
        extrasBtn.gameObject.SetActive(false);
        playNextBtn.gameObject.SetActive(false);
        contunueBtn.gameObject.SetActive(true);
        dialogWhithoutAd.gameObject.SetActive(true);
        dialogWithAd.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        SkinMnager.Instance.newSkinUnlocked.SetActive(false);

        if (countUpCoroutine != null)
        {
            StopCoroutine(countUpCoroutine);
        }

        // Granting happens on close, so the amount granted includes any doubling done while the
        // dialog was open.
        if (levelDoneState == LevelDoneState.FirstTime)
        {
            EconomyManager.instance.RewardItem(rewardItem);
        }
        else
        {
            EconomyManager.instance.RewardItem(rewardItemSkipped);
        }
        rewardDoubled = false;
        if (levelDoneState == LevelDoneState.FirstTime)
        {
            // After DoubleReward, reward holds the amount from before doubling: a base of 50 is
            // granted as 100, then 50 is written back to the shared item.
            rewardItem.rewards[0].amount = reward;
        }
        else
        {
            rewardItemSkipped.rewards[0].amount = reward;
        }
        reward = 0;

        // Drops any pending Invoke calls on this component before the next opening.
        CancelInvoke();

        if(extrasBtn != null)
        {
            extrasBtn.onClick.RemoveListener(ExtraButtonClicked);
        }
        homeBtn.onClick.RemoveListener(LevelOrder.instance.LevelCompletedDialogHome);
        contunueBtn.onClick.RemoveListener(PlayNextButtonClicked);
        playNextBtn.onClick.RemoveListener(PlayNextButtonClicked);
        contunueBtn.onClick.RemoveListener(LevelOrder.instance.LevelCompletedDialogClosed);
        playNextBtn.onClick.RemoveListener(LevelOrder.instance.LevelCompletedDialogClosed);
    }

    private void PlayNextButtonClicked()
    {
        if(!rewardDoubled)
            ShowInterstitial();

        // For any state other than FirstTime, the gameplay menu dialog is closed as well.
        if(levelDoneState != LevelDoneState.FirstTime)
        {
            UIManager.instance.closeDialog.Invoke(DialogIDs.GamePlayMenu);
        }
    }

    private void ShowInterstitial()
    {
    }

    private void ExtraButtonClicked()
    {
        AdsManager.instance.PlayVideoForItem(null, AdPlacementSettings.Location.LevelEnd);
    }

    public void DoubleReward()
    {
        rewardDoubled = true;

        // After cancelling pending invokes, extras and play-next are hidden and continue is moved
        // to x 0 at play-next's height and depth.
        CancelInvoke();
        extrasBtn.gameObject.SetActive(false);
        playNextBtn.gameObject.SetActive(false);
        contunueBtn.transform.localPosition = new Vector3(0, playNextBtn.transform.localPosition.y, playNextBtn.transform.localPosition.z);

        if (levelDoneState == LevelDoneState.FirstTime)
        {
            // The current amount is kept in reward before the shared item is doubled: 50 is stored
            // and the item becomes 100. A second call would store 100 and double it to 200.
            reward = rewardItem.rewards[0].amount;
            rewardItem.rewards[0].amount *= 2;
        }
        else
        {
            reward = rewardItemSkipped.rewards[0].amount;
            rewardItemSkipped.rewards[0].amount *= 2;
        }

        // Stopping a running count first means only one coroutine writes the label.
        if (countUpCoroutine != null)
        {
            StopCoroutine(countUpCoroutine);
        }

        if (levelDoneState == LevelDoneState.FirstTime)
        {
            countUpCoroutine = StartCoroutine(CountUpCoroutine(reward, rewardItem.rewards[0].amount));
        }
        else
        {
            countUpCoroutine = StartCoroutine(CountUpCoroutine(reward, rewardItemSkipped.rewards[0].amount));
        }
    }

    private IEnumerator CountUpCoroutine(int startValue, int finishValue)
    {
        // Advances one step per 0.05 unscaled seconds even when timeScale is 0, so 50 to 100 takes
        // 50 steps, about 2.5 seconds. Only rewardTextMeshPro is updated, with a "+" prefix, and
        // nothing is shown when start is not below finish.
        while (startValue < finishValue)
        {
            startValue++;
            yield return new WaitForSecondsRealtime(0.05f);
            if(rewardTextMeshPro != null)
            {
                rewardTextMeshPro.text = "+" + startValue.ToString();
            }
        }
        yield return null;
    }

    public enum LevelDoneState
    {
        FirstTime = 0,
        Skipped,
        NthTime
    }
}
