/*
 * Offers four shortcuts from a selected player to the limit break, training, skill and level-up
 * screens. The static Open first fetches limit pass ticket counts from the server and opens the
 * popup in the response callback. SetInfo enables limit break only when the player isn't fully
 * broken and either has a same-person, same-grade copy to use as material or has a ticket of its
 * grade, and it leaves the skill button's state as it is. Each button asks for confirmation, then
 * shows the view directly if the lobby is loaded or loads the Lobby scene naming that view.
 */
using System;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class PlayerUpgradeShortcutPopup : NGUIPopup
	{
		LimitPassTicketResult tickets;
		Player selectedPlayer;
		
		public PlayerUpgradeShortcutPopup()
		{
		}

		public static void Open(Player selectedPlayer)
		{
			// Nothing opens until the ticket response arrives; the instance Open then gets both
			// the tickets and the player.
			UIManager.Instance.WaitForResponse(HttpApi.GetLimitPassTickets(), (LimitPassTicketResult res) =>
			{
				UIManager.Instance.Popup<PlayerUpgradeShortcutPopup>().Open(res, selectedPlayer);
			});
		}

		public PopupState Open(LimitPassTicketResult tickets, Player selectedPlayer)
		{
			this.tickets = tickets;
			this.selectedPlayer = selectedPlayer;

			ShowLayer();
			SetInfo();
			
			return state;
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("Info/Grid/LimitBreakBtn").onClick, OnClick_LimitBreakBtn);
			EventDelegate.Add(Find<UIButton>("Info/Grid/TrainingBtn").onClick, OnClick_TrainingBtn);
			EventDelegate.Add(Find<UIButton>("Info/Grid/SkillBtn").onClick, OnClick_SkillBtn);
			EventDelegate.Add(Find<UIButton>("Info/Grid/LevelupBtn").onClick, OnClick_LevelupBtn);
		}

		private void SetInfo()
		{
			Find<UIButton>("Info/Grid/LimitBreakBtn").isEnabled = !selectedPlayer.MaxLimitBreaked && IsEnableLimitBreak();
			// The check depends on the grade enum's numeric values; only grades above 1 enable
			// training.
			Find<UIButton>("Info/Grid/TrainingBtn").isEnabled = (int)selectedPlayer.PlayerOrigin.grade > 1; //N제외 가능
			Find<UIButton>("Info/Grid/LevelupBtn").isEnabled = !selectedPlayer.IsMaxLevel;
		}

		private bool IsEnableLimitBreak()
		{
			// Material is checked first and tickets second; either one is enough.
			if(IsMaterialLimitBreakable())
			{
				return true;
			}

			if(IsTicketLimitBreakable())
			{
				return true;
			}

			return false;
		}

		private bool IsMaterialLimitBreakable()
		{
			// Builds the full list of breakable players and then searches it for the selected
			// player's id.
			var players = GetLimitBreakablePlayers_Material();
			var lp = players.Find(p => p.id == selectedPlayer.id);

			return lp != null;
		}

		private bool IsTicketLimitBreakable()
		{
			var players = GetLimitBreakablePlayers_Ticket();
			var lp = players.Find(p => p.id == selectedPlayer.id);

			return lp != null;
		}

		/// <summary>
		/// 돌파 가능한 선수 리스트(소재 선수가 존재할 시)
		/// </summary>
		private List<Player> GetLimitBreakablePlayers_Material()
		{
			// A non-anonymous player X ends up in the set when another player shares its
			// personCode and grade and X isn't fully broken; two S_RARE copies of one person add
			// each other, while an S_RARE and an SS_RARE copy add neither.
			HashSet<Player> set = new HashSet<Player>();
			HashSet<Player> list_hasMatrial = new HashSet<Player>();
			Dictionary<int, Player> personMap = new Dictionary<int, Player>();

			foreach(var player in CommonData.players)
			{
				if(player.PlayerOrigin.IsAnonymous)
				{
					continue;
				}

				// The first player seen for a personCode stays in personMap, and each later copy
				// adds itself and that first player as candidates.
				if(personMap.ContainsKey(player.PlayerOrigin.personCode))
				{
					list_hasMatrial.Add(player);
					list_hasMatrial.Add(personMap[player.PlayerOrigin.personCode]);
				}
				else
				{
					personMap.Add(player.PlayerOrigin.personCode, player);
				}
			}

			foreach(var player in list_hasMatrial)
			{
				if(player.PlayerOrigin.IsAnonymous)
				{
					continue;
				}

				var total_lp = CommonData.players.FindAll(item =>
				{
					if(item.id == player.id)
					{
						return false;
					}

					if(item.PlayerOrigin.personCode != player.PlayerOrigin.personCode)
					{
						return false;
					}

					if(item.PlayerOrigin.grade != player.PlayerOrigin.grade)
					{
						return false;
					}

					return true;
				});

				foreach(var lp in total_lp)
				{
					if(lp.MaxLimitBreaked)
					{
						continue;
					}

					set.Add(lp);
				}
			}

			var list = new List<Player>(set);
			list.Sort(new ComparePlayer_Default());

			return list;
		}

		/// <summary>
		/// 돌파 가능한 선수 리스트(티켓 존재 시)
		/// </summary>
		private List<Player> GetLimitBreakablePlayers_Ticket()
		{
			HashSet<Player> set = new HashSet<Player>();
			
			// Each ticket type with a count above zero adds every non-anonymous, not fully broken
			// player of one grade: sr to S_RARE, ssr to SS_RARE, ur to U_RARE.
			if(tickets.srTicketCount > 0)
			{
				foreach(var player in CommonData.players)
				{
					if(player.PlayerOrigin.IsAnonymous)
					{
						continue;
					}

					if(player.MaxLimitBreaked)
					{
						continue;
					}

					if(player.PlayerOrigin.grade != PlayerGrade.S_RARE)
					{
						continue;
					}
					
					set.Add(player);
				}
			}
			
			if(tickets.ssrTicketCount > 0)
			{
				foreach(var player in CommonData.players)
				{
					if(player.PlayerOrigin.IsAnonymous)
					{
						continue;
					}

					if(player.MaxLimitBreaked)
					{
						continue;
					}

					if(player.PlayerOrigin.grade != PlayerGrade.SS_RARE)
					{
						continue;
					}

					set.Add(player);
				}
			}

			if(tickets.urTicketCount > 0)
			{
				foreach(var player in CommonData.players)
				{
					if(player.PlayerOrigin.IsAnonymous)
					{
						continue;
					}

					if(player.MaxLimitBreaked)
					{
						continue;
					}

					if(player.PlayerOrigin.grade != PlayerGrade.U_RARE)
					{
						continue;
					}

					set.Add(player);
				}
			}

			var list = new List<Player>(set);
			list.Sort(new ComparePlayer_Default());

			return list;
		}

		private void OnClick_LimitBreakBtn()
		{
			// The confirmation message is opened by key; navigation only happens in the OK
			// callback.
			var state = NPBUIManager.Instance.MessagePopup.Open("PlayerUp_shortcut_limit", PopupResults.OK | PopupResults.Cancel, string.Empty, string.Empty);
			state.OnOK = (p) =>
			{
				// If the lobby is already loaded the view is shown directly; otherwise the Lobby
				// scene is loaded with the view name and the player.
				if(NPBUIManager.Instance.IsViewLoaded<LobbyView>())
				{
					NPBUIManager.Instance.View<PlayerLimitBreakView>().Show(selectedPlayer);
				}
				else
				{
					NPBUIManager.Instance.LoadLevel("Lobby", nameof(PlayerLimitBreakView), selectedPlayer);
				}
			};
		}

		private void OnClick_TrainingBtn()
		{
			var state = NPBUIManager.Instance.MessagePopup.Open("PlayerUp_shortcut_training", PopupResults.OK | PopupResults.Cancel, string.Empty, string.Empty);
			state.OnOK = (p) =>
			{
				if(NPBUIManager.Instance.IsViewLoaded<LobbyView>())
				{
					NPBUIManager.Instance.View<PlayerTrainingView>().Show(selectedPlayer);
				}
				else
				{
					NPBUIManager.Instance.LoadLevel("Lobby", nameof(PlayerTrainingView), selectedPlayer);
					
				}
			};
		}

		private void OnClick_SkillBtn()
		{
			var state = NPBUIManager.Instance.MessagePopup.Open("PlayerUp_shortcut_skill", PopupResults.OK | PopupResults.Cancel, string.Empty, string.Empty);
			state.OnOK = (p) =>
			{
				if(NPBUIManager.Instance.IsViewLoaded<LobbyView>())
				{
					NPBUIManager.Instance.View<PlayerSkillView>().Show(selectedPlayer);
				}
				else
				{
					NPBUIManager.Instance.LoadLevel("Lobby", nameof(PlayerSkillView), selectedPlayer);
				}
			};
		}

		private void OnClick_LevelupBtn()
		{
			var state = NPBUIManager.Instance.MessagePopup.Open("PlayerUp_shortcut_levelup", PopupResults.OK | PopupResults.Cancel, string.Empty, string.Empty);
			state.OnOK = (p) =>
			{
				// Level-up hands the player over through CommonData instead, and always loads the
				// Lobby scene with PlayerLockerView and no parameter.
				CommonData.selectedLevelupPlayerID = selectedPlayer.id;
				NPBUIManager.Instance.LoadLevel("Lobby", nameof(PlayerLockerView), null);
			};
		}
	}
}
