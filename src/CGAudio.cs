/*
 * Plays music and sounds loaded through CGResource, caching each AudioClip by numeric id and
 * spawning one GameObject with a CGAudio and an AudioSource for each playback, under a shared root
 * or a given parent. Music loops and crossfades: the new track fades in while the tracks in
 * musicTable fade out and destroy themselves; sounds are grouped per id in soundTable and
 * destroyed after their clip length. Id UInt16.MaxValue marks voice clips, which PlayClip rebuilds
 * from the Speex-encoded, gzip-wrapped bytes made by Compress, and which follow the voice switch
 * instead of the sound switch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CGAudio : MonoBehaviour
{
    /// <summary>
    /// Sample rate in Hz given to AudioClip.Create for decoded voice; Compress never reads the
    /// source clip's rate.
    /// </summary>
    public const int RecordFrequency = 8000;

    /// <summary>
    /// Loaded clips by id, filled on the first successful load so that later plays of the same id
    /// skip CGResource.
    /// </summary>
    private static Dictionary<ushort, AudioClip> audioCache = new Dictionary<ushort, AudioClip>();

    /// <summary>
    /// AudioLoadCallback clears this set and then adds only the new track, so after each music
    /// start it holds that single instance.
    /// </summary>
    private static HashSet<CGAudio> musicTable = new HashSet<CGAudio>();
    private static Dictionary<ushort, HashSet<CGAudio>> soundTable = new Dictionary<ushort, HashSet<CGAudio>>();
    private static bool enableMusic = true;
    private static bool enableSound = true;
    private static bool enableVoice = true;

    public ushort audioId = 0;
    public AudioSource audioSource = null;
    private static GameObject m_AudioRoot;

    private static NSpeex.SpeexEncoder encoder = new NSpeex.SpeexEncoder(NSpeex.BandMode.Narrow);
    private static NSpeex.SpeexDecoder decoder = new NSpeex.SpeexDecoder(NSpeex.BandMode.Narrow, true);
    /// <summary>
    /// Sample count handed to the encoder by the last Compress call: the input length rounded down
    /// to whole encoder frames.
    /// </summary>
    private static int encodedSamples = 0;

    public void FadeIn()
    {
        Coroutines.Start(this.DoFadeIn());
    }

    /// <summary>
    /// Raises volume by the elapsed seconds each frame, starting from its current value, until it
    /// reaches 0.8, so a fade from 0 takes about 0.8 s and the last step can go slightly past 0.8;
    /// it stops early if the AudioSource is gone.
    /// </summary>
    private IEnumerator DoFadeIn()
    {
        float time = this.audioSource.volume;
        while (this.audioSource != null && time < 0.8f)
        {
            time += Time.deltaTime;
            this.audioSource.volume = time;
            yield return null;
        }
    }

    public void FadeOut()
    {
        Coroutines.Start(this.DoFadeOut());
    }

    /// <summary>
    /// Lowers volume by the elapsed seconds each frame, about one second from volume 1, then
    /// destroys the object, which runs OnDestroy and removes it from the tables.
    /// </summary>
    private IEnumerator DoFadeOut()
    {
        float time = this.audioSource.volume;
        while (this.audioSource != null && time > 0f)
        {
            time -= Time.deltaTime;
            this.audioSource.volume = time;
            yield return null;
        }

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Keeps the static tables from holding destroyed instances; the loops elsewhere also skip null
    /// entries.
    /// </summary>
    void OnDestroy()
    {
        if (CGAudio.musicTable.Contains(this)) CGAudio.musicTable.Remove(this);
        if (CGAudio.soundTable.ContainsKey(this.audioId) && CGAudio.soundTable[this.audioId].Contains(this))
        {
            CGAudio.soundTable[this.audioId].Remove(this);
        }
    }

    public static GameObject audioRoot
    {
        get
        {
            // Created on first use and again after the root is destroyed, since Unity's null
            // comparison is true for destroyed objects.
            if (m_AudioRoot == null) m_AudioRoot = new GameObject(typeof(CGAudio).ToString());
            return m_AudioRoot;
        }
    }

    public static void PlayMusic(ushort audioId)
    {
        // Returns when this track is already the current music, so repeated calls neither restart
        // nor crossfade it.
        foreach (CGAudio audio in CGAudio.musicTable)
        {
            if (audio != null && audio.audioId == audioId) return;
        }

        CGAudio.PlayAudio(audioId, 0f, true, null);
    }

    public static void PlaySound(ushort audioId)
    {
        CGAudio.PlayAudio(audioId, 0f, false, null);
    }

    public static void PlaySound(ushort audioId, Transform parent)
    {
        CGAudio.PlayAudio(audioId, 0f, false, parent);
    }

    public static void SwitchMusic(bool enable)
    {
        CGAudio.enableMusic = enable;
        foreach (CGAudio audio in CGAudio.musicTable)
        {
            if (audio != null)
                audio.audioSource.mute = !enable;
        }
    }

    public static void SwitchSound(bool enable)
    {
        CGAudio.enableSound = enable;
        foreach (HashSet<CGAudio> audios in CGAudio.soundTable.Values)
        {
            foreach (CGAudio audio in audios)
            {
                // Voice instances carry id UInt16.MaxValue and are left to SwitchVoice.
                if (audio != null && audio.audioId != UInt16.MaxValue)
                    audio.audioSource.mute = !enable;
            }
        }
    }

    public static void SwitchVoice(bool enable)
    {
        CGAudio.enableVoice = enable;
        foreach (HashSet<CGAudio> audios in CGAudio.soundTable.Values)
        {
            foreach (CGAudio audio in audios)
            {
                if (audio != null && audio.audioId == UInt16.MaxValue)
                    audio.audioSource.mute = !enable;
            }
        }
    }

    /// <summary>
    /// Normalizes the clip to a peak of 1 before quantizing, so quiet recordings use the full
    /// 16-bit range; a silent clip keeps scale 1. The returned encodedCount must be passed back to
    /// PlayClip as numEncoded.
    /// </summary>
    public static byte[] Compress(AudioClip clip, out int encodedCount)
    {
        encodedCount = 0;

        float[] data = new float[clip.samples];
        if (!clip.GetData(data, 0)) return null;

        float maxSample = 0f;
        for (int i = 0; i < data.Length; i++)
        {
            if (maxSample < Mathf.Abs(data[i]))
                maxSample = Mathf.Abs(data[i]);
        }
        float scale = maxSample > 0f ? 1f / maxSample : 1f;
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = data[i] * scale;
        }

        short[] shortData = CGAudio.CompressToShortArray(data);

        CGAudio.encoder.Quality = 5; // quality setting (0-10)
        // Holds one byte per input sample; the encoder writes its output here and returns how many
        // bytes it produced.
        byte[] tempData = new byte[shortData.Length];

        // Only whole frames are encoded: with 1000 samples and a 160-sample FrameSize this is 1000
        // - 40 = 960, so the 40-sample tail is not encoded.
        CGAudio.encodedSamples = shortData.Length - shortData.Length % CGAudio.encoder.FrameSize;
        encodedCount = CGAudio.encoder.Encode(shortData, 0, CGAudio.encodedSamples, tempData, 0, tempData.Length);

        System.IO.MemoryStream stream = new System.IO.MemoryStream();
        // The leaveOpen argument true lets Close flush the gzip trailer without closing stream,
        // which is then read back from position 0.
        Ionic.Zlib.GZipStream compressStream = new Ionic.Zlib.GZipStream(stream, Ionic.Zlib.CompressionMode.Compress, true);
        // Writes the whole tempData buffer, including any bytes past encodedCount, so its length
        // equals the sample count.
        compressStream.Write(tempData, 0, tempData.Length);
        compressStream.Close();

        stream.Position = 0L;
        byte[] compressedData = new byte[stream.Length];
        stream.Read(compressedData, 0, compressedData.Length);

        // Layout: a 4-byte length of the uncompressed buffer, in BitConverter's platform byte
        // order, followed by the gzip data; Decompress reads this same header.
        byte[] gZipBuffer = new byte[compressedData.Length + 4];
        Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
        Buffer.BlockCopy(BitConverter.GetBytes(tempData.Length), 0, gZipBuffer, 0, 4);

        return gZipBuffer;
    }

    /// <summary>
    /// Reverses Compress: skips the 4-byte header, inflates until the declared length is reached or
    /// the stream ends, then decodes encodedCount Speex bytes into 16-bit samples and scales them
    /// back to floats.
    /// </summary>
    private static AudioClip Decompress(byte[] compressedData, int encodedCount)
    {
        if (compressedData == null || compressedData.Length < 4) return null;

        System.IO.MemoryStream stream = new System.IO.MemoryStream();
        stream.Write(compressedData, 4, compressedData.Length - 4);

        int declaredLength = BitConverter.ToInt32(compressedData, 0);
        // A negative header returns null; a declared length longer than the real data simply ends
        // when Read returns 0.
        if (declaredLength < 0) return null;

        stream.Position = 0L;
        Ionic.Zlib.GZipStream decompressStream = new Ionic.Zlib.GZipStream(stream, Ionic.Zlib.CompressionMode.Decompress);
        System.IO.MemoryStream output = new System.IO.MemoryStream();
        byte[] buffer = new byte[4096];
        int remaining = declaredLength;
        while (remaining > 0)
        {
            // Math.Min caps each read so the output never exceeds the declared length.
            int read = decompressStream.Read(buffer, 0, Math.Min(buffer.Length, remaining));
            if (read <= 0) break;
            output.Write(buffer, 0, read);
            remaining -= read;
        }

        byte[] tempData = output.ToArray();

        // The decompressed byte count equals the original sample count, since Compress used one
        // byte per sample, so the clip gets its original length with zeros after the decoded
        // frames.
        short[] shortData = new short[tempData.Length];
        CGAudio.decoder.Decode(tempData, 0, encodedCount, shortData, 0, false);

        float[] data = CGAudio.DecompressToFloatArray(shortData);

        AudioClip clip = AudioClip.Create(string.Empty, data.Length, 1, RecordFrequency, false);
        clip.SetData(data, 0);

        return clip;
    }

    private static short[] CompressToShortArray(float[] data)
    {
        short[] shortData = new short[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            // Maps -1..1 to -32767..32767; the normalization in Compress keeps the inputs inside
            // that range.
            shortData[i] = (short)Mathf.Round(data[i] * 32767);
        }
        return shortData;
    }

    private static float[] DecompressToFloatArray(short[] data)
    {
        float[] floatData = new float[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            floatData[i] = data[i] / 32767.0f;
        }
        return floatData;
    }

    public static void PlayClip(byte[] compressedData, int numEncoded)
    {
        // Goes through the same callback as loaded assets, with UInt16.MaxValue as the voice id,
        // loop false, no parent and start time 0.
        CGAudio.AudioLoadCallback(string.Empty, CGAudio.Decompress(compressedData, numEncoded), UInt16.MaxValue, false, null, 0f);
    }

    private static void PlayAudio(ushort audioId, float startTime, bool loop, Transform parent)
    {
        if (CGAudio.audioCache.ContainsKey(audioId))
        {
            // The asset key is "Audio_" plus the id padded to five digits, e.g. id 42 gives
            // "Audio_00042"; the parameters are packed in the order AudioLoadCallback unpacks
            // them.
            CGAudio.AudioLoadCallback("Audio_" + audioId.ToString("00000"), CGAudio.audioCache[audioId], new object[] { audioId, loop, parent, startTime });
        }
        else
        {
            CGResource.Load("Audio_" + audioId.ToString("00000"), string.Empty, CGAudio.AudioLoadCallback, new object[] { audioId, loop, parent, startTime });
        }
    }

    private static void AudioLoadCallback(string assetName, UnityEngine.Object asset, params object[] parameters)
    {
        // Unboxing needs the exact types and order that PlayAudio and PlayClip pack; any other
        // layout throws InvalidCastException.
        ushort audioId = (ushort) parameters[0];
        bool loop = (bool) parameters[1];
        Transform parent = (Transform) parameters[2];
        float startTime = (float) parameters[3];

        AudioClip clip = (AudioClip) asset;
        // A null asset stops here, so nothing is cached or played.
        if (clip == null) return;

        if (!CGAudio.audioCache.ContainsKey(audioId))
        {
            CGAudio.audioCache.Add(audioId, clip);
        }

        GameObject audioObject = new GameObject((loop ? "Music_" : "Sound_") + "Audio_" + audioId.ToString("00000"));
        audioObject.transform.SetParent(parent != null ? parent : CGAudio.audioRoot.transform);
        audioObject.transform.localPosition = Vector3.zero;
        audioObject.transform.localScale = Vector3.one;

        CGAudio newAudio = audioObject.AddComponent<CGAudio>();
        newAudio.audioId = audioId;
        newAudio.audioSource = audioObject.AddComponent<AudioSource>();
        // Mute follows the category switch at creation time; a voice clip then takes the voice
        // setting instead of the sound setting.
        newAudio.audioSource.mute = loop ? !CGAudio.enableMusic : !CGAudio.enableSound;
        if (audioId == UInt16.MaxValue) newAudio.audioSource.mute = !CGAudio.enableVoice;
        newAudio.audioSource.clip = clip;
        newAudio.audioSource.loop = loop;
        newAudio.audioSource.time = startTime;
        newAudio.audioSource.Play();

        // Every earlier track fades out and destroys itself, while the new one starts at volume 0
        // and fades in.
        if (loop)
        {
            foreach (CGAudio music in CGAudio.musicTable)
            {
                if (music != null) music.FadeOut();
            }
            CGAudio.musicTable.Clear();
            CGAudio.musicTable.Add(newAudio);
            newAudio.audioSource.volume = 0f;
            newAudio.FadeIn();
        }
        else
        {
            if (!CGAudio.soundTable.ContainsKey(audioId))
                CGAudio.soundTable.Add(audioId, new HashSet<CGAudio>());
            if (!CGAudio.soundTable[audioId].Contains(newAudio))
                CGAudio.soundTable[audioId].Add(newAudio);
            newAudio.audioSource.volume = 1f;
            // Sounds play at full volume and are destroyed after the clip length, which removes
            // them from soundTable through OnDestroy.
            Destroy(newAudio.gameObject, clip.length);
        }
    }
}
