using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// The purpose of this script is to customize the drag threshold using percentages rather than pixels.
/// </summary>

[RequireComponent(typeof(EventSystem))]
public class AutoDragThreshold : MonoBehaviour
{
    // 设置成屏幕宽度的多少倍作为拖动阈值  
    public float threshold = 0.01f;

    void Start()
    {
        EventSystem eventSystem = GetComponent<EventSystem>();

        if(eventSystem != null)
        {
            // Computed once at Start, so a later resolution change is not applied. For example,
            // 1920 × 0.01 = 19.2 gives 19 pixels.
            eventSystem.pixelDragThreshold = Mathf.FloorToInt(Screen.width * threshold);
        }
    }
}
