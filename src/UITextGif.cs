/*
 * Cycles a Text through the strings in texts, showing the next one every interval seconds and
 * wrapping back to the first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Text))]
public class UITextGif : MonoBehaviour
{
    private Text baseText;

    public string[] texts;

    private int index;
    public float interval = 1f;

    private float updateTime;
    /// <summary>
    /// Finds the Text lazily and adds one if none exists.
    /// </summary>
    public Text text
    {
        get
        {
            if (baseText == null)
            {
                baseText = gameObject.GetComponent<Text>();
            }
            if (baseText == null)
            {
                baseText = gameObject.AddComponent<Text>();
            }
            return baseText;
        }
    }

    void Start ()
    {
        index = 0;
	}

    void Update()
    {
        if (texts == null) return;
        if (texts.Length == 0) return;
        // updateTime starts at zero, so the first string appears on the first frame.
        if (Time.time < updateTime) return;
        // Wrapping here also covers the array shrinking while running.
        if (index >= texts.Length) index = 0;
        text.text = texts[index];
        index++;

        updateTime = Time.time + interval;

    }
}
