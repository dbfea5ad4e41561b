/*
 * Plays the end-of-match ranking result animation on a 3D UI layer. The parameterless Open only
 * shows the popup and plays the win clip. The other Open first fills team logos, names and the
 * away side's new rank from the result, then picks the win or top-rank clip and sound. When the
 * animation finishes, OnFinishAnimation loads the lobby's ranking view.
 */
using UnityEngine;

using Valvador;

namespace BRIDEREN
{
	public class Ranking_ResultPopup : NGUIPopup
	{
		[SerializeField] private MeshFilter     myTeamLogo;
		[SerializeField] private MeshFilter		otherTeamLogo;
		
		[SerializeField] private Mesh[]   teamLogos;

		public Ranking_ResultPopup()
		{
		}
		
		public PopupState Open()
		{
			//랭킹전
			gameObject.layer = 17;
			ShowPopup();
			NPBUIManager.Instance.SetActive_UI3DCamera(true, true);
			
			GetComponent<Animator>().Play("Ranking_Win");
			return state;
		}

		public PopupState Open(CompetitionGameRankingResult gameRankingResult)
		{
			gameObject.layer = 17;
			
			SetRankingResult(gameRankingResult);

			ShowPopup();
			
			PlayAnimation(gameRankingResult);
			return state;
		}

		protected override void OnFirstShow()
		{
		}

		protected override void OnShow()
		{
		}
		
		private void SetRankingResult(CompetitionGameRankingResult gameRankingResult)
		{
			// The logo array is indexed by preferedTeam minus one, so value 1 selects
			// teamLogos[0]. The away team is shown as the player's team and the home team as the
			// opponent.
			int logoIdx = (int)gameRankingResult.awayTeam.preferedTeam.Value - 1;
			myTeamLogo.mesh = teamLogos[logoIdx];
			Find<UILabel>("MyTeamName").text = gameRankingResult.awayTeam.name;

			logoIdx = (int)gameRankingResult.homeTeam.preferedTeam.Value - 1;
			otherTeamLogo.mesh = teamLogos[logoIdx];
			Find<UILabel>("OtherTeamName").text = gameRankingResult.homeTeam.name;

			Find<UILabel>("Rank").text = gameRankingResult.currentAwayRanking.ToString("N0");
		}
		
		private void PlayAnimation(CompetitionGameRankingResult gameRankingResult)
		{
			NPBUIManager.Instance.SetActive_UI3DCamera(true, true);
			
			// bestRanking selects the top-rank clip and sound instead of the normal win ones.
			if(!gameRankingResult.bestRanking)
			{
				GetComponent<Animator>().Play("Ranking_Win");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("RANKING_BATTLE_RANK");
			}
			else
			{
				GetComponent<Animator>().Play("Ranking_TopRank");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("RANKING_BATTLE_BEST_RANK");
			}
		}
		
		//애니메이션의 마지막에 있는 OnFinishAnimation에서 호출
		public void OnFinishAnimation()
		{
			NPBUIManager.Instance.LoadLevel("Lobby", "RankingView");
		}
	}
}
