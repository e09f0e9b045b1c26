// Stand-in for the WebViewObject plug-in: a web view drawn by the device over the game. Nothing is
// loaded or drawn; the view holds what it was given (init settings, URL, margins, visibility).
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public Action<string> callback;
	public string userAgent;
	public string url;
	public int left, top, right, bottom;
	public bool visible;

	public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView)
	{
		callback = cb;
		userAgent = ua;
	}

	public void LoadURL(string url) { this.url = url; }

	public void SetMargins(int left, int top, int right, int bottom)
	{
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
	}

	public void SetVisibility(bool v) { visible = v; }
}
