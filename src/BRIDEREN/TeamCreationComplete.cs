/*
 * Switches on the 3D UI camera, sets the logo mesh for the chosen team origin, then plays the
 * "Complete" animation from its start.
 */
using UnityEngine;

namespace BRIDEREN
{
    public class TeamCreationComplete : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private TeamLogo_ChangeMeshFilter changeMeshFilter;

        public void Complete(TeamOrigin teamOrigin)
        {
            Valvador.NPBUIManager.Instance.SetActive_UI3DCamera(true, true);
            changeMeshFilter.SetTeamLogo(teamOrigin);

            animator.Play("Complete", 0, 0f);
        }
    }
}
