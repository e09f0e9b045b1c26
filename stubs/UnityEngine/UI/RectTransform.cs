// Stand-in for Unity's UnityEngine.RectTransform: the layout math of a UI rectangle (anchors,
// pivot, anchored position, size delta, offsets, rect from the parent's rect). The transform's
// local position follows the anchored position, for this rect and its child rects.
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		Vector2 min = new Vector2(0.5f, 0.5f), max = new Vector2(0.5f, 0.5f), pivotPoint = new Vector2(0.5f, 0.5f);
		Vector2 position, size = new Vector2(100f, 100f);

		public Vector2 anchorMin { get { return min; } set { min = value; Sync(); } }
		public Vector2 anchorMax { get { return max; } set { max = value; Sync(); } }
		public Vector2 pivot { get { return pivotPoint; } set { pivotPoint = value; Sync(); } }
		public Vector2 anchoredPosition { get { return position; } set { position = value; Sync(); } }
		public Vector2 sizeDelta { get { return size; } set { size = value; Sync(); } }

		Rect ParentRect()
		{
			RectTransform p = parent as RectTransform;
			return p != null ? p.rect : new Rect();
		}

		/// <summary>The rectangle in local space: the parent's size between the anchors plus sizeDelta, around the pivot.</summary>
		public Rect rect
		{
			get
			{
				Vector2 s = Vector2.Scale(ParentRect().size, max - min) + size;
				return new Rect(-Vector2.Scale(pivotPoint, s), s);
			}
		}

		public Vector2 offsetMin
		{
			get { return position - Vector2.Scale(size, pivotPoint); }
			set
			{
				Vector2 d = value - offsetMin;
				size -= d;
				position += Vector2.Scale(d, Vector2.one - pivotPoint);
				Sync();
			}
		}

		public Vector2 offsetMax
		{
			get { return position + Vector2.Scale(size, Vector2.one - pivotPoint); }
			set
			{
				Vector2 d = value - offsetMax;
				size += d;
				position += Vector2.Scale(d, pivotPoint);
				Sync();
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float value)
		{
			int i = (int)axis;
			Vector2 s = size;
			if (i == 0) s.x = value - ParentRect().width * (max.x - min.x);
			else s.y = value - ParentRect().height * (max.y - min.y);
			sizeDelta = s;
		}

		/// <summary>Where the anchors put the pivot when anchoredPosition is zero, in the parent's space.</summary>
		Vector2 AnchorReference()
		{
			Rect p = ParentRect();
			return p.position + Vector2.Scale(p.size, min + Vector2.Scale(max - min, pivotPoint));
		}

		void Sync()
		{
			Vector2 at = AnchorReference() + position;
			localPosition = new Vector3(at.x, at.y, localPosition.z);
			foreach (Transform child in this)
				if (child is RectTransform r) r.Sync();
		}

		internal override void TakeOver(Transform old)
		{
			base.TakeOver(old);
			position = (Vector2)localPosition - AnchorReference();
		}
	}
}
