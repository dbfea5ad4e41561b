/*
 * Sizes a UIWidget and its BoxCollider in Awake to fill the screen at a 1280-unit design height,
 * scaled and padded per axis; without a UIWidget it scales the transform relative to 720 by 1280
 * instead.
 */
using UnityEngine;

namespace BRIDEREN
{

    public class FullScreenWidget : MonoBehaviour
    {
        public Vector2 Scale = Vector2.one;
        public Vector2 Padding = Vector2.zero;

        ///////////////////////////////////////////////////////////////////////
        // Method

        void Awake()
        {
            Vector2 size = NGUITools.screenSize;
            UIWidget widget = GetComponent<UIWidget>();

            int newWidth = Mathf.CeilToInt(size.x * 1280f / size.y * Scale.x + Padding.x);
            int newHeight = Mathf.RoundToInt(1280f * Scale.y + Padding.y);

            // Example: a 1080x2340 screen gives width ceil(590.8) = 591, so height becomes
            // 1280*720/591 = 1559 by integer division and width is clamped to 720.
            if (newWidth < 720) { // 縮小限界ライン
                newHeight = newHeight * 720 / newWidth;
                newWidth = 720;
            }

            if(widget != null) {
                widget.width = newWidth;
                widget.height = newHeight;
                BoxCollider collider = GetComponent<BoxCollider>();
                if(collider != null)
                {
                    collider.size = new Vector3(newWidth, newHeight, 0);
                }
            }else {
                transform.localScale = new Vector3(newWidth / 720f, newHeight / 1280f, 1f);
            }
               
        }
    }
}
