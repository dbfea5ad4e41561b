/*
 * Pages through the guide images and descriptions for one mode-guide type, loaded from game data
 * when the popup opens. Each page change redraws the title, image, text, page number and button
 * states through SetInfo.
 */
using System.Collections.Generic;
using System.Linq;
using Valvador;
using UnityEngine;

namespace BRIDEREN {
    public class Tutorial_ModeGuidePopup : NGUIPopup {

		private TutorialModeGuideType guideType;
		private int page;

		private List<TutorialModeGuideProperty> properties;

		public PopupState Open(TutorialModeGuideType guideType) {
            this.guideType = guideType;
			page = 0;
			properties = CommonData.gameData.GetTutorialModeGuideProperty(guideType);
            return ShowPopup();
		}

		protected override void OnFirstShow() {

			EventDelegate.Add(Find<UIButton>("Info/Page/PrevBtn").onClick, OnClick_PrevBtn);
			EventDelegate.Add(Find<UIButton>("Info/Page/NextBtn").onClick, OnClick_NextBtn);
		}

		protected override void OnShow() {

			SetInfo();
		}

		private void SetInfo()
		{
			// Does nothing when there is no data or page is past the end. With 3 entries, pages 0
			// to 2 show as 1/3 to 3/3, and Next is disabled on the last page.
			if(properties != null && page < properties.Count)
			{
				Find<UILabel>("Info/Title/Label").text = I18nUtils.ToLocalizedString(guideType);

				Find<TextureAssetLoader>("Info/Texture").AssetName = properties[page].imageName;
				Find<TextureAssetLoader>("Info/Texture").Reload();

				Find<UILabel>("Info/Desc").text = properties[page].Desc;

				Find<UILabel>("Info/Page/PageNum").text = string.Format("{0}/{1}", page + 1, properties.Count);

				Find<UIButton>("Info/Page/PrevBtn").isEnabled = page > 0;
				Find<UIButton>("Info/Page/NextBtn").isEnabled = page < (properties.Count - 1);
			}
		}

		#region Click
		private void OnClick_PrevBtn()
		{
			// Keeps page from going below zero.
			if(page <= 0)
			{
				page = 0;
			}
			else
			{
				page--;
			}

			SetInfo();
		}

		private void OnClick_NextBtn()
		{
			if(page > properties.Count)
			{
				page = properties.Count;
			}
			else
			{
				page++;
			}

			SetInfo();
		}
		#endregion
    }
}
