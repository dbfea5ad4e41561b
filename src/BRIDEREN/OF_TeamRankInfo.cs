/*
 * Fills two rows of team logos, eastern and western, from the league standings and highlights the
 * slot that holds the local player's team. Show, Hide and AnimationEnd follow the same pattern as
 * the other league panels.
 */
using UnityEngine;

namespace BRIDEREN
{
    public class OF_TeamRankInfo : MonoBehaviour
    {
        [SerializeField]
        private MeshFilter[] easternTeams;
        [SerializeField]
        private MeshFilter[] westernTeams;
        [SerializeField]
        private GameObject[] easternEffects;
        [SerializeField]
        private GameObject[] westernEffects;

        [SerializeField]
        private Mesh[] teamLogos;

        public bool AnimationEnd { get; private set; }

        public void SetData(OfficialLeagueTop top)
        {
            int eastern = 0;
            int western = 0;
            // The eastern list's count drives both rows, so westernTeams and every serialized
            // array need at least that many entries. Team origins are 1-based indexes into
            // teamLogos.
            for (int i = 0; i < top.easternTeams.Count; i++)
            {
                eastern = (int)top.easternTeams[i].preferedTeam.Value - 1;
                western = (int)top.westernTeams[i].preferedTeam.Value - 1;

                easternTeams[i].mesh = teamLogos[eastern];
                westernTeams[i].mesh = teamLogos[western];

                // An effect is on only where the entry's userId equals the current team's userId.
                easternEffects[i].SetActive(top.easternTeams[i].userId == CommonData.team.userId);
                westernEffects[i].SetActive(top.westernTeams[i].userId == CommonData.team.userId);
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

        public void PlaySound()
        {
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("LEAGUE_TEAM_LIST");
        }
    }
}
