/*
 * Switches on the 3D UI camera, sets the logo mesh for the selected team origin, then plays the
 * "Select" animation from its start.
 */
using UnityEngine;

namespace BRIDEREN
{
    public class TeamCreationSelection : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private TeamLogo_ChangeMeshFilter changeMeshFilter;

        public void Selection(TeamOrigin teamOrigin)
        {
            Valvador.NPBUIManager.Instance.SetActive_UI3DCamera(true, true);
            changeMeshFilter.SetTeamLogo(teamOrigin);

            animator.Play("Select", 0, 0f);
        }
    }
}
