/*
 * Keeps static account and login state, such as the user id, token, channel, bound name and a
 * short-lived password, for other code and Lua scripts to read and write. It also exposes login,
 * logout, exit, payment and role-data entry points that Lua can call. As shown, each entry point
 * either does nothing or writes its own name, or the values it was given, to the Unity log, and
 * then returns. No method here reads or writes the static fields.
 */
using UnityEngine;
using System;
using LuaInterface;

public class Lua980xij
{
    public static string user_id;     //玩家Id
    public static string user_token;    //bind 時需要
    public static string user_ChannelId;  //通道Id   
    public static string user_GoogleName; //綁定時需要
    public static string switchAndBindType;  //1: 帳號轉移   ,    2: 帳號綁定

    #region 官方 Password 登入
    public static string officalAccount;
    public static string officalPassword;
    /// <summary>
    /// Lua9splay.NicePlayWebLoginPasswordTime measures a countdown from the same kind of timestamp,
    /// but it reads its own officalGetTime field and not this one.
    /// </summary>
    public static DateTime officalGetTime;  // 取得Password資訊的時間，用途: 顯示"距離有效期剩HHH:MM秒" 
    #endregion

    private static LuaFunction LoginSucceed;
    private static LuaFunction LogOutSucceed;
    private static LuaFunction ExitGameSucceed;
    private static LuaFunction PaySucceed;
    private static LuaFunction CharegeSucceed;

    public static void Init()
    {
        Debug.Log("_980xYiJie  Init");
    }

    public static void _980xYiJie_Login(LuaFunction callBack)
    {
    }

    /// <summary>
    /// Every _Back method takes the same (bool isSuccess, object userData) pair, which matches the
    /// callback shape that the Lua9splay callbacks use.
    /// </summary>
    public static void _980xYiJie_Login_Back(bool isSuccess, object userData)
    {
        UnityEngine.Debug.Log("_980xYiJie_Login_Back");
    }


    //登出
    public static void _980xYiJie_LogOut(LuaFunction callBack)
    {
    }

    public static void _980xYiJie_LogOut_Back(bool isSuccess, object userData)
    {
        UnityEngine.Debug.Log("_980xYiJie_LogOut_Back");

    }


    //退出游戏
    public static void _980xYiJie_ExitGame(LuaFunction callBack)
    {
        UnityEngine.Debug.Log("_980xYiJie_ExitGame");
    }
    public static void _980xYiJie_ExitGame_Back(bool isSuccess, object userData)
    {
    }


    //充值
    public static void _980xYiJie_Pay(LuaFunction callBack, int unitPrice, string unitName, int count, string callBackInfo)
    {

        UnityEngine.Debug.Log("_980xYiJie_Pay");
    }

    public static void _980xYiJie_Pay_Back(bool isSuccess, object userData)
    {
    }

    //充值
    public static void _980xYiJie_Charge(LuaFunction callBack, string unitName, int unitPrice, int count, string callBackInfo)
    {
    }

    public static void _980xYiJie_charge_Back(bool isSuccess, object userData)
    {
    }

    public static void _980xYiJie_SetRoleData(string roleId, string roleName, string roleLevel, string zoneId, string zoneName)
    {
        // string.Format fills the five placeholders in argument order, and a null argument prints
        // as empty text. For example, ("7", "Ann", "3", "1", "S1") logs "id:7 name:Ann lv:3
        // zoneid:1 zoneName:S1".
        Debug.Log(string.Format("_980xYiJie SetRoleData id:{0} name:{1} lv:{2} zoneid:{3} zoneName:{4}", roleId, roleName, roleLevel, zoneId, zoneName));
    }

    /// <summary>
    /// atype is accepted but is not written to the log. The other ten arguments fill placeholders
    /// {0} through {9} in the order they are passed.
    /// </summary>
    public static void _980xYiJie_SetData(int atype, string roleId, string roleName, string roleLevel, string zoneId, string zoneName, string balance, string vip, string partyName, string roleCTime, string roleLevelMTime)
    {
        Debug.Log(string.Format("_980xYiJie SetData id:{0} name:{1} lv:{2} zoneid:{3} zoneName:{4} balance:{5} vip:{6} partyName:{7} roleCTime:{8} LvTime:{9}",roleId, roleName, roleLevel, zoneId, zoneName,balance,vip,partyName,roleCTime,roleLevelMTime));
    }
}
