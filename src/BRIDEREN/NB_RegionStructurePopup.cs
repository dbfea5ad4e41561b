/*
 * Plays a sound, fills the league-structure steps for a prefecture and shows the layer. It then
 * runs a short tutorial once per account. Step 2 shows east or west, step 3 the province and
 * neighbourhood, and step 4 the province. The tutorial waits for any active scenario popup to
 * finish, marks itself as seen, then queues two talk lines.
 */
using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class NB_RegionStructurePopup : NGUIPopup
	{
		public PopupState Open(Prefecture prefecture)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("NATIONALBATTLE_03");
			this.RenderPopup(prefecture);
			this.ShowLayer();
			// The key includes authId, and the stored value is authId itself. The tutorial runs
			// when the stored value is missing or differs.
			if (PlayerPrefs.GetString(string.Format("Tutorial_NB_RegionStructure_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
			{
				base.StartCoroutine(this.Tutorial_NB_RegionStructure());
			}
			return this.state;
		}

		protected override void OnFirstShow()
		{
		}

		protected override void OnShow()
		{
		}

		private void RenderPopup(Prefecture prefecture)
		{
			// Text1 and Text2 get the same string, built from "west" unless the prefecture is
			// EAST.
			this.Find<UILabel>("Info/Grid/LeagueStep2/TextArea/Text1").text = ((prefecture.GetEastNWest() != EastNWest.EAST) ? string.Format(Localization.Get("NB_LeagueStep_text02"), Localization.Get("west")) : string.Format(Localization.Get("NB_LeagueStep_text02"), Localization.Get("east")));
			this.Find<UILabel>("Info/Grid/LeagueStep2/TextArea/Text2").text = ((prefecture.GetEastNWest() != EastNWest.EAST) ? string.Format(Localization.Get("NB_LeagueStep_text02"), Localization.Get("west")) : string.Format(Localization.Get("NB_LeagueStep_text02"), Localization.Get("east")));
			// Loads the East step texture for EAST prefectures and the West texture for all
			// others.
			this.Find<UITexture>("Info/Grid/LeagueStep2/Title/RegionStep/Step/EastWest").mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common", (prefecture.GetEastNWest() != EastNWest.EAST) ? "iconNB_Title_Step3_West" : "iconNB_Title_Step3_East");
			NGUIUtils.Text(this.Find<UILabel>("Info/Grid/LeagueStep3/TextArea/Text1"), Localization.Get("NB_LeagueStep_text03"), new object[]
			{
				prefecture.GetProvince().ToLocalizedString(),
				prefecture.GetNeighborhood().ToLocalizedString()
			});
			NGUIUtils.Text(this.Find<UILabel>("Info/Grid/LeagueStep3/TextArea/Text2"), Localization.Get("NB_LeagueStep_text03"), new object[]
			{
				prefecture.GetProvince().ToLocalizedString(),
				prefecture.GetNeighborhood().ToLocalizedString()
			});
			NGUIUtils.Text(this.Find<UILabel>("Info/Grid/LeagueStep4/TextArea/Text1"), Localization.Get("NB_LeagueStep_text04"), new object[]
			{
				prefecture.GetProvince().ToLocalizedString()
			});
			NGUIUtils.Text(this.Find<UILabel>("Info/Grid/LeagueStep4/TextArea/Text2"), Localization.Get("NB_LeagueStep_text04"), new object[]
			{
				prefecture.GetProvince().ToLocalizedString()
			});
		}

		private IEnumerator Tutorial_NB_RegionStructure()
		{
			// Polls once per frame until no scenario popup is active.
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}
			// The flag is written before the tutorial appears, so closing it early still counts as
			// seen.
			PlayerPrefs.SetString(string.Format("Tutorial_NB_RegionStructure_{0}", CommonData.user.authId), CommonData.user.authId);
			Tutorial_ScenarioPopup popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			Tutorial_MentData data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_B;
			data.ment = "tutorial_scenario_NB_text07";
			// Each line plays a non-looping talk animation, then a looping idle animation.
			data.naviDatas.Add(new Tutorial_SpineData
			{
				ani_name = "NormalTalk",
				loop = false
			});
			data.naviDatas.Add(new Tutorial_SpineData
			{
				ani_name = "Idle",
				loop = true
			});
			popup.AddMent(data, false, null, null, null);
			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_B;
			data.ment = "tutorial_scenario_NB_text08";
			data.naviDatas.Add(new Tutorial_SpineData
			{
				ani_name = "SmileTalk",
				loop = false
			});
			data.naviDatas.Add(new Tutorial_SpineData
			{
				ani_name = "SmileIdle",
				loop = true
			});
			popup.AddMent(data, false, null, null, null);
			popup.AddEnd();
			yield break;
		}
	}
}
