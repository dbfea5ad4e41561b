/*
 * Shows the player's current league on the 3D UI by turning on one effect object per league. An
 * animation event sets AnimationEnd when the show animation finishes, and the sound methods play
 * fixed keys through the sound manager.
 */
using UnityEngine;

namespace BRIDEREN
{
    public class OF_LeagueInfo : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] effect_MyLeagues;

        public bool AnimationEnd { get; private set; }

        /// <summary>
        /// League enum values are 1-based: value 1 enables effect_MyLeagues[0] and disables every
        /// other entry, and a value outside the array range leaves all effects off.
        /// </summary>
        public void SetData(OfficialLeagueType currentLeagueType)
        {
            int index = (int)currentLeagueType - 1;
            for (int i = 0; i < effect_MyLeagues.Length; i++)
            {
                effect_MyLeagues[i].SetActive(i == index);
            }
        }

        public void Show()
        {
            Valvador.NPBUIManager.Instance.SetActive_UI3DCamera(true, true);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void AniEvent_ShowEnd()
        {
            AnimationEnd = true;
        }

        public void PlayStartSound()
        {
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("LEAGUE_RATING_LIST_START");
        }

        public void PlaySortSound()
        {
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("LEAGUE_RATING_LIST");
        }
    }
}
