// Stand-in for UniWebView (a native web view): holds the URL or HTML it was given and its settings; there is no screen, so nothing is shown.
using System;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public event Action<UniWebView, int> OnReceivedKeyCode;
	public event Action<UniWebView, UniWebViewMessage> OnReceivedMessage;

	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
	public bool autoShowWhenLoadComplete;
	public bool backButtonEnable = true;

	bool showSpinnerWhenLoading = true;

	/// <summary>
	/// 読み込んだ URL (HTML を渡されたときはその基準 URL)
	/// </summary>
	public string url { get; private set; }

	/// <summary>
	/// LoadHTMLString で渡された HTML
	/// </summary>
	public string html { get; private set; }

	public void Load(string url)
	{
		this.url = url;
		html = null;
	}

	public void LoadHTMLString(string htmlString, string baseUrl)
	{
		url = baseUrl;
		html = htmlString;
	}

	public void SetShowSpinnerWhenLoading(bool show)
	{
		showSpinnerWhenLoading = show;
	}
}

public class UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
	{
		this.top = top;
		this.left = left;
		this.bottom = bottom;
		this.right = right;
	}
}
