/*
 * Wraps the Unity Facebook SDK for Lua scripts: static methods start initialisation, login, app
 * requests, link shares and Graph GET calls, and each reports back through a LuaFunction. Init and
 * Login both finish initialisation by activating the app and choosing the native share dialog, and
 * Login then runs DoLogin, which logs out before asking for read permissions. The result handlers
 * share one convention: an empty string means success and any other string is a readable failure
 * message. API differs only in returning the raw response text on success. The PC-prefixed members
 * in the Simulator region return fixed values or do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CGFacebook
{
	private static Facebook.Unity.InitDelegate it;

	static bool pcisInitialized = false;
	/// <summary>
	/// Both flags are read live from the SDK, so they show its current state rather than anything
	/// stored here.
	/// </summary>
	public static bool isInitialized { get { return Facebook.Unity.FB.IsInitialized; } }
	public static bool isLoggedIn { get { return Facebook.Unity.FB.IsLoggedIn; } }
	/// <summary>
	/// Yields an empty string, not null, while no token exists, such as before login or after
	/// logout; userId below follows the same rule.
	/// </summary>
	public static string accessToken { get { {return Facebook.Unity.AccessToken.CurrentAccessToken == null ? string.Empty : Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;} } }
	public static string userId { get { {return Facebook.Unity.AccessToken.CurrentAccessToken == null ? string.Empty : Facebook.Unity.AccessToken.CurrentAccessToken.UserId;} } }

	public static void Init ()
	{
		// With no configured app id, initialisation is skipped; Login has no such check and calls
		// FB.Init regardless.
		if (string.IsNullOrEmpty (ProjectSetting.FacebookId))
			return;
		if (!Facebook.Unity.FB.IsInitialized)
			{
				// The delegate runs once the SDK reports it is ready, so ActivateApp and the
				// native share mode take effect only after initialisation completes.
				Facebook.Unity.FB.Init(delegate{
					Facebook.Unity.FB.ActivateApp ();
					Facebook.Unity.FB.Mobile.ShareDialogMode = Facebook.Unity.ShareDialogMode.NATIVE;
				});
			} 
	}

	/// <summary>
	/// Works whether or not Init ran first: if the SDK is not ready, DoLogin is deferred into the
	/// init callback, otherwise it runs at once.
	/// </summary>
	public static void Login (LuaInterface.LuaFunction callback, string permissions)
	{
		if(!Facebook.Unity.FB.IsInitialized)
		{
			Facebook.Unity.FB.Init(delegate{
				Facebook.Unity.FB.ActivateApp ();
				Facebook.Unity.FB.Mobile.ShareDialogMode = Facebook.Unity.ShareDialogMode.NATIVE;
				DoLogin(callback, permissions);
			});
		}
		else
		{
			DoLogin(callback, permissions);
		}
	}

	static void DoLogin (LuaInterface.LuaFunction callback, string permissions)
	{
		// Logging out first discards any existing session, so each Login asks the user again with
		// the requested permissions.
		Facebook.Unity.FB.LogOut();
		// permissions is a comma list split without trimming: "email,public_profile" gives two
		// names, but "email, public_profile" keeps a leading space on the second; a null string
		// throws here.
		Facebook.Unity.FB.LogInWithReadPermissions (permissions.Split(','), delegate (Facebook.Unity.ILoginResult result) {
			// The checks run in order, so a result carrying both an error and Cancelled reports
			// the error. A non-empty raw response counts as success and is passed on as an empty
			// string.
			if(callback == null)
				return;
			if (result == null)
			{
				callback.Call ("Null Response !!");
			}
			else if (!string.IsNullOrEmpty (result.Error))
			{
				callback.Call ("Error !! " + result.Error);
			}
			else if (result.Cancelled)
			{
				callback.Call ("Cancelled !!");
			}
			else if (!string.IsNullOrEmpty (result.RawResult))
			{
				callback.Call (string.Empty);
			}
			else
			{
				callback.Call ("Empty Response !!");
			}
		});
	}

	/// <summary>
	/// All arguments arrive as strings from Lua. An empty to or excludeIds becomes null and an
	/// empty maxRecipients becomes 0; any other maxRecipients must be integer text, since int.Parse
	/// throws otherwise ("5" passes, "five" does not).
	/// </summary>
	public static void AppRequest (string message, string to, string excludeIds, string maxRecipients, string data, string title, LuaInterface.LuaFunction callback)
	{
		// The recipient filter is fixed to app_non_users whatever the arguments are.
		Facebook.Unity.FB.AppRequest (message,
		                             string.IsNullOrEmpty (to) ? null : to.Split (','), 
		                             new List<object> { "app_non_users" },
		                             string.IsNullOrEmpty (excludeIds) ? null : excludeIds.Split (','),
		                             (string.IsNullOrEmpty (maxRecipients) ? 0 : int.Parse (maxRecipients)),
		                             data,
		                             title,
		                             delegate (Facebook.Unity.IAppRequestResult result) {
			if(callback == null)
				return;
			if (result == null)
			{
				callback.Call ("Null Response !!");
			}
			else if (!string.IsNullOrEmpty (result.Error))
			{
				callback.Call ("Error !! " + result.Error);
			}
			else if (result.Cancelled)
			{
				callback.Call ("Cancelled !!");
			}
			else if (!string.IsNullOrEmpty (result.RawResult))
			{
				callback.Call (string.Empty);
			}
			else
			{
				callback.Call ("Empty Response !!");
			}
		});
	}

	public static void Share (string link, string title, string description, string Image, LuaInterface.LuaFunction callback)
	{
		// link and Image must be absolute URIs, because System.Uri throws on null, empty or
		// relative text before the share dialog opens.
		Facebook.Unity.FB.ShareLink (new System.Uri (link), title, description, new System.Uri (Image), delegate (Facebook.Unity.IShareResult result) {
			if(callback == null)
				return;
			if (result == null)
			{
				callback.Call ("Null Response !!");
			}
			else if (!string.IsNullOrEmpty (result.Error))
			{
				callback.Call ("Error !! " + result.Error);
			}
			else if (result.Cancelled)
			{
				callback.Call ("Cancelled !!");
			}
			else if (!string.IsNullOrEmpty (result.RawResult))
			{
				callback.Call (string.Empty);
			}
			else
			{
				callback.Call ("Empty Response !!");
			}
		});
	}

	public static void APIFriends (LuaInterface.LuaFunction creatluatable ,LuaInterface.LuaFunction callback)
	{
		// Unlike the methods above, this handler calls callback without a null check, so both Lua
		// functions must be supplied.
		Facebook.Unity.FB.API ("me/friends", Facebook.Unity.HttpMethod.GET, delegate (Facebook.Unity.IGraphResult result) {
			if (result == null)
			{
				callback.Call ("Null Response !!");
			}
			else if (!string.IsNullOrEmpty (result.Error))
			{
				callback.Call ("Error !! " + result.Error);
			}
			else if (result.Cancelled)
			{
				callback.Call ("Cancelled !!");
			}
			else if (!string.IsNullOrEmpty (result.RawResult))
			{
				// On success the response must be a dictionary whose data entry is a list of
				// objects with an id field. Each id goes to creatluatable as a string, one call
				// per friend, and callback gets the empty string only after the last one; any
				// other shape makes a cast throw inside the handler.
				IDictionary<string, object> resultDict = result.ResultDictionary;
				List<object> dataList = (List<object>)resultDict ["data"];
				
				foreach (object item in dataList) {
					Dictionary<string, object> entry = (Dictionary<string, object>)item;
					
					creatluatable.Call (entry ["id"].ToString ());
				}
			
				callback.Call (string.Empty);
			}
			else
			{
				callback.Call ("Empty Response !!");
			}
		});
	}

	public static void APIAppRequests (LuaInterface.LuaFunction creatluatable, LuaInterface.LuaFunction callback)
	{
		Facebook.Unity.FB.API ("me/apprequests", Facebook.Unity.HttpMethod.GET, delegate (Facebook.Unity.IGraphResult result) {
			if (result == null)
			{
				callback.Call ("Null Response !!");
			}
			else if (!string.IsNullOrEmpty (result.Error))
			{
				callback.Call ("Error !! " + result.Error);
			}
			else if (result.Cancelled)
			{
				callback.Call ("Cancelled !!");
			}
			else if (!string.IsNullOrEmpty (result.RawResult))
			{
				IDictionary<string, object> resultDict = result.ResultDictionary;
				List<object> dataList = (List<object>)resultDict ["data"];
				
				foreach (object item in dataList) {
					Dictionary<string, object> entry = (Dictionary<string, object>)item;
					// This is the same walk as APIFriends, but the id is read from each request's
					// nested from object, so a sender with several requests is reported once per
					// request.
					Dictionary<string, object> sender = (Dictionary<string, object>)entry ["from"];
					
					creatluatable.Call (sender ["id"].ToString ());
				}
				
				callback.Call (string.Empty);
			}
			else
			{
				callback.Call ("Empty Response !!");
			}
		});
	}

	/// <summary>
	/// api is any Graph path read with GET, e.g. "me". On success the caller gets the raw response
	/// text itself, so it has to tell success from the fixed failure messages by content.
	/// </summary>
	public static void API (string api, LuaInterface.LuaFunction callback)
	{
		Facebook.Unity.FB.API (api, Facebook.Unity.HttpMethod.GET, delegate (Facebook.Unity.IGraphResult result) {
			if (result == null)
			{
				callback.Call ("Null Response !!");
			}
			else if (!string.IsNullOrEmpty (result.Error))
			{
				callback.Call ("Error !! " + result.Error);
			}
			else if (result.Cancelled)
			{
				callback.Call ("Cancelled !!");
			}
			else if (!string.IsNullOrEmpty (result.RawResult))
			{
				callback.Call (result.RawResult);
			}
			else
			{
				callback.Call ("Empty Response !!");
			}
		});
	}

	public static void Logout ()
	{
		Facebook.Unity.FB.LogOut();
	}

	#region Simulator
	/// <summary>
	/// These PC members return fixed values or do nothing, so a caller sees an uninitialised,
	/// logged-out state.
	/// </summary>
	public static bool PcisInitialized {
		get {
			return false;
		}
	}
	public static string PCaccessToken {
		get {
			return string.Empty;
		}
	}
	public static string PCuserId {
		get {
			return string.Empty;
		}
	}
	public static bool PCIsLoggedIn {
		get {
			return false;
		}
	}

	public static void PCLogout ()
	{
	}

	public static void PCFBLoginInit (string iScope)
	{
	}
	
	public static void PCShareDialog ()
	{
	}
	
	public static void PCFBLogin (LuaInterface.LuaFunction callback, LuaInterface.LuaFunction failcallback)
	{
	}

	public static void PCAPIAppRequests (LuaInterface.LuaFunction creatluatable ,LuaInterface.LuaFunction callback)
	{
	}

	#endregion Simulator
}
