/*
 * Holds the game's lookup tables for skills, grades, rewards, league and bingo settings, and
 * resolves an id, level, grade or type to an entry from them. List tables are scanned with Find or
 * FindAll, so the first matching entry wins, and dictionary tables are read by key. Each getter
 * reads its table directly, so that table must be assigned before the getter is called. When
 * nothing matches, a getter returns a fallback such as null, 0, -1, 1, an empty string, white, or
 * the id's own text. The bingo getter also sorts stored data and writes rewardLine onto a stored
 * reward.
 */
using UnityEngine;
using System.Collections.Generic;
using BRIDEREN;
using BRIDERENHelper = BRIDEREN.Helper;

public class GameData
{
    /// <summary>
    /// Scanned in list order by GetAbilityGrade and GetAbilityGradeColor, where the first range
    /// whose bounds hold wins, so overlapping ranges resolve to the earlier entry.
    /// </summary>
    public List<AbilityGradeRange> abilityGradeRanges;

    /// <summary>
    /// Searched linearly by code, so when codes repeat the first entry is returned.
    /// </summary>
    public List<PlayerSkillProperty> playerSkillPropertys;
	
    public Dictionary<int, CharacteristicProperty> characteristicProperties;

    // ラインナップスキルデータ
    public Dictionary<int, LineupSkillData> lineupSkillData;

    /// <summary>
    /// ポジション別打順ペナルティ
    /// </summary>
    public List<PositionPenaltyProperty> positionPenaltyData;

    // ラインナップスキルのボーナスTP
    public List<LineupSkillAddTPProperty> lineupSkillAddTpProperty;

    /// <summary>
    /// 各種自動編成オペレーション設定
    /// </summary>
    public Dictionary<AutoTeamOperationType, Tactic> autoTeamOperationTypes;

    /// <summary>
    /// Keyed by limit pass count, and each list is then searched by player grade in
    /// GetLimitBreakProperty.
    /// </summary>
    public Dictionary<int, List<LimitBreakProperty>> limitBreakPropertys;

	/// <summary>
	/// Keyed by training step, and GetTrainingProperty returns null for a step with no entry.
	/// </summary>
	public Dictionary<int,TrainingProperty> trainingPropertys;
    
    /// <summary>
    /// パワプロ力算出定数
    /// </summary>
    public PlayerPowerProperty ppProperty;

    /// <summary>
    /// LineupSkillのクエスト
    /// </summary>
    public List<LineupSkillCondition> lineupSkillConditions;
	
    /// <summary>
    /// 選手のレベル変数名
    /// </summary>
    public List<ExpProperty> playerLevelExpPropertys;
    
    /// <summary>
    /// チームのレベル変数名
    /// </summary>
    public List<ExpProperty> teamLevelExpPropertys;

    /// スターの取得条件
    public AquireStarConditionProperty aquireStarConditionPropertys;

    // 消費アイテム
    public List<ItemData> itemDataTable;

    public Dictionary<int, List<SC_RewardProperty>> sc_BossRewardPropertys; // ワールドごとのボーナス報酬

    public Dictionary<int, SC_RewardProperty> sc_BossRewardRepeatPropertys; // ワールドごとのボーナス報酬(リピートしたら)

    public Dictionary<int, List<SC_RoundRewardProperty>> sc_RoundRewardPropertys; // ワールドごとの定期報酬

    public Dictionary<int, List<SC_RoundRewardProperty>> sc_RoundRewardRepeatPropertys; // ワールドごとの定期報酬(リピートしたら)

    public Dictionary<int, List<SC_RewardProperty>> sc_StagePerfectRewardPropertys; // ステージの全消化報酬(ステージの数は固定)

    public Dictionary<TeamOrigin, TeamOriginInfo> teamOriginInfoDic;

    // 新 Official League
    public OF_RewardProperty officialLeagueRewardProperty;

    public Dictionary<int, List<OF_OperationEffectProperty>> officialLeagueOperationEffectProperty;

    public Dictionary<int, OF_OperationLevelLP> officialLeagueOperationLevelLP;

    /// <summary>
    /// 選手解雇後の報酬
    /// </summary>
    public List<PlayerReleaseRefundProperty> playerReleaseRefundProperty;

    /// <summary>
    /// 選手のチュートリアル案内テキスト
    /// </summary>
    public Dictionary<TutorialModeGuideType, List<TutorialModeGuideProperty>> tutorialModeGuideProperties;

    /// <summary>
    /// オフィシャルリーグの練習コスト
    /// </summary>
    public List<OfficialLeageTrainingCostProperty> officialLeageTrainingCostProperties;

    /// <summary>
    /// BINGOボーナス報酬まとめ
    /// </summary>
    public BingoRewardProperty bingoRewardProperty;

    public List<OfficialLeagueTacticsProperty> officialLeagueTacticsProperties;

    public Dictionary<int, TrainingResetReward> transferTrainingResetRewardData;

 	public List<RarityUpProperty> rarityUpProperties;

    // ロード画面に渡すパラメータ
    public LoadingParam_StarChallenge starChallengeLoadingParam;

    public LoadingParam_NationalBattle nationalBattleLoadingParam;

    public bool isExhibitionGame;


    /// <summary>
    /// Get playerSkill property by code
    /// </summary>
    public PlayerSkillProperty GetPlayerSkillProperty(int code)
    {
        return this.playerSkillPropertys.Find(p => p.code == code);
    }

    /// <summary>
    /// ラインナップスキル名取得
    /// </summary>
    public string GetLineupSkillName(int id)
    {
        LineupSkillData data;
        // Unknown ids fall back to the id's text, so id 12 with no entry shows as "12" instead of
        // a blank name.
        if (this.lineupSkillData.TryGetValue(id, out data))
        {
            return data.Name;
        }
        return id.ToString();
    }

    /// <summary>
    /// ラインナップスキル文取得
    /// </summary>
    public string GetLineupSkillDesc(int id)
    {
        LineupSkillData data;
        // Unlike the name lookup, a missing id yields an empty description.
        if (this.lineupSkillData.TryGetValue(id, out data))
        {
            return data.Desc;
        }
        return string.Empty;
    }

    /// <summary>
    /// icon情報取得
    /// </summary>
    public LineupSkillData GetLineupSkillData(int id)
    {
        LineupSkillData data;
        if (this.lineupSkillData.TryGetValue(id, out data))
        {
            return data;
        }
        return null;
    }

    /// <summary>
    /// ポジション別打順ペナルティ取得
    /// </summary>
    public float GetPositionPenalty(PositionGrade grade)
    {
        // Find returns the first entry for the grade, and a grade with no entry gives 1.
        var prop = this.positionPenaltyData.Find(p => p.grade == grade);
        if (prop != null)
        {
            return prop.value;
        }
        return 1f;
    }

    /// <summary>
    /// Get pp value by player grade
    /// </summary>
    public int GetPlayerGradePPVale(PlayerGrade grade)
    {
        int value;
        // Reads the grade table inside ppProperty, and a grade missing from it yields 0; the
        // season lookup below works the same way.
        if (this.ppProperty.grades.TryGetValue(grade, out value))
        {
            return value;
        }
        return 0;
    }

    /// <summary>
    /// Get pp value by player season
    /// </summary>
    public int GetSeasonPPVale(Season season)
    {
        int value;
        if (this.ppProperty.seasons.TryGetValue(season, out value))
        {
            return value;
        }
        return 0;
    }

    /// <summary>
    /// Get max condition of specified grade lineup
    /// </summary>
    public int GetMaxConditionLineupSkillAddTP(LineupSkillGrade grade)
    {
        // Starts at 0, so a grade with no entries, or only non-positive conditions, returns 0.
        // Example: conditions 3, 5 and 4 for the grade give 5.
        int maxCondition = 0;
        var lss = this.lineupSkillAddTpProperty.FindAll(p => p.grade == grade);
        if (lss != null)
        {
            foreach (var ls in lss)
            {
                if (ls.condition > maxCondition)
                {
                    maxCondition = ls.condition;
                }
            }
        }
        return maxCondition;
    }

    /// <summary>
    /// Get the grade of the specified availability.
    /// </summary>
    public string GetAbilityGrade(int ability)
    {
        // Both bounds are inclusive and a missing bound leaves that side open. Example: ranges
        // {min 90, grade S} then {min 70, max 89, grade A}: ability 75 fails the first min and
        // matches the second, returning A; an ability matching no range returns an empty string.
        for (int i = 0; i < this.abilityGradeRanges.Count; i++)
        {
            var range = this.abilityGradeRanges[i];
            if (range.min.HasValue && ability < range.min.Value)
            {
                continue;
            }
            if (range.max.HasValue && ability > range.max.Value)
            {
                continue;
            }
            return range.grade;
        }
        return string.Empty;
    }

    /// <summary>
    /// Get the grade color of the specified availability.
    /// </summary>
    public Color32 GetAbilityGradeColor(int ability)
    {
        // Walks the ranges exactly as GetAbilityGrade does, so the colour comes from the same
        // range as the grade; components are cast to byte with full alpha, and no match gives
        // opaque white.
        for (int i = 0; i < this.abilityGradeRanges.Count; i++)
        {
            var range = this.abilityGradeRanges[i];
            if (range.min.HasValue && ability < range.min.Value)
            {
                continue;
            }
            if (range.max.HasValue && ability > range.max.Value)
            {
                continue;
            }
            return new Color32((byte)range.r, (byte)range.g, (byte)range.b, (byte)255);
        }
        return new Color32(255, 255, 255, 255);
    }

    /// <summary>
    /// 条件を取得
    /// </summary>
    public LineupSkillCondition GetLineupSkillCondition(int code)
    {
        return this.lineupSkillConditions.Find(p => p.code == code);
    }

    /// <summary>
    /// 編成の状態より、おすすめの自動編成を取得する
    /// </summary>
    public Tactic GetAutoTeamOperation(AutoTeamOperationType type)
    {
        Tactic tactic = null;
        if (this.autoTeamOperationTypes.TryGetValue(type, out tactic))
        {
            return tactic;
        }
        return null;
    }

    /// <summary>
    /// Get specified limitPassCount and grade of modifiers
    /// </summary>
    public LimitBreakProperty GetLimitBreakProperty(int limitPassCount, PlayerGrade grade)
    {
        LimitBreakProperty prop = null;
        // Two-step lookup: first by limit pass count, then the first entry under that count with
        // the given grade; null if either step misses.
        if (this.limitBreakPropertys.ContainsKey(limitPassCount))
        {
            prop = this.limitBreakPropertys[limitPassCount].Find(p => p.grade == grade);
        }
        return prop;
    }

    /// <summary>
    /// get specificed training property by step
    /// </summary>
    public TrainingProperty GetTrainingProperty(int step)
    {
        TrainingProperty prop;
        if (this.trainingPropertys.TryGetValue(step, out prop))
        {
            return prop;
        }
        return null;
    }

    /// <summary>
    /// Get player's exp by specified level
    /// </summary>
    public int GetPlayerLevelExp(int level)
    {
        // -1 marks a level absent from the table, kept apart from a real exp of 0; the team lookup
        // below works the same way.
        var prop = playerLevelExpPropertys.Find(p => p.level == level);
        if (prop != null)
        {
            return prop.exp;
        }
        return -1;
    }

    /// <summary>
    /// Get team's exp by specified level
    /// </summary>
    public int GetTeamLevelExp(int level)
    {
        var prop = teamLevelExpPropertys.Find(p => p.level == level);
        if (prop != null)
        {
            return prop.exp;
        }
        return -1;
    }

    // Uses Item Data
    public ItemData GetItemData(int id)
    {
        return this.itemDataTable.Find(p => p.id == id);
    }

    /// <summary>
    /// This and the reward getters below return the stored list or object itself, or null when the
    /// key is missing.
    /// </summary>
    public List<SC_RewardProperty> Get_SCBossRewardPropertys(int level)
    {
        List<SC_RewardProperty> rewards;
        if (sc_BossRewardPropertys.TryGetValue(level, out rewards))
        {
            return rewards;
        }
        return null;
    }

    public SC_RewardProperty Get_SCBossRewardRepeatPropertys(int level)
    {
        SC_RewardProperty rewards;
        if (sc_BossRewardRepeatPropertys.TryGetValue(level, out rewards))
        {
            return rewards;
        }
        return null;
    }

    public List<SC_RoundRewardProperty> Get_SCRoundRewardPropertys(int level)
    {
        List<SC_RoundRewardProperty> rewards;
        if (sc_RoundRewardPropertys.TryGetValue(level, out rewards))
        {
            return rewards;
        }
        return null;
    }

    public List<SC_RoundRewardProperty> Get_SCRoundRewardRepeatPropertys(int level)
    {
        List<SC_RoundRewardProperty> rewards;
        if (sc_RoundRewardRepeatPropertys.TryGetValue(level, out rewards))
        {
            return rewards;
        }
        return null;
    }

    public List<SC_RewardProperty> Get_SCStagePerfectRewardPropertys(int level)
    {
        List<SC_RewardProperty> rewards;
        if (sc_StagePerfectRewardPropertys.TryGetValue(level, out rewards))
        {
            return rewards;
        }
        return null;
    }

    // -------------- ミッション
    public int GetMissionSuccessScore(MissionDifficulty diff)
    {
        // Maps a difficulty to its value in aquireStarConditionPropertys; any other difficulty
        // returns 0.
        switch (diff)
        {
            case MissionDifficulty.EASY:
                return aquireStarConditionPropertys.misstionEasy;

            case MissionDifficulty.NORMAL:
                return aquireStarConditionPropertys.misstionNormal;

            case MissionDifficulty.HARD:
                return aquireStarConditionPropertys.misstionHard;
        }

        return 0;
    }

    public OF_OperationEffectProperty GetOF_OperationEffectProperty(int operationLevel, LeagueOperationType type)
    {
        // Null when the operation level is missing or when no entry at that level has the given
        // type.
        if (officialLeagueOperationEffectProperty.ContainsKey(operationLevel))
        {
            return officialLeagueOperationEffectProperty[operationLevel].Find(p => p.type == type);
        }
        return null;
    }

    // 選手解雇消失報酬取得
    private PlayerReleaseRefundProperty GetPlayerReleaseRefundProperty(PlayerGrade grade)
    {
        // Shared by the gold and XP getters below, which both return 0 when the grade has no
        // refund entry.
        return playerReleaseRefundProperty.Find(p => p.grade == grade);
    }

    public int GetPlayerReleaseRefund_Gold(PlayerGrade grade)
    {
        var taskProperty = GetPlayerReleaseRefundProperty(grade);
        return taskProperty != null ? taskProperty.refund_Gold : 0;
    }

    public int GetPlayerReleaseRefund_XP(PlayerGrade grade)
    {
        var taskProperty = GetPlayerReleaseRefundProperty(grade);
        return taskProperty != null ? taskProperty.refund_XP : 0;
    }

    /// <summary>
    /// Characteristicの情報を取得する。
    /// </summary>
    public CharacteristicProperty GetCharacteristicProperty(int id)
    {
        CharacteristicProperty characteristicProperty;
        if (this.characteristicProperties.TryGetValue(id, out characteristicProperty))
        {
            return characteristicProperty;
        }
        return null;
    }

    public List<TutorialModeGuideProperty> GetTutorialModeGuideProperty(TutorialModeGuideType type)
    {
        List<TutorialModeGuideProperty> properties;

        if (tutorialModeGuideProperties.TryGetValue(type, out properties))
        {
            return properties;
        }

        return null;
    }

    public int GetOF_TrainingCost(int trainingCount)
    {
        // Needs an exact trainingCount match, and counts not in the table cost 0.
        var costProperty = officialLeageTrainingCostProperties.Find(p => p.trainingCount == trainingCount);
        if (costProperty != null)
        {
            return costProperty.cost;
        }
        return 0;
    }

    // 直近のビンゴラインリワードを取得
    public BingoRewardData GetNextAccrueLineReward(int currnetAccrueLine)
    {
        BingoRewardData nextReward = null;

        // FindAll builds a new list, so sorting targets leaves the stored table untouched.
        // Example: thresholds 5, 10 and 20 with a current count of 7 give targets 10 and 20, and
        // the smallest, 10, is returned with rewardLine 10.
        var targets = bingoRewardProperty.accrueLineRewards.FindAll(p => p.value > currnetAccrueLine);

        if (targets.Count > 0)
        {
            targets.Sort((x, y) => x.value.CompareTo(y.value));
            nextReward = targets[0];
            nextReward.rewardLine = nextReward.value;
        }
        else
        {
            // Past the last fixed threshold, the stored list itself is sorted in place to find its
            // largest value, which relies on the list holding at least one entry.
            bingoRewardProperty.accrueLineRewards.Sort((x, y) => x.value.CompareTo(y.value));
            var lastValue = bingoRewardProperty.accrueLineRewards[bingoRewardProperty.accrueLineRewards.Count - 1].value;

            // Steps up by the repeat reward's value until the line passes the current count.
            // Example: last threshold 20, repeat value 15, current 25: 20 becomes 35, so the next
            // reward line is 35.
            while (lastValue <= currnetAccrueLine)
            {
                lastValue += bingoRewardProperty.accrueLineRepeatReward.value;
            }

            // Both branches write rewardLine onto the stored reward object and return it, so that
            // field holds whatever the latest call computed.
            nextReward = bingoRewardProperty.accrueLineRepeatReward;
            nextReward.rewardLine = lastValue;
        }

        return nextReward;
    }

    public OfficialLeagueTacticsProperty GetOfficialLeagueTacticsProperty(int id)
    {
        return officialLeagueTacticsProperties.Find(p => p.id == id);
    }

    public int GetOfficialLeagueTacticsCost(int id)
    {
        // Unknown tactics ids cost 0, as do grades without an entry in GetRarityUpCostGold below.
        var property = GetOfficialLeagueTacticsProperty(id);
        if(property!=null) {
            return property.costLP;
        }
        return 0;
    }

    public RarityUpProperty GetRarityUpProperty(PlayerGrade grade)
    {
        return rarityUpProperties.Find(p => p.grade == grade);
    }

    public int GetRarityUpCostGold(PlayerGrade grade)
    {
        var prop = GetRarityUpProperty(grade);
        if(prop != null)
        {
            return prop.costGold;
        }
        return 0;
    }
}
