/*
 * Static bridge between Lua and an Android Java purchase plugin. Init stores three Lua callbacks
 * and creates the receiver object, and Buy sends the order to the plugin. PayCompleted, PayFail
 * and PayBack forward results from FridayReceiver to the matching callback when one is set.
 */
using UnityEngine;
using LuaInterface;

public static class FridayCashFlow
{
	static LuaFunction luaBuyFridaySucceess;
	static LuaFunction luaBuyFridayFail;
	static LuaFunction luaBuyFridayBack;

	static GameObject obj = null;
	
	public static void Init(LuaFunction success, LuaFunction fail, LuaFunction back)
	{
		luaBuyFridaySucceess = success;
		luaBuyFridayFail = fail;
		luaBuyFridayBack = back;

		// The receiver object is created once; later Init calls only replace the callbacks.
		if(obj == null)
		{
			obj = new GameObject("FridayReceiver");
			obj.AddComponent<FridayReceiver>();
		}
	}

	public static void Buy(ushort productPirce, string productName, string CustID)
	{
		Debug.LogWarningFormat("[Buy]productPirce = {0}", productPirce);
		Debug.LogWarningFormat("[Buy]productName = {0}", productName);
		Debug.LogWarningFormat("[Buy]CustID = {0}", CustID);

		using (AndroidJavaClass jc = new AndroidJavaClass("com.lorsavex.unity.FridayPlugin"))
		{
			AndroidJavaObject fridayInstane = jc.CallStatic<AndroidJavaObject>("instance", new object[] {});
			// The price is widened to double for the Java call, and the plugin object is disposed
			// after the call.
			fridayInstane.Call("SetInfoToBuy", productName, (double)productPirce, CustID);
			fridayInstane.Dispose();
		}
	}

	public static void PayCompleted(string sn_data)
	{
		if(luaBuyFridaySucceess != null)
		{
			luaBuyFridaySucceess.Call(sn_data);
		}
	}

	public static void PayFail(string result)
	{
		if(luaBuyFridayFail != null)
		{
			luaBuyFridayFail.Call(result);
		}
	}

	public static void PayBack(string result)
	{
		if(luaBuyFridayBack != null)
		{
			luaBuyFridayBack.Call(result);
		}
	}
}
