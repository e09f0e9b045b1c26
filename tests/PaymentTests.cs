/*
 * Tests payment, Facebook, push-registration, publisher and web-view helpers against recording
 * fakes. AndroidJavaObject.calls and FB.calls collect outgoing plug-in calls, and FB.Respond feeds
 * results back. The Lua functions built in the constructor record every callback into a Lua table,
 * and Got drains that table. Each test drives a helper, fires receiver messages or fake results,
 * and then compares what reached Lua, the fakes and the log. Tests that change static settings put
 * them back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using LuaInterface;
using Newtonsoft.Json.Linq;
using Prime31;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PaymentTests : EngineTest
{
	/// <summary>
	/// Owned by this test instance and disposed in Dispose, so Lua state never carries over between
	/// tests.
	/// </summary>
	readonly LuaState L = new LuaState();

	public PaymentTests()
	{
		// rec(name) returns a function that appends name followed by each argument passed through
		// tostring, joined by spaces. For example, ok("SN9") records "ok SN9", ok() records "ok",
		// and cb("") records "cb " with a trailing space.
		L.DoString("got = {} function rec(name) return function(...) local t = {name} for i = 1, select('#', ...) do t[#t + 1] = tostring((select(i, ...))) end got[#got + 1] = table.concat(t, ' ') end end "
			+ "ok, fail, back, make, cb = rec('ok'), rec('fail'), rec('back'), rec('make'), rec('cb')");
		// Both recorders are static, so they are cleared here; otherwise the call lists would
		// include entries from earlier tests.
		AndroidJavaObject.calls.Clear();
		FB.calls.Clear();
	}

	public override void Dispose()
	{
		L.Dispose();
		base.Dispose();
	}

	/// <summary>
	/// Fetches one of the rec recorders by its global name to pass as a callback.
	/// </summary>
	LuaFunction F(string name) { return L.GetFunction(name, false); }

	/// <summary>The Lua calls made since the last look, as "name arg arg" joined by '|'.</summary>
	string Got()
	{
		// Reads and resets got in a single Lua call, so each Got returns only new entries. It
		// returns "" when nothing was recorded.
		string got = (string)L.DoString("local s = table.concat(got, '|') got = {} return s")[0];
		return got;
	}

	/// <summary>The plug-in's handlers as a fresh process has them: none subscribed.</summary>
	static void Unsubscribe(Type manager)
	{
		// Nulls every private static delegate field, so handlers subscribed by earlier tests do
		// not inflate the Handlers counts.
		foreach (FieldInfo f in manager.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
	}

	static int Handlers(Type manager, string name)
	{
		// The name must match a private static field, because GetField returns null otherwise. A
		// null delegate counts as zero subscribers.
		Delegate d = (Delegate)manager.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		return d == null ? 0 : d.GetInvocationList().Length;
	}

	/// <summary>
	/// Formats each recorded call as Key(arg,arg) in the order it was made.
	/// </summary>
	string[] Calls() { return AndroidJavaObject.calls.Select(c => c.Key + "(" + string.Join(",", c.Value) + ")").ToArray(); }

	[Fact]
	public void GoogleBillingFailsUnpaidAndConsumesAPaidPurchase()
	{
		Unsubscribe(typeof(GoogleIABManager));
		// With cashFlowFunction cleared, BuyPoint takes its uninitialized path and only logs.
		typeof(CashFlowManager).GetField("cashFlowFunction", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		GoogleIAB.paid = false;
		CashFlowManager.BuyPoint(1);
		Assert.True(Logged("cashFlowFunction == null"));

		// An empty key and a null product list are both rejected, and neither attempt subscribes
		// handlers or queries billing.
		CashFlowManager.Init(F("ok"), F("fail"), new[] { "gem60" }, "");
		CashFlowManager.Init(F("ok"), F("fail"), null, "KEY");
		Assert.True(Logged("Need valid public key.") && Logged("Need product"));
		Assert.Equal(0, Handlers(typeof(GoogleIABManager), "purchaseFailedEvent"));
		Assert.False(Logged("billingSupportedEvent"));

		CashFlowManager.Init(F("ok"), F("fail"), new[] { "gem60", "gem300" }, "KEY");
		Assert.Equal(1, Handlers(typeof(GoogleIABManager), "purchaseSucceededEvent"));
		Assert.True(Logged("billingSupportedEvent") && Logged("queryInventorySucceededEvent"));

		// BuyPoint is one-based: 1 buys gem60. 3 logs "No Index : 2" because only two products
		// exist, and 0 logs "No Index : -1"; neither reaches Lua.
		CashFlowManager.BuyPoint(1);
		Assert.Equal("fail Purchase not paid: gem60", Got());
		CashFlowManager.BuyPoint(3);
		CashFlowManager.BuyPoint(0);
		Assert.True(Logged("No Index : 2") && Logged("No Index : -1"));
		Assert.Equal("", Got());

		// The static paid flag is reset in finally, so a throwing purchase cannot leave it set for
		// later tests.
		GoogleIAB.paid = true;
		try
		{
			CashFlowManager.BuyPoint(2);
		}
		finally
		{
			GoogleIAB.paid = false;
		}
		// The pieces are "ok", a non-empty first argument, and purchase JSON whose productId is
		// checked.
		string[] success = Got().Split(' ');
		Assert.Equal("ok", success[0]);
		Assert.NotEmpty(success[1]);
		Assert.Equal("gem300", (string)JObject.Parse(success[2])["productId"]);
		Assert.True(Logged("consumePurchaseSucceededEvent"));
	}

	[Fact]
	public void MyCardPaysThroughTheSdkAndReportsItsResults()
	{
		MyCardCashFlow.Init(F("ok"), F("fail"));
		// A second Init still leaves exactly one receiver.
		MyCardCashFlow.Init(F("ok"), F("fail"));
		Assert.Single(Object.FindObjectsOfType<MyCardReceiver>());

		MyCardCashFlow.StartPay("AUTH1", "MyCardReceiver", true);
		MyCardCashFlow.StartPay("AUTH2", "MyCardReceiver", false);
		const string sdk = "tw.com.mycard.paymentsdk.unity.MyCardSDK.";
		// The test-server flag is set before each StartPayment, in call order.
		Assert.Equal(new[] { sdk + "SetIsTestServer(true)", sdk + "StartPayment(MyCardReceiver,AUTH1)", sdk + "SetIsTestServer(false)", sdk + "StartPayment(MyCardReceiver,AUTH2)" }, Calls());

		GameObject receiver = GameObject.Find("MyCardReceiver");
		// Only ReturnCode 1 with PayResult 3 calls ok, with no arguments. Every other result and
		// PayCancel calls fail with the raw JSON.
		receiver.SendMessage("PayCompleted", "{\"ReturnCode\":\"1\",\"PayResult\":\"3\"}");
		receiver.SendMessage("PayCompleted", "{\"ReturnCode\":\"1\",\"PayResult\":\"0\"}");
		receiver.SendMessage("PayCompleted", "{\"ReturnCode\":\"0\",\"PayResult\":\"3\"}");
		receiver.SendMessage("PayCancel", "{\"ReturnCode\":\"2\"}");
		Assert.Equal("ok|fail {\"ReturnCode\":\"1\",\"PayResult\":\"0\"}|fail {\"ReturnCode\":\"0\",\"PayResult\":\"3\"}|fail {\"ReturnCode\":\"2\"}", Got());
	}

	[Fact]
	public void FridayBuysWithADoublePriceAndRoutesEachStatus()
	{
		FridayCashFlow.Init(F("ok"), F("fail"), F("back"));
		FridayCashFlow.Init(F("ok"), F("fail"), F("back"));
		FridayReceiver receiver = Assert.Single(Object.FindObjectsOfType<FridayReceiver>());

		FridayCashFlow.Buy(300, "Gift", "C1");
		Assert.Equal(new[] { "com.lorsavex.unity.FridayPlugin.instance()", "com.lorsavex.unity.FridayPlugin.instance.SetInfoToBuy(Gift,300,C1)" }, Calls());
		// The price arrives as a double even though Buy was given the integer 300.
		Assert.IsType<double>(AndroidJavaObject.calls[1].Value[1]);

		foreach (string json in new[]
		{
			"{\"Status\":1,\"ProductId\":\"P5\",\"Amount\":300,\"CustId\":\"C1\",\"Sn\":\"SN9\",\"ErrorCode\":\"\"}",
			"{\"Status\":2}", "{\"Status\":3}", "{\"Status\":4,\"ErrorCode\":\"E7\"}", "{\"Status\":9}", "{\"Status\":\"x\"}",
		})
			receiver.gameObject.SendMessage("HandleActivityResult", json);
		// Six messages give seven outcomes. Status 1 passes Sn to ok, 3 goes to back, and 2, 4 and
		// 9 each fail. A non-numeric Status gives "Convert Error" and then "None".
		Assert.Equal("ok SN9|fail Fail|back Cancel|fail Error|fail 9|fail Convert Error|fail None", Got());
		Assert.True(Logged("[Friday] Status Error=Error Friday resultCode= E7") && Logged("[Friday] Status Error=9 Friday resultCode= "));
		Assert.True(Logged("JsonDataToFridayReturnData Error:"));

		// A direct call also keeps the parsed fields on mFridayReturnData.
		receiver.HandleActivityResult("{\"Status\":1,\"ProductId\":\"P5\",\"Amount\":300,\"CustId\":\"C1\",\"Sn\":\"SN9\"}");
		Assert.Equal(("P5", 300, "C1"), (receiver.mFridayReturnData.ProductId, receiver.mFridayReturnData.Amount, receiver.mFridayReturnData.CustId));
	}

	[Fact]
	public void AlipayInitAndBuyReachTheSdk()
	{
		AlipayCashFlow.Init();
		AlipayCashFlow.Buy("app", "seller", "key", "https://game.example/notify", "T1", "Gems", "60 gems", "1.99");
		// Here AndroidJavaObject arguments are shown by className, so the constructor argument
		// appears as the activity's class name.
		Assert.Equal(new[]
		{
			"com.GalraLin.ugwing_pure.alipaymanager.<init>(com.unity3d.player.UnityPlayer.currentActivity)",
			"com.GalraLin.ugwing_pure.alipaymanager.Pay(app,seller,key,https://game.example/notify,T1,Gems,60 gems,1.99)",
		}, AndroidJavaObject.calls.Select(c => c.Key + "(" + string.Join(",", c.Value.Select(v => v is AndroidJavaObject o ? o.className : v)) + ")"));
	}

	/// <summary>
	/// The four failure results line up one-to-one with the four texts in FailureTexts.
	/// </summary>
	static readonly Result[] Failures = { null, new Result { Error = "denied" }, new Result { Cancelled = true }, new Result() };
	const string FailureTexts = "cb Null Response !!|cb Error !! denied|cb Cancelled !!|cb Empty Response !!";

	/// <summary>
	/// Calls start five times, once for each failure and once for a success carrying the given raw
	/// result, answering each with FB.Respond. It returns all recorded Lua lines.
	/// </summary>
	string Outcomes(Action start, string success)
	{
		foreach (Result r in Failures.Append(new Result { RawResult = success }))
		{
			start();
			FB.Respond(r);
		}
		return Got();
	}

	[Fact]
	public void FacebookInitsWithAnIdAndLogsInAfresh()
	{
		// The forced uninitialized state plus an empty id make Init issue no FB calls. The id is
		// restored right after.
		typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
		string id = ProjectSetting.FacebookId;
		ProjectSetting.FacebookId = "";
		CGFacebook.Init();
		ProjectSetting.FacebookId = id;
		Assert.Empty(FB.calls);
		Assert.False(CGFacebook.isInitialized);

		CGFacebook.Login(F("cb"), "public_profile,email");
		// Login initializes on demand and logs out before logging in. The permissions are split on
		// commas.
		Assert.Equal(new[] { "Init", "ActivateApp", "LogOut", "LogInWithReadPermissions public_profile|email" }, FB.calls);
		Assert.Equal(ShareDialogMode.NATIVE, FB.Mobile.ShareDialogMode);
		FB.Respond(new Result { RawResult = "{\"access_token\":\"T1\",\"user_id\":\"U1\"}" });
		Assert.Equal("cb ", Got());
		Assert.True(CGFacebook.isLoggedIn);
		Assert.Equal(("T1", "U1"), (CGFacebook.accessToken, CGFacebook.userId));

		FB.calls.Clear();
		CGFacebook.Init();
		// Already initialized, so the five Logins each make only LogOut and LogIn, which gives the
		// ten calls counted below. Splitting keeps the space in " user_friends".
		Assert.Equal(FailureTexts + "|cb ", Outcomes(() => CGFacebook.Login(F("cb"), "email, user_friends"), "{\"access_token\":\"T2\",\"user_id\":\"U1\"}"));
		Assert.Equal(new[] { "LogOut", "LogInWithReadPermissions email| user_friends" }, FB.calls.Take(2));
		Assert.Equal(10, FB.calls.Count);
		CGFacebook.Logout();
		Assert.False(CGFacebook.isLoggedIn);

		Assert.False(CGFacebook.PcisInitialized || CGFacebook.PCIsLoggedIn);
		Assert.Equal("", CGFacebook.PCaccessToken + CGFacebook.PCuserId);
	}

	[Fact]
	public void FacebookRequestsSharesAndGraphCallsReportTheirResults()
	{
		Assert.Equal(FailureTexts + "|cb ", Outcomes(() => CGFacebook.AppRequest("Come", "1,2", "", "5", "d", "t", F("cb")), "{\"request\":\"R1\"}"));
		// An empty third argument is recorded as null. In the next call, an empty second argument
		// becomes null and an empty fourth argument becomes 0.
		Assert.Equal("AppRequest Come 1|2 app_non_users null 5 d t", FB.calls[0]);
		CGFacebook.AppRequest("Come", "", "3", "", "d", "t", F("cb"));
		Assert.Equal("AppRequest Come null app_non_users 3 0 d t", FB.calls.Last());

		Assert.Equal(FailureTexts + "|cb ", Outcomes(() => CGFacebook.Share("https://game.example/a", "T", "D", "https://game.example/i.png", F("cb")), "{\"postId\":\"P1\"}"));
		Assert.Equal("ShareLink https://game.example/a T D https://game.example/i.png", FB.calls.Last());

		// make is called once per friend id, then cb is called with "". For app requests, the id
		// comes from the from object.
		Assert.Equal(FailureTexts + "|make 7|make 8|cb ", Outcomes(() => CGFacebook.APIFriends(F("make"), F("cb")), "{\"data\":[{\"id\":\"7\"},{\"id\":\"8\"}]}"));
		Assert.Equal("API me/friends GET", FB.calls.Last());
		Assert.Equal(FailureTexts + "|make 9|cb ", Outcomes(() => CGFacebook.APIAppRequests(F("make"), F("cb")), "{\"data\":[{\"id\":\"R1\",\"from\":{\"id\":\"9\"}}]}"));
		Assert.Equal("API me/apprequests GET", FB.calls.Last());
		// A plain API call passes the raw result to cb.
		Assert.Equal(FailureTexts + "|cb {\"name\":\"Ann\"}", Outcomes(() => CGFacebook.API("me?fields=name", F("cb")), "{\"name\":\"Ann\"}"));
	}

	[Fact]
	public void GcmRegistrationReachesLuaOncePerInit()
	{
		Unsubscribe(typeof(GoogleCloudMessagingManager));
		LuaGCM.AddRegistrationEvent(F("ok"));
		LuaGCM.Init("S1");
		// Two Inits give two registration callbacks, while each other event still has one handler,
		// not two.
		LuaGCM.Init("S1");
		string[] got = Got().Split('|');
		Assert.Equal(2, got.Length);
		Assert.All(got, g => Assert.StartsWith("ok S1:", g));
		foreach (string e in new[] { "notificationReceivedEvent", "unregistrationFailedEvent", "registrationFailedEvent", "unregistrationSucceededEvent" })
			Assert.Equal(1, Handlers(typeof(GoogleCloudMessagingManager), e));
	}

	JObject Posted(string prefix)
	{
		RunUntil(() => Logged(prefix));
		// The prefix ends with "{", so prepending "{" to the text after it rebuilds the posted
		// JSON. The log lock is held while reading.
		lock (log) return JObject.Parse("{" + log.Last(l => l.Contains(prefix)).Split(prefix)[1]);
	}

	[Fact]
	public void PublisherApiPostsFormsOnlyWithAChannel()
	{
		Artifact.PublicIP = "203.0.113.7";
		Artifact.Channel_no = "7";
		// Without Channel_text, both calls only log the missing channel and post nothing.
		Lua980X.API_PlayerInfo("u1", "5", "s2", "acc");
		Lua980X.API_PlayerPayment("60", "u1", "acc", "s2", "600", "gp", "T9");
		EngineHost.RunFrames(5);
		Assert.True(Logged("[QUARIZO] Channel_text IsNullOrEmpty"));
		Assert.False(Logged("[QUARIZO] {") || Logged("[QUARIZO] payment"));

		Artifact.Channel_text = "ch";
		try
		{
			Lua980X.API_PlayerInfo("u1", "5", "s2", "acc");
			JObject info = Posted("[QUARIZO] {");
			Assert.Equal("u1,203.0.113.7,5,7,s2,acc", string.Join(",", new[] { "player_id", "ip", "level", "channel_sn", "server_no", "account" }.Select(k => (string)info[k])));
			Assert.True(DateTime.TryParse((string)info["time"], out DateTime _));
			Lua980X.API_PlayerPayment("60", "u1", "acc", "s2", "600", "gp", "T9");
			JObject pay = Posted("[QUARIZO] payment {");
			Assert.Equal("60,7,u1,acc,s2,600,gp,T9", string.Join(",", new[] { "amount", "channel_sn", "player_id", "account", "server_no", "gold", "type", "out_trade_no" }.Select(k => (string)pay[k])));
		}
		finally
		{
			// Statics are cleared in finally so later tests see empty values.
			Artifact.Channel_text = Artifact.Channel_no = Artifact.PublicIP = string.Empty;
		}
		Lua980X.Instance.SetApiURL("http://game.example/login2");
		Assert.Equal("http://game.example/login2", Lua980X.Instance.loginApiURL);
	}

	[Fact]
	public void PublisherHelpersShowThePasswordTimeAndLogRoleData()
	{
		// The shown time is 180 seconds minus the elapsed time: 65 seconds elapsed leaves 115
		// seconds, "01:55". Over 180 seconds, or a time in the future, gives the expired text.
		Lua9splay.officalGetTime = DateTime.Now.AddSeconds(-65);
		Assert.Equal("01:55", Lua9splay.NicePlayWebLoginPasswordTime());
		Lua9splay.officalGetTime = DateTime.Now.AddSeconds(-181);
		Assert.Equal("已過期", Lua9splay.NicePlayWebLoginPasswordTime());
		Lua9splay.officalGetTime = DateTime.Now.AddSeconds(60);
		Assert.Equal("已過期", Lua9splay.NicePlayWebLoginPasswordTime());
		// IsGoogleAccount is true only when a name is set. The name is reset to null afterwards.
		Lua9splay.user_GoogleName = null;
		Assert.False(Lua9splay.IsGoogleAccount());
		Lua9splay.user_GoogleName = "ann@example.com";
		Assert.True(Lua9splay.IsGoogleAccount());
		Lua9splay.user_GoogleName = null;

		Lua980xij.Init();
		Lua980xij._980xYiJie_SetRoleData("r1", "Ann", "10", "z1", "Zone");
		Lua980xij._980xYiJie_SetData(2, "r1", "Ann", "10", "z1", "Zone", "500", "3", "Party", "t0", "t1");
		Assert.True(Logged("_980xYiJie  Init"));
		Assert.True(Logged("_980xYiJie SetRoleData id:r1 name:Ann lv:10 zoneid:z1 zoneName:Zone"));
		Assert.True(Logged("_980xYiJie SetData id:r1 name:Ann lv:10 zoneid:z1 zoneName:Zone balance:500 vip:3 partyName:Party roleCTime:t0 LvTime:t1"));
	}

	[Fact]
	public void WebViewIsMadeOnceShownAndHidden()
	{
		WebViewCaller caller = new GameObject("web").AddComponent<WebViewCaller>();
		// Hiding before any ShowWeb only logs and returns.
		caller.HideWeb();
		Assert.True(Logged("WVC HideWeb - webViewObj is Null. return."));

		caller.ShowWeb("https://game.example/notice", 10, 20, 30, 40);
		WebViewObject view = caller.GetComponent<WebViewObject>();
		Assert.Equal(("https://game.example/notice", 10, 20, 30, 40, true), (view.url, view.left, view.top, view.right, view.bottom, view.visible));
		Assert.StartsWith("Mozilla/5.0", view.userAgent);
		// Invoking the view's callback logs that initialization is done.
		view.callback("hello");
		Assert.True(Logged("※ WebViewObject Init Done."));

		// A second ShowWeb reuses the same component and defaults all four margins to 100. HideWeb
		// then loads about:blank and hides the view.
		caller.ShowWeb("https://game.example/news");
		Assert.Same(view, Assert.Single(caller.GetComponents<WebViewObject>()));
		Assert.Equal(("https://game.example/news", 100, 100, 100, 100), (view.url, view.left, view.top, view.right, view.bottom));
		caller.HideWeb();
		Assert.Equal(("about:blank", false), (view.url, view.visible));
	}
}
