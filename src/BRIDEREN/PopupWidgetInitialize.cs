/*
 * Sets the popup's "Info" and "BG" widgets to alpha 0 each time the layer is enabled or disabled,
 * so they open invisible until other code raises their alpha. On the first LateUpdate after
 * enabling, it invalidates both widgets once.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    /// <summary>
    /// 팝업 UIWdiget 컴포넌트 깜빡임 제거를 위한 초기 알파값 0 초기화
    /// </summary>
    public class PopupWidgetInitialize : UILayer
    {
        public override UILayerTypes LayerType => UILayerTypes.Default; // Page보다 상위에서 Invisible이 작동하도록 함.

        UIWidget infoWidget;
        UIWidget bgWidget;
        bool invalidate;

        /// <summary>
        /// Widgets are looked up once and cached, so later calls only reset their alpha.
        /// </summary>
        private void Initialize()
        {
            if (infoWidget == null)
                infoWidget = Find<UIWidget>("Info");
            if (bgWidget == null)
                bgWidget = Find<UIWidget>("BG");

            infoWidget.alpha = 0.0f;
            bgWidget.alpha = 0.0f;
        }

        private void OnEnable()
        {
            // Raises the flag that the next LateUpdate consumes, so invalidation happens once per
            // enable.
            invalidate = true;
            Initialize();
        }

        private void OnDisable()
        {
            Initialize();
        }

        private void LateUpdate()
        {
            if (invalidate)
            {
                if (infoWidget != null)
                    infoWidget.Invalidate(true);
                if (bgWidget != null)
                    bgWidget.Invalidate(true);
                invalidate = false;
            }
        }
    }
}
