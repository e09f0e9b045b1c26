// Stand-in for Unity's Light, LightmapData, LightmapSettings and RenderSettings: the scene's
// lighting values held as set; nothing is lit.
namespace UnityEngine
{
	public enum LightShadows { None = 0, Soft = 2 }

	public class Light : Behaviour
	{
		public LightShadows shadows { get; set; } = LightShadows.Soft;
	}

	public class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}

	public static class LightmapSettings
	{
		static LightmapData[] current = new LightmapData[0];

		/// <summary>Null sets no lightmaps.</summary>
		public static LightmapData[] lightmaps
		{
			get { return (LightmapData[])current.Clone(); }
			set { current = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); }
		}
	}

	public static class RenderSettings
	{
		public static Color fogColor { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Material skybox { get; set; }
	}
}
