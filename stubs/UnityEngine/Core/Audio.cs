// Stand-in for Unity's AudioClip (sample data held in memory) and AudioSource (plays nothing; holds
// its state: clip, volume, mute, loop, time, isPlaying from Play until the clip's length has passed).
namespace UnityEngine
{
	/// <summary>
	/// AudioClip.Create ignores its stream flag and keeps every sample in one array, while
	/// AudioSource outputs no sound and derives isPlaying only from Time.time, the start time, time
	/// and loop.
	/// </summary>
	public sealed class AudioClip : Object
	{
		float[] data;

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
		}

		public bool GetData(float[] buffer, int offsetSamples)
		{
			if (data == null) return false;
			System.Array.Copy(data, offsetSamples * channels, buffer, 0, System.Math.Min(buffer.Length, data.Length - offsetSamples * channels));
			return true;
		}

		public bool SetData(float[] buffer, int offsetSamples)
		{
			if (data == null) return false;
			System.Array.Copy(buffer, 0, data, offsetSamples * channels, System.Math.Min(buffer.Length, data.Length - offsetSamples * channels));
			return true;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		float startedAt = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public float time { get; set; }

		public bool isPlaying
		{
			get { return startedAt >= 0f && clip != null && (loop || Time.time - startedAt + time < clip.length); }
		}

		public void Play() { startedAt = Time.time; }
	}
}
