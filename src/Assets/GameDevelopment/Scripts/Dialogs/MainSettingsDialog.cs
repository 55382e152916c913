/*
 * Settings dialog that shows SoundManager's static sound and music flags on paired on/off objects
 * and flips those flags through SoundManager.instance. It replaces itself with the credits,
 * language or reset-progress dialog through UIManager's close and show events. The rating, privacy
 * and more-games buttons go to the assigned GameDetails.
 */
using UnityEngine;

public class MainSettingsDialog : MonoBehaviour
{
    public GameDetails.GameDetails gameDetails;
    public GameObject soundOn;
    public GameObject soundOff;
    public GameObject musicOn;
    public GameObject musicOff;

    /// <summary>
    /// Runs each time the dialog is shown, so the icons match flags that were changed elsewhere
    /// since the last opening.
    /// </summary>
    void OnEnable()
    {
        soundOn.SetActive(SoundManager.soundOn);
        soundOff.SetActive(!SoundManager.soundOn);
        musicOn.SetActive(SoundManager.musicOn);
        musicOff.SetActive(!SoundManager.musicOn);
    }

    public void ToggleSound()
    {

        // The icons below are set from the flag SoundManager holds after this call, not from the
        // value that was requested.
        SoundManager.instance.SetSound(!SoundManager.soundOn);

        soundOn.SetActive(SoundManager.soundOn);
        soundOff.SetActive(!SoundManager.soundOn);
    }

    public void ToggleMusic()
    {

        SoundManager.instance.SetMusic(!SoundManager.musicOn);
        musicOn.SetActive(SoundManager.musicOn);
        musicOff.SetActive(!SoundManager.musicOn);
    }

    public void Credits()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.MainSettings);
        UIManager.instance.showDialog.Invoke(DialogIDs.CreditsInfoDialog);
    }

    public void RateGame()
    {
        gameDetails.RateTheGame(true);
    }

    public void SaveProgress()
    {
    }

    public void LoadProgress()
    {

    }

    public void Language()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.MainSettings);
        UIManager.instance.showDialog.Invoke(DialogIDs.ChooseLanguageDialog);
    }

    public void PrivacyPolicy()
    {
        gameDetails.OpenPrivacy();
    }

    public void MoreGames()
    {
        gameDetails.MoreGames();
    }

    public void ResetProgress()
    {

        UIManager.instance.closeDialog.Invoke(DialogIDs.MainSettings);
        UIManager.instance.showDialog.Invoke(DialogIDs.ResetProgressDialog);

    }



}
