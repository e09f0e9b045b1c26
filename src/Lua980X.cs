/*
 * Lazily creates one persistent component that reports player logins and payments to HTTP
 * endpoints as form posts. The static API_ methods start coroutines on that component. Login
 * reports first fetch and cache the public IP, and both reports are skipped when
 * Artifact.Channel_text is empty.
 */
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

public class Lua980X : MonoBehaviour
{
    private static Lua980X instance = null;
    public float LoginProcessTimeOut = 60;

    /// <summary>
    /// Endpoint of the public IP lookup service. Its JSON reply is read for an "ip" key.
    /// </summary>
    private string PublicIP_API = "https://api.ipify.org?format=json";//[QUARIZO] IP API
    private string m_loginApiURL = "http://game.example/index.php?r=game-api/login";//[QUARIZO] login API
    private string m_paymentApiURL = "http://game.example/index.php?r=game-api/payment-log";//[QUARIZO] payment API

    public string loginApiURL
    {
        get
        {
            return m_loginApiURL;
        }
    }
    public string paymentApiURL
    {
        get
        {
            return m_paymentApiURL;
        }
    }

    /// <summary>
    /// Replaces only the login endpoint; the payment endpoint keeps its value.
    /// </summary>
    public void SetApiURL(string url)
    {
        m_loginApiURL = url;
    }

    public static Lua980X Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject gameObject = new GameObject("Lua980X");
                instance = gameObject.AddComponent<Lua980X>();
                DontDestroyOnLoad(gameObject);
            }

            return instance;
        }
    }

    public static void API_PlayerPayment(string amount, string uid, string account, string serverId, string getMoney, string type, string out_trade_no)
    {
        Instance.StartCoroutine(Instance.PlayerPayment(amount, uid, account, serverId, getMoney, type, out_trade_no));
    }
    public IEnumerator PlayerPayment(string amount, string uid, string account, string serverId, string getMoney, string type, string out_trade_no)
    {
        // Without a channel text the payment is dropped silently, whereas PlayerInfo logs an error
        // in the same case.
        if (string.IsNullOrEmpty(Artifact.Channel_text)) yield break;
        //post info
        WWWForm data = new WWWForm();
        data.AddField("amount", amount);
        data.AddField("channel_sn", Artifact.Channel_no);
        data.AddField("player_id", uid);
        data.AddField("account", account);
        data.AddField("server_no", serverId);
        // Uses the device's local time as formatted by the current culture.
        data.AddField("pay_time", DateTime.Now.ToString());
        data.AddField("gold", getMoney);
        data.AddField("type", type);
        data.AddField("out_trade_no", out_trade_no);

        var www = new WWW(paymentApiURL, data);
        yield return www;

        // The server reply is logged at error level whether the request succeeded or failed.
        Debug.LogErrorFormat("[QUARIZO] payment {0}", www.text);

        www.Dispose();
    }

    public static void API_PlayerInfo(string uid, string lv, string serverId, string account)
    {
        Instance.StartCoroutine(Instance.PlayerInfo(uid, lv, serverId, account));
    }
    public IEnumerator PlayerInfo(string uid, string lv, string serverId, string account)
    {
        if (string.IsNullOrEmpty(Artifact.Channel_text))
        {
            Debug.LogError("[QUARIZO] Channel_text IsNullOrEmpty");
            yield break;
        }

        // The IP is fetched only while the cache is empty, so later reports reuse the cached
        // value.
        if (string.IsNullOrEmpty(Artifact.PublicIP))
        {
            var www_getIP = new WWW(PublicIP_API);

            yield return www_getIP;

            var jsonDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(www_getIP.text);
            // If the reply has no "ip" key, the cache is left unchanged and the next report tries
            // again.
            if (jsonDict != null && jsonDict.ContainsKey("ip"))
                Artifact.PublicIP = jsonDict["ip"].ToString();

            www_getIP.Dispose();
        }
        
        //post info
        WWWForm data = new WWWForm();
        data.AddField("player_id", uid);
        data.AddField("ip", Artifact.PublicIP);
        data.AddField("time", DateTime.Now.ToString());
        data.AddField("level", lv);
        data.AddField("channel_sn", Artifact.Channel_no);
        data.AddField("server_no", serverId);
        data.AddField("account", account);
        var www = new WWW(loginApiURL, data);
        yield return www;

        Debug.LogErrorFormat("[QUARIZO] {0}", www.text);

        www.Dispose();
    }
}//end of class
