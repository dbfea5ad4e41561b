/*
 * Shows one achievement's name, title, reward description and progress in a popup, and returns the
 * popup state so the caller can set its OK handler.
 */
namespace BRIDEREN{
	using System;
	using Valvador;

	public class AchievementShortcutPopup : NGUIPopup 
	{
		public PopupState Open(UserAchievement userAchievement)
		{
			RenderPopup(userAchievement);
			return ShowPopup();
		}

		protected override void OnFirstShow ()
		{
		}

		protected override void OnShow()
		{
		}

		private void RenderPopup(UserAchievement userAchievement)
		{
			var itemData = CommonData.gameData.GetItemData(userAchievement.achievement.rewardItem.id);
			if(itemData != null) NGUIUtils.Text(Find<UILabel>("Info/MissionItem/RewardDesc"), Localization.Get("Achieve_RewardDesc"), itemData.description_jp);
			Find<UILabel>("Info/MissionItem/Name").text = userAchievement.achievement.contentText;
			Find<UILabel>("Info/MissionItem/Name/Shadow").text = userAchievement.achievement.contentText;
			Find<UILabel>("Info/MissionItem/Desc").text = userAchievement.achievement.title;
			NGUIUtils.Text(Find<UILabel>("Info/MissionItem/Progress/Count"), "{0}/{1}", userAchievement.value, userAchievement.achievement.achieveValue);
			// The bar fills as value over achieveValue, capped at the full 446; 1 of 4 gives 0.25
			// and a width of 111 (111.5 truncated).
			var num = (float)userAchievement.value / (float)userAchievement.achievement.achieveValue;
			// 446 = 達成進捗バー画像の横幅
			Find<UISprite>("Info/MissionItem/Progress/ProgressBar").width = num >= 1f ? 446 : (int)(446f * num);
		}
	}
}
