/*
 * Shows how stars are earned in the star challenge, using values from the loaded game data.
 * SetInfo runs on every show, writing the easy, normal and hard mission values with N0 grouping.
 * It also fills in the 2-star and 3-star thresholds through one shared localized format string.
 * The score condition list is bound to a grid, and each row shows its score and its condition text
 * in the chosen language.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Valvador;

namespace BRIDEREN
{
	public class StarChallengeAquireStarNoticePopup : NGUIPopup
	{
		public PopupState Open()
		{
			return ShowPopup();
		}

		protected override void OnFirstShow()
		{		
			Find<DataGridPanel>("Info/List/Scroll/Data").RenderItem = OnRender_Condition;
		}

		protected override void OnShow()
		{
			SetInfo();
		}
	
		private void SetInfo()
		{
			Find<UILabel>("Info/TacticsMission/Easy").text = CommonData.gameData.aquireStarConditionPropertys.misstionEasy.ToString("N0");
			Find<UILabel>("Info/TacticsMission/Normal").text = CommonData.gameData.aquireStarConditionPropertys.misstionNormal.ToString("N0"); 
			Find<UILabel>("Info/TacticsMission/Hard").text = CommonData.gameData.aquireStarConditionPropertys.misstionHard.ToString("N0");

			Find<UILabel>("Info/StarCondition/Star_2").text = string.Format(Localization.Get("StarChallenge_Reward_Tip_text38"), CommonData.gameData.aquireStarConditionPropertys.aquireStar2.ToString("N0"));
			Find<UILabel>("Info/StarCondition/Star_3").text = string.Format(Localization.Get("StarChallenge_Reward_Tip_text38"), CommonData.gameData.aquireStarConditionPropertys.aquireStar3.ToString("N0"));
			
			// The list is rebound on every show. Setting repositionNow asks the grid to lay out
			// the new rows again.
			Find<DataHolder>("Info/List/Scroll/Data").Data = CommonData.gameData.aquireStarConditionPropertys.scoreConditionDatas;
			
			Find<UIGrid>("Info/List/Scroll/Data").repositionNow = true;
		}	

		private void OnRender_Condition(GameObject go, object value)
		{
			SC_CalculScoreData scoreData = (SC_CalculScoreData) value;
			UIUtils.Find<UILabel>(go, "Score").text = scoreData.score.ToString();
			// The "Language" pref defaults to "japan". Any stored value other than "japan" shows
			// the Korean condition text.
			UIUtils.Find<UILabel>(go, "Condition").text = PlayerPrefs.GetString("Language", "japan") == "japan" ? scoreData.condition_jp : scoreData.condition_ko;
		}
	}
}
