// Stand-in for Unity's Sprite and UnityEngine.UI's Image, RawImage and LayoutUtility: images hold
// their sprite; a rect's preferred size is the largest its layout elements (Text) ask for.
using UnityEngine.UI;

namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite();
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		Sprite shown;
		public Sprite sprite { get { return shown; } set { shown = value; SetVerticesDirty(); } }
	}

	public class RawImage : MaskableGraphic { }

	public static class LayoutUtility
	{
		public static float GetPreferredWidth(RectTransform rect)
		{
			float w = 0f;
			foreach (ILayoutElement e in rect.GetComponents<ILayoutElement>()) w = Mathf.Max(w, e.preferredWidth);
			return w;
		}

		public static float GetPreferredHeight(RectTransform rect)
		{
			float h = 0f;
			foreach (ILayoutElement e in rect.GetComponents<ILayoutElement>()) h = Mathf.Max(h, e.preferredHeight);
			return h;
		}
	}
}
