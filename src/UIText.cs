/*
 * Extends Text with two inline tags. The text setter replaces each <url=target>label</url> with
 * its label and records the label's character range. It also records each <quad .../> tag, which
 * stays in the text. OnPopulateMesh measures each link's bounds from the glyph vertices and
 * collapses each quad glyph. It stores the quad's corners and flags the text dirty. Update then
 * resizes and fills a pool of child UIGifImage objects: a thin bar under each link and an image
 * over each quad. A click inside a link's bounds reports its target through Lua.DoFunction. Tags
 * are parsed only in play mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using UnityEngine.EventSystems;

/// <summary>
/// Holds one quad tag's parameters, plus its glyph corners filled in from the mesh.
/// </summary>
public class ImageInfo
{
    /// <summary>
    /// Index of the first of the placeholder glyph's four vertices.
    /// </summary>
    public int vertexIndex;
    public string atlasName;
    public string spriteName;
    public float width;
    public float height;
    public int count;
    public float offSetY;
    public float size;
    public Vector3 leftTopVertex;
    public Vector3 rightBottomVertex;
}

/// <summary>
/// Holds one link, with startIndex inclusive and endIndex exclusive. Both are character positions
/// of the label in the stripped text.
/// </summary>
public class UrlInfo
{
    public int index;
    public string urlText = string.Empty;
    public string showText = string.Empty;
    public int startIndex = 0;
    public int endIndex = 0;
    public Rect rect = new Rect();
    public Color color;
    public void SetRect(Vector2 LeftTop, Vector2 RightBottom, Color32 color)
    {
        this.color = color;
        // LeftTop.y is the top and RightBottom.y the bottom, with 1 added on each axis. Corners
        // (10,20) and (50,5) give x 10, y 5, width 41 and height 16.
        this.rect = new Rect(LeftTop.x, RightBottom.y, RightBottom.x - LeftTop.x + 1, LeftTop.y - RightBottom.y + 1);
    }
}

public class UIText : UnityEngine.UI.Text, IPointerClickHandler
{
    /// <summary>
    /// Groups 1 and 2 are the atlas and sprite names. Groups 3 to 7 are w, h, c (frame count), o (y
    /// offset) and size.
    /// </summary>
    private static readonly Regex REGEX_IMAGE = new Regex(@"<quad a=(.+?) s=(.+?) w=(\d*\.?\d+%?) h=(\d*\.?\d+%?) c=(\d*\.?\d+%?) o=(\d*\.?\d+%?) size=(\d*\.?\d+%?) />", RegexOptions.Singleline);
    private static readonly Regex REGEX_URL = new Regex(@"<url=(.+?)>(.*?)</url>");
    private string m_text = string.Empty;
    
    private bool isDirty;
    private List<UIGifImage> imagePool = new List<UIGifImage>();
    private List<UrlInfo> urlInfos = new List<UrlInfo>();
    private List<ImageInfo> imageInfos = new List<ImageInfo>();
    private UIVertex leftTopVertex = new UIVertex();
    private UIVertex rightBottomVertex = new UIVertex();
    /// <summary>
    /// These sentinels are reset before each link, so the first vertex compared always replaces
    /// them.
    /// </summary>
    private Vector2 tempLeftTop = new Vector2(float.MaxValue, float.MinValue);
    private Vector2 tempRightButtom = new Vector2(float.MinValue, float.MaxValue);
    
	void Awake()
	{
        isDirty = false;
        // Passes the serialized text through the setter so its tags are parsed at startup.
        this.text = base.text;
	}

    //设置文本文字
    public override string text
    {
        get
        {
            return m_text;
        }
        set
        {
            // Links are stripped before base.text is assigned, so the rendered text shows only
            // labels. Quads are scanned afterwards, so their indices match the rendered
            // characters.
            m_text = value ?? string.Empty;
            GetUrlInfos();
            base.text = m_text;
            GetImageInfos();
        }
    }

    //更新超链接位置
    private void GetUrlInfos()
    {
        urlInfos.Clear();
        if (this.m_text == string.Empty) return;
        if (!Application.isPlaying) return;
        Match match = REGEX_URL.Match(this.m_text);
        while (!string.IsNullOrEmpty(match.Value))
        {
            UrlInfo urlInfo = new UrlInfo();
            urlInfo.urlText = match.Groups[1].Value;
            urlInfo.showText = match.Groups[2].Value;
            urlInfo.index = urlInfos.Count;
            urlInfo.startIndex = match.Index;
            // Exclusive end: a label starting at 5 with length 3 covers characters 5, 6 and 7.
            urlInfo.endIndex = match.Index + urlInfo.showText.Length;
            urlInfos.Add(urlInfo);

            // Only this copy of the link markup is swapped, so a later copy gets its own entry; the
            // search then restarts from the start of the text.
            this.m_text = this.m_text.Remove(match.Index, match.Length).Insert(match.Index, urlInfo.showText);
            match = REGEX_URL.Match(this.m_text);
        }
    }

    private void GetImageInfos()
    {
        imageInfos.Clear();
        if (this.m_text == string.Empty) return;
        if (!Application.isPlaying) return;
        MatchCollection matches = REGEX_IMAGE.Matches(this.m_text);
        foreach (Match match in matches)
        {
            ImageInfo imageInfo = new ImageInfo();
            // Assumes every preceding character emitted four vertices.
            imageInfo.vertexIndex = match.Index * 4;
            imageInfo.atlasName = match.Groups[1].Value;
            imageInfo.spriteName = match.Groups[2].Value;
            imageInfo.width = float.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
            imageInfo.height = float.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture);
            imageInfo.count = int.Parse(match.Groups[5].Value);
            imageInfo.offSetY = float.Parse(match.Groups[6].Value, CultureInfo.InvariantCulture);
            imageInfo.size = float.Parse(match.Groups[7].Value, CultureInfo.InvariantCulture);
            imageInfos.Add(imageInfo);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (urlInfos.Count == 0) return;
        // Needs a GameObject tagged "UICamera". The screen point is converted into this text's
        // local space to match the rects built from the mesh.
        Vector2 localPos = rectTransform.InverseTransformPoint(GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>().ScreenToWorldPoint(eventData.position));
        for (int i = 0; i < urlInfos.Count; i++)
        {
            if (urlInfos[i].rect.Contains(localPos))
            {
                // Every link whose rect contains the point is reported, with its urlText and the
                // screen position.
                Lua.DoFunction("Text", "OnClickUrl", urlInfos[i].urlText, eventData.position);
            }
        }
    }

    protected override void OnPopulateMesh(UnityEngine.UI.VertexHelper toFill)
    {
        base.OnPopulateMesh(toFill);
        // Update reads this flag and places the images from the corners recorded below.
        isDirty = true;
        for (int infoIndex = 0; infoIndex < urlInfos.Count; infoIndex++)
        {
            tempLeftTop.x = float.MaxValue;
            tempLeftTop.y = float.MinValue;
            tempRightButtom.x = float.MinValue;
            tempRightButtom.y = float.MaxValue;
            // Index of the last vertex of the first label character; start 5 gives 23. The check
            // below skips a link whose last glyph is not in the mesh.
            int startIndex = urlInfos[infoIndex].startIndex * 4 + 3;
            int endIndex = (urlInfos[infoIndex].endIndex - 1) * 4 + 3;
            if (endIndex < toFill.currentVertCount)
            {
                int itemCorrdinateCount = urlInfos[infoIndex].endIndex - urlInfos[infoIndex].startIndex;
                for (int i = 0; i < itemCorrdinateCount; i++)
                {
                    // For character k = startIndex + i, vertex 4k is its top-left corner and 4k+2
                    // its bottom-right.
                    int leftTopIndex = startIndex + i * 4 - 3;
                    int rightBottomIndex = startIndex + i * 4 - 1;

                    toFill.PopulateUIVertex(ref leftTopVertex, leftTopIndex);
                    toFill.PopulateUIVertex(ref rightBottomVertex, rightBottomIndex);

                    if (tempLeftTop.x > leftTopVertex.position.x) tempLeftTop.x = leftTopVertex.position.x;
                    if (tempLeftTop.y < leftTopVertex.position.y) tempLeftTop.y = leftTopVertex.position.y;
                    if (tempRightButtom.x < rightBottomVertex.position.x) tempRightButtom.x = rightBottomVertex.position.x;
                    if (tempRightButtom.y > rightBottomVertex.position.y) tempRightButtom.y = rightBottomVertex.position.y;
                    // Grows the rect with each character, so after the loop it bounds the whole
                    // label.
                    urlInfos[infoIndex].SetRect(tempLeftTop, tempRightButtom, leftTopVertex.color);
                }
            }
        }

        for (int infoIndex = 0; infoIndex < imageInfos.Count; infoIndex++)
        {
            if (imageInfos[infoIndex].vertexIndex < toFill.currentVertCount)
            {
                toFill.PopulateUIVertex(ref leftTopVertex, imageInfos[infoIndex].vertexIndex);
                // The bottom-right corner is read before the next lines overwrite it.
                toFill.PopulateUIVertex(ref rightBottomVertex, imageInfos[infoIndex].vertexIndex + 2);

                // Moves vertices 1 to 3 onto vertex 0, leaving the placeholder quad with no area.
                // The UIGifImage is drawn in its place.
                toFill.SetUIVertex(leftTopVertex, imageInfos[infoIndex].vertexIndex + 1);
                toFill.SetUIVertex(leftTopVertex, imageInfos[infoIndex].vertexIndex + 2);
                toFill.SetUIVertex(leftTopVertex, imageInfos[infoIndex].vertexIndex + 3);
                
                imageInfos[infoIndex].leftTopVertex = leftTopVertex.position;
                imageInfos[infoIndex].rightBottomVertex = rightBottomVertex.position;
            }
        }
    }

    void Update()
    {
        if (!isDirty) return;
        isDirty = false;

        ResetImage();
        UpdateImage();
    }

    // 重置image池
    protected void ResetImage()
    {
        // Collects only direct children, including inactive ones. Nested UIGifImages are ignored.
        imagePool.Clear();
        UIGifImage[] gifImages = GetComponentsInChildren<UIGifImage>(true);
        for (int i = 0; i < gifImages.Length; i++)
        {
            if (gifImages[i].transform.parent == transform)
            {
                imagePool.Add(gifImages[i]);
            }
        }

        // Needs one image per link plus one per quad. Only the shortfall is created, and extras
        // are disabled rather than destroyed.
        int imageCount = imageInfos.Count + urlInfos.Count;
        int createCount = imageCount - imagePool.Count;
        for (int i = 0; i < createCount; i++)
        {
            GameObject imageObj = new GameObject("Image");
            imageObj.transform.SetParent(this.rectTransform);
            imageObj.transform.localPosition = Vector3.zero;
            imageObj.transform.localRotation = Quaternion.identity;
            imageObj.transform.localScale = Vector3.one;
            imagePool.Add(imageObj.AddComponent<UIGifImage>());
        }

        for (int i = 0; i < imagePool.Count; i++)
        {
            if(imagePool[i])
            {
                imagePool[i].enabled = i < imageCount;
                imagePool[i].image.enabled = i < imageCount;
                // Raycasts are turned off so clicks reach this text for link detection.
                imagePool[i].image.raycastTarget = false;
            }
        }
    }

    // 设置image
    private void UpdateImage()
    {
        // Links take the first pool slots and quads the rest, matching the count made in
        // ResetImage.
        int usedPoolIndex = 0;
        for (int i = 0; i < urlInfos.Count; i++)
        {
            imagePool[usedPoolIndex].image.sprite = null;
            imagePool[usedPoolIndex].image.color = urlInfos[i].color;
            // The bar is as wide as the link and a tenth of its height, centred on its bottom
            // edge. Anchoring at the text's pivot lets mesh positions be used directly as
            // anchoredPosition.
            imagePool[usedPoolIndex].image.rectTransform.sizeDelta = new Vector2(urlInfos[i].rect.width, urlInfos[i].rect.height / 10);
            imagePool[usedPoolIndex].image.rectTransform.anchorMin = this.rectTransform.pivot;
            imagePool[usedPoolIndex].image.rectTransform.anchorMax = this.rectTransform.pivot;
            imagePool[usedPoolIndex].image.rectTransform.anchoredPosition = new Vector2(urlInfos[i].rect.center.x, urlInfos[i].rect.yMin);
            usedPoolIndex++;
        }

        for (int i = 0; i < imageInfos.Count; i++)
        {
            // Frames are reloaded only when the shown sprite's name differs from the tag's sprite
            // name.
            if (imagePool[usedPoolIndex].image.sprite == null || imagePool[usedPoolIndex].image.sprite.name != imageInfos[i].spriteName)
            {
                imagePool[usedPoolIndex].SetSprite(imageInfos[i].atlasName, imageInfos[i].spriteName, imageInfos[i].count);
            }
            imagePool[usedPoolIndex].image.color = Color.white;
            imagePool[usedPoolIndex].image.rectTransform.sizeDelta = new Vector2(imageInfos[i].width, imageInfos[i].height);
            imagePool[usedPoolIndex].image.rectTransform.anchorMin = this.rectTransform.pivot;
            imagePool[usedPoolIndex].image.rectTransform.anchorMax = this.rectTransform.pivot;
            // Example: left edge 10 and size 20 give x 20. Bottom -30, height 24 and offset 2 give
            // y -20.
            imagePool[usedPoolIndex].image.rectTransform.anchoredPosition = new Vector2(imageInfos[i].leftTopVertex.x + imageInfos[i].size / 2, imageInfos[i].rightBottomVertex.y + imageInfos[i].height / 2  - imageInfos[i].offSetY);
            usedPoolIndex++;
        }
    }

    public void CheckRect(Vector2 tempLeftTop, Vector2 tempRightButtom, int index, Color32 color)
    {
    }
}
