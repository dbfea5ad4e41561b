/*
 * Lists the players of one prefecture, grouped by team, with one team shown at a time. The static
 * Open fetches the player origin ids from the server and opens the popup with the reply. The
 * instance Open builds a sorted list of every team and a table that maps each team to its players,
 * sorted by grade, before showing the popup. Tapping a team logo switches selectedTeamOrigin,
 * changes which logo is highlighted and redraws the player list.
 */
using Valvador;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
	public class NB_GettablePlayerListPopup : NGUIPopup
	{
		public NB_GettablePlayerListPopup()
		{
		}

		public PopupState Open(List<long> prefecturePlayerOriginIds)
		{
			this.prefecturePlayerOriginIds = prefecturePlayerOriginIds;
			// Both lookup structures are rebuilt before ShowPopup, so rendering in OnShow always
			// sees data for the current ids.
			this.InitTeamOriginList();
			this.InitTeamOriginPlayersDic();
			return this.ShowPopup();
		}

		public static void Open(Prefecture prefecture)
		{
			// The popup opens only inside the response callback, once the id list has arrived.
			UIManager.Instance.WaitForResponse<List<long>>(HttpApi.GetNationalTeamOriginPlayers(prefecture), delegate(List<long> res)
			{
				UIManager.Instance.Popup<NB_GettablePlayerListPopup>().Open(res);
			});
		}

		protected override void OnFirstShow()
		{
			this.Find<DataGridPanel>("Info/TopInfo/Data").RenderItem = new DataPanel.RenderItemDelegate(this.OnRender_TeamLogoGrid);
			this.Find<DataGridPanel>("Info/TopInfo/Data").AddChildEventListener(new DataEvents
			{
				OnClick = new Action<DataEventSource>(this.OnClick_TeamLogo)
			});
			this.Find<DataScrollPanel>("Info/PlayerList/Scroll/Data").RenderItem = new DataPanel.RenderItemDelegate(this.OnRender_Player);
		}

		protected override void OnShow()
		{
			this.RenderTeamLogo();
			this.RenderPlayers();
		}

		private void InitTeamOriginList()
		{
			this.teamOrigins.Clear();
			foreach (object obj in Enum.GetValues(typeof(TeamOrigin)))
			{
				TeamOrigin item = (TeamOrigin)obj;
				this.teamOrigins.Add(item);
			}
			// Teams are ordered by GetSortOrder. List.Sort is not stable, so teams with equal sort
			// orders may come out in any order.
			this.teamOrigins.Sort((TeamOrigin x, TeamOrigin y) => x.GetSortOrder().CompareTo(y.GetSortOrder()));
		}

		/// <summary>
		/// Every TeamOrigin value gets an entry, with an empty list when no player matches. This is
		/// why RenderPlayers can index the table for any team without checking first.
		/// </summary>
		private void InitTeamOriginPlayersDic()
		{
			this.teamOriginPlayersDic.Clear();
			List<PlayerOrigin> list = CommonData.FindPlayerOrigins(this.prefecturePlayerOriginIds);
			foreach (object obj in Enum.GetValues(typeof(TeamOrigin)))
			{
				TeamOrigin teamOrigin = (TeamOrigin)obj;
				List<PlayerOrigin> teamPlayers = list.FindAll((PlayerOrigin p) => p.teamOrigin == teamOrigin);
				// Players are sorted by grade, highest first.
				teamPlayers.Sort((PlayerOrigin x, PlayerOrigin y) => y.grade.CompareTo(x.grade));
				this.teamOriginPlayersDic.Add(teamOrigin, teamPlayers);
			}
		}

		private void RenderTeamLogo()
		{
			this.Find<DataHolder>("Info/TopInfo/Data").Data = this.teamOrigins;
		}

		private void RenderPlayers()
		{
			// An empty team shows the Empty label and hides the scroll list. The scroll position
			// is reset so each team's list starts at the top.
			this.Find("Info/PlayerList/Empty").SetActive(this.teamOriginPlayersDic[this.selectedTeamOrigin].Count == 0);
			this.Find("Info/PlayerList/Scroll/Data").SetActive(this.teamOriginPlayersDic[this.selectedTeamOrigin].Count != 0);
			this.Find<DataHolder>("Info/PlayerList/Scroll/Data").Data = this.teamOriginPlayersDic[this.selectedTeamOrigin];
			this.Find<UIScrollView>("Info/PlayerList/Scroll").ResetPosition();
		}

		private void OnRender_TeamLogoGrid(GameObject go, object value)
		{
			TeamOrigin teamOrigin = (TeamOrigin)value;
			SpriteStyles.SmallTeamLogo(go.Find<UISprite>(string.Empty), teamOrigin, new Vector3(0.64f, 0.64f, 1f));
			// The selected logo is fully opaque and the others are dimmed to 0.3. The selected
			// cell is remembered so the next click can dim it again.
			go.Find<UISprite>(string.Empty).alpha = ((this.selectedTeamOrigin != teamOrigin) ? 0.3f : 1f);
			if (this.selectedTeamOrigin == teamOrigin)
			{
				this.beforeSelectedTeamOriginObj = go;
			}
		}

		private void OnClick_TeamLogo(DataEventSource source)
		{
			TeamOrigin teamOrigin = (TeamOrigin)((DataHolder)source).Data;
			// Tapping the logo that is already selected does nothing. Otherwise the old logo is
			// dimmed, the new one is highlighted and the list is redrawn.
			if (!source.gameObject.Equals(this.beforeSelectedTeamOriginObj))
			{
				if (this.beforeSelectedTeamOriginObj != null)
				{
					this.beforeSelectedTeamOriginObj.Find<UISprite>(string.Empty).alpha = 0.3f;
				}
				source.gameObject.Find<UISprite>(string.Empty).alpha = 1f;
				this.beforeSelectedTeamOriginObj = source.gameObject;
				this.selectedTeamOrigin = teamOrigin;
				this.RenderPlayers();
			}
		}

		private void OnRender_Player(GameObject go, object value)
		{
			PlayerOrigin playerOrigin = (PlayerOrigin)value;
			go.Find<DataHolder>("Card").Data = playerOrigin;
			SpriteStyles.PlayerGradeMark(go.Find<UISprite>("Grade/Sprite"), playerOrigin);
			go.Find<UILabel>("Name").text = playerOrigin.DisplayName;
		}

		private GameObject beforeSelectedTeamOriginObj;

		private List<long> prefecturePlayerOriginIds;

		/// <summary>
		/// Open does not reset the selection, so a reopened instance keeps the team last chosen.
		/// </summary>
		private TeamOrigin selectedTeamOrigin = TeamOrigin.SAITAMA_SEIBU_LIONS;

		private Dictionary<TeamOrigin, List<PlayerOrigin>> teamOriginPlayersDic = new Dictionary<TeamOrigin, List<PlayerOrigin>>();

		private List<TeamOrigin> teamOrigins = new List<TeamOrigin>();
	}
}
