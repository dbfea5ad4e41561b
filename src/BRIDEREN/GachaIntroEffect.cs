using UnityEngine;

namespace BRIDEREN
{
    public class GachaIntroEffect : MonoBehaviour
    {
        [SerializeField]
        private Animator cardIntroAnim;

        public bool bAnimationEnd { get; private set; }

        public void Init()
        {
            bAnimationEnd = false;
        }

        public void IntroStart()
        {
            cardIntroAnim.Play("GachaIntro", 0, 0);
        }

        public void Skip()
        {
            // StopPlayback ends recorder playback, not a normal Play; bAnimationEnd is set only by
            // the animation event.
            cardIntroAnim.StopPlayback();
        }

        /// <summary>
        /// Called by the animation event at the end of the intro clip.
        /// </summary>
        public void GachaIntro_AnimationEnd()
        {
            bAnimationEnd = true;
        }
    }
}
