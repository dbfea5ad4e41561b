/*
 * Opens a web page in a native web view that covers the area between two marker objects. The Back
 * button steps back through the page history, or destroys the view and closes once there is no
 * history left.
 */
using UnityEngine;

using Valvador;

namespace BRIDEREN
{
	public class WebViewPopup : NGUIPopup
	{
		private WebViewObject webViewObject;

		protected override void OnFirstShow()
		{
			Find<UIButton>("Info/Btn_Back").onClick.Add(new EventDelegate(OnClick_Back));
		}

		protected override void OnShow()
		{
		}

		public PopupState Open(string url)
		{
			StartWebView(url);

			return ShowPopup();
		}

		private void StartWebView(string url)
		{
			// Each Open adds a new child object holding its own WebViewObject.
			webViewObject = NGUITools.AddChild(Find("Info").gameObject, new GameObject("WebViewObject")).AddComponent<WebViewObject>();
			webViewObject.Init(
				(msg) =>
				{
					Debug.Log(string.Format("CallFromJS[{0}]", msg));
				},
				false);
			webViewObject.LoadURL(url);

			Vector3 topLeft = Find("Info/WebviewAreaTopLeft").transform.position;
			Vector3 bottomRight = Find("Info/WebviewAreaBottomRight").transform.position;
			// Without a UI camera, the world positions are used directly as screen points.
			Camera cam = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("UI"));
			if(cam != null)
			{
				topLeft = cam.WorldToScreenPoint(topLeft);
				bottomRight = cam.WorldToScreenPoint(bottomRight);
			}

			// Screen y grows upward, so top and bottom are measured from the opposite edges. On a
			// 1280×720 screen, corners at (100,650) and (1180,50) give margins L100, T70, R100,
			// B50.
			int left = Mathf.CeilToInt(topLeft.x);
			int top = Mathf.CeilToInt(Screen.height - topLeft.y);
			int right = Mathf.CeilToInt(Screen.width - bottomRight.x);
			int bottom = Mathf.CeilToInt(bottomRight.y);

			Debug.LogError(Screen.width.ToString() + ", " + Screen.height.ToString());
			Debug.LogError(string.Format("L:{0}, T:{1}, R:{2}, B:{3}", left, top, right, bottom));
			webViewObject.SetMargins(left, top, right, bottom);
			webViewObject.SetVisibility(true);
		}

		private void OnClick_Back()
		{
			// Once there is no history to go back to, the view is destroyed and the popup closes.
			if (webViewObject.CanGoBack())
			{
				webViewObject.GoBack();
			}
			else
			{
				GameObject.Destroy(webViewObject);
				Close();
			}
		}
	}
}
