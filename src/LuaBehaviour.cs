/*
 * Connects Unity GameObjects to Lua code in two ways. LuaBehaviour turns the object's name into a
 * Lua table name, publishes its transform and gameObject under that name, and forwards Awake,
 * Start and click messages to the functions of the same name in that table. It skips the call when
 * Lua is not initialized. LuaEventListener instead keeps a per-component map from event key to Lua
 * function. It calls the matching function with the self object first whenever a Unity lifecycle
 * or trigger message arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LuaInterface;


public class LuaBehaviour : MonoBehaviour
{
    public LuaBehaviour()
    {
    }

    void Awake()
    {
        // Awake runs before Start, so the transform and gameObject entries are not yet published
        // at this point. The object is passed as an argument instead.
        DoFunction("Awake", this.gameObject );
    }

    // Use this for initialization
    void Start()
    {
        if (Lua.initialized)
        {
            LuaState lua = Lua.luaState;
            // The same name mapping as in DoFunction is used, so "UI_Bag(Clone)" becomes "UIBag"
            // and the value is stored at "UIBag.transform". Replace acts on every "UI_" in the
            // name, not only on a leading one.
            lua[name.Replace("UI_", "UI").Replace("(Clone)", string.Empty) + ".transform"] = transform;
            lua[name.Replace("UI_", "UI").Replace("(Clone)", string.Empty) + ".gameObject"] = gameObject;
        }
        DoFunction("Start");
    }

    void OnClick()
    {
        DoFunction("OnClick");
    }

    void OnClickEvent(GameObject go)
    {
        // This sends the same Lua "OnClick" function as the plain OnClick message, but adds the
        // clicked object as an argument.
        DoFunction("OnClick", go);
    }

    protected object[] DoFunction( string func, params object[] args )
    {
        if (Lua.initialized)
        {
            // The function returns whatever Lua.DoFunction returns for the named table and
            // function. When Lua is not initialized it returns null instead.
            return Lua.DoFunction(name.Replace("UI_", "UI").Replace("(Clone)", string.Empty), func, args);
        }
        else
        {
            return null;
        }
    }

    void OnDestroy()
    {
    }
}

/// <summary>
/// 挂载此脚本后，ગ明础此物件Event Listener得物件
/// </summary>
public class LuaEventListener : MonoBehaviour
{
    public object self;
    Dictionary<string, LuaFunction> listeners;

    /// <summary>
    /// 外部Lua不允篓Instance Event Listener得
    /// 使用AddConponent<LuaEventListener>()
    ///      AddListener("OnClick"， OnClickFunction); 
    /// </summary>
    public void AddListener(string key, LuaFunction function)
    {
        // The map is created on first use. Adding a key that already exists replaces the old
        // function, so each key holds at most one handler.
        if(listeners==null) listeners = new System.Collections.Generic.Dictionary<string, LuaFunction>();
        if (listeners.ContainsKey(key))
            listeners[key] = function;
        else
            listeners.Add(key, function);
    }

    public void OnEvent(string key)
    {
        OnLuaEvent(key);
    }

    void OnLuaEvent(string key, params object[] args)
    {
        // A component added with AddComponent on an active object has its Awake run before
        // AddListener can be called. In that case listeners is still null here and the "Awake"
        // event is dropped.
        if(listeners==null)
            return;

        LuaFunction luaFunction;
        bool ret = listeners.TryGetValue(key, out luaFunction);
        if (!ret)
        {
            return;
        }
        // The Lua function always receives self first, then any extra arguments. For example, the
        // "TriggerEnter" key is called with (self, other).
        luaFunction.Call(new[] { self }.Concat(args).ToArray());
    }

    void Awake()
    {
        OnLuaEvent("Awake");
    }

    // Use this for initialization
    void Start()
    {
        OnLuaEvent("Start");
    }

    void OnDestroy()
    {
        OnLuaEvent("OnDestroy");
    }

    void OnEnable()
    {
        OnLuaEvent("OnEnable");
    }

    void OnDisable()
    {
        OnLuaEvent("OnDisable");
    }

    void OnTriggerEnter(Collider other)
    {
        OnLuaEvent("TriggerEnter", other);
    }

    void OnTriggerExit(Collider other)
    {
        OnLuaEvent("TriggerExit", other);
    }
}
