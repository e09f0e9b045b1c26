/*
 * Snaps a horizontal ScrollRect to pages, where one page is the spacing.x of the child
 * UIScrollContent. When a drag ends, the page is chosen from the content's x position, biased
 * toward the drag direction. SetCurrentPage then sets a target, and Update eases the content
 * toward it. Optional page dots and prev/next arrows show currentPage. Initialize must set the
 * page size and count before drags or MoveToNext/MoveToPrev give meaningful pages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScrollOnCenter : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    private RectTransform mRectTransform;
    private UIScrollContent mScrollContent;
    private ScrollRect mScrollRect;

    public RectTransform rectTransform
    {
        get
        {
            if (mRectTransform == null)
            {
                mRectTransform = transform as RectTransform;
            }
            return mRectTransform;
        }
    }

    private UIScrollContent scrollContent
    {
        get {
            if (mScrollContent == null)
            {
                mScrollContent = GetComponentInChildren<UIScrollContent>(true);
            }
            return mScrollContent;
        }
    }

    private ScrollRect scrollRect
    {
        get
        {
            if (mScrollRect == null)
            {
                mScrollRect = GetComponent<ScrollRect>();
            }
            return mScrollRect;
        }
    }

    private Vector2 currentPagePosition = Vector2.zero;

    public float moveSpeed = 0.2f;
    public float stopThreshold = 0.5f;
    public float moveRange = 0.5f;
    private float pageSize;
    private float pageCheckOffset;

    private int maxPage;
    public int currentPage;
    private bool lerpToCenter;
    private float beginDragPosition;
    private float endDragPosition;

    public RectTransform pagePoint;
    public Transform pageSwitch;

    private Transform image_Prev;
    private Transform image_Next;
    private List<Image> image_PagePoints = new List<Image>();
    void Update()
    {
        if (!lerpToCenter) return;
        // Each frame covers the moveSpeed fraction of the remaining gap; 0.2 means 20 percent.
        // Only the x distance is checked against stopThreshold.
        scrollContent.rectTransform.anchoredPosition = Vector2.Lerp(scrollContent.rectTransform.anchoredPosition, currentPagePosition, moveSpeed);
        if (Mathf.Abs(scrollContent.rectTransform.anchoredPosition.x - currentPagePosition.x) <= stopThreshold)
        {
            scrollContent.rectTransform.anchoredPosition = currentPagePosition;
            scrollRect.StopMovement();
            lerpToCenter = false;
        }
    }

    // 初始化唯一点位和点位切换按钮
    public void Initialize(int dataCount, int dataIndex)
    {
        pageSize = scrollContent.spacing.x;
        // Example: spacing.x 200 with moveRange 0.5 gives a bias of 50.
        pageCheckOffset = scrollContent.spacing.x * moveRange * 0.5f;
        // At least one row, as UIScrollContent lays out when the height is below one spacing.
        int rowCount = Mathf.Max(1, Mathf.FloorToInt(rectTransform.rect.height / scrollContent.spacing.y));
        // Number of columns needed. For example, 10 items in 3 rows need 4 columns.
        maxPage = dataCount / rowCount + (dataCount % rowCount == 0 ? 0 : 1);
        // Subtracts the visible columns minus one, so the last page still fills the view. Width
        // 400 with spacing 200 removes 1, turning 4 into 3.
        maxPage = maxPage - Mathf.FloorToInt(rectTransform.rect.width / scrollContent.spacing.x - 1);

        InitPagePoint();
        InitPageSwitch();
        // Data index 7 with 3 rows opens page 2.
        SetCurrentPage(Mathf.FloorToInt(dataIndex / rowCount));
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Cancels any snap in progress so it does not fight the drag.
        lerpToCenter = false;
        beginDragPosition = scrollContent.rectTransform.anchoredPosition.x;
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        endDragPosition = scrollContent.rectTransform.anchoredPosition.x;
        // Example with pageSize 200 and bias 50: dragging from 0 to -60 becomes -110, and
        // round(0.55) gives page 1. Dragging to -40 becomes -90, which rounds back to page 0.
        if(beginDragPosition > endDragPosition)
        {
            endDragPosition -= pageCheckOffset;
        }
        else if(beginDragPosition < endDragPosition)
        {
            endDragPosition += pageCheckOffset;
        }
        SetCurrentPage(Mathf.RoundToInt(Mathf.Abs(Mathf.Clamp(endDragPosition, -scrollContent.rectTransform.sizeDelta.x, 0) / pageSize)));
    }

    public void MoveToNext()
    {
        SetCurrentPage(currentPage + 1);
    }
    public void MoveToPrev()
    {
        SetCurrentPage(currentPage - 1);
    }

    private void SetCurrentPage(int page)
    {
        // With maxPage at or below 0 everything fits, and page 0 is the only one.
        currentPage = Mathf.Clamp(page, 0, Mathf.Max(0, maxPage - 1));
        // Page n sits at x = -n * pageSize.
        currentPagePosition = new Vector2(-(pageSize * currentPage), 0);
        UpdatePagePoint();
        UpdatePageSwitch();
        // Clears the ScrollRect's inertia so it does not push against the lerp.
        scrollRect.StopMovement();
        lerpToCenter = true;
    }

    private void InitPagePoint()
    {
        if (pagePoint == null) return;
        if (image_PagePoints.Count == 0)
        {
            // The child "Point" serves as the template. Clones are added up to maxPage, and
            // surplus dots are kept but hidden by UpdatePagePoint.
            image_PagePoints.Add(pagePoint.transform.FindChild("Point").GetComponent<Image>());
        }
        int pageCount = maxPage - image_PagePoints.Count;
        for (int i = 0; i < pageCount; i++)
        {
            Image image = Instantiate<Image>(image_PagePoints[0]);
            image.transform.SetParent(pagePoint.transform);
            image.transform.localScale = Vector3.one;
            image_PagePoints.Add(image);
        }
    }

    private void UpdatePagePoint()
    {
        for (int i = 0; i < image_PagePoints.Count; i++)
        {
            image_PagePoints[i].gameObject.SetActive(i < maxPage);
            // The current page's dot uses the lighter colour.
            image_PagePoints[i].color = (i == currentPage ? new Color32(124, 110, 129, 255) : new Color32(74, 67, 79, 255));
        }
    }

    private void InitPageSwitch()
    {
        if (pageSwitch == null) return;
        image_Prev = pageSwitch.FindChild("Image_Prev");
        image_Next = pageSwitch.FindChild("Image_Next");
    }

    private void UpdatePageSwitch()
    {
        if(image_Prev != null)
        {
            // The arrows are hidden on the first and last pages.
            image_Prev.gameObject.SetActive(currentPage > 0);
        }
        if(image_Next != null)
        {
            image_Next.gameObject.SetActive(currentPage < maxPage -1);
        }
    }
}
