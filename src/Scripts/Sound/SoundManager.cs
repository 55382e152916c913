/*
 * Keeps one persistent sound manager that loads audio clips from Addressables by label, gives each
 * clip its own child AudioSource, and pools them in a dictionary keyed by the enum value parsed
 * from the clip name. Awake keeps the first instance, restores the on/off flags from PlayerPrefs
 * and loads the UI sounds; level and world changes release the old level or music entries before
 * loading the new set. Play, stop, fade and volume calls look up the pool by id and do nothing
 * when the pool or id is missing. Fades run as coroutines stepped by frame time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    /// <summary>
    /// Static flags hold the persisted on/off state; Awake can set them to false, while the
    /// inspector-visible soundIsOn and musicIsOn below change only in SetSound and SetMusic.
    /// </summary>
    public static bool soundOn = true;
    public static bool musicOn = true;

    /// <summary>
    /// Holds one entry per id; a later clip whose name maps to an id already present is not added,
    /// and its AudioSource object stays as an unpooled child.
    /// </summary>
    public Dictionary<SoundItem, AudioSourceWithProperty> mySoundPool;

    public AudioMixer defaultAudioMixer;

    private bool destroyThis = false;
    [ReadOnly]
    public bool soundIsOn = true;
    [ReadOnly]
    public bool musicIsOn = true;

    [SerializeField] private SoundItem mainMenuMusicId;

    /// <summary>
    /// Unity runs this constructor when it creates the component, so the first instance claims the
    /// static slot here and later ones are only flagged for destruction in Awake.
    /// </summary>
    public SoundManager()
    {
        if (instance == null)
        {
            instance = this;
            destroyThis = false;
        }
        else
        {
            destroyThis = true;
        }
    }

    private void Awake()
    {
        if (destroyThis)
            Destroy(gameObject);
        else
        {
            // Keeps the manager and its child AudioSources alive across scene loads.
            DontDestroyOnLoad(gameObject);

            // Only the presence of these keys matters: on a first run both keys are written, which
            // means on; later, a missing key means the player turned that setting off.
            if (!PlayerPrefs.HasKey("SetUpSoundFirstTime"))
            {
                PlayerPrefs.SetString("SetUpSoundFirstTime", "sss");
                PlayerPrefs.SetString("MusicOn", "sss");
                PlayerPrefs.SetString("SoundOn", "sss");
            }
            else
            {
                if (!PlayerPrefs.HasKey("MusicOn"))
                    musicOn = false;
                if (!PlayerPrefs.HasKey("SoundOn"))
                    soundOn = false;
            }

            mySoundPool = new Dictionary<SoundItem, AudioSourceWithProperty>();

            List<string> labels = new List<string>();
            labels.Add("UISounds");
            // Loads assets carrying the "UISounds" label; their entries are typed UISounds, so the
            // level and music reloads never release them.
            LoadSounds(labels);
        }
    }

    public void LoadSoundsForLevel(string levelName)
    {
        // Iterates a copy because removing entries from the dictionary while enumerating it
        // directly would throw.
        foreach (var addressableSoundPair in mySoundPool.ToList())
        {
            if (addressableSoundPair.Value.SoundType == SoundType.LevelSounds)
            {
                Addressables.Release(addressableSoundPair.Value.AudioSource.clip);
                Destroy(addressableSoundPair.Value.AudioSource.gameObject);
                mySoundPool.Remove(addressableSoundPair.Key);
            }
        }

        List<string> labels = new List<string>();
        // With intersection mode only assets carrying both labels load, e.g.
        // LoadSoundsForLevel("Level1") loads clips labelled both "Level1" and "FXSounds", and they
        // are typed LevelSounds.
        labels.Add(levelName);
        labels.Add("FXSounds");
        LoadSounds(labels);
    }
    /// <summary>
    /// Same release-then-load pattern as LoadSoundsForLevel, but for Music entries and assets
    /// labelled with both the world name and "Music".
    /// </summary>
    public void LoadMusicForWorld(SingleLevel.Worlds singleLevelLevelWorld)
    {
        foreach (var addressableSoundPair in mySoundPool.ToList())
        {
            if (addressableSoundPair.Value.SoundType == SoundType.Music)
            {
                Addressables.Release(addressableSoundPair.Value.AudioSource.clip);
                Destroy(addressableSoundPair.Value.AudioSource.gameObject);
                mySoundPool.Remove(addressableSoundPair.Key);
            }
        }

        List<string> labels = new List<string>();
        labels.Add(singleLevelLevelWorld.ToString());
        labels.Add("Music");
        LoadSounds(labels);
    }

    IEnumerator LoadSoundsCor(List<string> labels)
    {
        SoundType type = SoundType.LevelSounds;

        // "Music" wins over "UISounds"; any other label set yields LevelSounds, which decides both
        // the mixer group and which reload later releases the entry.
        if (labels.Contains("Music"))
            type = SoundType.Music;
        else
        if (labels.Contains("UISounds"))
            type = SoundType.UISounds;


        AsyncOperationHandle<IList<IResourceLocation>> locations =
            Addressables.LoadResourceLocationsAsync(labels.ToArray(), Addressables.MergeMode.Intersection);
        yield return locations;
        if (locations.Status != AsyncOperationStatus.Succeeded)
        {
            Debug.Log ("loadingSounds.. locations failed " + locations.Result + "    " + locations.OperationException);
        }

        Debug.Log("loadingSounds..Count " + locations.Result.Count);

        for (int i = 0; i < locations.Result.Count; i++)
        {
            Debug.Log("loadingSounds clip -----------------");
            var location = locations.Result[i];
            Debug.Log("loadingSounds clip at path: " + i + "   " + location);
            AsyncOperationHandle<AudioClip> handle = Addressables.LoadAssetAsync<AudioClip>(location);
            yield return handle;
            if (handle.Status != AsyncOperationStatus.Succeeded)
            {
                Debug.LogError("failed to load clip at path: " + location);
            }
            else
            {
                GameObject go = new GameObject();
                go.AddComponent<AudioSource>();
                go.GetComponent<AudioSource>().clip = handle.Result;

                go.GetComponent<AudioSource>().playOnAwake = false;

                go.GetComponent<AudioSource>().outputAudioMixerGroup = defaultAudioMixer.FindMatchingGroups(type.ToString())[0];

                go.name = handle.Result.name;
                go.transform.parent = transform;

                SoundItem id = new SoundItem();
                Enum.TryParse(handle.Result.name, out id);

                AudioSourceWithProperty newSoundWithPropertySource = new AudioSourceWithProperty(go.GetComponent<AudioSource>(), type, 1);

                if (!mySoundPool.ContainsKey(id))
                {
                    mySoundPool.Add(id, newSoundWithPropertySource);
                }
            }
        }
    }
    

    /// <summary>
    /// Awaits the location lookup, then loads each clip in turn; entries become available one by
    /// one as each load finishes.
    /// </summary>
    async Task LoadSounds(List<string> labels)
    {
        var locations = await Addressables.LoadResourceLocationsAsync(labels.ToArray(), Addressables.MergeMode.Intersection).Task;

        SoundType type = SoundType.LevelSounds;
        
        if (labels.Contains("Music"))
            type = SoundType.Music;
        else
            if (labels.Contains("UISounds"))
            type = SoundType.UISounds;


        foreach (var loc in locations)
        {
            AudioClip clip = await Addressables.LoadAssetAsync<AudioClip>(loc).Task;

            if (clip != null)
            {
                GameObject go = new GameObject();
                go.AddComponent<AudioSource>();
                go.GetComponent<AudioSource>().clip = clip;

                go.GetComponent<AudioSource>().playOnAwake = false;

                // The mixer must contain a group matching the type name ("Music", "LevelSounds" or
                // "UISounds"), since the first match is indexed directly.
                go.GetComponent<AudioSource>().outputAudioMixerGroup = defaultAudioMixer.FindMatchingGroups(type.ToString())[0];

                go.name = clip.name;
                go.transform.parent = transform;

                SoundItem id = new SoundItem();
                // If the clip name is not a SoundItem name, id keeps SoundItem's default value, so
                // only the first such clip gets into the pool.
                Enum.TryParse(clip.name, out id);

                AudioSourceWithProperty newSoundWithPropertySource = new AudioSourceWithProperty(go.GetComponent<AudioSource>(), type, 1);

                if (!mySoundPool.ContainsKey(id))
                {
                    mySoundPool.Add(id, newSoundWithPropertySource);
                }
            }
        }
    }

    AudioSource GetSoundFromID(SoundItem soundId)
    {
        if (mySoundPool.ContainsKey(soundId))
        {
            return mySoundPool[soundId].AudioSource;
        }

        return null;
    }

    /// <summary>
    /// Turning music off deletes the key rather than storing a value, which is how Awake reads it
    /// back as off on the next launch.
    /// </summary>
    public void SetMusic(bool isOn)
    {
        musicOn = isOn;
        musicIsOn = isOn;
        if (isOn)
        {
            PlayerPrefs.SetString("MusicOn", "sss");
        }
        else
        {
            PlayerPrefs.DeleteKey("MusicOn");
        }

        // Called after both flags and PlayerPrefs are updated, so the mixer controller sees the
        // new state.
        MixerController.instance.SoundSettingsChanged();
    }

    public void SetSound(bool isOn)
    {
        soundOn = isOn;
        soundIsOn = isOn;
        if (isOn)
        {
            PlayerPrefs.SetString("SoundOn", "sss");
        }
        else
        {
            PlayerPrefs.DeleteKey("SoundOn");
        }
        MixerController.instance.SoundSettingsChanged();
    }


    public void StopAllSounds()
    {

        // Walks every SoundItem value; ids not in the pool are skipped by StopSound.
        foreach (SoundItem soundType in Enum.GetValues(typeof(SoundItem)).Cast<SoundItem>())
        {
            StopSound(soundType);
        }

    }
    
    IEnumerator StopSoundAfter(SoundItem soundId, float delay)
    {
        yield return new WaitForSeconds(delay);
        StopSound(soundId);
    }
    

    public void StopSound(SoundItem soundId)
    {
        if (mySoundPool == null)
            return;

        if (mySoundPool.ContainsKey(soundId))
        {
            mySoundPool[soundId].AudioSource.Stop();
        }
    }

    public void FadeInSound(SoundItem soundId, float fadeLength, float volume = 1)
    {
        Debug.Log("sound test fadein " + soundId);
        if (mySoundPool == null)
            return;

        if (mySoundPool.ContainsKey(soundId))
        {
            AudioSource newSource = mySoundPool[soundId].AudioSource;
            // The coroutine sets volume to 0 before Play runs on the next line, so playback starts
            // silent.
            StartCoroutine(FadeInInTime(newSource, fadeLength, volume));
            newSource.Play();
        }
    }
    
    public void FadeInSound(SoundItem soundId, float fadeLength, bool loop, float volume = 1)
    {
        Debug.Log("sound test fadein " + soundId);
        if (mySoundPool == null)
            return;

        if (mySoundPool.ContainsKey(soundId))
        {
            AudioSource newSource = mySoundPool[soundId].AudioSource;
            newSource.loop = loop;
            StartCoroutine(FadeInInTime(newSource, fadeLength, volume));
            newSource.Play();
        }
    }

    /// <summary>
    /// Raises volume linearly each frame, e.g. fadeLength 2 and volume 0.8 gives 0.4 at one second;
    /// a fadeLength of 0 or less skips the loop and sets the target volume at once.
    /// </summary>
    IEnumerator FadeInInTime(AudioSource soundSource, float fadeLength, float volume)
    {
        soundSource.volume = 0;
        float currentTime = 0;

        while (currentTime < fadeLength)
        {
            if (soundSource != null)
            {
                soundSource.volume = volume * (currentTime / fadeLength);
            }
            currentTime += Time.deltaTime;
            yield return null;
        }
        if (soundSource != null)
        {
            soundSource.volume = volume;
        }
    }

    public void FadeOutSound(SoundItem soundId, float fadeLength)
    {
        if (mySoundPool == null)
            return;

        if (mySoundPool.ContainsKey(soundId))
        {
            AudioSource newSource = mySoundPool[soundId].AudioSource;
            StartCoroutine(FadeOutInTime(newSource, fadeLength));
        }
    }

    /// <summary>
    /// Lowers volume linearly from its current level, e.g. start 0.6 over 2 seconds gives 0.45 at
    /// 0.5 seconds, then stops the source.
    /// </summary>
    IEnumerator FadeOutInTime(AudioSource soundSource, float fadeLength)
    {
        float startVolume = soundSource.volume;
        float currentTime = 0;

        while (currentTime < fadeLength)
        {
            var T = (1 - (currentTime / fadeLength));
            soundSource.volume = startVolume * T;
            currentTime += Time.deltaTime;
            yield return null;
        }

        soundSource.Stop();
        // Restores the pre-fade volume after stopping, so the next plain Play starts at the old
        // level.
        soundSource.volume = startVolume;
    }
    
    
    public void FadeOutSoundAfter(SoundItem soundId, float fadeLength, float delay)
    {
        if (mySoundPool == null)
            return;

        if (mySoundPool.ContainsKey(soundId))
        {
            AudioSource newSource = mySoundPool[soundId].AudioSource;
            StartCoroutine(FadeOutInTimeAfter(newSource, fadeLength, delay));
        }
    }

    /// <summary>
    /// Waits before reading startVolume, so the fade begins from whatever volume the sound has when
    /// the delay ends.
    /// </summary>
    IEnumerator FadeOutInTimeAfter(AudioSource soundSource, float fadeLength, float delay)
    {
        yield return new WaitForSeconds(delay);
        float startVolume = soundSource.volume;
        soundSource.volume = 1;
        float currentTime = 0;

        while (currentTime < fadeLength)
        {
            var T = (1 - (currentTime / fadeLength));
            soundSource.volume = startVolume * T;
            currentTime += Time.deltaTime;
            yield return null;
        }

        soundSource.Stop();
        soundSource.volume = startVolume;
    }
    
    public void PlaySound(SoundItem soundId)
    {
        Debug.Log("sound test " + soundId);
        if (mySoundPool == null)
            return;

        if (mySoundPool.ContainsKey(soundId))
        {
            mySoundPool[soundId].AudioSource.Play();
        }
    }

    public void ChangeVolume (SoundItem soundId, float volume)
    {
        if (mySoundPool == null)
            return;

        if (mySoundPool.ContainsKey(soundId))
        {
            mySoundPool[soundId].AudioSource.volume = volume;
        }
    }

    public void PlayReactionSound(ReactionObject.ReactionEvent reactionEvent)
    {
        // Stopping everything first keeps the reaction sound from being stopped, since it is
        // started only afterwards.
        if (reactionEvent.stopOtherSounds)
            StopAllSounds();
        if (reactionEvent.fadeInSound)
        {
            FadeInSound(reactionEvent.soundItem, reactionEvent.fadeInSoundLength, reactionEvent.loopSound, reactionEvent.soundVolume);
        }
        else 
            PlaySound(reactionEvent.soundItem, reactionEvent.loopSound, reactionEvent.soundVolume);
        // Either a delayed fade-out or a timed stop is scheduled, never both; a disableSoundAfter
        // of 0 or less leaves the sound playing.
        if (reactionEvent.fadeOutSound)
            FadeOutSoundAfter(reactionEvent.soundItem, reactionEvent.fadeOutSoundLength, reactionEvent.fadeOutSoundAfter);
        else
        {
            if (reactionEvent.disableSoundAfter > 0)
                StartCoroutine(StopSoundAfter(reactionEvent.soundItem, reactionEvent.disableSoundAfter));
        }
    }
    
    public void StopReactionSound(ReactionObject.ReactionEvent reactionEvent)
    {
        if (reactionEvent.fadeOutSound)
            FadeOutSound(reactionEvent.soundItem, reactionEvent.fadeOutSoundLength);
        else
            StopSound(reactionEvent.soundItem);
    }
    

    /// <summary>
    /// Overwrites loop and volume on the shared pooled source, so these settings persist for later
    /// plays of the same id.
    /// </summary>
    public void PlaySound(SoundItem soundId, bool isLoop, float volume = 1)
    {
        Debug.Log("sound test 2 " + soundId);
        if (mySoundPool == null)
            return;

        if (mySoundPool.ContainsKey(soundId))
        {
            AudioSource soundSource = mySoundPool[soundId].AudioSource;

            soundSource.loop = isLoop;
            soundSource.volume = volume;

            soundSource.Play();
        }
    }

    /// <summary>
    /// Returns 0 both when the pool is not built and when the id is not loaded, so callers cannot
    /// tell these apart from a silent clip.
    /// </summary>
    public float GetSoundLength(SoundItem soundId)
    {
        if (mySoundPool == null)
            return 0;

        if (mySoundPool.ContainsKey(soundId))
        {
            return mySoundPool[soundId].AudioSource.clip.length;
        }

        return 0;
    }

    public void PlaySnoring()
    {
        StartCoroutine(Snoring());
    }

    IEnumerator Snoring()
    {
        // Plays the snoring clip once, 1.3 seconds after PlaySnoring is called.
        yield return new WaitForSeconds(1.3f);
        PlaySound(SoundItem.pc_asleep_snoring, false);
    }

    /// <summary>
    /// Pairs a pooled AudioSource with the SoundType that decides which reload releases it, plus a
    /// stored volume level.
    /// </summary>
    public class AudioSourceWithProperty
    {
        private AudioSource audioSource;

        private float volumeLevel;

        private SoundType type;

        public AudioSourceWithProperty(AudioSource audioSource, SoundType type = SoundType.LevelSounds, float volumeLevel = 1)
        {
            this.audioSource = audioSource;
            this.volumeLevel = volumeLevel;
            this.type = type;
        }

        public SoundType SoundType
        {
            get => type;
            set => type = value;
        }

        public AudioSource AudioSource
        {
            get => audioSource;
            set => audioSource = value;
        }

        public float VolumeLevel
        {
            get => volumeLevel;
            set => volumeLevel = value;
        }
    }


    public enum SoundType
    {
        Music,
        LevelSounds,
        UISounds
    }
}
