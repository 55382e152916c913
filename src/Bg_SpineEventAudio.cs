/*
 * Plays one-shot sounds when the character's Spine animation fires events. Start subscribes
 * State_Event and adds an AudioSource, and OnDestroy unsubscribes. Each event is looked up in the
 * StartAnimationSound entry named after the current animation. The startSoundEventName event plays
 * that entry's startAudio, and any other event plays the eventSounds clip with the same name.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

/// <summary>
/// This class need to be added to Character for audio of event
/// </summary>
public class Bg_SpineEventAudio : MonoBehaviour
{
    SkeletonAnimation anim;
    AudioSource audioSource;

    [System.Serializable]
    public struct EventSounds
    {
        public string eventName;
        public AudioClip eventAudio;
    }

    [System.Serializable]
    public struct StartAnimationSound
    {
        public string animationName;
        public AudioClip startAudio;
        public EventSounds[] eventSounds;
    }

    public StartAnimationSound[] startAnimationSound;
    public string startSoundEventName;

    void Start()
    {

        // Without a SkeletonAnimation, no handler is subscribed and no event plays a sound.
        if (GetComponent<SkeletonAnimation>())
        {
            anim = GetComponent<SkeletonAnimation>();
        }

        if (anim)
        {
            anim.state.Event += State_Event;
        }

        // A new AudioSource is added each time Start runs, so the component supplies its own
        // source.
        audioSource = gameObject.AddComponent<AudioSource>();

    }

    private void OnDestroy()
    {
        if (anim && anim.state != null)
        {
            anim.state.Event -= State_Event;
        }
    }

    void State_Event(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == startSoundEventName)
        {
            audioSource.PlayOneShot(StartSound());
            return;
        }

        audioSource.PlayOneShot(PlayEventSound(e.Data.Name));
    }

    public AudioClip StartSound()
    {
        string currentAnim = anim.AnimationName;

        // The first entry with a matching name wins, and null is returned when none matches, as
        // when the current animation is "run" and no entry is named "run".
        for (int i = 0; i < startAnimationSound.Length; i++)
        {
            if (currentAnim == startAnimationSound[i].animationName)
            {
                return startAnimationSound[i].startAudio;
            }
        }

        return null;
    }

    public AudioClip PlayEventSound(string eventName)
    {
        string currentAnim = anim.AnimationName;

        for (int i = 0; i < startAnimationSound.Length; i++)
        {
            if (currentAnim == startAnimationSound[i].animationName)
            {
                // Only the current animation's entry is searched, so one event name can map to a
                // different clip in each animation.
                for (int j = 0; j < startAnimationSound[i].eventSounds.Length; j++)
                {
                    if (startAnimationSound[i].eventSounds[j].eventName == eventName)
                    {
                        return startAnimationSound[i].eventSounds[j].eventAudio;
                    }
                }
            }
        }

        return null;
    }

}
