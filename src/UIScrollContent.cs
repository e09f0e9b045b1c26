/*
 * Makes a recycling list inside a parent ScrollRect, using this object's first child as the item
 * template. Initialize clones just enough items to cover the viewport, with two extra rows or
 * columns along each scrolling axis. It sizes the content for maxCount entries and subscribes to
 * scrolling. On each scroll, UpdatePosition works out which row or column is at the head. It moves
 * pool items into place and asks onItemChange to fill each moved item with its data index. Awake
 * must run before Initialize, and Reset also re-pages a UIScrollOnCenter parent if one exists.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

// Item排列方向
// Right Up---Left Up
// ..........*........
// Right Down-Left Down
public class UIScrollContent : MonoBehaviour
{
    public int maxCount = 0; // 最大数量
    public Vector2 spacing = Vector2.zero; // 每列间隔
    public Vector2 border = Vector2.zero; // 边界宽度
    /// <summary>
    /// When enabled, the ScrollRect is shrunk to the content size whenever the content is smaller
    /// than the rect captured in Awake.
    /// </summary>
    public bool autoFit = false;

    private ScrollRect scrollRect;
    private RectTransform scrollRectTransform;
    private RectTransform scrollItem;
    private UIScrollOnCenter scrollOnCenter;

    // item的创建回调
    public delegate void OnInitialize(RectTransform[] scrollItems);
    /// <summary>
    /// Called once per Initialize with the whole pool, template first, after any clones are made.
    /// </summary>
    public OnInitialize onInitialize;

    // 每个item的数据刷新回调
    public delegate bool OnItemChange(int dataIndex, int itemIndex);
    /// <summary>
    /// Returning false hides that pool slot. Because isValid stays false afterwards, it also hides
    /// every later slot in the same pass.
    /// </summary>
    public OnItemChange onItemChange;

    // 循环列表头变化回调
    public delegate void OnRootChange(int dataIndex);
    public OnRootChange onRootChange;

    private bool horizontal;
    private bool vertical;

    private int horizontalCount = 1; // 横列数量，竖版滚动生效
    private int verticalCount = 1; // 纵行数量，横版滚动生效

    private int rootVerticalIndex;
    private int rootHorizontalIndex;
    private int rootDataIndex; // 列表头对应的数据索引
    /// <summary>
    /// These are static, so all instances share them. UpdatePosition recomputes them before each
    /// use.
    /// </summary>
    private static int verticalMoveCount = 0;
    private static int horizontalMoveCount = 0;
    /// <summary>
    /// reversX is -1 when the content is anchored to the right edge and reversY is -1 when anchored
    /// to the top, so item offsets grow leftward or downward.
    /// </summary>
    private int reversX;
    private int reversY;

    /// <summary>
    /// Captured in Awake, before autoFit can shrink the ScrollRect. It serves as the upper bound
    /// when autoFit resizes.
    /// </summary>
    private Rect defaultRect;
    private Vector3 lastPosition = Vector3.zero;
    private List<RectTransform> scrollItems = new List<RectTransform> { };

    private Vector2 itemStartPosition = Vector2.zero;
    private RectTransform m_RectTransform;
    public RectTransform rectTransform
    {
        get
        {
            if (m_RectTransform == null)
            {
                m_RectTransform = transform as RectTransform;
            }
            return m_RectTransform;
        }
    }

    void Awake()
    {
        scrollRect = GetComponentInParent<ScrollRect>();
        scrollRectTransform = scrollRect ? scrollRect.GetComponent<RectTransform>() : null;
        defaultRect = scrollRectTransform.rect;
        scrollItem = transform.childCount > 0 ? transform.GetChild(0).GetComponent<RectTransform>() : null;
        scrollOnCenter = GetComponentInParent<UIScrollOnCenter>();

        // Gives the template the content's anchors, so item positions are measured from the same
        // corner the content uses.
        scrollItem.anchorMin = rectTransform.anchorMin;
        scrollItem.anchorMax = rectTransform.anchorMax;

        reversX = rectTransform.anchorMin.x == 1 ? -1 : 1;
        reversY = rectTransform.anchorMin.y == 1 ? -1 : 1;
    }

    // 初始化列表创建item回调，包含先关联数据回调
    public void Initialize(int maxCount)
    {
        this.maxCount = maxCount;
        if (scrollRect == null || scrollItem == null) return;
        if (scrollItems.Count == 0)
        {
            scrollItems.Add(scrollItem);
        }

        // Places the first item's centre half a spacing in from the border.
        itemStartPosition = new Vector2((border.x + spacing.x * 0.5f) * reversX, border.y + spacing.y * 0.5f * reversY);
        scrollRect.content = rectTransform;
        horizontal = scrollRect.horizontal;
        vertical = scrollRect.vertical;
        // A ScrollRect with neither axis enabled is laid out as horizontal.
        if (!(horizontal || vertical))
        {
            horizontal = true;
        }
        scrollRect.onValueChanged.AddListener(OnScroll);
        // Example: a viewport 500 wide with spacing.x 100 scrolling horizontally gives ceil(5)+2 =
        // 7 columns. A non-scrolling axis only counts items that fit fully, and each count is at
        // least 1.
        horizontalCount = Mathf.Max(1, horizontal ? Mathf.CeilToInt(scrollRectTransform.rect.width / spacing.x) + 2 : Mathf.FloorToInt(scrollRectTransform.rect.width / spacing.x));
        verticalCount = Mathf.Max(1, vertical ? Mathf.CeilToInt(scrollRectTransform.rect.height / spacing.y) + 2 : Mathf.FloorToInt(scrollRectTransform.rect.height / spacing.y));
        int count = horizontalCount * verticalCount;
        for (int i = 0; i < count; i++)
        {
            // Pool items that already exist are reused, and only the shortfall is cloned.
            if (i < scrollItems.Count) continue;
            RectTransform item = Instantiate(scrollItem);
            item.SetParent(scrollItem.parent);
            item.anchorMin = scrollItem.anchorMin;
            item.anchorMax = scrollItem.anchorMax;
            item.transform.localPosition = scrollItem.localPosition;
            item.transform.localScale = scrollItem.localScale;
            item.transform.localRotation = scrollItem.localRotation;
            scrollItems.Add(item);
        }
        if (onInitialize != null) onInitialize(scrollItems.ToArray());
        // UpdateContent must come first, because UpdatePosition reads the content's
        // anchoredPosition that it sets.
        UpdateContent(true, 0);
        UpdatePosition(true, true);
    }

    public void Reset(int maxCount)
    {
        Reset(maxCount, 0);
    }

    // 重置列表头，包含滑动和滚轮控制
    public void Reset(int maxCount, int dataIndex)
    {
        this.maxCount = maxCount;
        UpdateContent(true, dataIndex);
        UpdatePosition(true, false);
        if (scrollOnCenter)
        {
            scrollOnCenter.Initialize(maxCount, dataIndex);
        }
    }

    public void Refresh()
    {
        UpdatePosition(true, false);
    }

    public void Refresh(int maxCount)
    {
        this.maxCount = maxCount;
        UpdateContent(false, 0);
        UpdatePosition(true, false);
    }

    // 调整内容大小和位置
    private void UpdateContent(bool resetPosition, int dataIndex)
    {
        // The scrolling axis gets ceil(maxCount / cross-axis count) cells. For example, 25 items
        // in 3 rows give 9 columns of spacing.x, plus a border on each side.
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, border.x * 2 + (horizontal ? Mathf.CeilToInt((float)this.maxCount / verticalCount) * spacing.x : (horizontalCount * spacing.x)));
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -border.y * 2 + (vertical ? Mathf.CeilToInt((float)this.maxCount / horizontalCount) * spacing.y : (verticalCount * spacing.y)));
        if (horizontal)
        {
            // Dragging is turned off along this axis when the content fits inside the viewport.
            scrollRect.horizontal = scrollRectTransform.rect.width < rectTransform.rect.width;
            if (autoFit)
            {
                scrollRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Min(defaultRect.width, rectTransform.rect.width));
            }
        }

        if (vertical)
        {
            scrollRect.vertical = scrollRectTransform.rect.height < rectTransform.rect.height;
            if (autoFit)
            {
                scrollRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Min(defaultRect.height, rectTransform.rect.height));
            }
        }

        // 列表不能滑动时，强制回到起点
        if (resetPosition)
        {
            if (horizontal)
            {
                if (!scrollRect.horizontal) dataIndex = 0;
                // Converts the data index to its column. Index 7 with 3 rows gives column 2, so x
                // = -2 * spacing.x * reversX.
                rectTransform.anchoredPosition = new Vector2(Mathf.FloorToInt(dataIndex / verticalCount) * spacing.x * -reversX, 0);
            }
            else
            {
                if (!scrollRect.vertical) dataIndex = 0;
                rectTransform.anchoredPosition = new Vector2(0, Mathf.FloorToInt(dataIndex / horizontalCount) * spacing.y * -reversY);
            }
        }
    }

    // 调整每个item的位置
    private void UpdatePosition(bool reset, bool initialize)
    {
        if (scrollRect == null || scrollItem == null) return;
        // 非滑动时lastPosition有问题，手动获取anchoredPositon
        lastPosition = rectTransform.anchoredPosition;

        // Counts the columns scrolled past, rounding at half a spacing. With x = -250, spacing 100
        // and reversX 1, floor((250 + 50) / 100) = 3. Overscroll clamps to 0.
        horizontalMoveCount = Mathf.Max(Mathf.FloorToInt(((-(lastPosition.x * reversX)) + spacing.x * reversX * 0.5f) / spacing.x), 0);
        verticalMoveCount = Mathf.Max(Mathf.FloorToInt(((-(lastPosition.y * reversY)) + spacing.y * reversY * 0.5f) / spacing.y), 0);

        int horizonCountOffect = 0;
        int verticalCountOffset = 0;
        // A reset always lays items out again. A scroll returns early when the head row and column
        // have not changed.
        if (reset)
        {
            horizonCountOffect = horizontalMoveCount > 0 ? -1 : 0;
            verticalCountOffset = verticalMoveCount > 0 ? -1 : 0;
        }
        else if (rootVerticalIndex == verticalMoveCount + verticalCountOffset && rootHorizontalIndex == horizontalMoveCount + horizonCountOffect)
        {
            return;
        }
        rootVerticalIndex = verticalMoveCount;
        rootHorizontalIndex = horizontalMoveCount;

        // For horizontal lists, head column 3 with 3 rows gives data index 9.
        rootDataIndex = horizontal ? rootHorizontalIndex * verticalCount + rootVerticalIndex : rootVerticalIndex * horizontalCount + rootHorizontalIndex;

        // On the Initialize pass, isValid starts false, so every slot is hidden and onItemChange
        // is not called.
        bool isValid = !initialize;
        // The window starts one row or column before the head and covers the pool size. For
        // example, root 9 with 3 rows and a pool of 21 covers indices 6 to 26.
        int begin = Mathf.Max(rootDataIndex - (horizontal ? verticalCount : horizontalCount), 0);
        int end = begin + verticalCount * horizontalCount;
        for (int i = begin; i < end; i++)
        {
            // A data index always maps to the same pool slot, so items that scroll out of view
            // wrap around to the other end.
            int j = i % (horizontalCount * verticalCount);
            Vector2 itemPosition;
            if (horizontal)
            {
                itemPosition = itemStartPosition + new Vector2((i / verticalCount) * (spacing.x * reversX), (i % verticalCount) * (spacing.y * reversY));
            }
            else
            {
                itemPosition = itemStartPosition + new Vector2((i % horizontalCount) * (spacing.x * reversX), (i / horizontalCount) * (spacing.y * reversY));
            }
            // During scrolling, slots that are already in place are skipped, so onItemChange fires
            // only for items that moved.
            if (!reset && scrollItems[j].anchoredPosition == itemPosition) continue;
            isValid = isValid && i < maxCount && (onItemChange == null || onItemChange(i, j));
            scrollItems[j].gameObject.SetActive(isValid);
            scrollItems[j].anchoredPosition = itemPosition;
        }

        if (onRootChange != null) onRootChange(rootDataIndex);
    }

    private void OnScroll(Vector2 scrollPosition)
    {
        UpdatePosition(false, false);
    }
}
