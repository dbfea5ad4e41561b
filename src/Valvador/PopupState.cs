namespace Valvador
{
	/// <summary>
	/// What a caller holds for one opening of a popup: the handlers it sets, and the result once the
	/// popup closes. The result handler (OnOK, OnCancel, OnYes or OnNo) fires first, then OnClose.
	/// </summary>
	public class PopupState
	{
		public delegate void Handler(PopupState state);

		public Handler OnOK;
		public Handler OnCancel;
		public Handler OnYes;
		public Handler OnNo;
		public Handler OnClose;

		public PopupResults Result { get; set; }

		public object ResultParam { get; set; }

		public PopupStates State { get; internal set; }
	}

	/// <summary>
	/// The same state with a typed ResultParam; the popup may still set it through the base class.
	/// </summary>
	public class PopupState<T> : PopupState
	{
		public new T ResultParam
		{
			get
			{
				var value = base.ResultParam;
				return value == null ? default(T) : (T)value;
			}
			set
			{
				base.ResultParam = value;
			}
		}
	}

	public static class PopupEnumExtentions
	{
		public static bool IsClosed(this PopupStates state)
		{
			return state == PopupStates.Closed;
		}

		public static bool IsNone(this PopupResults result)
		{
			return result == PopupResults.None;
		}
	}
}
