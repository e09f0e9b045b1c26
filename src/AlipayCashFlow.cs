/*
 * Bridges to an Android Java payment object. Init reads the current Unity activity and builds the
 * Java object with it. Buy passes its eight order strings, in the same order, to that object's Pay
 * method. Init must run before Buy, which uses the stored object.
 */
using UnityEngine;
using LuaInterface;

public static class AlipayCashFlow
{
	static AndroidJavaClass UnityPlayerInstance;
	static AndroidJavaObject UnityCurrentActivity;
	static AndroidJavaObject AlipaySDKClass;

	public static void Init()
	{
		UnityPlayerInstance = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		UnityCurrentActivity = UnityPlayerInstance.GetStatic<AndroidJavaObject>("currentActivity");

		AlipaySDKClass = new AndroidJavaObject("com.GalraLin.ugwing_pure.alipaymanager", UnityCurrentActivity);
	}

	public static void Buy(
		string s_appid, string s_seller, string s_Key, string s_notify_url,
		string s_out_trade_no, string s_Title, string s_body, string s_total_fee)
	{
		string orderInfo = AlipaySDKClass.Call<string>("Pay", s_appid, s_seller, s_Key,
		                                               s_notify_url, s_out_trade_no,
		                                               s_Title, s_body, s_total_fee);
	}
}
