/*
 * Shows the versus screen with the player's and the opponent's team logos, and plays sounds by a
 * key the caller passes in.
 */
using UnityEngine;

namespace BRIDEREN
{
    public class TeamVS_GameReady : MonoBehaviour
    {
        [SerializeField]
        private MeshFilter myTeamLogo;
        [SerializeField]
        private MeshFilter otherTeamLogo;

        [SerializeField]
        private Mesh[] teamLogos;

        public void Show(TeamOrigin myTeamOrigin, TeamOrigin otherTeamOrigin)
        {
            Valvador.NPBUIManager.Instance.SetActive_UI3DCamera(true, true);
            // Both origins are 1-based indexes into the same logo array, and both meshes are set
            // before the object is activated.
            int index = (int)myTeamOrigin - 1;
            myTeamLogo.mesh = teamLogos[index];
            index = (int)otherTeamOrigin - 1;
            otherTeamLogo.mesh = teamLogos[index];

            gameObject.SetActive(true);
        }

        public void PlaySound(string soundkey)
        {
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey(soundkey);
        }
    }
}
