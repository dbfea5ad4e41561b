/*
 * Shows national battle rankings on two tabs: a top list that can be filtered by province, and the
 * player's own ranking. Open(myProvince) records the player's province, resets the filter to
 * NATIONAL and requests the national ranking; the response goes to Open(result), which stores the
 * list and shows the popup. OnFirstShow wires both scroll panels, the tabs and the province
 * dropdown once. OnShow binds whatever lists are current. The my-rank data is fetched only when
 * its tab is first selected. Choosing a province in the dropdown fetches that ranking and replaces
 * the top list.
 */
using System;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class NB_RankInfoPopup : NGUIPopup
	{
		/// <summary>
		/// The list on the top tab; it is replaced each time a province ranking arrives.
		/// </summary>
		private List<NationalBattleRanking> totalRankings;

		/// <summary>
		/// Stays null until the my-rank tab loads its data; that null is how the tab knows whether
		/// to fetch.
		/// </summary>
		private List<NationalBattleRanking> myProvinceRankings;

		/// <summary>
		/// The province whose ranking the top tab shows. It is set as soon as a province is chosen,
		/// before the response arrives.
		/// </summary>
		private PrefectureProvince selectedProvince;

		private PrefectureProvince myProvince;

		/// <summary>
		/// The dropdown container. It is assigned at the end of OnFirstShow and then toggled by
		/// SetRegionSelectArea.
		/// </summary>
		private GameObject provinceListObject;

		private UILabel selectedProvinceLabel;

		public PopupState Open(NationalBattleRankingResult apiResult)
		{
			this.totalRankings = apiResult.rankings;
			return this.ShowPopup();
		}

		public void Open(PrefectureProvince myProvince)
		{
			this.myProvince = myProvince;
			this.selectedProvince = PrefectureProvince.NATIONAL;
			UIManager.Instance.WaitForResponse(HttpApi.GetNationalBattleRanking(), delegate(NationalBattleRankingResult res)
			{
				this.Open(res);
			});
		}

		private void AddProvinceList(PrefectureProvince prov)
		{
			// Copies the RigionNameLabel template into RegionGrid as one dropdown entry. The copy
			// gets the province's localized name, is activated, and its click selects that
			// province.
			GameObject gameObject = NGUITools.AddChild(this.Find("Info/Top100/RegionSelect/RegionBtnListInfo/RegionGrid"), this.Find("Info/Top100/RegionSelect/RegionBtnListInfo/RegionGrid/RigionNameLabel"));
			gameObject.GetComponent<UILabel>().text = prov.ToLocalizedString();
			gameObject.SetActive(true);
			// prov is captured per call, so each entry keeps its own province.
			EventDelegate.Add(gameObject.GetComponent<UIButton>().onClick, delegate()
			{
				this.OnSelectRegion(prov);
			});
		}

		private void CallGetMyRankings()
		{
			UIManager.Instance.WaitForResponse(HttpApi.GetNationalBattleRankingMine(), delegate(NationalBattleRankingResult res)
			{
				this.UpdateMyRanking(res);
			});
		}

		private void UpdateMyRanking(NationalBattleRankingResult result)
		{
			// A rank of zero or less counts as unranked and shows NoRankLabel instead. The rank
			// text uses N0 grouping, e.g. 12345 becomes "12,345" under a culture that groups with
			// commas.
			this.Find("Info/MyRank/NoRankLabel").SetActive(result.myRank <= 0);
			this.Find("Info/MyRank/MyRankLabel").SetActive(result.myRank > 0);
			this.Find<UILabel>("Info/MyRank/MyRankLabel").text = result.myRank.ToString("N0");
			this.myProvinceRankings = result.rankings;
			this.Find<DataHolder>("Info/MyRank/Rank/Scroll/Data").Data = this.myProvinceRankings;
			// Shows the list when it has entries and the Empty placeholder when it has none.
			this.Find("Info/MyRank/Rank").SetActive(this.myProvinceRankings.Count != 0);
			this.Find("Info/MyRank/Empty").SetActive(this.myProvinceRankings.Count == 0);
		}

		private void AddRankItemButtonEvent(GameObject go)
		{
			// Only the GameObject is captured here; the team is read from the item's DataHolder
			// when the button is clicked.
			EventDelegate.Add(UIUtils.Find<UIButton>(go, "Btn_Info").onClick, delegate()
			{
				this.OnClick_TeamInfo(go);
			});
		}

		protected override void OnFirstShow()
		{
			this.Find<DataScrollPanel>("Info/Top100/Rank/Scroll/Data").OnCreateItem = new DataPanel.CreateItemDelegate(this.AddRankItemButtonEvent);
			this.Find<DataScrollPanel>("Info/Top100/Rank/Scroll/Data").RenderItem = new DataPanel.RenderItemDelegate(this.OnRender_RankingItem);
			this.Find<DataScrollPanel>("Info/MyRank/Rank/Scroll/Data").OnCreateItem = new DataPanel.CreateItemDelegate(this.AddRankItemButtonEvent);
			this.Find<DataScrollPanel>("Info/MyRank/Rank/Scroll/Data").RenderItem = new DataPanel.RenderItemDelegate(this.OnRender_RankingItem);
			this.Find<TabButtonController>("Info/TabBtn").SelectIndex = 0;
			// Switching tabs always closes the dropdown. Selecting tab 1 fetches the player's
			// ranking only while myProvinceRankings is null, so later visits reuse the cached
			// list.
			this.Find<TabButtonController>("Info/TabBtn").onSelected = delegate(int mn)
			{
				this.provinceListObject.SetActive(false);
				if (mn == 1 && this.myProvinceRankings == null)
				{
					this.CallGetMyRankings();
				}
			};
			this.selectedProvinceLabel = this.Find<UILabel>("Info/Top100/RegionSelect/RegionListBtn/RegionLabel");
			this.selectedProvinceLabel.text = this.selectedProvince.ToLocalizedString();
			EventDelegate.Add(this.Find<UIButton>("Info/Top100/RegionSelect/RegionListBtn").onClick, new EventDelegate.Callback(this.OpenProvinceList));
			this.Find<UILabel>("Info/MyRank/MyProvinceLabel").text = this.myProvince.ToLocalizedString();
			// A placeholder that stays until UpdateMyRanking fills in the real rank.
			this.Find<UILabel>("Info/MyRank/MyRankLabel").text = "-";
			// NATIONAL goes first. The loop then adds every other enum value in declaration order
			// and skips NATIONAL, so it appears only once, at the top.
			this.AddProvinceList(PrefectureProvince.NATIONAL);
			foreach (object obj in Enum.GetValues(typeof(PrefectureProvince)))
			{
				PrefectureProvince prov = (PrefectureProvince)obj;
				if (prov != PrefectureProvince.NATIONAL)
				{
					this.AddProvinceList(prov);
				}
			}
			// The background grows by 42 per enum value above its minimum. The count includes
			// NATIONAL, so it matches the number of entries added; ten values would give minHeight
			// + 420.
			this.Find<UISprite>("Info/Top100/RegionSelect/RegionBtnListInfo/BgSprite").height = this.Find<UISprite>("Info/Top100/RegionSelect/RegionBtnListInfo/BgSprite").minHeight + Enum.GetValues(typeof(PrefectureProvince)).Length * 42;
			this.Find<UIGrid>("Info/Top100/RegionSelect/RegionBtnListInfo/RegionGrid").Reposition();
			this.provinceListObject = this.Find("Info/Top100/RegionSelect/RegionBtnListInfo");
			this.provinceListObject.SetActive(false);
		}

		protected override void OnShow()
		{
			// myProvinceRankings may still be null at this point if the my-rank tab has not been
			// opened.
			this.Find<DataHolder>("Info/Top100/Rank/Scroll/Data").Data = this.totalRankings;
			this.Find<DataHolder>("Info/MyRank/Rank/Scroll/Data").Data = this.myProvinceRankings;
			this.Find("Info/Top100/Rank").SetActive(this.totalRankings.Count != 0);
			this.Find("Info/Top100/Empty").SetActive(this.totalRankings.Count == 0);
			this.selectedProvinceLabel.text = this.selectedProvince.ToLocalizedString();
			// Each show starts with the dropdown closed and the button collider at its small size.
			this.SetRegionSelectArea(false);
		}

		private void OnRender_RankingItem(GameObject go, object value)
		{
			NationalBattleRanking nationalBattleRanking = (NationalBattleRanking)value;
			UIUtils.Find<UILabel>(go, "UserNameLabel").text = nationalBattleRanking.teamName;
			UIUtils.Find<UILabel>(go, "MyRegionLabel").text = nationalBattleRanking.prefecture.ToLocalizedString();
			UIUtils.Find<UILabel>(go, "TPLabel").text = nationalBattleRanking.teamPower.ToString("N0");
			UIUtils.Find<UILabel>(go, "LevelLabel").text = string.Format(Localization.Get("NB_Searching_text02"), nationalBattleRanking.teamLevel);
			UIUtils.Find<UILabel>(go, "HonorNumLabel").text = nationalBattleRanking.famePoint.ToString();
			// Ranks below 4, e.g. 1 to 3, hide the number and show a sprite named after the rank,
			// so rank 2 uses "iconNB_rank2". Higher ranks show the number as text.
			if (nationalBattleRanking.rank < 4)
			{
				UIUtils.Find(go, "RankNumLabel").SetActive(false);
				UISprite uisprite = UIUtils.Find<UISprite>(go, "TopRankSprite");
				uisprite.spriteName = string.Format("iconNB_rank{0}", nationalBattleRanking.rank);
				uisprite.SetActive(true);
			}
			else
			{
				UIUtils.Find(go, "TopRankSprite").SetActive(false);
				UILabel uilabel = UIUtils.Find<UILabel>(go, "RankNumLabel");
				uilabel.text = nationalBattleRanking.rank.ToString();
				uilabel.SetActive(true);
			}
			SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(go, "TeamLogo/Sprite"), nationalBattleRanking.teamOrigin, true);
			TextureStyles.EmblemTexture(UIUtils.Find<UITexture>(go, "Emblem"), nationalBattleRanking.teamEmblemId);
			// Marks the row that belongs to the current user.
			UIUtils.Find(go, "MyTeamCursor").SetActive(nationalBattleRanking.userId == CommonData.user.id);
		}

		private void OpenProvinceList()
		{
			this.SetRegionSelectArea(!this.provinceListObject.activeSelf);
		}

		/// <summary>
		/// While the dropdown is open, the button's collider grows from 480x48 to 960x1480. Taps
		/// over that wider area then reach OpenProvinceList, which closes the list again.
		/// </summary>
		private void SetRegionSelectArea(bool setActive)
		{
			this.provinceListObject.SetActive(setActive);
			if (!setActive)
			{
				this.Find<BoxCollider>("Info/Top100/RegionSelect/RegionListBtn").size = new Vector3(480f, 48f, 0f);
				return;
			}
			this.Find<BoxCollider>("Info/Top100/RegionSelect/RegionListBtn").size = new Vector3(960f, 1480f, 0f);
		}

		private void OnSelectRegion(PrefectureProvince prov)
		{
			this.selectedProvince = prov;
			this.SetRegionSelectArea(false);
			// NATIONAL uses the general ranking request, and every other province uses the
			// per-province request; both responses go to UpdateProvinceRanking.
			if (prov == PrefectureProvince.NATIONAL)
			{
				UIManager.Instance.WaitForResponse(HttpApi.GetNationalBattleRanking(), delegate(NationalBattleRankingResult res)
				{
					this.UpdateProvinceRanking(res);
				});
				return;
			}
			UIManager.Instance.WaitForResponse(HttpApi.GetNationalBattleRankingProvince(prov), delegate(NationalBattleRankingResult res)
			{
				this.UpdateProvinceRanking(res);
			});
		}

		private void UpdateProvinceRanking(NationalBattleRankingResult result)
		{
			// The label changes only when data arrives, and it reads selectedProvince as it is at
			// that moment.
			this.selectedProvinceLabel.text = this.selectedProvince.ToLocalizedString();
			this.totalRankings = result.rankings;
			this.Find<DataHolder>("Info/Top100/Rank/Scroll/Data").Data = this.totalRankings;
			this.Find("Info/Top100/Rank").SetActive(this.totalRankings.Count != 0);
			this.Find("Info/Top100/Empty").SetActive(this.totalRankings.Count == 0);
		}

		private void OnClick_TeamInfo(GameObject go)
		{
			// Reads the ranking bound to the clicked item and opens that user's national battle
			// lineup.
			NationalBattleRanking nationalBattleRanking = (NationalBattleRanking)go.GetComponent<DataHolder>().Data;
			UIManager.Instance.Popup<LineupInfoPopup>().Open(nationalBattleRanking.userId, false, LineupType.NATIONAL_BATTLE, 0);
		}
	}
}
