// Stand-in for the unity-webview plug-in's WebViewObject: it holds the URL, the page history, the
// visibility and the margins; no page loads and the callback never fires by itself. Written from the
// project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	readonly List<string> history = new List<string>();
	Action<string> callFromJS;

	public bool Transparent { get; private set; }
	public string Url { get { return history.Count > 0 ? history[history.Count - 1] : null; } }
	public bool Visibility { get; private set; }
	public int MarginLeft { get; private set; }
	public int MarginTop { get; private set; }
	public int MarginRight { get; private set; }
	public int MarginBottom { get; private set; }

	public void Init(Action<string> cb, bool transparent)
	{
		callFromJS = cb;
		Transparent = transparent;
	}

	public void LoadURL(string url)
	{
		history.Add(url);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		MarginLeft = left;
		MarginTop = top;
		MarginRight = right;
		MarginBottom = bottom;
	}

	public void SetVisibility(bool visibility)
	{
		Visibility = visibility;
	}

	public bool CanGoBack()
	{
		return history.Count > 1;
	}

	public void GoBack()
	{
		if (CanGoBack())
			history.RemoveAt(history.Count - 1);
	}
}
