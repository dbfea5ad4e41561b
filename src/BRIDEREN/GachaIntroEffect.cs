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
            // StopPlayback ends recorder playback, not a normal Play; so the clip is also jumped to
            // its end and bAnimationEnd is set here.
            cardIntroAnim.StopPlayback();
            cardIntroAnim.Play("GachaIntro", 0, 1f);
            bAnimationEnd = true;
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
