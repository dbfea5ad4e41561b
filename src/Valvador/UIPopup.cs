using UnityEngine;

namespace Valvador
{
	/// <summary>
	/// A popup. Each opening (ShowPopup) hands the caller a new PopupState; a result closes the popup
	/// and then reaches the caller's handlers.
	/// </summary>
	public class UIPopup : UILayer
	{
		[SerializeField]
		private bool topMost;

		protected PopupState state;

		public override UILayerTypes LayerType
		{
			get { return UILayerTypes.Popup; }
		}

		/// <summary>
		/// Top-most popups stay above the others on the popup stack.
		/// </summary>
		public bool TopMost
		{
			get { return topMost; }
			set { topMost = value; }
		}

		internal bool IsOpen
		{
			get { return state != null && state.State == PopupStates.Open; }
		}

		/// <summary>
		/// Shown directly, as the Open methods that return state do, a popup that is not open opens a new state.
		/// </summary>
		internal override void ShowLayer()
		{
			if (!IsOpen)
			{
				state = new PopupState();
				state.State = PopupStates.Open;
			}
			base.ShowLayer();
		}

		protected PopupState ShowPopup()
		{
			return Open(new PopupState());
		}

		protected PopupState<T> ShowPopup<T>()
		{
			var newState = new PopupState<T>();
			Open(newState);
			return newState;
		}

		private PopupState Open(PopupState newState)
		{
			// Reopening an open popup ends the previous opening without firing its handlers.
			if (IsOpen)
			{
				state.State = PopupStates.Closed;
			}
			state = newState;
			state.State = PopupStates.Open;
			ShowLayer();
			return newState;
		}

		/// <summary>
		/// Closes the popup and fires OnClose; does nothing when the popup is not open.
		/// </summary>
		public void Close()
		{
			if (!IsOpen)
			{
				return;
			}
			var closing = state;
			HidePopup();
			Fire(closing.OnClose, closing);
		}

		protected virtual void OnResult(PopupResults result)
		{
			if (!IsOpen)
			{
				return;
			}
			var closing = state;
			closing.Result = result;
			HidePopup();
			switch (result)
			{
				case PopupResults.OK:
					Fire(closing.OnOK, closing);
					break;
				case PopupResults.Cancel:
					Fire(closing.OnCancel, closing);
					break;
				case PopupResults.Yes:
					Fire(closing.OnYes, closing);
					break;
				case PopupResults.No:
					Fire(closing.OnNo, closing);
					break;
			}
			Fire(closing.OnClose, closing);
		}

		/// <summary>
		/// Ends the opening and hides the layer without firing any handler.
		/// </summary>
		internal void HidePopup()
		{
			if (state != null)
			{
				state.State = PopupStates.Closed;
			}
			HideLayer();
		}

		internal override void OnEscapePressed()
		{
			OnResult(PopupResults.Cancel);
		}

		private static void Fire(PopupState.Handler handler, PopupState closing)
		{
			if (handler != null)
			{
				handler(closing);
			}
		}
	}
}
