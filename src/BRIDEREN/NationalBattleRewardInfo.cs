/*
 * JSON-mapped national battle reward tables, split into level, rank and game point lists of
 * NationalBattleRewardData. A computed property regroups the level rewards into four tiers for a
 * grid display.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
public class NationalBattleRewardInfo
{
    [JsonProperty("lrw")]
    public List<NationalBattleRewardData> levelRewards;
    [JsonProperty("rrw")]
    public List<NationalBattleRewardData> rankRewards;
    [JsonProperty("grw")]
    public List<NationalBattleRewardData> gamePointRewards;

    /// <summary>
    /// Rebuilt on every get from levelRewards, which must not be null. Each tier keeps only its
    /// five levels, and entries at any other level are dropped. A tier with no entries is an empty
    /// list, not null. For example, one REGION_3 entry and two national entries give lists of sizes
    /// 2, 0, 0 and 1.
    /// </summary>
    public List<List<NationalBattleRewardData>> levelGridRewards
    {
        get
        {
            // 全国
            var national = this.levelRewards.FindAll(m => m.level == NationalBattleLevel.NATIONAL_1 || m.level == NationalBattleLevel.NATIONAL_2 || m.level == NationalBattleLevel.NATIONAL_3 || m.level == NationalBattleLevel.NATIONAL_4 || m.level == NationalBattleLevel.NATIONAL_5);
            // Sorts by the enum's numeric value, so a tier's order follows the enum's declaration
            // values. List.Sort is unstable, so two entries with the same level may come out in
            // either order.
            national.Sort((x, y) => ((int)x.level).CompareTo((int)y.level));

            // 広域
            var eastWest = this.levelRewards.FindAll(m => m.level == NationalBattleLevel.EAST_WEST_1 || m.level == NationalBattleLevel.EAST_WEST_2 || m.level == NationalBattleLevel.EAST_WEST_3 || m.level == NationalBattleLevel.EAST_WEST_4 || m.level == NationalBattleLevel.EAST_WEST_5);
            eastWest.Sort((x, y) => ((int)x.level).CompareTo((int)y.level));

            // 近隣地方
            var nearRegion = this.levelRewards.FindAll(m => m.level == NationalBattleLevel.NEAR_REGION_1 || m.level == NationalBattleLevel.NEAR_REGION_2 || m.level == NationalBattleLevel.NEAR_REGION_3 || m.level == NationalBattleLevel.NEAR_REGION_4 || m.level == NationalBattleLevel.NEAR_REGION_5);
            nearRegion.Sort((x, y) => ((int)x.level).CompareTo((int)y.level));

            // 地区
            var region = this.levelRewards.FindAll(m => m.level == NationalBattleLevel.REGION_1 || m.level == NationalBattleLevel.REGION_2 || m.level == NationalBattleLevel.REGION_3 || m.level == NationalBattleLevel.REGION_4 || m.level == NationalBattleLevel.REGION_5);
            region.Sort((x, y) => ((int)x.level).CompareTo((int)y.level));

            // The outer order is national, east-west, near region, region, and callers index the
            // grid by this order.
            return new List<List<NationalBattleRewardData>> { national, eastWest, nearRegion, region };
        }
    }
}
}
