/*
 * Settings dialog that pauses the gameplay timer while open, flips sound and music through
 * SoundManager, and keeps paired on/off icons matching SoundManager's static flags.
 */
using UnityEngine;

public class SettingsDialog : MonoBehaviour
{
    public GameObject soundOn;
    public GameObject soundOff;
    public GameObject musicOn;
    public GameObject musicOff;

    public void ToggleSound()
    {
        // The icons read the static flag after SetSound, so they show whatever SetSound stored.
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


    void OnEnable()
    {
       
        // The timer is paused at once on open and resumed in OnDisable.
        Bg_GameplayTimer.instance.StopTimer();

        soundOn.SetActive(SoundManager.soundOn);
        soundOff.SetActive(!SoundManager.soundOn);
        musicOn.SetActive(SoundManager.musicOn);
        musicOff.SetActive(!SoundManager.musicOn);



    }
    void OnDisable()
    {
        Bg_GameplayTimer.instance.ResumeTime();
    }


    /// <summary>
    /// Home hands off to LevelOrder.ExitNotFinishedLevel.
    /// </summary>
    public void HomeButtonClicked()
    {
        LevelOrder.instance.ExitNotFinishedLevel();
    }

}
