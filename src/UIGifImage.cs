/*
 * Animates a UI Image through a list of sprite frames. SetSprite loads the frames from CGAtlas and
 * shows the first one. Update then moves to the next frame every updateInterval seconds. After the
 * last frame it waits for the longer of updateInterval and roundInterval, then starts again from
 * frame 0.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class UIGifImage : MonoBehaviour
{
    private UnityEngine.UI.Image baseImage;
    public float roundInterval;
    public float updateInterval = 0.3f;
    public List<Sprite> sprites = new List<Sprite>();

    private int currentIndex;
    private float nextUpdateTime;

    /// <summary>
    /// Finds the Image on first use, and adds one if the object has none, so callers always get an
    /// Image.
    /// </summary>
    public UnityEngine.UI.Image image
    {
        get
        {
            if (baseImage == null)
            {
                baseImage = gameObject.GetComponent<UnityEngine.UI.Image>();
            }
            if (baseImage == null)
            {
                baseImage = gameObject.AddComponent<UnityEngine.UI.Image>();
            }
            return baseImage;
        }
    }

    // image的名字 image图集的key 几张图组成的动态图
    public void SetSprite(string atlasName, string spriteName, int spriteCount)
    {
        sprites.Clear();
        // For spriteName "run" and spriteCount 3, the frames requested are "run", "run1" and
        // "run2". Any frame CGAtlas does not return is skipped.
        if(spriteCount > 1)
        {
            Sprite sprite = null;
            for (int i = 0; i < spriteCount; i++)
            {
                if (i == 0)
                {
                    sprite = CGAtlas.Get(atlasName, spriteName);
                }
                else
                {
                    sprite = CGAtlas.Get(atlasName, spriteName + i.ToString());
                }
                if (sprite == null) continue;
                sprites.Add(sprite);
            }
            if (sprites.Count > 0)
            {
                image.sprite = sprites[0];
            }
            else
            {
                image.sprite = null;
            }
        }
        else
        {
            // With one frame or fewer, the sprites list stays empty, so Update leaves this static
            // sprite alone.
            image.sprite = CGAtlas.Get(atlasName, spriteName);
        }
        // nextUpdateTime is not reset here, so the new frames start once the current wait ends.
        currentIndex = 0;
    }

    void Update()
    {
        if (Time.time < nextUpdateTime)
        {
            return;
        }
        if(sprites.Count == 0)
        {
            return;
        }
        image.sprite = sprites[currentIndex];
        nextUpdateTime = Time.time + updateInterval;
        currentIndex++;
        if (currentIndex >= sprites.Count)
        {
            // With updateInterval 0.3 and roundInterval 1, the last frame is held for 1 second
            // before the loop restarts.
            nextUpdateTime = Time.time + Mathf.Max(updateInterval, roundInterval);
            currentIndex = 0;
        }
    }
}
