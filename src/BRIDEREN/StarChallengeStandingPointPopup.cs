/*
 * Shows a star-challenge score breakdown. Open stores the total score and the list of standing
 * points. OnShow writes the total and both star thresholds with N0 grouping and hands the list to
 * the grid, whose rows are drawn by OnRender_Standing.
 */
using System;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class StarChallengeStandingPointPopup : NGUIPopup
	{
		private int totalScore;

		private List<GameStandingPoint> standingPoints;

		public PopupState Open(int totalScore, List<GameStandingPoint> standingPoints)
		{
			this.totalScore = totalScore;
			this.standingPoints = standingPoints;

			return ShowPopup();
		}

		protected override void OnFirstShow()
		{
			Find<DataGridPanel>("Info/List/Scroll/Data").RenderItem = OnRender_Standing;
		}

		protected override void OnShow()
		{
			Find<UILabel>("Info/TotalScore").text = totalScore.ToString("N0");

			Find<UILabel>("Info/StarCondition/Star_2").text = string.Format(Localization.Get("StarChallenge_Start_Reward_info_text09"), CommonData.gameData.aquireStarConditionPropertys.aquireStar2.ToString("N0"));
			Find<UILabel>("Info/StarCondition/Star_3").text = string.Format(Localization.Get("StarChallenge_Start_Reward_info_text09"), CommonData.gameData.aquireStarConditionPropertys.aquireStar3.ToString("N0"));

			Find<DataHolder>("Info/List/Scroll/Data").Data = standingPoints;
		}

		#region Callback
		private void OnRender_Standing(GameObject go, object value)
		{
			DataHolder p = go.GetComponent<DataHolder>();
			GameStandingPoint data = (GameStandingPoint)value;

			UIUtils.Find<UILabel>(go, "Score").text = data.score.ToString();
			// A point earned more than once shows its count: count 3 gives the localized type
			// followed by x3. A count of 1 or less shows the type alone.
			UIUtils.Find<UILabel>(go, "Type").text = (data.count > 1) ? string.Format("{0} x{1}", I18nUtils.ToLocalizedString(data.type), data.count) : I18nUtils.ToLocalizedString(data.type);
		}
		#endregion
	}
}
