// Stand-in for Unity's UnityEngine.UI graphics: Graphic (marked dirty, rebuilt at the end of the
// frame through OnPopulateMesh), Text (one quad per character, fontSize/2 wide and fontSize high,
// lines on '\n', a <quad size=N .../> tag an N by N quad on its first character, the rich-text tags
// <color>, <b>, <i>, <size> no room, as with supportRichText on; its preferred size is that layout's
// extent; lines below the rect's height get no quads, as with verticalOverflow Truncate) and Slider
// (value clamped to 0..1).
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		Color tint = Color.white;
		public virtual Color color { get { return tint; } set { tint = value; SetVerticesDirty(); } }
		public bool raycastTarget { get; set; } = true;

		/// <summary>The engine adds a RectTransform with a Graphic; here it comes on first use.</summary>
		public RectTransform rectTransform
		{
			get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); }
		}

		protected virtual void OnEnable() { SetVerticesDirty(); }

		public virtual void SetVerticesDirty()
		{
			if (IsActive()) CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
		}

		internal void Rebuild()
		{
			OnPopulateMesh(new VertexHelper());
		}

		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
	}

	public class MaskableGraphic : Graphic { }

	public interface ILayoutElement
	{
		float preferredWidth { get; }
		float preferredHeight { get; }
	}

	public class Text : MaskableGraphic, ILayoutElement
	{
		static readonly Regex QuadSize = new Regex(@"^<quad[^>]*? size=(\d*\.?\d+)[^>]*>");
		static readonly Regex RichTag = new Regex(@"^</?(color|b|i|size)(=[^>]*)?>");
		string content = string.Empty;

		public virtual string text { get { return content; } set { content = value ?? string.Empty; SetVerticesDirty(); } }
		int size = 14;
		public int fontSize { get { return size; } set { size = value; SetVerticesDirty(); } }

		/// <summary>Lays the characters out from the top-left corner (0, 0): one rect per character.</summary>
		Rect[] Layout()
		{
			Rect[] quads = new Rect[content.Length];
			float x = 0f, y = 0f;
			for (int i = 0; i < content.Length; i++)
			{
				if (content[i] == '\n')
				{
					quads[i] = new Rect(x, y, 0f, 0f);
					x = 0f;
					y -= fontSize;
					continue;
				}
				Match quad = content[i] == '<' ? QuadSize.Match(content.Substring(i)) : Match.Empty;
				Match tag = content[i] == '<' ? RichTag.Match(content.Substring(i)) : Match.Empty;
				float w = quad.Success ? float.Parse(quad.Groups[1].Value) : tag.Success ? 0f : fontSize * 0.5f;
				float h = quad.Success || tag.Success ? w : fontSize;
				quads[i] = new Rect(x, y - h, w, h);
				x += w;
				// The rest of the tag takes no room.
				for (int end = i + quad.Length + tag.Length - 1; i < end; ) quads[++i] = new Rect(x, y, 0f, 0f);
			}
			return quads;
		}

		public float preferredWidth
		{
			get
			{
				float w = 0f;
				foreach (Rect r in Layout()) w = Mathf.Max(w, r.xMax);
				return w;
			}
		}

		public float preferredHeight
		{
			get { return content.Length == 0 ? 0f : content.Split('\n').Length * fontSize; }
		}

		/// <summary>Four vertices (top-left, top-right, bottom-right, bottom-left) and two triangles a character.</summary>
		protected override void OnPopulateMesh(VertexHelper toFill)
		{
			toFill.Clear();
			Rect area = rectTransform.rect;
			Vector2 origin = new Vector2(area.xMin, area.yMax);
			UIVertex[] quad = new UIVertex[4];
			foreach (Rect r in Layout())
			{
				// Every character's rect tops at its line's top.
				if (r.yMax - fontSize < -area.height) break;
				for (int k = 0; k < 4; k++) quad[k].color = color;
				quad[0].position = origin + new Vector2(r.xMin, r.yMax);
				quad[1].position = origin + new Vector2(r.xMax, r.yMax);
				quad[2].position = origin + new Vector2(r.xMax, r.yMin);
				quad[3].position = origin + new Vector2(r.xMin, r.yMin);
				toFill.AddUIVertexQuad(quad);
			}
		}
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Slider : Selectable
	{
		float current;

		public float value
		{
			get { return current; }
			set { current = Mathf.Clamp01(value); }
		}
	}
}
