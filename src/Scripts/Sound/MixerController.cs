/*
 * Chooses an audio mixer snapshot from SoundManager's static musicOn and soundOn flags and from
 * whether gameplay is running, then blends to it. The single instance registers itself in Awake.
 * Starting and ending gameplay set or clear gameplayStarted and blend straight to a snapshot.
 * Returning to the main scene stops the three gameplay tracks first. Settings changes and ad
 * blocking recompute the snapshot through MoveToSnapshot, which reads gameplayStarted, so the same
 * flags can lead to a different snapshot in menus than in play.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MixerController : MonoBehaviour
{
    public static MixerController instance;

    public AudioMixer audioMixer;
    public AudioMixerSnapshot standardSnapshot, musicOffSnapshot, soundOffSnapshot, allOffSnapshot, allOnGameplayOff,
        soundOnGameplayOff, soundOffGameplayOn, onGameplayEnd;

    public bool gameplayStarted;

    private bool soundStateBeforeAds, musicStateBeforeAds;

    private void Awake()
    {
        // The last object to run Awake wins, and any earlier instance is overwritten without a
        // check.
        instance = this;
    }

    public void GamePlayStarted()
    {
        Debug.Log("Sound Test 1");
        gameplayStarted = true;
        
        // This is a four-way choice on the two flags: both on, both off, music only, or sound
        // only. Each blend takes 0.3 seconds.
        if (SoundManager.musicOn && SoundManager.soundOn)
            standardSnapshot.TransitionTo(0.3f);
        else if (!SoundManager.musicOn && !SoundManager.soundOn)
            allOffSnapshot.TransitionTo(0.3f);
        else if (SoundManager.musicOn)
            soundOffSnapshot.TransitionTo(0.3f);
        else
            musicOffSnapshot.TransitionTo(0.3f);
    }

    public void OnMainScene()
    {
        // These three gameplay tracks are stopped before the snapshot changes, whatever the flags
        // are.
        SoundManager.instance.StopSound(SoundItem.lms_gameplay_01);
        SoundManager.instance.StopSound(SoundItem.lms_gameplay_02);
        SoundManager.instance.StopSound(SoundItem.lms_gameplay_03);
        if (SoundManager.musicOn && SoundManager.soundOn)
        {
            Debug.Log("GamePlayEnded 1");
            allOnGameplayOff.TransitionTo(0.3f);
        }
        else if (!SoundManager.musicOn && !SoundManager.soundOn)
        {
            Debug.Log("GamePlayEnded 2");
            allOffSnapshot.TransitionTo(0.3f);
        }
        else if (SoundManager.musicOn)
        {
            Debug.Log("GamePlayEnded 3");
            soundOffSnapshot.TransitionTo(0.3f);
        }
        else
        {
            Debug.Log("GamePlayEnded 4");
            soundOnGameplayOff.TransitionTo(0.3f);
        }
    }
    

    public void GamePlayEnded()
    {
        Debug.Log("Sound Test 2");
        gameplayStarted = false;
        // This uses a 1 second blend, slower than the 0.3 seconds used elsewhere, and ignores the
        // sound flags.
        onGameplayEnd.TransitionTo(1f);
    }


    public void SoundSettingsChanged()
    {
        MoveToSnapshot();
    }
    
    public void StartSSnapshot()
    {
        MoveToSnapshot();
    }

    void MoveToSnapshot()
    {
        Debug.Log("Sound Test 3" );
        
        
        Debug.Log("<color=cyan>MoveToSnapshot</color>");
        // In the both-on and sound-only cases the result also depends on gameplayStarted. For
        // example, sound-only gives musicOffSnapshot during play and soundOnGameplayOff outside
        // it.
        if (SoundManager.musicOn && SoundManager.soundOn)
        {
            Debug.Log("<color=cyan> Oba zvuka on </color>");
            if (gameplayStarted)
            {
                Debug.Log("<color=cyan> 1 </color>");
                standardSnapshot.TransitionTo(0.3f);
            }
            else
            {
                Debug.Log("<color=cyan> 2 </color>");
                allOnGameplayOff.TransitionTo(0.3f);
            }
        }
        else if (!SoundManager.musicOn && !SoundManager.soundOn)
        {
            Debug.Log("<color=cyan> Oba iskljucena </color>");
            allOffSnapshot.TransitionTo(0.3f);
        }
        else
        {
            Debug.Log("<color=cyan> 3 </color>");
            
            if (SoundManager.musicOn)
            {
                soundOffGameplayOn.TransitionTo(0.3f);
                Debug.Log("<color=cyan> 4 </color>");
                soundOffSnapshot.TransitionTo(0.3f);
            }
            else
            {
                Debug.Log("<color=cyan> 5 </color>");
                if (gameplayStarted)
                {
                    Debug.Log("<color=cyan> 6 </color>");
                    musicOffSnapshot.TransitionTo(0.3f);
                }
                else
                {
                    Debug.Log("<color=cyan> 7 </color>");
                    soundOnGameplayOff.TransitionTo(0.3f);
                }
            }
        }
    }

    public void BlockSoundsForAds()
    {
        // The flags are saved before they are cleared so Unblock can restore them. If Block is
        // called a second time before Unblock, it saves false for both, and Unblock then leaves
        // sound and music off.
        soundStateBeforeAds = SoundManager.soundOn;
        musicStateBeforeAds = SoundManager.musicOn;

        // With both flags cleared, MoveToSnapshot always picks allOffSnapshot, whatever the
        // gameplay state.
        SoundManager.soundOn = false;
        SoundManager.musicOn = false;

        MoveToSnapshot();
    }

    public void UnblockSoundsForAds()
    {
        // Restoring the saved values overwrites any change made to the flags while sounds were
        // blocked.
        SoundManager.soundOn = soundStateBeforeAds;
        SoundManager.musicOn = musicStateBeforeAds;

        MoveToSnapshot();
    }
    
}
