/*
 * Caches assets loaded through CGResource for Lua callers, using this GameObject's name as the
 * CGResource group. Get answers from the cache or starts a load; LoadCallback stores the first
 * non-null asset per name and calls the Lua function with it, or with no arguments if nothing was
 * loaded. Clear empties both collections and unloads the group.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class CGCache : MonoBehaviour
{
    /// <summary>
    /// Maps an asset name to its index in caches; indices stay valid because entries are only
    /// appended until Clear resets both collections.
    /// </summary>
    private Dictionary<string, int> cacheTable = new Dictionary<string, int>();
    public List<Object> caches = new List<Object>();

    public static CGCache Create(string name)
    {
        GameObject go = new GameObject("CGCache" + name);
        return go.AddComponent<CGCache>();
    }

    public void Get(string assetName, LuaFunction callback)
    {
        int cacheIndex = 0;
        if (this.cacheTable.TryGetValue(assetName, out cacheIndex))
        {
            this.LoadCallback(assetName, this.caches[cacheIndex], callback);
        }
        else
        {
            // The Lua callback travels as the only extra argument and comes back as args[0].
            CGResource.Load(assetName, this.name, this.LoadCallback, callback);
        }
    }

    void LoadCallback(string assetName, Object asset, params object[] args)
    {
        int cacheIndex = 0;
        if (!this.cacheTable.TryGetValue(assetName, out cacheIndex))
        {
            if (asset != null)
            {
                this.caches.Add(asset);
                cacheIndex = this.caches.Count - 1;
                this.cacheTable.Add(assetName, cacheIndex);
            }
        }

        LuaFunction callback = (LuaFunction)args[0];
        if (callback != null)
        {
            if (this.cacheTable.TryGetValue(assetName, out cacheIndex))
            {
                callback.Call(this.caches[cacheIndex]);
            }
            else
            {
                callback.Call();
            }
        }
    }

    public void Clear()
    {
        this.caches.Clear();
        this.cacheTable.Clear();
        CGResource.Unload(this.name);
    }
}
