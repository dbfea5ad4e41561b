/*
 * Plays the start-of-season sequence as a single popup. Open fills the result, league and team
 * panels, hides the team list and its close control, shows the popup, then starts a coroutine. The
 * coroutine shows each panel in turn and waits for each one's AnimationEnd. For every league
 * except ROOKIE, the promotion result plays first. Next the league panel plays and holds for 1.5
 * seconds, then the team list fades in and plays its rank animation. The Close object appears only
 * at the very end.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace BRIDEREN
{
  //--------------------------------------------------------------------------------//
  //  オープン戦開幕時ポップアップ
  //--------------------------------------------------------------------------------//
  public class OF_LeagueStartInfoPopup : Valvador.NGUIPopup
  {
		[SerializeField] private OF_LeagueResultInfo resultInfo;
		[SerializeField] private OF_LeagueInfo leagueInfo;
		[SerializeField] private OF_TeamRankInfo teamRankInfo;
		[SerializeField] private GameObject teamInfoRoot;
	// ***********************************************************************
	// * open popup
	public Valvador.PopupState Open(OfficialLeagueTop top)
	{
		teamInfoRoot.SetActive (false);
		Valvador.UIUtils.Find (teamInfoRoot, "Close").SetActive (false);

		resultInfo.SetData (top);
		leagueInfo.SetData (top.currentLeagueType);
		RenderTeamListInfo(top);

		ShowPopup();

		// The coroutine runs on the UIManager instance rather than on this popup, so it is not
		// tied to the popup object's active state.
		Valvador.UIManager.Instance.StartCoroutine (PlayPopupNextEffect (top));

		return state;
	}

	// ***********************************************************************
	// * method PlayPopupNextEffect
	private IEnumerator PlayPopupNextEffect(OfficialLeagueTop top)
	{
            // 昇格・降格(ルーキーリーグ以外は先に降格or降格or維持を表示)
            if (top.currentLeagueType != OfficialLeagueType.ROOKIE) 
            {
                resultInfo.Show();

                while (!resultInfo.AnimationEnd) 
                {
                    yield return null;
                }

                yield return new WaitForSeconds (0.5f);
                // Holds the finished result animation for half a second before hiding it and
                // moving on.
                resultInfo.Hide ();
            }

            leagueInfo.Show ();

            while (!leagueInfo.AnimationEnd) {
                yield return null;
            }

            yield return new WaitForSeconds (1.5f);
            leagueInfo.Hide ();

            teamInfoRoot.SetActive (true);
            // The team list is activated before the fade starts, because the fade component sits
            // on that object.
            teamInfoRoot.GetComponent<FadeInUIWidget>().FadeIn(0f, 1f, 0.2f, 0f);
            teamRankInfo.Show();

            while (!teamRankInfo.AnimationEnd) 
            {
                yield return null;
            }

            // Close is revealed only after every animation has finished, so the sequence cannot be
            // closed with it partway through.
            Valvador.UIUtils.Find (teamInfoRoot, "Close").SetActive (true);
	}

	// ***********************************************************************
	// * method RenderTeamListInfo
	private void RenderTeamListInfo (OfficialLeagueTop top)
	{
            teamRankInfo.SetData (top);

            // The loop length comes from easternTeams but also indexes westernTeams, so the
            // western list must be at least as long. Team slots are numbered from 1.
            for (int i = 0; i < top.easternTeams.Count; i++)
            {
                Valvador.UIUtils.Find<UILabel> (teamInfoRoot, "Teams/Team{0}/EasternTeam/TeamName", i + 1).text = top.easternTeams [i].name;
                Valvador.UIUtils.Find<UILabel> (teamInfoRoot, "Teams/Team{0}/WesternTeam/TeamName", i + 1).text = top.westernTeams [i].name;
                // Team power is the official league lineup's value, formatted with group
                // separators, so 12345 shows as "12,345" in a culture that uses commas.
                Valvador.UIUtils.Find<UILabel> (teamInfoRoot, "Teams/Team{0}/EasternTeam/TP", i + 1).text = top.easternTeams [i].GetTeamPower (LineupType.OFFICIAL_LEAGUE).ToString("N0");
                Valvador.UIUtils.Find<UILabel> (teamInfoRoot, "Teams/Team{0}/WesternTeam/TP", i + 1).text = top.westernTeams [i].GetTeamPower (LineupType.OFFICIAL_LEAGUE).ToString("N0");
            }
	}
  }
}
