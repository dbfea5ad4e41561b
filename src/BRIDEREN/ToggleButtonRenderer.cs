/*
 * A single button that cycles through pages on each click, showing the 1-based page number and an
 * optional localized label per page, and raising OnChange with the new page. The page count comes
 * from the length of localizations or from Set; Draw and InitDraw redraw and raise OnChange
 * without a click.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class ToggleButtonRenderer : UILayer
	{
		public event ToggleButtonRenderer.Change OnChange;

		public int CurPage
		{
			get
			{
				return this.curPage;
			}
		}

		public override UILayerTypes LayerType
		{
			get
			{
				return UILayerTypes.Default;
			}
		}

		protected override void OnAwakeLayer()
		{
			if (this.btn != null)
			{
				EventDelegate.Set(this.btn.onClick, new EventDelegate.Callback(this.OnClick_Btn));
			}
			if (this.localizations != null && this.localizations.Length > 0)
			{
				this.maxPage = this.localizations.Length;
			}
			if (this.stateLabel != null)
			{
				// An empty key shows an empty label instead of a lookup.
				this.stateLabel.text = ((!(this.defaultLocalization != string.Empty)) ? string.Empty : Localization.Get(this.defaultLocalization));
			}
			if (this.numberLabel != null)
			{
				this.numberLabel.text = string.Format("{0}", this.curPage + 1);
			}
		}

		public void Set(int maxPage)
		{
			this.maxPage = maxPage;
			this.InitDraw();
		}

		public void InitDraw()
		{
			this.curPage = 0;
			this.Draw();
		}

		public void Draw()
		{
			// With bResetDraw on, every Draw goes back to the first page.
			if (this.bResetDraw)
			{
				this.curPage = 0;
			}
			this.DrawButtonState();
			if (this.OnChange != null)
			{
				this.OnChange(this.curPage);
			}
		}

		private void DrawButtonState()
		{
			if (this.stateLabel != null && this.localizations != null && this.localizations.Length > 0)
			{
				this.stateLabel.text = ((!(this.localizations[this.curPage] != string.Empty)) ? string.Empty : Localization.Get(this.localizations[this.curPage]));
			}
			if (this.numberLabel != null)
			{
				this.numberLabel.text = string.Format("{0}", this.curPage + 1);
			}
		}

		private void OnClick_Btn()
		{
			// Zero pages makes clicks do nothing; otherwise the page wraps, e.g. with 3 pages a
			// click on page 2 goes to page 0.
			if (this.maxPage == 0)
			{
				return;
			}
			this.curPage++;
			if (this.curPage >= this.maxPage)
			{
				this.curPage = 0;
			}
			this.DrawButtonState();
			if (this.tween_Rotation != null)
			{
				// Restarts the rotation tween from its beginning so each click plays it in full.
				this.tween_Rotation.ResetToBeginning();
				this.tween_Rotation.PlayForward();
			}
			if (this.OnChange != null)
			{
				this.OnChange(this.curPage);
			}
		}

		[SerializeField]
		protected UIButton btn;

		[SerializeField]
		protected UILabel numberLabel;

		[SerializeField]
		protected UILabel stateLabel;

		[SerializeField]
		protected string defaultLocalization;

		[SerializeField]
		protected string[] localizations;

		[SerializeField]
		protected TweenRotation tween_Rotation;

		[SerializeField]
		protected bool bResetDraw = true;

		/// <summary>
		/// Stays 1 unless localizations or Set changes it, so a button with neither keeps returning
		/// to page 0.
		/// </summary>
		protected int maxPage = 1;

		protected int curPage;

		public delegate void Change(int page);
	}
}
