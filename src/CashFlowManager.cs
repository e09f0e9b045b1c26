/*
 * Routes point purchases to the GoogleIAP store and keeps the Lua success and fail callbacks that
 * GoogleIAP's purchase events call. Init must run first; BuyPoint before Init logs an error and
 * returns.
 */
using UnityEngine;
using LuaInterface;

public static class CashFlowManager
{
	public static LuaFunction luaBuyPointSucceess = null;
	public static LuaFunction luaBuyPointFail;

	static ICashFlowFunction cashFlowFunction;

	public static void Init(LuaFunction success, LuaFunction fail,
	                        string[] productName, string publicKey)
	{
		luaBuyPointSucceess = success;
		luaBuyPointFail = fail;

		cashFlowFunction = GoogleIAP.Instance;
		cashFlowFunction.Init(productName, publicKey);
	}

	public static void BuyPoint(params object[] parameter)
	{
		if(cashFlowFunction == null)
		{
			Debug.LogError("cashFlowFunction == null");
			return;
		}
		cashFlowFunction.BuyPoint(parameter);
	}
}
