/*
 * Maps string ids to sound settings so that callers, such as animation events, can play, stop or
 * fade sounds through SoundManager. Each public method looks through animSounds for the first
 * entry whose id matches. It then starts a coroutine that waits for that entry's delay and passes
 * the entry's settings on to SoundManager. An id with no match only logs an error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimationSounds : MonoBehaviour
{
    public List<AnimSound> animSounds;

    /// <summary>
    /// This is a linear search, so if two entries share an id, only the first one is ever used.
    /// </summary>
    public void PlaySound(string soundId)
    {
        for (int i = 0; i < animSounds.Count; i++)
        {
            if (soundId == animSounds[i].animSoundID)
            {
                StartCoroutine(InvokeSoundWithDelay(animSounds[i].delay, animSounds[i].soundItem, animSounds[i].loopSound, animSounds[i].soundVolume));
                return;
            }
        }
        Debug.LogError("anim sound not found");
    }
    
    public void StopSound(string soundId)
    {
        for (int i = 0; i < animSounds.Count; i++)
        {
            if (soundId == animSounds[i].animSoundID)
            {
                // A stop waits for the same per-entry delay as a play, so it is not immediate.
                StartCoroutine(InvokeStopWithDelay(animSounds[i].delay, animSounds[i].soundItem));
                return;
            }
        }
        Debug.LogError("anim sound not found");
    }
    public void FadeInSound(string soundId)
    {
        for (int i = 0; i < animSounds.Count; i++)
        {
            if (soundId == animSounds[i].animSoundID)
            {
                StartCoroutine(InvokeFadeInWithDelay(animSounds[i].delay, animSounds[i].soundItem,animSounds[i].fadeLength, animSounds[i].loopSound, animSounds[i].soundVolume));
                return;
            }
        }
        Debug.LogError("anim sound not found");
    }
    public void FadeOutSound(string soundId)
    {
        for (int i = 0; i < animSounds.Count; i++)
        {
            if (soundId == animSounds[i].animSoundID)
            {
                StartCoroutine(InvokeFadeOutWithDelay(animSounds[i].delay, animSounds[i].soundItem,animSounds[i].fadeLength));
                return;
            }
        }
        Debug.LogError("anim sound not found");
    }

    /// <summary>
    /// The coroutine runs on this component, so if its GameObject is deactivated or destroyed
    /// during the wait, the sound call is never made.
    /// </summary>
    IEnumerator InvokeSoundWithDelay(float delay, SoundItem item, bool loop, float volume)
    {
        yield return new WaitForSeconds(delay);
        SoundManager.instance.PlaySound(item, loop, volume);
    }

    IEnumerator InvokeStopWithDelay(float delay, SoundItem item)
    {
        yield return new WaitForSeconds(delay);
        SoundManager.instance.StopSound(item);
    }
    IEnumerator InvokeFadeInWithDelay(float delay, SoundItem item, float fadeTime, bool loop, float volume)
    {
        yield return new WaitForSeconds(delay);
        SoundManager.instance.FadeInSound(item, fadeTime, loop, volume);
    }
    IEnumerator InvokeFadeOutWithDelay(float delay, SoundItem item, float fadeTime)
    {
        yield return new WaitForSeconds(delay);
        SoundManager.instance.FadeOutSound(item, fadeTime);
    }

    [System.Serializable]
    public class AnimSound
    {
        public string animSoundID;
        public SoundItem soundItem;
        /// <summary>
        /// The number of seconds to wait after a call before SoundManager is reached, used by all
        /// four actions.
        /// </summary>
        public float delay;
        /// <summary>
        /// Only the two fade methods read this; play and stop ignore it.
        /// </summary>
        public float fadeLength;
        public bool loopSound;
        /// <summary>
        /// New entries start at 1, and the value is passed unchanged to SoundManager on play and
        /// fade in.
        /// </summary>
        public float soundVolume = 1;

        public bool folded = true;
    }
}
