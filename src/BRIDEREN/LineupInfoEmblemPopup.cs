/*
 * Shows the current emblem's texture, name and description above a grid of emblems. Open stores
 * its inputs and shows the popup, and OnShow fills the display on every show.
 */
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
	public class LineupInfoEmblemPopup : NGUIPopup
	{
		private long currentEmblemId;
		private List<EmblemItem> emblemItems;
		
		public PopupState Open(long currentEmblemId, List<EmblemItem> emblemItems)
		{
			this.currentEmblemId = currentEmblemId;
			this.emblemItems = emblemItems;
			
			return ShowPopup();
		}

		protected override void OnFirstShow()
		{
			Find<DataGridPanel>("Info/EmblemList/Scroll/Grid").RenderItem = OnRender_Emblem;
		}
		
		protected override void OnShow()
		{
			Find<DataHolder>("Info/EmblemList/Scroll/Grid").Data = emblemItems;
			TextureStyles.EmblemTexture(Find<UITexture>("Info/CurrentEmblem"), currentEmblemId);

			// The emblem id is cast to int for the item lookup. If no item data is found, the name
			// and description labels keep whatever text they already held.
			var itemData = CommonData.gameData.GetItemData((int) currentEmblemId);
			if (itemData != null)
			{
				Find<UILabel>("Info/CurrentEmblemName").text = itemData.Name;
				Find<UILabel>("Info/CurrentEmblemDesc").text = itemData.Description;
			}
		}

		private void OnRender_Emblem(UnityEngine.GameObject go, object value)
		{
			var item = (EmblemItem) value;
			TextureStyles.EmblemTexture(go.Find<UITexture>("EmblemTexture"), item.emblemId);
		}
	}
}
