/*
 * Plays an alpha tween on this object when it is enabled, or when a caller asks, with from, to,
 * duration and delay taken from fadeInData at Awake or passed in by the caller. Init makes sure a
 * UIWidget (when there is no UIPanel) and a TweenAlpha exist before any tween settings are
 * written. FadeInOut rewinds the tween and plays it forward at once if the object is active in the
 * hierarchy. Otherwise it sets bWaitFading so that Update starts the tween later. OnEnable also
 * sets invalidate so that LateUpdate refreshes the UIWidget.
 */
using UnityEngine;

namespace BRIDEREN
{
    public class FadeInUIWidget : MonoBehaviour
    {
        /// <summary>
        /// When false, enabling the object plays nothing, and fades run only through the public
        /// calls.
        /// </summary>
        [SerializeField]
        bool bEnableFadeIn = true;
        [SerializeField]
        TweenAlpha tweenAlpha = null;
        [SerializeField]
        FadeIn_Data fadeInData = null;

        /// <summary>
        /// Lets SetFadeInOut_Data and FadeInOut run Init themselves when they are called before
        /// Awake.
        /// </summary>
        bool bInit = false;
        /// <summary>
        /// Set by FadeInOut when the object is inactive in the hierarchy; Update clears it and
        /// starts the fade once the object is active.
        /// </summary>
        bool bWaitFading = false;

        bool invalidate = false;

        private void Awake()
        {
            Init();
        }

        private void OnEnable()
        {
            if (bEnableFadeIn)
            {
                // Init leaves the tween disabled, so it is enabled again here before the fade
                // starts.
                tweenAlpha.enabled = true;                
                invalidate = true;
                FadeIn();
            }
        }
        private void OnDisable()
        {
            if (tweenAlpha != null)
            {
                // Rewinds the tween so that the next enable starts from the from value.
                tweenAlpha.ResetToBeginning();
                tweenAlpha.enabled = false;
            }
        }
        private void Update()
        {
            if (bWaitFading)
            {
                if(gameObject.activeInHierarchy == true)
                {
                    bWaitFading = false;
                    FadeIn();
                }
            }
        }
        private void LateUpdate()
        {
            // Runs in the same frame's LateUpdate after OnEnable, then the flag is cleared so the
            // widget is invalidated only once per enable.
            if (invalidate == true)
            {
                UIWidget uiWidget = GetComponent<UIWidget>();
                if(uiWidget != null)
                {
                    uiWidget.Invalidate(true);
                }
                invalidate = false;
            }
        }

        void Init()
        {
            if (GetComponent<UIPanel>() == null)
            {
                UIWidget widget = GetComponent<UIWidget>();
                if (widget == null)
                    widget = gameObject.AddComponent<UIWidget>();
            }
            else
            {
                UIPanel panel = GetComponent<UIPanel>();
                if (panel == null)
                    panel = gameObject.AddComponent<UIPanel>();
            }
            if (tweenAlpha == null)
                tweenAlpha = gameObject.AddComponent<TweenAlpha>();
            if (tweenAlpha != null)
            {
                tweenAlpha.enabled = false;
                // These values come from fadeInData; the overloads that take arguments replace all
                // of them except the curve.
                tweenAlpha.from = fadeInData.from;
                tweenAlpha.to = fadeInData.to;
                tweenAlpha.duration = fadeInData.duration;
                tweenAlpha.delay = fadeInData.delay;
                tweenAlpha.animationCurve = fadeInData.animationCurve;
            }
            
            bInit = true;
        }

        public void SetFadeInOut_Data(float from, float to, float duration, float delay)
        {
            if (!bInit)
                Init();
            // The values stay on the tween, so later FadeIn() or FadeOut() calls without arguments
            // reuse them.
            tweenAlpha.from = from;
            tweenAlpha.to = to;
            tweenAlpha.duration = duration;
            tweenAlpha.delay = delay;
        }

        public void FadeIn()
        {
            FadeInOut();
        }
        public void FadeIn(float from, float to, float duration, float delay)
        {
            SetFadeInOut_Data(from, to, duration, delay);
            FadeInOut();
        }
        /// <summary>
        /// Follows the same path as FadeIn; the fade goes out only when from and to run downward,
        /// for example from 1 to 0.
        /// </summary>
        public void FadeOut()
        {
            FadeInOut();
        }
        public void FadeOut(float from, float to, float duration, float delay)
        {
            SetFadeInOut_Data(from, to, duration, delay);
            FadeInOut();
        }

        void FadeInOut()
        {
            if (!bInit)
                Init();
            // For example, a call made while a parent is inactive only rewinds the tween, and
            // Update plays it later.
            bWaitFading = gameObject.activeInHierarchy ? false : true;
            tweenAlpha.ResetToBeginning();
            if (bWaitFading == false)
            {
                tweenAlpha.PlayForward();
            }
        }
    }
}
