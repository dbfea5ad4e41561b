/*
 * Shows a team-creation confirmation with the chosen origin's logo scaled to 70% and the team
 * name. OpenComplete shows it again without changing those widgets.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class TeamCreationConfirmPopup : NGUIPopup
	{
		public PopupState Open(TeamOrigin origin, string teamName)
		{
			SpriteStyles.LargeTeamLogo(Find<UISprite>("Info/Emblem"), origin, true);
			Find<Transform>("Info/Emblem").localScale = new Vector3(0.7f, 0.7f, 1f);
			Find<UILabel>("Info/TeamName").text = teamName;

			return ShowPopup();
		}

		public PopupState OpenComplete()
		{
			return ShowPopup();
		}
	}
}
