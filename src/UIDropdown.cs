/*
 * Extends Dropdown so scripts can register listeners for value changes and can veto the clicks
 * that open the list. Listeners are called when value is set through this class's property, and
 * also each time the option list is destroyed. That happens when the list closes, so closing it
 * notifies listeners even if the choice didn't change. Most overrides just pass through to the
 * base.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using LuaInterface;

public class UIDropdown : Dropdown
{
    private LuaFunction mOnPointerClick;
    /// <summary>
    /// Because this is a set, registering the same function twice still calls it once per trigger.
    /// </summary>
    private HashSet<LuaFunction> listeners = new HashSet<LuaFunction>();

    /// <summary>
    /// The new keyword hides the base property, so an assignment made through a Dropdown-typed
    /// reference skips the listeners.
    /// </summary>
    public new int value
    {
        get
        {
            return base.value;
        }
        set
        {
            base.value = value;
            OnTrigged();
        }
    }

    public void AddOption(string option)
    {
        List<string> options = new List<string>(1);
        options.Add(option);
        base.AddOptions(options);
    }

    public void AddListener(LuaFunction luaFunction)
    {
        if(!listeners.Contains(luaFunction))
        {
            listeners.Add(luaFunction);
        }
    }

    public void SetPointerClickListener(LuaFunction onPointerClick)
    {
        mOnPointerClick = onPointerClick;
    }

    void OnTrigged()
    {
        foreach(LuaFunction luaFunction in listeners)
        {
            luaFunction.Call(this.value);
        }
    }

    protected override GameObject CreateBlocker(Canvas rootCanvas)
    {
        return base.CreateBlocker(rootCanvas);
    }

    protected override GameObject CreateDropdownList(GameObject template)
    {
        return base.CreateDropdownList(template);
    }

    protected override Dropdown.DropdownItem CreateItem(Dropdown.DropdownItem itemTemplate)
    {
        return base.CreateItem(itemTemplate);
    }

    protected override void DestroyBlocker(GameObject blocker)
    {
        base.DestroyBlocker(blocker);
    }

    protected override void DestroyDropdownList(GameObject dropdownList)
    {
        base.DestroyDropdownList(dropdownList);
        OnTrigged();
    }

    protected override void DestroyItem(Dropdown.DropdownItem item)
    {
        base.DestroyItem(item);
    }

    public override void OnCancel(BaseEventData eventData)
    {
        base.OnCancel(eventData);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // If the click listener returns values, the first is cast to bool, and false stops the
        // list from opening. With no listener or no returned values, the click goes through.
        object[] luaReturnValues = mOnPointerClick != null ? mOnPointerClick.Call() : null;

        if(luaReturnValues != null)
        {
            bool luaResult = (bool)luaReturnValues[0];

            if(luaResult == false)
            {
                return;
            }
        }
        base.OnPointerClick(eventData);
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        base.OnSubmit(eventData);
    }
}
