/*
 * Lets the player choose which lineup type to edit, showing the team power of each type. One Open
 * overload fetches the team powers from the server in a coroutine and fills the list when the
 * response arrives. The other overload takes a ready-made map and fills the list at once. Clicking
 * a listed type stores it and closes with OK, so the choice reaches the caller through
 * state.ResultParam. The two event rows are always hidden, and their handlers only show a
 * "preparing" toast.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class LineupChangePopup : NGUIPopup
	{
		private LineupType curLinupType;

		/// <summary>
		/// This stays null until it is supplied or fetched. GetTeamPower and ExistLineupTP both
		/// treat null as having no data.
		/// </summary>
		private Dictionary<LineupType, int> teamPowers = null;

		/// <summary>
		/// The layer is shown first and is filled in later by GetTeamPowers. That coroutine runs on
		/// UIManager.Instance rather than on this popup.
		/// </summary>
		public PopupState Open(LineupType curLinupType)
		{
			this.curLinupType = curLinupType;
			ShowLayer();
			UIManager.Instance.StartCoroutine(GetTeamPowers());
			return state;
		}

		/// <summary>
		/// With the map already in hand, the info is filled in before the layer is shown.
		/// </summary>
		public PopupState Open(LineupType curLinupType, Dictionary<LineupType, int> teamPowers)
		{
			this.curLinupType = curLinupType;
			this.teamPowers = teamPowers;
			SetInfo();
			ShowLayer();
			return state;
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("Info/OrderList/StarChallenge/OrderBtn").onClick, OnClick_StarChallenge);
			EventDelegate.Add(Find<UIButton>("Info/OrderList/NationalBattle/OrderBtn").onClick, OnClick_NationalBattle);
			EventDelegate.Add(Find<UIButton>("Info/OrderList/LeagueWar/OrderBtn").onClick, OnClick_LeagueWar);
			EventDelegate.Add(Find<UIButton>("Info/OrderList/Ranking/OrderBtn").onClick, OnClick_Ranking);
			EventDelegate.Add(Find<UIButton>("Info/OrderList/EventOrder_2/OrderBtn").onClick, OnClick_EventOrder_2);
			EventDelegate.Add(Find<UIButton>("Info/OrderList/EventOrder_3/OrderBtn").onClick, OnClick_EventOrder_3);
		}

		private void SetInfo()
		{
			var orderList = Find("Info/OrderList");
			var exist = false;
			var tp = 0;

			tp = GetTeamPower(LineupType.STAR_CHALLENGE);
			orderList.Find<UILabel>("StarChallenge/OrderBtn/TP").text = tp.ToString("N0");

			tp = GetTeamPower(LineupType.NATIONAL_BATTLE);
			orderList.Find<UILabel>("NationalBattle/OrderBtn/TP").text = tp.ToString("N0");

			tp = GetTeamPower(LineupType.OFFICIAL_LEAGUE);
			orderList.Find<UILabel>("LeagueWar/OrderBtn/TP").text = tp.ToString("N0");

			// The ranking row has three states. If the key is missing, the button is hidden and
			// Empty is shown. If the key is present with power 0, the button is visible but
			// disabled and shows NoRegisted. If the power is above 0, the button is enabled and
			// shows the TP value.
			tp = GetTeamPower(LineupType.COMPETITION_RANKING);
			exist = ExistLineupTP(LineupType.COMPETITION_RANKING);
			
			orderList.Find("Ranking/OrderBtn").SetActive(exist);
			orderList.Find<UIButton>("Ranking/OrderBtn").isEnabled = exist && tp > 0;
			orderList.Find("Ranking/OrderBtn/TP").SetActive(exist && tp > 0);
			orderList.Find<UILabel>("Ranking/OrderBtn/TP").text = tp.ToString("N0");
			orderList.Find("Ranking/OrderBtn/NoRegisted").SetActive(exist && tp == 0);
			
			orderList.Find("Ranking/Empty").SetActive(exist == false);

			// Here exist and tp are fixed at false and 0, so the event button is always hidden and
			// its Empty marker is always shown.
			tp = 0; 
			exist = false;
			orderList.Find("EventOrder_2/OrderBtn").SetActive(exist);
			orderList.Find<UIButton>("EventOrder_2/OrderBtn").isEnabled = exist && tp > 0;
			orderList.Find("EventOrder_2/OrderBtn/TP").SetActive(exist && tp > 0);
			orderList.Find<UILabel>("EventOrder_2/OrderBtn/TP").text = tp.ToString("N0");
			orderList.Find("EventOrder_2/OrderBtn/NoRegisted").SetActive(exist && tp == 0);
			orderList.Find("EventOrder_2/Empty").SetActive(exist == false);
			
			tp = 0; 
			exist = false;
			orderList.Find("EventOrder_3/OrderBtn").SetActive(exist);
			orderList.Find<UIButton>("EventOrder_3/OrderBtn").isEnabled = exist && tp > 0;
			orderList.Find("EventOrder_3/OrderBtn/TP").SetActive(exist && tp > 0);
			orderList.Find<UILabel>("EventOrder_3/OrderBtn/TP").text = tp.ToString("N0");
			orderList.Find("EventOrder_3/OrderBtn/NoRegisted").SetActive(exist && tp == 0);
			orderList.Find("EventOrder_3/Empty").SetActive(exist == false);
			
			SetCurrentOrder();
		}

		/// <summary>
		/// This marks which row matches curLinupType. The event rows are never marked.
		/// </summary>
		private void SetCurrentOrder()
		{
			var orderList = Find("Info/OrderList");
			orderList.Find("StarChallenge/OrderBtn/CurrentOrder").SetActive(curLinupType == LineupType.STAR_CHALLENGE);
			orderList.Find("NationalBattle/OrderBtn/CurrentOrder").SetActive(curLinupType == LineupType.NATIONAL_BATTLE);
			orderList.Find("LeagueWar/OrderBtn/CurrentOrder").SetActive(curLinupType == LineupType.OFFICIAL_LEAGUE);
			orderList.Find("Ranking/OrderBtn/CurrentOrder").SetActive(curLinupType == LineupType.COMPETITION_RANKING);
			orderList.Find("EventOrder_2/OrderBtn/CurrentOrder").SetActive(false);
			orderList.Find("EventOrder_3/OrderBtn/CurrentOrder").SetActive(false);
		}

		/// <summary>
		/// The method returns 0 both for a missing key and for a stored 0. Callers use
		/// ExistLineupTP to tell these cases apart.
		/// </summary>
		private int GetTeamPower(LineupType type)
		{
			int teamPower;
			if (teamPowers != null && teamPowers.TryGetValue(type, out teamPower))
			{
				return teamPower;
			}

			return 0;
		}

		private bool ExistLineupTP(LineupType type)
		{
			if (teamPowers != null)
			{
				return teamPowers.ContainsKey(type);
			}
			
			return false;
		}

		/// <summary>
		/// Loading is turned on, one frame passes, and then the request is polled every frame until
		/// it reaches a final state. If the request fails, the custom handler sends the player
		/// home. A non-OK result exits without filling the list. The finally block turns Loading
		/// off on every exit, including that early break.
		/// </summary>
		private IEnumerator GetTeamPowers()
		{
			try
			{
				Loading = true;
				yield return null;

				using (var req = HttpApi.GetTeamPowers())
				{
					HttpApiUtils.SetCustomErrorHandler(req, r => { NPBUIManager.Instance.GoToHome(); }, false);
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}

					teamPowers = HttpApiUtils.GetResponse<Dictionary<LineupType, int>>(req);

					SetInfo();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		/// <summary>
		/// On OK, the chosen lineup type is stored as the result parameter before the base handling
		/// runs.
		/// </summary>
		protected override void OnResult(PopupResults result)
		{
			if (result == PopupResults.OK)
			{
				state.ResultParam = curLinupType;
			}

			base.OnResult(result);
		}

		/// <summary>
		/// Each order button sets the chosen type and then closes with OK. OnResult publishes that
		/// type as the result.
		/// </summary>
		private void OnClick_StarChallenge()
		{
			curLinupType = LineupType.STAR_CHALLENGE;
			OnResult(PopupResults.OK);
		}

		private void OnClick_NationalBattle()
		{
			curLinupType = LineupType.NATIONAL_BATTLE;
			OnResult(PopupResults.OK);
		}

		private void OnClick_LeagueWar()
		{
			curLinupType = LineupType.OFFICIAL_LEAGUE;
			OnResult(PopupResults.OK);
		}
		
		private void OnClick_Ranking()
		{
			curLinupType = LineupType.COMPETITION_RANKING;
			OnResult(PopupResults.OK);
		}

		/// <summary>
		/// The event order buttons show only the "preparing" toast and never close the popup.
		/// </summary>
		private void OnClick_EventOrder_2()
		{
			NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("common_preparing");
		}
		
		private void OnClick_EventOrder_3()
		{
			NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("common_preparing");
		}
	}
}
