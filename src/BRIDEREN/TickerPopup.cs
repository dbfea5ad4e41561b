/*
 * Shows three ticker groups in one table: up to three notices from the server, the other tickers
 * held by TickerClient sorted newest first, and an optional invitation. OpenPopup fetches the
 * notices and opens the popup with them. Open rebuilds all three lists from scratch before
 * drawing. The OnTicker handlers add to these lists and redraw everything.
 */
using System;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class TickerPopup : NGUIPopup
	{
		private List<Ticker> noticeTickers = new List<Ticker>();
		private List<Ticker> getTickers = new List<Ticker>();

		private Ticker invitationTicker;

		public static void OpenPopup()
		{
			UIManager.Instance.WaitForResponse(HttpApi.GetTickerNotice(), delegate (List<Ticker> res)
			{
				var popup = UIManager.Instance.Popup<TickerPopup>();
				popup.Open(res);
			});
		}

		public PopupState Open(List<Ticker> tickers)
		{
			noticeTickers.Clear();
			getTickers.Clear();
			invitationTicker = null;

			noticeTickers.AddRange(tickers);
			getTickers.AddRange(SingletonMonoBehaviour<TickerClient>.Instance.Tickers);

			// Notice and competition-end types are removed, so this list holds only the remaining
			// kinds.
			getTickers.RemoveAll(p => ((p.type == TickerType.NOTICE) || (p.type == TickerType.COMPETITION_EVENT_END)));

			invitationTicker = SingletonMonoBehaviour<TickerClient>.Instance.InvitationTicker;

			ShowLayer();
			SetInfo();

			return state;
		}

		protected override void OnFirstShow()
		{
			Find<DataTablePanel>("Info/Table/GetList/Scroll/Data").RenderItem = OnRender_GetTicker;
		}

		/// <summary>
		/// Repositions the table every fixed step, so the layout keeps up as notice and invitation
		/// rows turn on and off.
		/// </summary>
		void FixedUpdate()
		{
			Find<UITable>("Info/Table").Reposition();
		}

		private void SetInfo()
		{
			SetNoticeTicker();
			SetGetTicker();
			SetInvitationTicker();
		}

		private void SetNoticeTicker()
		{
			// Only three notice slots exist. Slots past the notice count are hidden, and notices
			// beyond the third are not shown.
			for(int i=0; i<3; ++i)
			{
				Find("Info/Table/Notice_{0}", i).SetActive(i < noticeTickers.Count);

				if(i < noticeTickers.Count)
				{
					Find<UILabel>("Info/Table/Notice_{0}/Msg", i).text = noticeTickers[i].message;
				}
			}
		}

		private void SetGetTicker()
		{
			// Sorted by time in descending order, so the newest ticker comes first; OnTicker
			// appends new tickers and relies on this sort to place them.
			getTickers.Sort((a, b) => b.time.CompareTo(a.time));
			Find<DataHolder>("Info/Table/GetList/Scroll/Data").Data = getTickers;
		}

		private void SetInvitationTicker()
		{
			Find("Info/Table/Invitation").SetActive(invitationTicker != null);

			if(invitationTicker != null)
			{
				Find<UILabel>("Info/Table/Invitation/Msg").text = invitationTicker.message;
			}
		}

		#region Callback
		private void OnTicker(Ticker ticker)
		{
			if(ticker.type == TickerType.NOTICE)
			{
				if(noticeTickers.Contains(ticker) == false)
				{
					// New notices go to the front so they take the first of the three slots.
					// Tickers already in a list are not added twice.
					noticeTickers.Insert(0, ticker);
				}
			}
			else
			{
				if(getTickers.Contains(ticker) == false)
				{
					getTickers.Add(ticker);
				}
			}

			SetInfo();
		}

		private void OnInvitationTicker(Ticker ticker)
		{
			invitationTicker = ticker;
			SetInfo();
		}

		private void OnRender_GetTicker(GameObject go, object value)
		{
			Ticker ticker = value as Ticker;
			UIUtils.Find<UILabel>(go, "Msg").text = ticker.message;
		}
		#endregion
	}
}
