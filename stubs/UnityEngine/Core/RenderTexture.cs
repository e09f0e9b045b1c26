// Stand-in for Unity's RenderTexture: a GPU render target; it holds its size and format and
// renders nothing.
namespace UnityEngine
{
	public enum RenderTextureFormat { RGB565 = 4, Default = 7 }
	public enum RenderTextureReadWrite { Default = 0 }

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
	}
}
