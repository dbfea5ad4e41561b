/*
 * Presents a league change. SetData picks the emblem meshes for the previous and current league, a
 * result mesh, the up or down effect, and the animator state name; Show later plays that state
 * from its start. SetData must run before Show and PlaySound, because both read what it stored.
 * AnimationEnd is set by an animation event.
 */
using UnityEngine;

namespace BRIDEREN
{
    public class OF_LeagueResultInfo : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private MeshFilter prevLeague;
        [SerializeField]
        private MeshFilter currentLeague;
        [SerializeField]
        private MeshFilter result;

        [SerializeField]
        private Mesh[] leagueEmblems;
        [SerializeField]
        private Mesh leagueUp;
        [SerializeField]
        private Mesh leagueDown;
        [SerializeField]
        private Mesh leagueStay;

        [SerializeField]
        private GameObject effect_LeagueUp;
        [SerializeField]
        private GameObject effect_LeagueDown;

        private OfficialLeagueTop top;
        private string animationKey = string.Empty;

        public bool AnimationEnd { get; private set; }

        public void SetData(OfficialLeagueTop top)
        {
            this.top = top;

            // League enum values are 1-based, so value 1 maps to leagueEmblems[0].
            int beforeIndex = (int)top.beforeLeagueType - 1;
            int currentIndex = (int)top.currentLeagueType - 1;

            prevLeague.mesh = leagueEmblems[beforeIndex];
            currentLeague.mesh = leagueEmblems[currentIndex];

            // A higher enum value than before counts as moving up: before 2 and current 3 gives 1,
            // which selects the up mesh and effect.
            if (((int)top.currentLeagueType - (int)top.beforeLeagueType) > 0)
            {
                animationKey = "Change";
                result.mesh = leagueUp;
                effect_LeagueUp.SetActive(true);
                effect_LeagueDown.SetActive(false);
            }
            else if (((int)top.currentLeagueType - (int)top.beforeLeagueType) < 0)
            {
                animationKey = "Change";
                result.mesh = leagueDown;
                effect_LeagueUp.SetActive(false);
                effect_LeagueDown.SetActive(true);
            }
            else
            {
                // With no change, the up and down effect objects keep whatever state they already
                // had.
                animationKey = "Maintain";
                result.mesh = leagueStay;
            }
        }

        public void Show()
        {
            Valvador.NPBUIManager.Instance.SetActive_UI3DCamera(true, true);
            gameObject.SetActive(true);
            // Playing on layer 0 at normalized time 0 restarts the state even if it is already
            // playing.
            animator.Play(animationKey, 0, 0f);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void AniEvent_ShowEnd()
        {
            AnimationEnd = true;
        }

        public void PlaySound()
        {
            // Only a drop in enum value picks the demotion key, so an unchanged league also plays
            // the promotion key.
            if (top.beforeLeagueType > top.currentLeagueType)
            {
                Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("LEAGUE_RATING_DELEGATION");
            }
            else
            {
                Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("LEAGUE_RATING_PROMOTION");
            }
        }
    }
}
