/*
 * Fills one mesh filter pair per side with a team logo mesh and a win, lose or draw text mesh.
 */
using UnityEngine;

namespace BRIDEREN
{
	public class GameResult_ChangeMeshFilter : MonoBehaviour
	{
		[SerializeField]
		private ResultStateMeshData my;

		[SerializeField]
		private ResultStateMeshData other;

		[SerializeField]
		private Mesh[] teamLogos;

		[SerializeField]
		private Mesh text_Win;

		[SerializeField]
		private Mesh text_Lose;

		[SerializeField]
		private Mesh text_Draw;

		public void SetTeamGameResult(TeamOrigin myTeamOrigin, TeamOrigin otherTeamOrigin, bool? bMyWin)
		{
			// The origin's int value minus one indexes teamLogos, so value 1 picks element 0. A
			// value of 0, or one past the array's length, throws.
			int num = (int)myTeamOrigin;
			this.my.teamLogo.mesh = this.teamLogos[num - 1];
			num = (int)otherTeamOrigin;
			this.other.teamLogo.mesh = this.teamLogos[num - 1];
			// Null means a draw for both sides. True gives my side Win and the other side Lose,
			// and false gives the reverse.
			if (bMyWin.HasValue)
			{
				this.my.resultText.mesh = ((!bMyWin.Value) ? this.text_Lose : this.text_Win);
				this.other.resultText.mesh = ((!bMyWin.Value) ? this.text_Win : this.text_Lose);
			}
			else
			{
				this.my.resultText.mesh = this.text_Draw;
				this.other.resultText.mesh = this.text_Draw;
			}
		}
	}
}
