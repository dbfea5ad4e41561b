/*
 * Shows the player's official league summary on a lobby tile and opens the league screen when
 * tapped. UpdateObject hides the tile when data is null. In the regular series it shows the round
 * number and the promotion or demotion markers; otherwise it shows the localized series name and
 * hides those markers.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class LobbyOfficialLeagueObject : MonoBehaviour
	{
		private UITexture leagueEmblemTexture;
		private UITexture leagueUpTexture;
		private UITexture leagueDownTexture;
		private UILabel rankLabel;
		private UILabel roundLabel;
		
		private GameObject notifyObject;

		private bool initialized;
		
		/// <summary>
		/// Looks up children and hooks the click only once.
		/// </summary>
		private void InitializeObject()
		{
			if(initialized) return;

			leagueEmblemTexture = transform.Find("EmblemTexture").GetComponent<UITexture>();
			leagueUpTexture = transform.Find("LeagueUpTexture").GetComponent<UITexture>();
			leagueDownTexture = transform.Find("LeagueDownTexture").GetComponent<UITexture>();
			
			rankLabel = transform.Find("RankLabel").GetComponent<UILabel>();
			roundLabel = transform.Find("RoundLabel").GetComponent<UILabel>();
			
			notifyObject = transform.Find("Notice").gameObject;

			EventDelegate.Add(GetComponent<UIButton>().onClick, OnClick_Object);
			
			initialized = true;
		}
		
		public void UpdateObject(OfficialLeagueSummaryLobby data)
		{
			InitializeObject();
			
			gameObject.SetActive(data != null);
			if(data == null) return;

			TextureStyles.OfficialLeagueLevelIcon(leagueEmblemTexture, data.leagueType);
			// The emblem size is fixed after the icon is applied.
			leagueEmblemTexture.width = 100;
			leagueEmblemTexture.height = 100;
			
			if(data.nextGameSeries == OfficialLeagueSeries.REGULAR)
			{
				roundLabel.text = data.nextGameRound.ToString();
				roundLabel.transform.Find("Label").gameObject.SetActive(true);
				leagueUpTexture.gameObject.SetActive(data.promotionRank);
				leagueDownTexture.gameObject.SetActive(data.demotionRank);
			}
			else
			{
				roundLabel.text = data.nextGameSeries.ToLocalizedString();
				roundLabel.transform.Find("Label").gameObject.SetActive(false);
				leagueUpTexture.gameObject.SetActive(false);
				leagueDownTexture.gameObject.SetActive(false);
			}

			// A rank of zero or below is shown as 1.
			rankLabel.text = data.rank <= 0 ? "1" : data.rank.ToString();
			// The notice object follows data.roundUnchecked.
			notifyObject.SetActive(data.roundUnchecked);
		}
		
		public void OnClick_Object()
		{
			NPBUIManager.Instance.MoveLinkTarget("OFFICIAL_LEAGUE");
		}
	}
}
