/*
 * Swaps one MeshFilter's mesh to the logo for a team origin; origins are 1-based, so origin 1 uses
 * teamLogos[0].
 */
using UnityEngine;

namespace BRIDEREN
{
    public class TeamLogo_ChangeMeshFilter : MonoBehaviour
    {
        [SerializeField]
        private MeshFilter target;

        [SerializeField]
        private Mesh[] teamLogos;

        public void SetTeamLogo(TeamOrigin teamOrigin)
        {
            int index = (int)teamOrigin - 1;
            target.mesh = teamLogos[index];
        }
    }
}
