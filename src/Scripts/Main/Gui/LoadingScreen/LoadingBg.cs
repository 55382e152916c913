/*
 * On enable, unless this is the first loading, it records the current music and sound flags and
 * stops all sounds; on disable it clears the main menu's playMainMenu flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingBg : MonoBehaviour
{
    bool music;
    bool sound;
    private void OnEnable()
    {
        Debug.Log("Sound test");
        if (!LoadingPanel.instance.isFirstLoading)
        {
            music = SoundManager.instance.musicIsOn;
            sound = SoundManager.instance.soundIsOn;
            SoundManager.instance.StopAllSounds();
        }
    }

    private void OnDisable()
    {
        if (MainMenuScreen.instance != null)
        {
            MainMenuScreen.instance.playMainMenu = false;
        }
    }
}
