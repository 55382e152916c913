/*
 * Plays a pooled sound through the shared SoundManager each time this object is enabled, after an
 * optional delay, and stops it on disable.
 */
using UnityEngine;

public class PlayStopSoundZZ : MonoBehaviour
{
    public SoundItem soundIDZZ;
    public string animSoundID;
    public bool loopSound;
    public float soundVolume = 1;
    public float delay;

    private void OnEnable()
    {
        Invoke("PlaySound", delay);
    }
    private void PlaySound()
    {
        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlaySound(soundIDZZ, loopSound, soundVolume);
        }
    }

    private void OnDisable()
    {
        // Cancels a pending delayed start, so disabling within the delay plays nothing.
        CancelInvoke("PlaySound");
        if (SoundManager.instance != null)
        {
            SoundManager.instance.StopSound(soundIDZZ);
        }
        
    }
}
