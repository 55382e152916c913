// Stand-in for AudioSource, AudioClip and UnityEngine.Audio (mixer, groups, snapshots): sources keep time over frames and stop at the clip's end; no sound is output.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool GetData(float[] buffer, int offsetSamples)
        {
            int start = offsetSamples * channels;
            if (start < data.Length) Array.Copy(data, start, buffer, 0, Math.Min(buffer.Length, data.Length - start));
            return true;
        }

        public bool SetData(float[] buffer, int offsetSamples)
        {
            int start = offsetSamples * channels;
            if (start < data.Length) Array.Copy(buffer, 0, data, start, Math.Min(buffer.Length, data.Length - start));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        bool playing;
        float oneShotLeft; // a one-shot sounds beside the clip and counts as playing until it ends
        public bool isPlaying { get => playing || oneShotLeft > 0f; private set => playing = value; }
        public float time { get; set; }

        public void Play() { time = 0f; isPlaying = clip != null; }
        public void Stop() { isPlaying = false; time = 0f; }
        public void PlayOneShot(AudioClip clip) { if (clip != null) oneShotLeft = Mathf.Max(oneShotLeft, clip.length); }
        public void PlayOneShot(AudioClip clip, float volumeScale) => PlayOneShot(clip);

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();

        void Update()
        {
            oneShotLeft -= Time.unscaledDeltaTime;
            if (!playing) return;
            if (clip == null) { Stop(); return; }
            time += Time.unscaledDeltaTime;
            if (time < clip.length) return;
            if (loop && clip.length > 0f) time %= clip.length;
            else Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public AudioMixer()
        {
            // These four groups are fixed in this stub, whereas Unity takes the groups from the
            // mixer asset.
            foreach (var g in new[] { "Master", "Music", "LevelSounds", "UISounds" })
                groups.Add(new AudioMixerGroup { name = g, audioMixer = this });
        }

        static string PathOf(AudioMixerGroup g) => g.name == "Master" ? "Master" : "Master/" + g.name;
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
            => groups.Where(g => PathOf(g).Contains(subPath ?? "", StringComparison.OrdinalIgnoreCase)).ToArray();

        // The stand-in mixer holds any snapshot asked for by name (the asset's list is not available).
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            var s = snapshots.FirstOrDefault(x => x.name == name);
            // Unity gives null for a name the mixer lacks.
            if (s == null) snapshots.Add(s = new AudioMixerSnapshot { name = name, audioMixer = this });
            return s;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        /// <summary>
        /// The switch happens at once and timeToReach is ignored, whereas Unity blends to the
        /// snapshot over that time.
        /// </summary>
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.currentSnapshot = this; }
    }
}
