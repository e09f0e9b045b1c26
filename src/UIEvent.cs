/*
 * Receives every pointer, drag, selection and submit event on its object and forwards each to
 * listeners registered for that event type, both C# delegates and script functions. Each handler
 * first stores the incoming data in the public eventData field, because listeners receive only
 * this component. Clicks can play a sound, and presses can briefly scale the object up. OnEndEdit
 * lets other code raise Submit with eventData cleared.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using LuaInterface;

public class UIEvent : MonoBehaviour,
IBeginDragHandler,
ICancelHandler,
IDeselectHandler,
IDragHandler,
IDropHandler,
IEndDragHandler,
IInitializePotentialDragHandler,
IMoveHandler,
IPointerClickHandler,
IPointerDownHandler,
IPointerEnterHandler,
IPointerExitHandler,
IPointerUpHandler,
IScrollHandler,
ISelectHandler,
ISubmitHandler,
IUpdateSelectedHandler
{
    /// <summary>
    /// The press scale factor and tween time in seconds: a resting scale of 1 grows to 1.1 over 0.1
    /// s on press and returns on release.
    /// </summary>
    const float pressScale = 1.1f;
    const float scaleDuration = 0.1f;

    public int clickAudioId = 0;
    public bool clickScale = false;
    /// <summary>
    /// Holds any value a caller attaches; listeners can read it through the UIEvent they receive.
    /// </summary>
    public object parameter = null;
    /// <summary>
    /// Holds the data of the latest event and is overwritten by each handler. It is not cleared
    /// afterwards, except by OnEndEdit.
    /// </summary>
    public BaseEventData eventData = null;

    /// <summary>
    /// Captured once in Start, so later changes to the scale aren't taken as the resting scale.
    /// </summary>
    Vector3 defaultScale = Vector3.one;

    /// <summary>
    /// Both maps are keyed by event type, and each type gets its list on first registration.
    /// </summary>
    Dictionary<EventTriggerType, List<Action<UIEvent>>> eventDelegates = new Dictionary<EventTriggerType, List<Action<UIEvent>>>();
    Dictionary<EventTriggerType, List<LuaFunction>> luaEventDelegates = new Dictionary<EventTriggerType, List<LuaFunction>>();

    void Start()
    {
        defaultScale = transform.localScale;
    }

    /// <summary>
    /// Removes all listeners of both kinds for every event type at once.
    /// </summary>
    public void ClearListener()
    {
        eventDelegates.Clear();
        luaEventDelegates.Clear();
    }

    /// <summary>
    /// Registering a delegate that is already in the list is ignored, so it fires once per event.
    /// </summary>
    public void SetListener(EventTriggerType triggerType, Action<UIEvent> eventDelegate)
    {
        if(!eventDelegates.ContainsKey(triggerType))
        {
            eventDelegates.Add(triggerType, new List<Action<UIEvent>>());
        }

        if(!eventDelegates[triggerType].Contains(eventDelegate))
        {
            eventDelegates[triggerType].Add(eventDelegate);
        }
    }

    public void SetListener(EventTriggerType triggerType, LuaFunction eventDelegate)
    {
        if(!luaEventDelegates.ContainsKey(triggerType))
        {
            luaEventDelegates.Add(triggerType, new List<LuaFunction>());
        }

        if(!luaEventDelegates[triggerType].Contains(eventDelegate))
        {
            luaEventDelegates[triggerType].Add(eventDelegate);
        }
    }

    void CallEventDelegate(EventTriggerType triggerType)
    {
        // C# listeners run before script listeners. An exception in one is logged and the rest
        // still run. Each list is copied first, so a listener may change the listeners.
        if(eventDelegates.ContainsKey(triggerType))
        {
            foreach(Action<UIEvent> action in eventDelegates[triggerType].ToArray())
            {
                try
                {
                    action(this);
                }
                catch(Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        if(luaEventDelegates.ContainsKey(triggerType))
        {
            foreach(LuaFunction luaFunction in luaEventDelegates[triggerType].ToArray())
            {

                try
                {
                    luaFunction.Call(this);
                }
                catch(Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    /// <summary>
    /// Each handler below follows the same pattern: record eventData, then notify the listeners for
    /// its matching type.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.BeginDrag);
    }

    public void OnCancel(BaseEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.Cancel);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.Deselect);
    }

    public void OnDrag(PointerEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.Drag);
    }

    public void OnDrop(PointerEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.Drop);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.EndDrag);
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.InitializePotentialDrag);
    }

    public void OnMove(AxisEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.Move);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A sound plays only for ids 1 through 65535, so 0, negative or larger values stay silent.
        // The sound starts before any listener runs.
        if(clickAudioId > 0 && clickAudioId <= ushort.MaxValue)
        {
            CGAudio.PlaySound((ushort)clickAudioId);
        }
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.PointerClick);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(clickScale)
        {
            // The tween targets a multiple of defaultScale rather than the current scale, so
            // repeated presses don't compound.
            this.transform.DOScale(defaultScale * pressScale, scaleDuration);
        }
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.PointerDown);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.PointerEnter);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.PointerExit);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(clickScale)
        {
            this.transform.DOScale(defaultScale, scaleDuration);
        }
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.PointerUp);
    }

    public void OnScroll(PointerEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.Scroll);
    }

    public void OnSelect(BaseEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.Select);
    }

    public void OnUpdateSelected(BaseEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.UpdateSelected);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        this.eventData = eventData;
        CallEventDelegate(EventTriggerType.Submit);
    }

    /// <summary>
    /// Carries no event data and raises Submit rather than a separate type. Submit listeners
    /// therefore also see edits ending, and can tell them apart by eventData being null.
    /// </summary>
    public void OnEndEdit()
    {
        eventData = null;
        CallEventDelegate(EventTriggerType.Submit);
    }
}
