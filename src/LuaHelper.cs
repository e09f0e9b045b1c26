/*
 * Static helpers that Lua scripts call for things that are awkward to do from Lua. They cover a
 * lazily built set of feature defines, fixed platform flags, recursive transform queries and layer
 * setting, DOTween tweens that end in a Lua callback, and UI, pathfinding and sequencer events
 * bridged to Lua functions. They also include Android local notifications whose ids are saved to a
 * JSON file so they can be cancelled later, and pass-throughs to several payment managers. The
 * only shared mutable state is the define set and the list of notification ids.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.Collections.Generic;
using DG.Tweening;
using LuaInterface;
using System.Reflection;
using Random = UnityEngine.Random;
using System.Globalization;
using WellFired;
using Newtonsoft.Json;

public static class LuaHelper
{
	/// <summary>
	/// CheckApkMethodVer and CheckApkMethodVerNew compare an incoming number with this constant.
	/// </summary>
	public const int ApkMethodForLuaVer = 20180802;

	/// <summary>
	/// The set stays null until the first CheckDefine call. That call builds it, and AddDefine and
	/// RemoveDefine both go through CheckDefine first.
	/// </summary>
	private static System.Collections.Generic.HashSet<string> defines = null;
	private static bool initNotification = false;
    private static List<int> notificationIndex = new List<int>();

    public static Type GetType(string classname)
	{
		Assembly assb = Assembly.GetExecutingAssembly();
		return assb.GetType(classname);
	}

	private static void InitAppDefine()
	{
		// This assigns a new set with a fixed list of names, so anything added before it runs is
		// discarded. CheckDefine only calls it while the set is null.
		defines = new HashSet<string>();
        defines.Add("TW");
        defines.Add("GenLuaWrap");
        defines.Add("Release");
        defines.Add("ShowDebug");
        defines.Add("ThirdParty");
        defines.Add("Alipay");
        defines.Add("FBSDK");
		defines.Add("ASTAR_NO_JSON");
		defines.Add("ASTAR_NO_ZIP");
		defines.Add("ASTAR_FAST_NO_EXCEPTIONS");
		defines.Add("ASTAR_OPTIMIZE_POOLING");
		defines.Add("ASTAR_GRID_NO_CUSTOM_CONNECTIONS");
		defines.Add("ASTAR_LEVELGRIDNODE_FEW_LAYERS");
		defines.Add("ASTAR_NO_LOGGING");
		defines.Add("ASTAR_NO_PENALTY");
		defines.Add("ASTAR_NoGUI");
		defines.Add("ASTAR_RECAST_LARGER_TILES");

        defines.Add("ver_20170615");
        defines.Add("ver_20170629");
        defines.Add("ver_20170713");
        defines.Add("ver_20170727");
        defines.Add("ver_20170810");
        defines.Add("ver_20170825");
        defines.Add("ver_NewCheckVersion");
        defines.Add("_CreateRoleEightDay");
	}

    public static bool CheckApkMethodVer(int date)
    {
        // Returns true for values at or above the constant; CheckApkMethodVerNew is the mirror
        // image. Both return true when the value equals the constant, so one above passes only the
        // first check and one below passes only the second.
        return date >= LuaHelper.ApkMethodForLuaVer;
    }

    public static bool CheckApkMethodVerNew(int date)
    {
        return date <= LuaHelper.ApkMethodForLuaVer;
    }

    public static void AddDefine(string define)
	{
		if (!CheckDefine(define))
		{
			defines.Add(define);
		}
	}

	public static void RemoveDefine(string define)
	{
		if (CheckDefine(define))
		{
			defines.Remove(define);
		}
	}

	public static bool CheckDefine(string define)
	{
		if (defines == null)
		{
			InitAppDefine();
		}

		return defines.Contains(define);
	}

	/// <summary>
	/// The three platform flags return fixed values: Android is always true, and Apple and
	/// standalone are always false, whatever the real device is.
	/// </summary>
	public static bool isApplePlatform
	{
		get
		{
			return false;
		}
	}

	public static bool isAndroidPlatform
	{
		get
		{
			return true;
		}
	}

	public static bool isStandalone
	{
		get
		{
			return false;
		}
	}

	public static string GetUnicodeString(byte[] bytes)
	{
		// Encoding.Unicode decodes the bytes as UTF-16 little-endian, so UTF-8 or ASCII input
		// would not decode as intended.
		return Encoding.Unicode.GetString(bytes);
	}

	/// <summary>
	/// The recursion is depth-first and reaches every descendant, including inactive ones, because
	/// it walks childCount directly.
	/// </summary>
	public static void SetLayerRecursively(Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		for (int i = 0; i < transform.childCount; i++)
		{
			SetLayerRecursively(transform.GetChild(i), layer);
		}
	}

	public static Transform[] GetChildRecursively(Transform transform)
	{
		// The result includes the transform itself as well as inactive descendants.
		return transform.GetComponentsInChildren<Transform>(true);
	}

	public static Transform FindChildRecursively(Transform transform, string name)
	{
		// The root comes first in this array, so it can match too. The comparison is exact and
		// case-sensitive, the first match in hierarchy order wins, and null means no match.
		Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < transforms.Length; ++i)
		{
			if (string.Equals(transforms[i].name, name))
			{
				return transforms[i];
			}
		}
		return null;
	}

	public static float GetAnimationCurveLastTime(AnimationCurve curve)
	{
		// The curve needs at least one key, because an empty curve makes the index -1.
		return curve[curve.length - 1].time;
	}

	/// <summary>
	/// Arguments come in (layer, distance) pairs as doubles, which is how Lua numbers arrive. For
	/// example, (8, 50, 9, 100) sets distances[8] to 50 and distances[9] to 100 and leaves every
	/// other entry at 0. The array has 32 entries, one per Unity layer, so a layer outside 0–31
	/// throws.
	/// </summary>
	public static float[] GetLayerDistances(params object[] layers)
	{
		float[] distances = new float[32];
		// A trailing unpaired argument is ignored: five arguments give floor(2.5) = 2 pairs.
		int length = Mathf.FloorToInt(layers.Length * 0.5f);
		for (int i = 0; i < length; i++)
		{
			distances[(int)((double)layers[i * 2])] = (float)((double)layers[i * 2 + 1]);
		}
		return distances;
	}

	public static void PlayMovie(string fileName)
	{
		Handheld.PlayFullScreenMovie(fileName, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
	}

	public static void Vibrate()
	{
		Handheld.Vibrate();
	}

	public static void CopyComponent(Component original, GameObject destination)
	{
		Type type = original.GetType();
		// The destination must already have a component of the same type, because this looks one
		// up and never adds one. Only fields are copied, not properties.
		Component copy = destination.GetComponent(type);
		FieldInfo[] fields = type.GetFields();
		foreach (var field in fields)
		{
			field.SetValue(copy, field.GetValue(original));
		}
	}

	public static string StringTrim(string text)
	{
		return text.Trim();
	}

	public static string StringReplace(string text, string oldValue, string newValue)
	{
		return text.Replace(oldValue, newValue);
	}

	public static string GetMoneyString(double value)
	{
		// Values of zero or less, and values that round to zero, become "0", because the "#,0"
		// format keeps the last digit. For example, 1234567 becomes "1,234,567".
		return value > 0 ? value.ToString("#,0", CultureInfo.InvariantCulture) : "0";
	}

	public static string EscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	public static byte[] ToUTF8Bytes(string value)
	{
		return Encoding.UTF8.GetBytes(value);
	}

	public static string MD5(string value)
	{
		return CommonUtils.MD5(new UTF8Encoding().GetBytes(value));
	}

	public static Vector3[] ToArray(params object[] args)
	{
		Vector3[] vs = new Vector3[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			// Each argument must be a boxed Vector3, or the cast throws InvalidCastException.
			vs[i] = (Vector3)args[i];
		}
		return vs;
	}

	public static Tweener TweenColor(Action<Color> setter, Color startValue, Color endValue, float duration, Ease easeType, LuaFunction callback, params object[] args)
	{
		// The getter always returns the captured startValue, so the tween runs from startValue
		// regardless of the target's current colour. callback must be non-null, because it is
		// called with args when the tween completes.
		return DOTween.To(() => startValue, x => setter(x), endValue, duration)
				.SetEase(easeType)
				.OnComplete(() => callback.Call(args));
	}

	public static Tweener TweenVector3(Action<Vector3> setter, Vector3 startValue, Vector3 endValue, float duration, Ease easeType, LuaFunction callback, params object[] args)
	{
		return DOTween.To(() => startValue, x => setter(x), endValue, duration)
				.SetEase(easeType)
				.OnComplete(() => callback.Call(args));
	}

	public static Tweener TweenVector3s(Action<Vector3> setter, Vector3 startValue, Vector3[] endValues, float duration, Ease easeType, LuaFunction callback, params object[] args)
	{
		int endValuesLength = endValues.Length;
		// The total duration is split evenly across the waypoints. For example, 3 seconds over 3
		// end values gives 1 second per segment.
		duration = duration / endValuesLength;
		float[] durations = new float[endValuesLength];
		for (int i = 0; i < endValuesLength; i++)
		{
			durations[i] = duration;
		}
		return DOTween.ToArray(() => startValue, x => setter(x), endValues, durations)
			.SetEase(easeType)
			.OnComplete(() => callback.Call(args));
	}

	public static bool TweenIsPlaying( Tweener tweener)
	{
		// Both of these tweener helpers accept null: a null tweener counts as not playing, and
		// killing a null tweener does nothing.
		return (tweener != null && tweener.IsPlaying());
	}

	public static void TweenKill( Tweener tweener,bool complete)
	{
		if (tweener == null) return;
		tweener.Kill(complete);
	}

	public static float GetPreferredWidth(RectTransform rectTransform)
	{
		return LayoutUtility.GetPreferredWidth(rectTransform);
	}


	public static Color GetColor(byte r, byte g, byte b, byte a)
	{
		// Color32 channels from 0 to 255 convert to Color's 0 to 1 range, so 255 becomes 1.0 and
		// 128 becomes about 0.502.
		return new Color32(r, g, b, a);
	}

	public static void SetColor(Graphic graphic, Color color)
	{
		graphic.color = color;
	}

	public static void AddDropDownOption(Dropdown dropdown, string option)
	{
		List<string> options = new List<string>(1);
		options.Add(option);
		dropdown.AddOptions(options);
	}

	public static void AddToggleOnValueChangeEvent(Toggle toggle, LuaFunction luaFunction)
	{
		// Each call adds another listener and this code never removes one, so registering twice
		// makes the Lua function run twice for each change.
		toggle.onValueChanged.AddListener((b) =>
		{
			luaFunction.Call(b);
		});
	}

	public static void AddInputFieldValueChangeEvent(InputField inputField, LuaFunction luaFunction)
	{
		inputField.onValueChanged.AddListener((str) =>
		{
			luaFunction.Call(str);
		});
	}

	public static void StartPath(Seeker seeker, Vector3 start, Vector3 end, LuaFunction callback, params object[] args)
	{
        seeker.StartPath(start, end, (path) =>
        {
            // The params array is passed as a single value, so Lua receives the path and then the
            // whole args array as its second argument.
            callback.Call(path, args);
        });
	}

	public static List<Vector3> GetEmptyPath()
	{
		return new List<Vector3>();
	}

	public static void SetAnimator(Animator animator, RuntimeAnimatorController animatorController)
	{
		animator.runtimeAnimatorController = animatorController;
	}

	public static void AddPlaybackFinishedDelegate(USSequencer seq, LuaFunction func)
	{
		USSequencer.PlaybackDelegate d = new USSequencer.PlaybackDelegate((sequencer) =>
		{
			func.Call(sequencer);
		});
		// Each call adds one more delegate. The lambda wraps func, so the sequencer itself reaches
		// Lua.
		seq.PlaybackFinished += d;
	}

	public static void InvokePlaybackFinishedDelegate(USSequencer seq)
	{
		// The delegate is invoked directly, so at least one delegate must have been added first.
		seq.PlaybackFinished.Invoke(seq);
	}

	public static int DayOfWeek(DateTime dateTime)
	{
		// The cast gives Sunday = 0 through Saturday = 6.
		return (int)dateTime.DayOfWeek;
	}

	public static void InitNotification()
	{
		if (initNotification)
		{
			return;
		}
		initNotification = true;
	}


	public static void SaveNotifications(string fileName)
	{
        if (notificationIndex.Count > 0)
        {
            // The file is written only when there are ids to save. An empty list therefore leaves
            // any earlier file untouched.
            CGResource.WriteText(fileName, JsonConvert.SerializeObject(notificationIndex, Formatting.Indented));
        }
	}

	public static void ClearAllNotifications(string fileName)
	{
		string notificationIndexJson = CGResource.ReadText(fileName);

		if (string.IsNullOrEmpty(notificationIndexJson))
		{
			return;
		}

		// The in-memory list is replaced by the saved ids, so any id scheduled this session but
		// not yet saved is not cancelled here and is dropped from the list.
		notificationIndex = JsonConvert.DeserializeObject<List<int>>(notificationIndexJson);

		for (int i = 0; i < notificationIndex.Count; i++)
		{
            Prime31.EtceteraAndroid.cancelNotification(notificationIndex[i]);
        }

		notificationIndex.Clear();
	}

	public static void AddNotifications(long secondsFromNow, string title, string subtitle, string content)
	{
        var config = new Prime31.AndroidNotificationConfiguration(secondsFromNow, title, subtitle, content);
        // The id that scheduleNotification returns is kept so ClearAllNotifications can later
        // cancel it after SaveNotifications has stored it.
        int index = Prime31.EtceteraAndroid.scheduleNotification(config);
        notificationIndex.Add(index);
	}

	public static void InitIAP(LuaFunction success, LuaFunction fail, string[] productName, string publicKey)
	{
		CashFlowManager.Init(success, fail, productName, publicKey);
	}

    public static void BuyPoint(int index)
    {
        CashFlowManager.BuyPoint( index );
    }

    public static void InitMyCard(LuaFunction success, LuaFunction fail)
    {
		MyCardCashFlow.Init(success, fail);
    }
    public static void BuyMyCard(string iAuthCode,string ObjName ,bool sandBoxMode)
    {
		MyCardCashFlow.StartPay(iAuthCode, ObjName, sandBoxMode);
    }

    public static void InitAliPay()
    {
		AlipayCashFlow.Init();
    }

    public static void BuyAliPay(string s_appid, string s_seller,string s_Key, string s_notify_url, string s_out_trade_no, string s_Title, string s_body, string s_total_fee)
    {
        AlipayCashFlow.Buy(s_appid, s_seller,s_Key, s_notify_url, s_out_trade_no, s_Title, s_body, s_total_fee);
    }

    //for 禮券 Begin
    public static void InitFriday(LuaFunction success, LuaFunction fail, LuaFunction back)
    {
        FridayCashFlow.Init(success, fail, back);
    }

    public static void BuyFriday(UInt16 productPirce, string productName, string CustID)
    {
        FridayCashFlow.Buy(productPirce, productName, CustID);
    }
    //for 禮券 End

	public static void ShaderKeywordSwitch(GameObject gameObject, string key, bool switchOn)
	{
		// Inactive children are included. Reading renderer.materials gives per-renderer material
		// instances, so the keyword change does not touch the shared material assets.
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		foreach (var renderer in renderers)
		{
			foreach (var material in renderer.materials)
			{
				List<string> shaderKeys = new List<string>();
				shaderKeys.AddRange(material.shaderKeywords);
				if (switchOn)
				{
					if (!shaderKeys.Contains(key))
					{
						// A key is added only when it is missing, so switching on twice leaves one
						// copy. Switching off a key that is absent leaves the list unchanged.
						shaderKeys.Add(key);
					}
				}
				else
				{
					if (shaderKeys.Contains(key))
					{
						shaderKeys.Remove(key);
					}
				}
				material.shaderKeywords = shaderKeys.ToArray();
			}
		}
	}


	public static int GetBuildVer()
	{
        return BuildVerHelper.BuildCount;
    } 
}
