/*
 * Hands out copies of one named asset and takes them back for reuse. The first Get loads the asset
 * and keeps an inactive copy under the pool as a template. Each later request pops a recovered
 * object or clones that template, and the result reaches the Lua callback parented to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class CGPool : MonoBehaviour
{
	GameObject cache;
	string assetName = string.Empty;
	Stack<GameObject> pool = new Stack<GameObject>();
	
	public static CGPool Create(string assetName)
    {
		GameObject cgpool = new GameObject("CGPool" + assetName);
		CGPool pool = cgpool.AddComponent<CGPool>();
		pool.assetName = assetName;
		return pool;
	}

	public void Get(LuaInterface.LuaFunction callback, params object[] args)
    {		
		if(cache == null)
        {
			CGResource.Load(assetName, string.Empty, LoadCallback, callback, args);
		}
        else
        {
			LoadCallback(assetName, cache, callback, args);
		}
	}

	void LoadCallback(string assetName, UnityEngine.Object asset, params object[] args)
    {
		if(asset == null)
			return;
			
		if(cache == null)
        {
			cache = Instantiate(asset) as GameObject;
			cache.gameObject.SetActive(false);
			cache.name = "Cached_" + assetName;
			cache.transform.SetParent(this.transform);
			cache.transform.localPosition = Vector3.zero;
			cache.transform.localRotation = Quaternion.identity;
			cache.transform.localScale = Vector3.one;
		}
			
		if(cache == null)
			return;

		// Clones keep the template's inactive state and recovered objects were deactivated, so the
		// caller has to activate what it receives.
		GameObject go = pool.Count > 0 ? pool.Pop() : Instantiate(cache, transform, true);
		go.name = assetName + "_";
		// On the cached path args holds the callback followed by the whole extra-argument array
		// from Get, and that array becomes the callback's second argument.
		LuaInterface.LuaFunction callback = (LuaInterface.LuaFunction)args[0];
		if(callback != null)
			callback.Call(go, args[1]);
	}

	public void Recover(GameObject go)
    {
		go.name = "Pooled_" + assetName;
		go.SetActive(false);
		go.transform.SetParent(this.transform);
		pool.Push(go);
	}
}
