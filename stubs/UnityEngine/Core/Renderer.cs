// Stand-in for Unity's Renderer, MeshRenderer, Material and Shader: a renderer holds its materials
// (reading material or materials makes the renderer's own copies, named "... (Instance)", as the
// engine does), its enabled state and lightmap values; materials hold their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// This stub always returns a new Shader with the given name, while Unity returns null when
		/// no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>
		/// The shader argument is ignored and the material keeps no shader.
		/// </summary>
		public Material(Shader shader) { }
		public Material(Material source)
		{
			name = source.name;
			mainTextureOffset = source.mainTextureOffset;
			shaderKeywords = source.shaderKeywords;
			values = new Dictionary<string, object>(source.values);
		}

		public Vector2 mainTextureOffset { get; set; }
		public string[] shaderKeywords { get; set; } = new string[0];

		public void SetColor(string name, Color value) { values[name] = value; }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public Color GetColor(string name) { object v; return values.TryGetValue(name, out v) ? (Color)v : default(Color); }
		public Texture GetTexture(string name) { object v; return values.TryGetValue(name, out v) ? (Texture)v : null; }
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool ownsMaterials;

		public bool enabled { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = (Material[])value.Clone(); ownsMaterials = false; }
		}

		public Material material
		{
			get { return materials.Length > 0 ? shared[0] : null; }
			set { shared = new[] { value }; ownsMaterials = true; }
		}

		public Material[] materials
		{
			get
			{
				if (!ownsMaterials)
				{
					for (int i = 0; i < shared.Length; i++)
						if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
					ownsMaterials = true;
				}
				return (Material[])shared.Clone();
			}
			set { shared = (Material[])value.Clone(); ownsMaterials = true; }
		}
	}

	public class MeshRenderer : Renderer { }
}
