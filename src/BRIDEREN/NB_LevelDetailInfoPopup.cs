/*
 * Shows a popup listing the requirements of each national battle level, with one row per level
 * group. The no-argument Open asks the server for level info, and the response goes to Open(list).
 * That overload splits the entries into four groups, national, east-west, near-region and region,
 * sorts each group by level and stores them in levelDetailInfoList. It does this before ShowPopup,
 * so the list is ready when OnShow binds it to the grid. The grid then calls OnRender_LevelDetail
 * once per group to fill that row's level cells.
 */
using System;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class NB_LevelDetailInfoPopup : NGUIPopup
	{
		/// <summary>
		/// The four level groups in display order; the outer index is the row index, which
		/// rendering uses for the row title and its colours.
		/// </summary>
		private List<List<NationalBattleLevelInfo>> levelDetailInfoList;

		public void Open()
		{
			UIManager.Instance.WaitForResponse(HttpApi.GetNationalBattleLevelDetailInfo(), delegate(List<NationalBattleLevelInfo> res)
			{
				this.Open(res);
			});
		}

		public PopupState Open(List<NationalBattleLevelInfo> levelInfo)
		{
			// Only the five listed values go into this group, and entries with any other level are
			// dropped. The sort compares the enum's integer values, so the group follows the
			// enum's numbering, not the server's order.
			List<NationalBattleLevelInfo> nationalLevels = levelInfo.FindAll((NationalBattleLevelInfo m) => m.level == NationalBattleLevel.NATIONAL_1 || m.level == NationalBattleLevel.NATIONAL_2 || m.level == NationalBattleLevel.NATIONAL_3 || m.level == NationalBattleLevel.NATIONAL_4 || m.level == NationalBattleLevel.NATIONAL_5);
			nationalLevels.Sort((NationalBattleLevelInfo x, NationalBattleLevelInfo y) => ((int)x.level).CompareTo((int)y.level));
			List<NationalBattleLevelInfo> eastWestLevels = levelInfo.FindAll((NationalBattleLevelInfo m) => m.level == NationalBattleLevel.EAST_WEST_1 || m.level == NationalBattleLevel.EAST_WEST_2 || m.level == NationalBattleLevel.EAST_WEST_3 || m.level == NationalBattleLevel.EAST_WEST_4 || m.level == NationalBattleLevel.EAST_WEST_5);
			eastWestLevels.Sort((NationalBattleLevelInfo x, NationalBattleLevelInfo y) => ((int)x.level).CompareTo((int)y.level));
			List<NationalBattleLevelInfo> nearRegionLevels = levelInfo.FindAll((NationalBattleLevelInfo m) => m.level == NationalBattleLevel.NEAR_REGION_1 || m.level == NationalBattleLevel.NEAR_REGION_2 || m.level == NationalBattleLevel.NEAR_REGION_3 || m.level == NationalBattleLevel.NEAR_REGION_4 || m.level == NationalBattleLevel.NEAR_REGION_5);
			nearRegionLevels.Sort((NationalBattleLevelInfo x, NationalBattleLevelInfo y) => ((int)x.level).CompareTo((int)y.level));
			List<NationalBattleLevelInfo> regionLevels = levelInfo.FindAll((NationalBattleLevelInfo m) => m.level == NationalBattleLevel.REGION_1 || m.level == NationalBattleLevel.REGION_2 || m.level == NationalBattleLevel.REGION_3 || m.level == NationalBattleLevel.REGION_4 || m.level == NationalBattleLevel.REGION_5);
			regionLevels.Sort((NationalBattleLevelInfo x, NationalBattleLevelInfo y) => ((int)x.level).CompareTo((int)y.level));
			// The order of the Add calls fixes the row index: national is row 0, east-west 1,
			// near-region 2, region 3.
			this.levelDetailInfoList = new List<List<NationalBattleLevelInfo>>();
			this.levelDetailInfoList.Add(nationalLevels);
			this.levelDetailInfoList.Add(eastWestLevels);
			this.levelDetailInfoList.Add(nearRegionLevels);
			this.levelDetailInfoList.Add(regionLevels);
			return this.ShowPopup();
		}

		protected override void OnFirstShow()
		{
			// The render callback is set once, on first show; later shows only rebind the data.
			this.Find<DataGridPanel>("Info/LevelDetail/List/Scroll/Data").RenderItem = new DataPanel.RenderItemDelegate(this.OnRender_LevelDetail);
		}

		protected override void OnShow()
		{
			// Each inner list becomes one grid row and reaches OnRender_LevelDetail as its value.
			this.Find<DataHolder>("Info/LevelDetail/List/Scroll/Data").Data = this.levelDetailInfoList;
			this.Find<TabButtonController>("Info/TabBtn").SelectIndex = 0;
		}

		private void OnRender_LevelDetail(GameObject go, object value)
		{
			List<NationalBattleLevelInfo> list = (List<NationalBattleLevelInfo>)value;
			DataHolder component = go.GetComponent<DataHolder>();
			// Rows alternate between two colours by index parity: even rows get the first colour,
			// odd rows the second.
			UIUtils.Find<UISprite>(go, "RegionBgSprite").color = ((component.Index % 2 != 0) ? new Color32(45, 53, 60, byte.MaxValue) : new Color32(24, 31, 37, byte.MaxValue));
			// The title key comes from the row index plus one, so row 0 reads
			// "NB_RewardInfo_Table01" and row 3 reads "NB_RewardInfo_Table04".
			UIUtils.Find<UILabel>(go, "RegionLabel").text = Localization.Get(string.Format("NB_RewardInfo_Table0{0}", component.Index + 1));
			List<GameObject> levelCells = new List<GameObject>();
			// Counts the level cells in the prefab by probing Level0, Level1, and so on, stopping
			// at the first name that is not found.
			for (int i = 0; ; i++)
			{
				GameObject gameObject = UIUtils.Find(go, string.Format("Grid/Level{0}", i));
				if (gameObject == null)
				{
					break;
				}
				levelCells.Add(gameObject);
			}
			for (int j = 0; j < levelCells.Count; j++)
			{
				// Cell j shows entry j of the sorted group, so the group needs at least as many
				// entries as the row has cells.
				NationalBattleLevelInfo nationalBattleLevelInfo = list[j];
				GameObject go2 = levelCells[j];
				// The colour depends on row plus column parity, giving a checkerboard: row 1, cell
				// 0 is odd and gets the second colour; row 1, cell 1 is even and gets the first.
				UIUtils.Find<UISprite>(go2, "BgSprite").color = (((component.Index + j) % 2 != 0) ? new Color32(45, 53, 60, byte.MaxValue) : new Color32(24, 31, 37, byte.MaxValue));
				// The level number shown is the cell's 1-based position, not the enum value.
				UIUtils.Find<UILabel>(go2, "LevelLabel").text = string.Format(Localization.Get("NB_RewardInfo_Table05"), j + 1);
				// Collects only the conditions greater than zero, one per line. For example,
				// points 0, games 10 and win rate 50 give two lines: the game count, then the win
				// rate.
				string text = string.Empty;
				if (nationalBattleLevelInfo.minPointCondition > 0)
				{
					text = string.Format(Localization.Get("NB_LevelDetail_Pop_tableTxt01"), nationalBattleLevelInfo.minPointCondition);
				}
				if (nationalBattleLevelInfo.minGameCount > 0)
				{
					if (!string.IsNullOrEmpty(text))
					{
						text += "\n";
					}
					text += string.Format(Localization.Get("NB_LevelDetail_Pop_tableTxt02"), nationalBattleLevelInfo.minGameCount);
				}
				if (nationalBattleLevelInfo.minWinRate > 0)
				{
					if (!string.IsNullOrEmpty(text))
					{
						text += "\n";
					}
					text += string.Format(Localization.Get("NB_LevelDetail_Pop_tableTxt03"), nationalBattleLevelInfo.minWinRate);
				}
				// Shows "-" when no condition is positive.
				UIUtils.Find<UILabel>(go2, "DetailLabel").text = ((!string.IsNullOrEmpty(text)) ? text : "-");
			}
		}
	}
}
