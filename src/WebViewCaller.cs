/*
 * Shows and hides an embedded web view on this GameObject. ShowWeb creates and initializes a
 * WebViewObject on first use, then loads the URL, applies margins and makes it visible; HideWeb
 * loads a blank page and hides it, keeping the same object for the next ShowWeb.
 */
using UnityEngine;

public class WebViewCaller : MonoBehaviour
{
	private WebViewObject webViewObj;

	private string blankWeb = "about:blank";

	private static System.Action<string> jf = null;

	public void ShowWeb(string iUrl, int iLeft=100 , int iTop=100 ,  int iRight=100 , int iDown =100 )
	{
		// Created once; later calls reuse it and skip Init.
		if (this.webViewObj == null) {
			this.webViewObj = base.gameObject.AddComponent<WebViewObject>();
			this.webViewObj.Init(delegate(string msg)
				{
					Debug.LogWarning (msg);
					Debug.LogWarning ("※ WebViewObject Init Done.");

				}
				, false
				, "Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53"
				, null
				, null
				, false
			);
		} 

		this.webViewObj.LoadURL(iUrl);
		// Margins are left, top, right, bottom, each defaulting to 100.
		this.webViewObj.SetMargins(iLeft, iTop, iRight, iDown);
		this.webViewObj.SetVisibility(true);
		Debug.LogWarning(string.Format("※ Show Url : \"{0}\" Done.",iUrl));
	}

	/// <summary>
	/// Calling this before any ShowWeb only logs a warning.
	/// </summary>
	public void HideWeb() {

		// do not define
		if(this.webViewObj == null ) {
			Debug.LogWarning("WVC HideWeb - webViewObj is Null. return.");
			return;
		}

		// load blank page , ban sound
		this.webViewObj.LoadURL(blankWeb);

		// reset visivilify
		this.webViewObj.SetVisibility(false);
	}
}
