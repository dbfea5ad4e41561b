/*
 * Lets the player pick which of five starting pitchers starts next, for the star challenge lineup.
 * Open shows the popup and fetches the pitcher rotation, and a successful fetch then starts a
 * lineup fetch that fills the five slots. Picking a slot opens a substitution popup. Confirming it
 * posts the edited lineup, shows a before/after summary against prevBuilder, and fetches the
 * rotation again. OnResult hands bChangeStartPither back to the caller, so it can tell whether a
 * change was made while the popup was open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class SC_ChangeStartingPitcherPopup : NGUIPopup
	{
		/// <summary>
		/// Taken from this same GameObject in OnShow, and used by every fetch, post and slot click.
		/// </summary>
		private LineupDataHolder lineupDataHolder;
		/// <summary>
		/// Cleared on each show and set once ChangeStartPitcher finishes. OnResult returns it as
		/// ResultParam.
		/// </summary>
		private bool bChangeStartPither;
		/// <summary>
		/// The lineup before an edit, passed as the "before" side to LineupChangeInfoPopup. It is
		/// reset after each load and after each saved change.
		/// </summary>
		private LineupBuilder prevBuilder;
		/// <summary>
		/// Server rotation entries matched to slots by playerId. It stays unchanged when a rotation
		/// fetch fails.
		/// </summary>
		private List<StartPitcherRotation> startPitcherRotations;
	
		public PopupState Open()
		{
			ShowLayer();
			
			StartCoroutine(GetSC_StartPitcherRotation());
			
			return state;
		}

		protected override void OnFirstShow()
		{
			{
				EventDelegate evtBackBtn = new EventDelegate(this, "OnClick_StartPitcher");
				
				string strComponentName = string.Empty;
				// The loop steps the enum from START_1 to START_5 with ++, so those five values
				// must stay consecutive in LineupOrder. Each value's name is also the child object
				// name under Info.
				for (LineupOrder order = LineupOrder.START_1; order <= LineupOrder.START_5; ++order)
				{
					strComponentName = order.ToString();
					
					EventDelegate.Parameter param = new EventDelegate.Parameter();
					param.value = order;
					param.expectedType = typeof(LineupOrder);
					evtBackBtn.parameters[0] = param;
					
					EventDelegate.Add(Find<UIButton>("Info/{0}", strComponentName).onClick, evtBackBtn);
				}
			}
		}

		protected override void OnShow()
		{
			bChangeStartPither = false;

			if (lineupDataHolder == null)
			{
				lineupDataHolder = GetComponent<LineupDataHolder>();
			}
		}
		
		/// <summary>
		/// Fills the five slots from the current builder and the rotation list, and needs both to
		/// be loaded. A player with no rotation entry, or with a cooltime of 0 or less, gets an
		/// empty cooltime label. The CurrentStarting marker shows only when the entry has
		/// nextGamePitcher set.
		/// </summary>
		private void SetInfo()
		{
			string strComponentName = string.Empty;
			for (LineupOrder order = LineupOrder.START_1; order <= LineupOrder.START_5; ++order)
			{
				strComponentName = order.ToString();
				
				LineupPlayer lineupPlayer = lineupDataHolder.Builder.GetLineupPlayer(order);
				StartPitcherRotation startPitcherRotation = startPitcherRotations.Find(p => p.playerId == lineupPlayer.playerId);
				
				Find<DataHolder>("Info/{0}/Card", strComponentName).Data = lineupPlayer;
				Find<UILabel>("Info/{0}/Order", strComponentName).text = string.Format(Localization.Get("order_position_pitcher_startingOrder"), LineupOrderUtils.GetOrder(order));
				Find<UILabel>("Info/{0}/Cooltime", strComponentName).text = startPitcherRotation != null && startPitcherRotation.cooltime > 0 ? string.Format(Localization.Get("ingame_ready_changepitcher_popup_text01"), startPitcherRotation.cooltime) : string.Empty;
				Find("Info/{0}/CurrentStarting", strComponentName).SetActive(startPitcherRotation != null && startPitcherRotation.nextGamePitcher == true);
			}
		}
		
		/// <summary>
		/// The rotation is fetched again even when PostModifyLineup was cancelled or failed,
		/// because both cases end that coroutine with yield break. The flag is then set either way.
		/// </summary>
		private IEnumerator ChangeStartPitcher()
		{
			yield return StartCoroutine(PostModifyLineup());
			
			yield return StartCoroutine(GetSC_StartPitcherRotation());
			
			bChangeStartPither = true;
		}		

		/// <summary>
		/// Polls the request each frame until it reaches a final state. On failure it exits,
		/// leaving the old rotations and skipping the lineup fetch.
		/// </summary>
		private IEnumerator GetSC_StartPitcherRotation()
		{
			try
			{
				Loading = true;

				using (HttpRequest req = HttpApi.GetSC_StartPitcherRotation())
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}
				
					if (!req.ResultState.IsOK())
					{
						yield break;
					}
					
					startPitcherRotations = HttpApiUtils.GetResponse<List<StartPitcherRotation>>(req);
					
					// GetLineup is started, not awaited, so this coroutine returns and clears
					// Loading at once. GetLineup sets Loading again itself, and callers waiting on
					// this coroutine resume before the lineup arrives.
					StartCoroutine(GetLineup(LineupType.STAR_CHALLENGE));					
				}
			}
			finally
			{
				Loading = false;
			}
		}
		
		private IEnumerator GetLineup(LineupType lineupType = LineupType.STAR_CHALLENGE)
		{
			try
			{
				Loading = true;

				using (HttpRequest req = HttpApi.GetLineup(lineupType))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}
				
					if (!req.ResultState.IsOK())
					{
						yield break;
					}
					
					LineupRespone respone = HttpApiUtils.GetResponse<LineupRespone>(req);
				
					// The holder is rebuilt from the server lineup in this order: initialize for
					// the team and type, set the lineup with the matching players, then create the
					// working builder.
					lineupDataHolder.Initialize(CommonData.team, lineupType);
					lineupDataHolder.SetLineup(respone.lineup, CommonData.FindPlayers(lineupType));
					lineupDataHolder.CreateBuilder();
					
					// The baseline comes from a separate CreateBuilder result, so later edits to
					// Builder can be compared with it.
					prevBuilder = new LineupBuilder(lineupDataHolder.CreateBuilder());

					SetInfo();
				}
			}
			finally
			{
				Loading = false;
			}	
		}
		
		private IEnumerator PostModifyLineup()
		{
			// Players in invalid positions trigger an OK/Cancel prompt. Anything other than OK
			// stops before posting.
			if (lineupDataHolder.Builder.FindInvalidPositionPlayer().Count > 0)
			{
				PopupState popup = NPBUIManager.Instance.MessagePopup.Open("info_popup_lineup_position_error", PopupResults.OK | PopupResults.Cancel, string.Empty, string.Empty);
				
				while (!popup.State.IsClosed())
				{
					yield return null;
				}
				
				if (popup.Result != PopupResults.OK)
				{
					yield break;
				}
			}
	
			try
			{
				Loading = true;
	
				using (HttpRequest req = HttpApi.PostModifyLineup(lineupDataHolder.LineupType, lineupDataHolder.Builder.lineupPlayers))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}
				
					if (!req.ResultState.IsOK())
					{
						yield break;
					}
					
					// The server's returned lineup replaces the local one before the summary popup
					// opens, so the "after" side reflects what was saved.
					lineupDataHolder.SetLineup(HttpApiUtils.GetResponse<Lineup>(req), CommonData.FindPlayers(lineupDataHolder.LineupType));
					lineupDataHolder.CreateBuilder();
					
					PopupState popup = UIManager.Instance.Popup<LineupChangeInfoPopup>().Open(prevBuilder, lineupDataHolder.Builder, LineupChangeInfoType.All);
					
					popup.OnClose = p =>
					{
						NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("info_popup_lineup_save");						
						// The baseline moves up only after the summary closes, so the next change
						// compares against this save.
						prevBuilder = new LineupBuilder(lineupDataHolder.CreateBuilder());						
					};				
				}
			}
			finally
			{
				Loading = false;
			}	
		}
		
		/// <summary>
		/// Bound to the slot buttons. It opens the substitution popup for the player in that slot,
		/// and only its OK path starts the save.
		/// </summary>
		void OnClick_StartPitcher(LineupOrder order)
		{
			LineupPlayer select = lineupDataHolder.Builder.GetLineupPlayer(order);
			
			PopupState popup = UIManager.Instance.Popup<LineupSubstitutionPopup>().Open(lineupDataHolder, select);
			
			popup.OnOK = p =>
			{
				StartCoroutine(ChangeStartPitcher());
			};
		}
		
		protected override void OnResult(PopupResults result)
		{
			state.ResultParam = bChangeStartPither;
			
			base.OnResult(result);
		}
	}
}
