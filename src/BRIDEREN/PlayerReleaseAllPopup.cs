/*
 * Lets the user choose grade, position and level toggles and releases every owned player that
 * matches them. OnShow seeds the defaults NORMAL, Inside and Lv_1 and sets each toggle from them.
 * On the release button, SetFilterState reads the toggles into filter and the lists, MatchesPlayer
 * filters releasePlayers, and a non-empty result opens PlayerReleaseConfirmPopup. When that popup
 * reports OK this one closes too; an empty result shows a toast instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
	public class PlayerReleaseAllPopup : NGUIPopup
	{
		List<Player> releasePlayers;

		/// <summary>
		/// grades only seeds toggle values; positions and levels hold the toggle selection that
		/// SetFilterState reads back.
		/// </summary>
		PlayerReleaseFilter filter = new PlayerReleaseFilter();
		List<PlayerGrade> grades = new List<PlayerGrade>();
		List<R_PositionType> positions = new List<R_PositionType>();
		List<LevelFilterType> levels = new List<LevelFilterType>();

		public PopupState Open(List<Player> releasePlayers)
		{
			this.releasePlayers = releasePlayers;
			return ShowPopup();
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("Info/ReleaseBtn").onClick, OnClick_ReleaseBtn);
		}

		protected override void OnShow()
		{
			grades.Add(PlayerGrade.NORMAL);
			positions.Add(R_PositionType.Inside);
			levels.Add(LevelFilterType.Lv_1);

			// Grade toggles are named by PlayerGradeUtils.GetCode, while position and level
			// toggles use the enum name.
			foreach (PlayerGrade grade in Enum.GetValues(typeof(PlayerGrade)))
			{
				Find<UIToggle>("Info/Grade/{0}", PlayerGradeUtils.GetCode(grade)).value = grades.Contains(grade);
			}

			foreach (R_PositionType pos in Enum.GetValues(typeof(R_PositionType)))
			{
				Find<UIToggle>("Info/Position/{0}", pos.ToString()).value = positions.Contains(pos);
			}

			foreach (LevelFilterType lv in Enum.GetValues(typeof(LevelFilterType)))
			{
				Find<UIToggle>("Info/Level/{0}", lv.ToString()).value = levels.Contains(lv);
			}
		}

		/// <summary>
		/// Grades go straight into filter and positions are expanded by GetFilter_Positions. Levels
		/// stay as LevelFilterType and are turned into numbers per player in MatchesPlayer, because
		/// Growth and Lv_Max depend on each player's maxLevel.
		/// </summary>
		private void SetFilterState()
		{
			filter.grades.Clear();
			foreach (PlayerGrade grade in Enum.GetValues(typeof(PlayerGrade)))
			{
				if (Find<UIToggle>("Info/Grade/{0}", PlayerGradeUtils.GetCode(grade)).value)
					filter.grades.Add(grade);
			}
			positions.Clear();
			foreach (R_PositionType pos in Enum.GetValues(typeof(R_PositionType)))
			{
				if (Find<UIToggle>("Info/Position/{0}", pos.ToString()).value)
					positions.Add(pos);
			}
			filter.positions = GetFilter_Positions();
			levels.Clear();
			foreach (LevelFilterType lv in Enum.GetValues(typeof(LevelFilterType)))
			{
				if (Find<UIToggle>("Info/Level/{0}", lv.ToString()).value)
					levels.Add(lv);
			}
		}

		/// <summary>
		/// An empty selection in any group puts no limit on that group. filter.levels is cleared
		/// and rebuilt for every player. Example: with Growth and Lv_Max selected and maxLevel 10,
		/// the allowed levels are 2 through 10.
		/// </summary>
		bool MatchesPlayer(Player player)
		{
			if (0 < filter.grades.Count && !filter.grades.Contains(player.PlayerOrigin.grade))
				return false;
			if (0 < filter.positions.Count && !filter.positions.Contains(player.PlayerOrigin.mainPosition))
				return false;

			filter.levels.Clear();
			if (0 < levels.Count)
			{
				foreach (LevelFilterType lv in levels)
				{
					switch (lv)
					{
					case LevelFilterType.Lv_1:
						filter.levels.Add(1);
						break;
					case LevelFilterType.Growth:
						// The upper bound is exclusive, so the maximum level matches only through
						// Lv_Max; with maxLevel 2 or less, Growth adds nothing.
						for (int i = 2; i < player.maxLevel; i++)
							filter.levels.Add(i);
						break;
					case LevelFilterType.Lv_Max:
						filter.levels.Add(player.maxLevel);
						break;
					}
				}

				if (!filter.levels.Contains(player.level))
					return false;
			}

			return true;
		}

		List<Player> GetFilterPlayers()
		{
			SetFilterState();
			return releasePlayers.FindAll(MatchesPlayer);
		}

		/// <summary>
		/// Each group maps to a contiguous run of Position values and relies on their declaration
		/// order: B1 to SS, LF to CF and SP to CL, with C on its own.
		/// </summary>
		List<Position> GetFilter_Positions()
		{
			List<Position> tmpPositions = new List<Position>();
			foreach (R_PositionType pos in positions)
			{
				switch (pos)
				{
				case R_PositionType.Inside:
					for (Position flag = Position.B1; flag <= Position.SS; flag++)
					{
						tmpPositions.Add(flag);
					}
					break;
				case R_PositionType.Outside:
					for (Position flag = Position.LF; flag <= Position.CF; flag++)
					{
						tmpPositions.Add(flag);
					}
					break;
				case R_PositionType.Catcher:
					tmpPositions.Add(Position.C);
					break;
				case R_PositionType.Pitcher:
					for (Position flag = Position.SP; flag <= Position.CL; flag++)
					{
						tmpPositions.Add(flag);
					}
					break;
				}
			}
			return tmpPositions;
		}

		void OnClick_ReleaseBtn()
		{
			List<Player> players = GetFilterPlayers();
			if (0 < players.Count)
			{
				PopupState popupState = UIManager.Instance.Popup<PlayerReleaseConfirmPopup>().Open(players);
				// Closes this popup only once the confirmation popup reports OK.
				popupState.OnOK = delegate(PopupState p) { Close(); };
			}
			else
			{
				NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Player_locker_release_text02");
			}
		}
	}
}
