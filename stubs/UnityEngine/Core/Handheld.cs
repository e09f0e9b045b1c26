// Stand-in for Unity's Handheld: the device's movie player and vibrator; each call is recorded in
// `calls` (host-side, for the tests) and nothing plays or vibrates.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FullScreenMovieControlMode { CancelOnInput = 2 }
	public enum FullScreenMovieScalingMode { AspectFit = 1 }

	public static class Handheld
	{
		/// <summary>Host side: "PlayFullScreenMovie <file>" and "Vibrate", oldest first.</summary>
		public static readonly List<string> calls = new List<string>();

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			calls.Add("PlayFullScreenMovie " + path);
			return true;
		}

		public static void Vibrate() { calls.Add("Vibrate"); }
	}
}
