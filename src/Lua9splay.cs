/*
 * Holds static account state, a password timestamp and rating and dialog result fields that Lua
 * code can read and set. It also exposes entry points for init, auth, purchase, web login, account
 * switching and binding, transfer and rating, whose bodies are empty as shown. The only methods
 * with logic read that state. NicePlayWebLoginPasswordTime turns officalGetTime into a countdown
 * text for a 180-second window, and IsGoogleAccount checks whether a bound name is present.
 * officalGetTime must therefore be set at the moment the password is obtained before the countdown
 * means anything.
 */
using System;
using LuaInterface;
using UnityEngine;
using Pathfinding;

public static class Lua9splay 
{
    public static string user_id;     //玩家Id
    public static string user_token;    //bind 時需要
    public static string user_GoogleName; //綁定時需要
    public static string switchAndBindType;  //1: 帳號切換     3: 帳號綁定

    public static string officalAccount;
    public static string officalPassword;
    public static DateTime officalGetTime;  // 取得Password資訊的時間，用途: 顯示"距離有效期剩HHH:MM秒" 

    public static void Init()
    {
    }
    #region 9splay

    private static LuaFunction AuthSucceed;
    private static LuaFunction iOSInitSucceed;
    private static LuaFunction PurchaseSucceed;
    private static LuaFunction WebLoginSucceed;
    private static LuaFunction AccountSwitchAndBindSucceed;
    private static LuaFunction TransferAccountSucceed;
    private static LuaFunction NewStarRatingSucceed;
    private static LuaFunction ShowVipDialogSucceed;

    public static void NicePlayiOSInit(string[] productIDs, LuaFunction callBack, object userData = null)
    {
    }

    private static void NicePlayiOSInit_OnCallback(
         bool isSuccess
       , object userData)
    {
    }

    public static void NicePlayAuth(LuaFunction callBack, object userData = null)
    {
    }

    private static void NicePlayAuth_OnCallback(
         bool isSuccess
       , object userData)
    {
    }

    public static void NicePlayEventLog(string eventType, string[] args = null)
    {
    }

    public static void NicePlayPurchase(string productID, string orderID, string serverID, string playerID, string publicKey, LuaFunction callBack, object userData = null)
    {
    }

    private static void NicePlayPurchase_OnCallback(
	         bool isSuccess
	       , object userData)
    {
    }

    public static void NicePlaySetToolListInfo(string playerID, string serverID)
    {
    }

    public static void NicePlayWebLogin(LuaFunction callBack, object userData)
    {
    }

    private static void NicePlayWebLogin_OnCallback(
         bool isSuccess
       , object userData)
    {
    }

    public static string NicePlayWebLoginPasswordTime()
    {
        // A stamp equal to or later than the current time falls through to the "expired" text. The
        // default DateTime value is far in the past, so an unset stamp also ends up expired,
        // through the 180-second check below.
        if (System.DateTime.Now > officalGetTime)
        {
            TimeSpan passTime = (System.DateTime.Now - officalGetTime);
            // The password is treated as valid for 180 seconds. The check uses a strict
            // greater-than, so exactly 180.0 seconds elapsed still counts as valid and shows
            // "00:00", while 180.5 seconds counts as expired.
            if (passTime.TotalSeconds > 180)
            {
                return "已過期";
            }
            else
            {
                // The cast to int truncates the elapsed time, so the countdown rounds in the
                // player's favour. For example, 65.9 seconds elapsed becomes 65, which leaves 115
                // seconds, or 1 minute 55 seconds.
                TimeSpan remainTime = new TimeSpan(0, 0, 180 - (int)passTime.TotalSeconds);
                // The remaining time is at most 180 seconds, so Minutes is only ever 0 to 3 and
                // hours never appear. The 115-second example prints "01:55", and 180 seconds
                // prints "03:00".
                return string.Format("{0:00}:{1:00}", remainTime.Minutes, remainTime.Seconds);
            }
        }
        else
        {
            return "已過期";
        }
    }
    public static void NicePlayAccountSwitchAndBind(LuaFunction callBack, object userData)
    {
    }

    private static void NicePlayAccountSwitchAndBind_OnCallback(
         bool isSuccess
       , object userData)
    {
    }
    public static bool IsGoogleAccount()
    {
        // Whether the account is a Google account depends only on user_GoogleName: both null and
        // "" give false, and any other text, even whitespace, gives true.
        return !string.IsNullOrEmpty(user_GoogleName);
    }

    public static void NicePlayTransferAccount(string playerID,string level,  LuaFunction callBack, object userData)
    {
    }
    private static void NicePlayTransferAccount_OnCallback(
         bool isSuccess
       , object userData)
    {
    }

    public static void NicePlayCopyTextToClipboard(string text)
    {
    }
    #region performance monitering
    public static void NicePlayNewStarRating(string serverID, string roleID, LuaFunction callBack, object userData)
    {
    }

    private static void NicePlayNewStarRating_OnCallback(
         bool isSuccess
       , object userData)
    {
    }

    /// <summary>
    /// These public static fields can be read directly from Lua. They keep whatever was last
    /// assigned to them until it is overwritten.
    /// </summary>
    public static int starRatingCode;
    public static int starRatingSelection;
    public static string starRatingMessage;

    public static void NicePlayShowVipDialog(LuaFunction callBack, object userData)
    {
    }

    private static void NicePlayShowVipDialog_OnCallback(
         bool isSuccess
       , object userData)
    {
    }


    public static int showVipDialogCode;
    public static string showVipDialogMessage;
    #endregion
    #endregion
}
