/*
 * Lets the player preview one of three in-game music tracks and save a chosen track to the desktop
 * as a 16-bit PCM WAV file. A button sets selectedIndex through SetIndexSound, and PlayMusic then
 * fades that track in. Opening the dialog stops all sounds and records whether music was on;
 * closing it stops sounds again and restarts menu music only in that case. Saving reserves a
 * 44-byte header, appends the converted samples, then seeks back to fill in the header.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
public class SoundtracksDialog : MonoBehaviour
{
    private bool sound;
    private bool music;
    public static SoundtracksDialog instance;
    [ReadOnly]
    public int selectedIndex;
    public AudioClip track1;
    public AudioClip track2;
    public AudioClip track3;
    private void Awake()
    {
        instance = this;
    }
    private void OnEnable()
    {
        UIManager.instance.activeSoundTrackDialog = true;
        SoundManager.instance.StopAllSounds();
        // Read when the dialog opens, so OnDisable restores menu music only if the player had
        // music on.
        music = SoundManager.instance.musicIsOn;
    }
    private void OnDisable()
    {
        UIManager.instance.activeSoundTrackDialog = false;
        SoundManager.instance.StopAllSounds();
        if (music)
        {
            SoundManager.instance.PlaySound(SoundItem.lms_main_menu);
        }
    }
    public void PlayMusic()
    {
        SoundManager.instance.StopAllSounds();
        if (selectedIndex == 1)
        {
            SoundManager.instance.FadeInSound(SoundItem.lms_gameplay_01, 0.2f, 1f);
        }
        if (selectedIndex == 2)
        {
            SoundManager.instance.FadeInSound(SoundItem.lms_gameplay_02, 0.2f, 1f);
        }
        if (selectedIndex == 3)
        {
            SoundManager.instance.FadeInSound(SoundItem.lms_gameplay_03, 0.2f, 1f);
        }
    }
    public void ReturnSoundAndMusic()
    {
        SoundManager.instance.StopAllSounds();
    }
    public void SetIndexSound(int index)
    {
        selectedIndex = index;
    }
    /// <summary>
    /// The names "track1", "track2" and "track3" each pick both a clip and its desktop file name.
    /// </summary>
    public void SaveToDisk(string name)
    {
        UIManager.instance.showDialog.Invoke(DialogIDs.FileDownloadedDialog);
        string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop).Replace("\\", "/");
        AudioClip track = null;
        if (name.Equals("track1"))
        {
            path = Path.Combine(path, "Under The Bed.wav");
            track = this.track1;
        }
        if (name.Equals("track2"))
        {
            path = Path.Combine(path, "TheBoogeyman.wav");
            track = this.track2;
        }
        if (name.Equals("track3"))
        {
            path = Path.Combine(path, "Snooze.wav");
            track = this.track3;
        }
        // The data goes in before the header because WriteHeader computes the RIFF size from the
        // stream length.
        using (var fileStream = CreateEmpty(path))
        {
            ConvertAndWrite(fileStream, track);
            WriteHeader(fileStream, track);
        }
    }
    /// <summary>
    /// This is twelve bytes for the RIFF chunk, twenty-four for the fmt chunk and eight for the
    /// data label and size.
    /// </summary>
    const int HEADER_SIZE = 44;
    private static FileStream CreateEmpty(string filepath)
    {
        // FileMode.Create overwrites any existing file of the same name.
        FileStream fileStream = new FileStream(filepath, FileMode.Create);
        byte emptyByte = new byte();
        for (int i = 0; i < HEADER_SIZE; i++)
        {
            fileStream.WriteByte(emptyByte);
        }
        return fileStream;
    }
    private void ConvertAndWrite(FileStream fileStream, AudioClip clip)
    {
        // Samples are interleaved by channel, so a stereo clip of 1000 frames gives 2000 floats.
        var samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        Int16[] intData = new Int16[samples.Length];
        Byte[] bytesData = new Byte[samples.Length * 2];
        int rescaleFactor = 32767;
        for (int i = 0; i < samples.Length; i++)
        {
            // This scales the -1 to 1 float range to 16 bits; for example, 0.5 becomes 16383.5,
            // which truncates to 16383 and is stored as two bytes at offset i*2.
            intData[i] = (short)(samples[i] * rescaleFactor);
            Byte[] byteArr = new Byte[2];
            byteArr = BitConverter.GetBytes(intData[i]);
            byteArr.CopyTo(bytesData, i * 2);
        }
        fileStream.Write(bytesData, 0, bytesData.Length);
    }
    private void WriteHeader(FileStream fileStream, AudioClip clip)
    {
        var hz = clip.frequency;
        var channels = clip.channels;
        var samples = clip.samples;
        fileStream.Seek(0, SeekOrigin.Begin);
        Byte[] riff = System.Text.Encoding.UTF8.GetBytes("RIFF");
        fileStream.Write(riff, 0, 4);
        // The RIFF size counts everything after the first eight bytes of the file.
        Byte[] chunkSize = BitConverter.GetBytes(fileStream.Length - 8);
        fileStream.Write(chunkSize, 0, 4);
        Byte[] wave = System.Text.Encoding.UTF8.GetBytes("WAVE");
        fileStream.Write(wave, 0, 4);
        Byte[] fmt = System.Text.Encoding.UTF8.GetBytes("fmt ");
        fileStream.Write(fmt, 0, 4);
        Byte[] subChunk1 = BitConverter.GetBytes(16);
        fileStream.Write(subChunk1, 0, 4);
        UInt16 one = 1;
        Byte[] audioFormat = BitConverter.GetBytes(one);
        fileStream.Write(audioFormat, 0, 2);
        Byte[] numChannels = BitConverter.GetBytes(channels);
        fileStream.Write(numChannels, 0, 2);
        Byte[] sampleRate = BitConverter.GetBytes(hz);
        fileStream.Write(sampleRate, 0, 4);
        // This is bytes per second; for 44100 Hz stereo it is 44100*2*2 = 176400.
        Byte[] byteRate = BitConverter.GetBytes(hz * channels * 2);
        fileStream.Write(byteRate, 0, 4);
        UInt16 blockAlign = (ushort)(channels * 2);
        fileStream.Write(BitConverter.GetBytes(blockAlign), 0, 2);
        UInt16 bps = 16;
        Byte[] bitsPerSample = BitConverter.GetBytes(bps);
        fileStream.Write(bitsPerSample, 0, 2);
        Byte[] datastring = System.Text.Encoding.UTF8.GetBytes("data");
        fileStream.Write(datastring, 0, 4);
        Byte[] subChunk2 = BitConverter.GetBytes(samples * channels * 2);
        fileStream.Write(subChunk2, 0, 4);
        fileStream.Close();
    }
}
