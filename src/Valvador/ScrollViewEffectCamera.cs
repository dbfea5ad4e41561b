/*
 * Keeps an extra orthographic camera whose viewport matches a UIWidget's screen area, so objects
 * on the effect layer render only inside that widget. ResetCamera finds the widget, the UI camera
 * and the effect camera (creating one if missing) and recomputes rect, size and aspect; it runs on
 * enable and from the context menu. IsEnabled switches the camera and hides or restores every
 * ScrollViewEffectItem below it.
 */
using UnityEngine;

namespace Valvador
{
	public class ScrollViewEffectCamera : MonoBehaviour
	{
		public void SetActiveEffectCamera(bool bEnable)
		{
			if (this.effectCamera == null)
			{
				this.ResetCamera();
			}
			this.effectCamera.gameObject.SetActive(bEnable);
		}

		public bool IsEnabled
		{
			get
			{
				return (!(this.effectCamera == null)) ? this.effectCamera.enabled : false;
			}

			set
			{
				if (this.effectCamera != null)
				{
					this.effectCamera.enabled = value;
					foreach (ScrollViewEffectItem scrollViewEffectItem in base.GetComponentsInChildren<ScrollViewEffectItem>(true))
					{
						if (value)
						{
							scrollViewEffectItem.Restore();
						}
						else
						{
							scrollViewEffectItem.Hide();
						}
					}
				}
			}
		}

		private void OnEnable()
		{
			this.ResetCamera();
		}

		private Camera FindSourceCamera()
		{
			return GameObject.Find("/UI Root/Camera").GetComponent<Camera>();
		}

		private Camera CreateMissingEffectCamera()
		{
			// A Camera already on the widget is used instead of creating a child.
			Camera camera = this.widget.GetComponent<Camera>();
			if (camera == null)
			{
				GameObject gameObject = new GameObject("EffectCamera");
				gameObject.transform.parent = this.widget.transform;
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.transform.localScale = Vector3.one;
				camera = gameObject.AddComponent<Camera>();
				camera.cullingMask = (int)this.EffectLayer;
				camera.orthographic = true;
				// Clearing nothing lets it draw over what the UI camera already rendered; depth
				// 100 places it after cameras of lower depth.
				camera.clearFlags = CameraClearFlags.Nothing;
				camera.farClipPlane = this.sourceCamera.farClipPlane;
				camera.nearClipPlane = this.sourceCamera.nearClipPlane;
				camera.depth = (float)defaultEffectCameraDepth;
				camera.allowMSAA = false;
			}
			return camera;
		}

		[ContextMenu("Execute")]
		public void ResetCamera()
		{
			if (this.widget == null)
			{
				this.widget = base.GetComponent<UIWidget>();
			}
			if (this.widget != null)
			{
				if (this.sourceCamera == null)
				{
					this.sourceCamera = this.FindSourceCamera();
				}
				if (this.effectCamera == null)
				{
					this.effectCamera = this.CreateMissingEffectCamera();
				}
				if (this.sourceCamera != null && this.effectCamera != null)
				{
					UIRoot component = GameObject.Find("/UI Root").GetComponent<UIRoot>();
					Vector2 screenSize = NGUITools.screenSize;
					// Builds the virtual UI size from manualHeight and the screen aspect, widening
					// to manualWidth when needed: on 1024x768 with 720 and 1280, the width 960
					// grows to 1280 and the height to 960.
					float num = screenSize.y / screenSize.x;
					float num2 = component.manualHeight;
					float num3 = num2 / num;
					if (num3 < component.manualWidth)
					{
						num3 = component.manualWidth;
						num2 = num3 * num;
					}
					// The viewport rect starts at the widget's first world corner and spans the
					// widget's size divided by that virtual size.
					Vector3 vector = this.sourceCamera.WorldToViewportPoint(this.widget.worldCorners[0]);
					Rect rect = new Rect(vector.x, vector.y, (float)this.widget.width / num3, (float)this.widget.height / num2);
					float height = rect.height;
					float num4 = (float)this.widget.width / (float)this.widget.height;
					// Each property is written only when it differs.
					if (rect != this.effectCamera.rect)
					{
						this.effectCamera.rect = rect;
					}
					if (height != this.effectCamera.orthographicSize)
					{
						this.effectCamera.orthographicSize = height;
					}
					if (num4 != this.effectCamera.aspect)
					{
						this.effectCamera.aspect = num4;
					}
				}
			}
		}

		/// <summary>
		/// Mask value 1 selects only layer 0.
		/// </summary>
		private static readonly LayerMask defaultEffectLayer = 1;

		private const string defaultEffectCameraName = "EffectCamera";

		private const int defaultEffectCameraDepth = 100;

		[SerializeField]
		private Camera sourceCamera;

		[SerializeField]
		private Camera effectCamera;

		[SerializeField]
		private UIWidget widget;

		[SerializeField]
		private LayerMask EffectLayer = ScrollViewEffectCamera.defaultEffectLayer;
	}
}
