/*
 * Starts a payment through the Android MyCardSDK Java class and turns its JSON result into Lua
 * callbacks. SDKResult is the deserialization target. Init stores the success and fail callbacks
 * and creates one persistent MyCardReceiver, which passes results back to PayCompleted or
 * PayCancel.
 */
using UnityEngine;
using LuaInterface;
using Newtonsoft.Json;

public class SDKResult
{
	public string ReturnCode { get; set; }

	public string ReturnMsg { get; set; }

	public string PayResult { get; set; }

	public string FacTradeSeq { get; set; }

	public string PaymentType { get; set; }

	public string Amount { get; set; }

	public string Currency { get; set; }

	public string MyCardTradeNo { get; set; }

	public string MyCardType { get; set; }

	public string PromoCode { get; set; }

	public string SerialId { get; set; }
}

public static class MyCardCashFlow
{
	static LuaFunction luaBuyMyCardSucceess;
	static LuaFunction luaBuyyMyCardFail;

	static GameObject obj = null;
	
	public static void Init(LuaFunction success, LuaFunction fail)
	{
		luaBuyMyCardSucceess = success;
		luaBuyyMyCardFail = fail;

		if(obj == null)
		{
			obj = new GameObject("MyCardReceiver");
			obj.AddComponent<MyCardReceiver>();
		}
	}

	public static void StartPay(string iAuthCode, string ObjName, bool sandBoxMode)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("tw.com.mycard.paymentsdk.unity.MyCardSDK"))
		{
			// The sandbox flag is sent as the lowercase text "true" or "false".
			jc.CallStatic("SetIsTestServer", sandBoxMode.ToString().ToLower());
			jc.CallStatic("StartPayment", ObjName, iAuthCode);
		}
	}

	public static void PayCompleted(string result)
	{
		SDKResult payResult = JsonConvert.DeserializeObject<SDKResult>(result);
		// Success needs ReturnCode "1" and PayResult "3" as exact strings and calls the success
		// callback with no arguments; any other result sends the raw JSON to the fail callback.
		if(payResult.ReturnCode == "1" && payResult.PayResult == "3")
		{
			if(luaBuyMyCardSucceess != null)
			{
				luaBuyMyCardSucceess.Call();
			}
		}
		else
		{
			if(luaBuyyMyCardFail != null)
			{
				luaBuyyMyCardFail.Call(result);
			}
		}
	}

	public static void PayCancel(string result)
	{
		if(luaBuyyMyCardFail != null)
		{
			luaBuyyMyCardFail.Call(result);
		}
	}
}
