/*
 * Lets the user edit a player sort option (order and field) in a popup and returns the edited
 * option when OK is pressed. Open stores a working option, and OnFirstShow binds each order and
 * field button once to a click handler with a fixed enum argument. Each click that changes the
 * option reruns SetInfo, which redraws the buttons. OnResult puts the working option into the
 * popup state only for OK.
 */
using System;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class PlayerSortPopup : NGUIPopup
	{
		private PlayerSortOption sortOption;

		public PlayerSortPopup()
		{
		}

		public PopupState<PlayerSortOption> Open(PlayerSortOption sortOption)
		{
			// Edits go to the object returned by Copy(), or to a new default option when null is
			// passed, so the caller only gets the edited option through OnResult.
			this.sortOption = sortOption == null ? new PlayerSortOption() : sortOption.Copy();

			return ShowPopup<PlayerSortOption>();
		}

		protected override void OnFirstShow()
		{
			var editOrderBtn = new EventDelegate(this, "OnClick_SortOrderBtn");
			// Each button is bound with the enum value put into parameters[0] just before its Add
			// call, and that value arrives as the handler's argument; expectedType must match the
			// handler's parameter type.
			editOrderBtn.parameters[0] = new EventDelegate.Parameter { value = PlayerSortOrder.Ascending, expectedType = typeof(PlayerSortOrder) };
			EventDelegate.Add(Find<UIButton>("Info/Order/AscendingBtn").onClick, editOrderBtn);

			editOrderBtn.parameters[0] = new EventDelegate.Parameter { value = PlayerSortOrder.Descending, expectedType = typeof(PlayerSortOrder) };
			EventDelegate.Add(Find<UIButton>("Info/Order/DescendingBtn").onClick, editOrderBtn);

			var editSortBtn = new EventDelegate(this, "OnClick_SortByBtn");
			editSortBtn.parameters[0] = new EventDelegate.Parameter { value = PlayerSortField.Grade, expectedType = typeof(PlayerSortField) };
			EventDelegate.Add(Find<UIButton>("Info/SortBy/Table/GradeBtn").onClick, editSortBtn);

			editSortBtn.parameters[0] = new EventDelegate.Parameter { value = PlayerSortField.Level, expectedType = typeof(PlayerSortField) };
			EventDelegate.Add(Find<UIButton>("Info/SortBy/Table/LevelBtn").onClick, editSortBtn);

			editSortBtn.parameters[0] = new EventDelegate.Parameter { value = PlayerSortField.PP, expectedType = typeof(PlayerSortField) };
			EventDelegate.Add(Find<UIButton>("Info/SortBy/Table/PPBtn").onClick, editSortBtn);

			editSortBtn.parameters[0] = new EventDelegate.Parameter { value = PlayerSortField.CreateTime, expectedType = typeof(PlayerSortField) };
			EventDelegate.Add(Find<UIButton>("Info/SortBy/Table/CreateTimeBtn").onClick, editSortBtn);
		}

		protected override void OnShow()
		{
			SetInfo();
		}

		private void SetInfo()
		{
			// The button for the current choice is disabled so it reads as selected and can't
			// refire; with Descending set, AscendingBtn is enabled and DescendingBtn disabled.
			Find<UIButton>("Info/Order/AscendingBtn").isEnabled = sortOption.sortOrder != PlayerSortOrder.Ascending;
			Find<UIButton>("Info/Order/DescendingBtn").isEnabled = sortOption.sortOrder != PlayerSortOrder.Descending;

			Find<UIButton>("Info/SortBy/Table/GradeBtn").isEnabled = sortOption.sortBy != PlayerSortField.Grade;
			Find<UIButton>("Info/SortBy/Table/LevelBtn").isEnabled = sortOption.sortBy != PlayerSortField.Level;
			Find<UIButton>("Info/SortBy/Table/PPBtn").isEnabled = sortOption.sortBy != PlayerSortField.PP;
			Find<UIButton>("Info/SortBy/Table/CreateTimeBtn").isEnabled = sortOption.sortBy != PlayerSortField.CreateTime;

			// OK stays disabled while the option equals the default, so a default option can't be
			// confirmed.
			Find<UIButton>("Info/Frame/OK").isEnabled = !sortOption.IsDefault;

			// Fields listed in disableSortField have their buttons hidden; an empty list
			// re-activates all four so buttons hidden on an earlier show don't stay hidden.
			if (sortOption.disableSortField.Count > 0)
			{
				Find("Info/SortBy/Table/GradeBtn").SetActive(!sortOption.disableSortField.Contains(PlayerSortField.Grade));
				Find("Info/SortBy/Table/LevelBtn").SetActive(!sortOption.disableSortField.Contains(PlayerSortField.Level));
				Find("Info/SortBy/Table/PPBtn").SetActive(!sortOption.disableSortField.Contains(PlayerSortField.PP));
				Find("Info/SortBy/Table/CreateTimeBtn").SetActive(!sortOption.disableSortField.Contains(PlayerSortField.CreateTime));
			}
			else
			{
				Find("Info/SortBy/Table/GradeBtn").SetActive(true);
				Find("Info/SortBy/Table/LevelBtn").SetActive(true);
				Find("Info/SortBy/Table/PPBtn").SetActive(true);
				Find("Info/SortBy/Table/CreateTimeBtn").SetActive(true);
			}

			// Hiding or showing buttons changes the table layout, so it is repositioned after
			// every redraw.
			Find<UITable>("Info/SortBy/Table").repositionNow = true;
		}

		/// <summary>
		/// Clicking the current order does nothing; choosing an order while no field is set also
		/// picks Grade so the option always has both parts.
		/// </summary>
		private void OnClick_SortOrderBtn(PlayerSortOrder sortOrder)
		{
			if(sortOption.sortOrder != sortOrder)
			{
				sortOption.sortOrder = sortOrder;

				if(sortOption.sortBy == PlayerSortField.None)
				{
					sortOption.sortBy = PlayerSortField.Grade;
				}
				
				SetInfo();
			}
		}

		/// <summary>
		/// Mirrors the order handler: a new field with no order set also picks Ascending.
		/// </summary>
		private void OnClick_SortByBtn(PlayerSortField sortBy)
		{
			if(sortOption.sortBy != sortBy)
			{
				sortOption.sortBy = sortBy;

				if(sortOption.sortOrder == PlayerSortOrder.None)
				{
					sortOption.sortOrder = PlayerSortOrder.Ascending;
				}

				SetInfo();
			}
		}

		/// <summary>
		/// Only OK stores the working option; any other result leaves ResultParam as it was.
		/// </summary>
		protected override void OnResult(PopupResults result)
		{
			if (result == PopupResults.OK)
			{
				state.ResultParam = sortOption;
			}
			base.OnResult(result);
		}
	}
}
