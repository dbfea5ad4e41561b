/*
 * Lets the user pick one rate entry from a list. Open stores the list and the preselected entry,
 * OnShow binds the list, and clicking a row changes selectedInfo and redraws only the On/Off
 * state. When the popup closes with OK, the chosen entry is placed in state.ResultParam before the
 * base result handling; GachaShopInfoPopup reads it from there.
 */
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class GatchaShopInfoPercentagePopup : NGUIPopup
	{
		List<GachaPercentageInfo> percentages;
		GachaPercentageInfo selectedInfo;

		public PopupState Open(GachaPercentageInfo selectedInfo, List<GachaPercentageInfo> percentages)
		{
			this.selectedInfo = selectedInfo;
			this.percentages = percentages;

			return ShowPopup();
		}

		public PopupState Open(GachaPercentageInfo selectedInfo, List<PackageProductPercentageInfo> percentages)
		{
			this.selectedInfo = selectedInfo;
			// A List<PackageProductPercentageInfo> cannot be used as a List<GachaPercentageInfo>,
			// so the entries are copied into a new list of the base type.
			this.percentages = new List<GachaPercentageInfo>();
			for (int i = 0; i < percentages.Count; i++)
			{
				this.percentages.Add(percentages[i]);
			}

			return ShowPopup();
		}

		override protected void OnFirstShow()
		{
			Find<DataGridPanel>("Info/List/Scroll/Data").RenderItem = OnRender_List;
			Find<DataGridPanel>("Info/List/Scroll/Data").AddChildEventListener(new DataEvents() { OnClick = OnClick_List });
		}

		override protected void OnShow()
		{
			Find<DataHolder>("Info/List/Scroll/Data").Data = percentages;
		}

		private void OnRender_List(GameObject go, object value)
		{
			GachaPercentageInfo info = (GachaPercentageInfo)value;
			// Package entries are labelled by item name, and other entries by their description.
			if (info is PackageProductPercentageInfo)
			{
				PackageProductPercentageInfo packageInfo = (PackageProductPercentageInfo)value;
				UIUtils.Find<UILabel>(go, "On/Label").text = packageInfo.itemName;
				UIUtils.Find<UILabel>(go, "Off/Label").text = packageInfo.itemName;
			}
			else
			{
				UIUtils.Find<UILabel>(go, "On/Label").text = info.Description;
				UIUtils.Find<UILabel>(go, "Off/Label").text = info.Description;
			}

			// Selection is matched with ==, so the row equal to selectedInfo shows On and the rest
			// show Off.
			UIUtils.Find(go, "On").SetActive(selectedInfo == info);
			UIUtils.Find(go, "Off").SetActive(selectedInfo != info);
		}

		private void OnRedraw_List(GameObject go, object value)
		{
			GachaPercentageInfo info = (GachaPercentageInfo)value;
			UIUtils.Find(go, "On").SetActive(selectedInfo == info);
			UIUtils.Find(go, "Off").SetActive(selectedInfo != info);
		}

		override protected void OnResult(PopupResults result)
		{
			if(result == PopupResults.OK)
			{
				state.ResultParam = selectedInfo;
			}

			base.OnResult(result);
		}

		private void OnClick_List(DataEventSource source)
		{
			DataHolder holder = source as DataHolder;
			GachaPercentageInfo info = (GachaPercentageInfo)holder.Data;
			if(selectedInfo != info)
			{
				selectedInfo = info;
				Find<DataGridPanel>("Info/List/Scroll/Data").Redraw(OnRedraw_List);
			}
		}
	}
}
