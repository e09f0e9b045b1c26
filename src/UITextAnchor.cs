/*
 * Resizes this object's RectTransform to wrap a target Text's preferred size plus per-side
 * padding, using the same anchors as the target. Start caches the target's anchored position,
 * anchors and text, and Update recomputes only when one of these differs from the cache.
 * UpdateRect refreshes that cache before writing the new offsets, so each change causes one
 * recompute.
 */
using UnityEngine;
using UnityEngine.UI;
using GameUtils;

public class UITextAnchor : MonoBehaviour
{
    public Text target;

    public float leftOffset;
    public float rightOffset;
    public float buttomOffset;
    public float topOffset;

    private RectTransform m_RectTransform;

    /// <summary>
    /// Cached target state; compared each frame to detect changes.
    /// </summary>
    private Vector2 lastAnchorPosition = Vector2.zero;
    private Vector2 lastAnchorMin = Vector2.zero;
    private Vector2 lastAnchorMax = Vector2.zero;
    private string lastText = string.Empty;

    private float tempWidth;
    private float tempHeight;

    public RectTransform rectTransform
    {
        get
        {
            if (m_RectTransform == null)
            {
                // The cast throws if this GameObject has a plain Transform rather than a
                // RectTransform.
                m_RectTransform = (RectTransform)transform;
            }

            return m_RectTransform;
        }
    }

    void Start()
    {
        // Without a target the anchor stays as it is.
        if (!target)
            return;

        lastAnchorPosition = target.rectTransform.anchoredPosition;
        lastAnchorMin = target.rectTransform.anchorMin;
        lastAnchorMax = target.rectTransform.anchorMax;

        lastText = target.text;

        UpdateRect();

    }

    void Update()
    {
        if (!target)
            return;
        
        // Only these four values are watched, so changes such as font size are not picked up until
        // one of them changes.
        if (lastAnchorPosition != target.rectTransform.anchoredPosition ||
            lastAnchorMin != target.rectTransform.anchorMin ||
            lastAnchorMax != target.rectTransform.anchorMax ||
            !lastText.Equals(target.text))
        {
            UpdateRect();
        }
    }

    /// <summary>
    /// Public so it can be forced manually; it has no null check and needs target set.
    /// </summary>
    public void UpdateRect()
    {
        lastAnchorPosition = target.rectTransform.anchoredPosition;
        lastAnchorMin = target.rectTransform.anchorMin;
        lastAnchorMax = target.rectTransform.anchorMax;
        lastText = target.text;

        // Copying the target's anchors puts both rects in the same anchor frame, so the offsets
        // below line up with the target.
        rectTransform.anchorMin = target.rectTransform.anchorMin;
        rectTransform.anchorMax = target.rectTransform.anchorMax;

        // Preferred sizes follow the text content rather than the target's current rect size.
        tempWidth = LayoutUtility.GetPreferredWidth(target.rectTransform);
        tempHeight = LayoutUtility.GetPreferredHeight(target.rectTransform);

        // With anchorMin.x 0.5, preferred width 200 and leftOffset 10, the left edge lands at
        // anchoredPosition.x - 110.
        rectTransform.offsetMin = target.rectTransform.anchoredPosition + new Vector2(-tempWidth * target.rectTransform.anchorMin.x - leftOffset, -tempHeight * target.rectTransform.anchorMin.y - buttomOffset);
        // With anchorMax.x 0.5, preferred width 200 and rightOffset 10, the right edge lands at
        // anchoredPosition.x + 110.
        rectTransform.offsetMax = target.rectTransform.anchoredPosition + new Vector2(tempWidth * (1.0f - target.rectTransform.anchorMax.x) + rightOffset, tempHeight * (1.0f - target.rectTransform.anchorMax.y) + topOffset);
    }
}
