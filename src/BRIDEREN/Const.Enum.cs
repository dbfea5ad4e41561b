/*
 * Declares the shared enumerations for game modes, leagues, the national battle, lineups,
 * plate-appearance results, tactics, missions, mail and UI pages. Attributes on the members attach
 * per-member data to each value: text keys, image names, lineup slot tags, batting-result stat
 * flags and short JSON aliases. Because of this, several enums act as small lookup tables as well
 * as plain value sets. Many enums fix explicit numbers, and the rest number implicitly in
 * declaration order, so inserting or reordering members shifts every stored or compared integer
 * after the change. The imported namespace supplies JsonEnumAlias.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
    /// <summary>
    /// Values run 0 to 4 in declaration order, so comparing the integers compares grades in the
    /// listed order.
    /// </summary>
    public enum MainSkillGrade
    {
        COPPER = 0,
        BRONZE,
        SILVER,
        GOLD,
        PLATINUM,
    }

    /// <summary>
    /// The 20 members form four blocks of five, and each block shares a texture and a boundaryNum.
    /// Within each block, department counts 1 to 5, so a member's value equals (boundaryNum - 1) *
    /// 5 + department. For example, EAST_WEST_2 = (2 - 1) * 5 + 2 = 7 and REGION_5 = 3 * 5 + 5 =
    /// 20. Numbering starts at 1, so 0, the enum's default, is not a member.
    /// </summary>
    public enum NationalBattleLevel
    {
        /// <summary>
        /// The NATIONAL block (values 1 to 5) uses the same Localization keys, text04 to text08, as
        /// ROOKIE to MAJOR_LEAGUE in OfficialLeagueType.
        /// </summary>
        [NationalBattleLevel(textureName = "iconNB_Title_Step4", department = 1, boundaryNum = 1)]
        [Localization("League_Reward_common_text04")]
        NATIONAL_1 = 1,
        [NationalBattleLevel(textureName = "iconNB_Title_Step4", department = 2, boundaryNum = 1)]
        [Localization("League_Reward_common_text05")]
        NATIONAL_2,
        [NationalBattleLevel(textureName = "iconNB_Title_Step4", department = 3, boundaryNum = 1)]
        [Localization("League_Reward_common_text06")]
        NATIONAL_3,
        [NationalBattleLevel(textureName = "iconNB_Title_Step4", department = 4, boundaryNum = 1)]
        [Localization("League_Reward_common_text07")]
        NATIONAL_4,
        [NationalBattleLevel(textureName = "iconNB_Title_Step4", department = 5, boundaryNum = 1)]
        [Localization("League_Reward_common_text08")]
        NATIONAL_5,
        /// <summary>
        /// From this block onward, boundaryNum rises by one per block while the texture step number
        /// falls.
        /// </summary>
        [NationalBattleLevel(textureName = "iconNB_Title_Step3", department = 1, boundaryNum = 2)]
        [Localization("League_Reward_common_text09")]
        EAST_WEST_1,
        [NationalBattleLevel(textureName = "iconNB_Title_Step3", department = 2, boundaryNum = 2)]
        [Localization("League_Reward_common_text10")]
        EAST_WEST_2,
        [NationalBattleLevel(textureName = "iconNB_Title_Step3", department = 3, boundaryNum = 2)]
        [Localization("League_Reward_common_text09")]
        EAST_WEST_3,
        [NationalBattleLevel(textureName = "iconNB_Title_Step3", department = 4, boundaryNum = 2)]
        [Localization("League_Reward_common_text10")]
        EAST_WEST_4,
        [NationalBattleLevel(textureName = "iconNB_Title_Step3", department = 5, boundaryNum = 2)]
        [Localization("League_Reward_common_text09")]
        EAST_WEST_5,
        [NationalBattleLevel(textureName = "iconNB_Title_Step2", department = 1, boundaryNum = 3)]
        [Localization("League_Reward_common_text10")]
        NEAR_REGION_1,
        [NationalBattleLevel(textureName = "iconNB_Title_Step2", department = 2, boundaryNum = 3)]
        [Localization("League_Reward_common_text09")]
        NEAR_REGION_2,
        [NationalBattleLevel(textureName = "iconNB_Title_Step2", department = 3, boundaryNum = 3)]
        [Localization("League_Reward_common_text10")]
        NEAR_REGION_3,
        [NationalBattleLevel(textureName = "iconNB_Title_Step2", department = 4, boundaryNum = 3)]
        [Localization("League_Reward_common_text09")]
        NEAR_REGION_4,
        [NationalBattleLevel(textureName = "iconNB_Title_Step2", department = 5, boundaryNum = 3)]
        [Localization("League_Reward_common_text10")]
        NEAR_REGION_5,
        [NationalBattleLevel(textureName = "iconNB_Title_Step1", department = 1, boundaryNum = 4)]
        [Localization("League_Reward_common_text10")]
        REGION_1,
        [NationalBattleLevel(textureName = "iconNB_Title_Step1", department = 2, boundaryNum = 4)]
        [Localization("League_Reward_common_text09")]
        REGION_2,
        [NationalBattleLevel(textureName = "iconNB_Title_Step1", department = 3, boundaryNum = 4)]
        [Localization("League_Reward_common_text10")]
        REGION_3,
        [NationalBattleLevel(textureName = "iconNB_Title_Step1", department = 4, boundaryNum = 4)]
        [Localization("League_Reward_common_text09")]
        REGION_4,
        [NationalBattleLevel(textureName = "iconNB_Title_Step1", department = 5, boundaryNum = 4)]
        [Localization("League_Reward_common_text10")]
        REGION_5
    }

    /// <summary>
    /// Explicit numbering from 1 leaves the default value 0 outside the named members.
    /// </summary>
    public enum OfficialLeagueType
    {
        [Localization("League_Reward_common_text04")]
        ROOKIE = 1,
        [Localization("League_Reward_common_text05")]
        SINGLE_A,
        [Localization("League_Reward_common_text06")]
        DOUBLE_A,
        [Localization("League_Reward_common_text07")]
        TRIPPLE_A,
        [Localization("League_Reward_common_text08")]
        MAJOR_LEAGUE,
        [Localization("League_Reward_common_text09")]
        ALLSTAR_LEAGUE,
        [Localization("League_Reward_common_text10")]
        WORLD_LEAGUE
    }

    /// <summary>
    /// Every value is explicit from 1 to 5, so inserting a member does not renumber the others.
    /// </summary>
    public enum OfficialLeagueSeries
    {
        [Localization("League_Lobby_progress_text13")]
        ORGANIZE = 1,
        [Localization("League_afterReward_text01")]
        REGULAR = 2,
        [Localization("League_checkGame_common_text13")]
        SPO = 3,
        [Localization("League_checkGame_common_text14")]
        PO = 4,
        [Localization("League_checkGame_common_text15")]
        JS = 5
    }

    /// <summary>
    /// WESTERN is 0 and EASTERN is 1, while their Localization keys run the other way, text02 and
    /// text01.
    /// </summary>
    public enum OfficialLeagueGroup
    {
        [Localization("League_progress_common_text02")]
        WESTERN,

        [Localization("League_progress_common_text01")]
        EASTERN
    }

    public enum OfficialLeaguePage
    {
        SCHEDULE,
        TACTICS,
        TRAINING,
        LOBBY,
        OVERVIEW
    }

    public enum LoadingTipType
    {
        All,
        Single,
        Ranking,
        IntensiveTraining
    }

    /// <summary>
    /// NONE is 0, so a default-initialized field of this type reads as NONE.
    /// </summary>
    public enum PaInterruptionType
    {
        NONE,
        MANUAL,
        MANAGER,
        BATTER,
        PITCHER
    }

    /// <summary>
    /// PaResultCodeAttribute records stat flags for each result. Out and Hit are counts, while
    /// Walk, SO, Error and Foul are switches. AB is set to false explicitly on NONE, the three walk
    /// codes, SHE, SH, SF and SHFC; the other members leave it unset. The Localization key and
    /// image give the result's display text and picture.
    /// </summary>
    public enum PaResultCode
    {
        [PaResultCodeAttribute(AB = false)]
        NONE = 0,
        /// <summary>
        /// SO and U3K carry identical stat flags (Out = 1, SO = true), but only SO has a
        /// Localization key and image.
        /// </summary>
        [PaResultCodeAttribute(Out = 1, SO = true), Localization("result_normal_strikeout", Image = "result_strikeout")]
        SO,
        [PaResultCodeAttribute(Walk = true, AB = false), Localization("result_normal_fourBall", Image = "result_fourBall")]
        BB,
        [PaResultCodeAttribute(Walk = true, AB = false), Localization("common_batter_record_walks02")]
        IBB,
        [PaResultCodeAttribute(Walk = true, AB = false), Localization("result_normal_pitchHit", Image = "result_pitchHit")]
        HBP,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Grounder, Hit = 1), Localization("result_normal_insideHit", Image = "result_insideHit")]
        IFH,
        [PaResultCodeAttribute(BattedBall = BattedBallType.OutfieldHit, Hit = 1), Localization("result_normal_ousideHit", Image = "result_ousideHit")]
        H1,
        [PaResultCodeAttribute(BattedBall = BattedBallType.OutfieldHit, Hit = 2), Localization("result_normal_twoBaseHit", Image = "result_twoBaseHit")]
        H2,
        [PaResultCodeAttribute(BattedBall = BattedBallType.OutfieldHit, Hit = 3), Localization("result_normal_threeBaseHit", Image = "result_threeBaseHit")]
        H3,
        /// <summary>
        /// HR and IPHR share BattedBall and Hit = 4. Only their text key and image tell them apart.
        /// </summary>
        [PaResultCodeAttribute(BattedBall = BattedBallType.OutfieldHit, Hit = 4), Localization("result_normal_homerun", Image = "result_homerun")]
        HR,
        [PaResultCodeAttribute(BattedBall = BattedBallType.OutfieldHit, Hit = 4), Localization("result_normal_insideParkhr", Image = "result_insideParkhr")]
        IPHR,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Fly, Out = 1), Localization("result_normal_outsideFly", Image = "result_outsideFly")]
        AO,
        [PaResultCodeAttribute(BattedBall = BattedBallType.PopFly, Out = 1), Localization("result_normal_insideFly", Image = "result_insideFly")]
        PFO,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Liner, Out = 1), Localization("result_normal_lineDrive", Image = "result_lineDrive")]
        LO,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Grounder, Out = 1), Localization("result_normal_groundBall", Image = "result_groundBall")]
        GO,
        [PaResultCodeAttribute(BattedBall = BattedBallType.PopFly, Out = 1, Foul = true), Localization("result_normal_insideFoulFly", Image = "result_insideFoulFly")]
        IFFO,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Fly, Out = 1, Foul = true), Localization("result_normal_outsideFoulFly", Image = "result_outsideFoulFly")]
        OFFO,
        /// <summary>
        /// The error codes AE, PFE, LE, GE and SHE all show the same miss text and image. They
        /// differ only in BattedBall, and SHE also sets AB = false.
        /// </summary>
        [PaResultCodeAttribute(BattedBall = BattedBallType.Fly, Error = true), Localization("result_miss_miss", Image = "result_miss")]
        AE,
        [PaResultCodeAttribute(BattedBall = BattedBallType.PopFly, Error = true), Localization("result_miss_miss", Image = "result_miss")]
        PFE,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Liner, Error = true), Localization("result_miss_miss", Image = "result_miss")]
        LE,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Grounder, Error = true), Localization("result_miss_miss", Image = "result_miss")]
        GE,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Grounder, Error = true, AB = false), Localization("result_miss_miss", Image = "result_miss")]
        SHE,
        /// <summary>
        /// GDP, GTP, LDP and LTP reuse the text of single-out results (LTP and LDP reuse LO's
        /// line-drive key). Out = 2 or 3 is what separates them from GO and LO.
        /// </summary>
        [PaResultCodeAttribute(BattedBall = BattedBallType.Grounder, Out = 2), Localization("result_normal_doublePlay", Image = "result_doublePlay")]
        GDP,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Grounder, Out = 3), Localization("result_normal_triplePlay", Image = "result_triplePlay")]
        GTP,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Liner, Out = 2), Localization("result_normal_lineDrive", Image = "result_lineDrive")]
        LDP,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Liner, Out = 3), Localization("result_normal_lineDrive", Image = "result_lineDrive")]
        LTP,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Grounder, Out = 1, AB = false), Localization("result_normal_sacrificeBunt", Image = "result_sacrificeBunt")]
        SH,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Fly, Out = 1, AB = false), Localization("result_normal_sacrificeFly", Image = "result_sacrificeFly")]
        SF,
        [PaResultCodeAttribute(Out = 1, SO = true)]
        U3K,
        /// <summary>
        /// FC sets Out = 0 explicitly, and SHFC is the same with AB = false added.
        /// </summary>
        [PaResultCodeAttribute(BattedBall = BattedBallType.Grounder, Out = 0), Localization("result_normal_fieldersChoice", Image = "result_fieldersChoice")]
        FC,
        [PaResultCodeAttribute(BattedBall = BattedBallType.Grounder, Out = 0, AB = false), Localization("result_normal_fieldersChoice", Image = "result_fieldersChoice")]
        SHFC,
    }

    /// <summary>
    /// NONE is 0, the default value.
    /// </summary>
    public enum NonPaResultCode
    {
        NONE,
        PO,
        WP,
        PB,
        SB,
        PK,
        SUB,
        MV,
    }

    /// <summary>
    /// The 25 slots number implicitly: BATTER_1 to 9 are 0 to 8, BENCH are 9 to 12, START are 13 to
    /// 18, RELIEF are 19 to 23 and CL is 24. Order restarts at 1 in each group, so Order alone does
    /// not identify a slot; the LineupPosition, Starter, Batter and Pitcher tags are needed with
    /// it. The nine starting batter slots carry no LineupPosition tag.
    /// </summary>
    public enum LineupOrder
    {
        [Order(1), Starter, Batter]
        BATTER_1,
        [Order(2), Starter, Batter]
        BATTER_2,
        [Order(3), Starter, Batter]
        BATTER_3,
        [Order(4), Starter, Batter]
        BATTER_4,
        [Order(5), Starter, Batter]
        BATTER_5,
        [Order(6), Starter, Batter]
        BATTER_6,
        [Order(7), Starter, Batter]
        BATTER_7,
        [Order(8), Starter, Batter]
        BATTER_8,
        [Order(9), Starter, Batter]
        BATTER_9,
        /// <summary>
        /// The four bench slots are tagged with LineupPosition.BP, the only batter position used as
        /// a slot tag here.
        /// </summary>
        [Order(1), LineupPosition(LineupPosition.BP), Batter]
        BENCH_1,
        [Order(2), LineupPosition(LineupPosition.BP), Batter]
        BENCH_2,
        [Order(3), LineupPosition(LineupPosition.BP), Batter]
        BENCH_3,
        [Order(4), LineupPosition(LineupPosition.BP), Batter]
        BENCH_4,
        /// <summary>
        /// SP, RP and CL tags link the pitcher slots to the matching LineupPosition members, and
        /// only the six START slots also carry Starter.
        /// </summary>
        [Order(1), LineupPosition(LineupPosition.SP), Starter, Pitcher]
        START_1,
        [Order(2), LineupPosition(LineupPosition.SP), Starter, Pitcher]
        START_2,
        [Order(3), LineupPosition(LineupPosition.SP), Starter, Pitcher]
        START_3,
        [Order(4), LineupPosition(LineupPosition.SP), Starter, Pitcher]
        START_4,
        [Order(5), LineupPosition(LineupPosition.SP), Starter, Pitcher]
        START_5,
        [Order(6), LineupPosition(LineupPosition.SP), Starter, Pitcher]
        START_6,
        [Order(1), LineupPosition(LineupPosition.RP), Pitcher]
        RELIEF_1,
        [Order(2), LineupPosition(LineupPosition.RP), Pitcher]
        RELIEF_2,
        [Order(3), LineupPosition(LineupPosition.RP), Pitcher]
        RELIEF_3,
        [Order(4), LineupPosition(LineupPosition.RP), Pitcher]
        RELIEF_4,
        [Order(5), LineupPosition(LineupPosition.RP), Pitcher]
        RELIEF_5,
        [Order(1), LineupPosition(LineupPosition.CL), Pitcher]
        CL
    }

    /// <summary>
    /// The nine fielding positions from C to DH are 0 to 8 and BP is 9, all tagged Batter. SP, RP
    /// and CL are 10 to 12 and tagged Pitcher, so the Batter or Pitcher tag splits the enum into
    /// two contiguous ranges.
    /// </summary>
    public enum LineupPosition
    {
        [Localization("common_position_batter_catcher"), Batter]
        C,
        [Localization("common_position_batter_first"), Batter]
        B1,
        [Localization("common_position_batter_second"), Batter]
        B2,
        [Localization("common_position_batter_third"), Batter]
        B3,
        [Localization("common_position_batter_short"), Batter]
        SS,
        [Localization("common_position_batter_left"), Batter]
        LF,
        [Localization("common_position_batter_center"), Batter]
        CF,
        [Localization("common_position_batter_right"), Batter]
        RF,
        [Localization("common_position_batter_dh"), Batter]
        DH,
        [Localization("common_position_batter_pinchhitter"), Batter]
        BP,
        [Localization("common_position_pitcher_starting"), Pitcher]
        SP,
        [Localization("common_position_pitcher_reliever"), Pitcher]
        RP,
        [Localization("common_position_pitcher_closing"), Pitcher]
        CL,
    }

    public enum NationalBattlePage 
    {
        MAP,
        TUTORIAL = 0,
        SELECTREGION,
        MAINLOBBY,
        SEARCHING,
        GAMEREADY,
    }

    /// <summary>
    /// The order is REGION first, which is the reverse of the tier blocks in NationalBattleLevel,
    /// where NATIONAL comes first. Integer values of the two enums therefore do not line up.
    /// </summary>
    public enum NationalBattleMatchType
    {
        REGION,
        NEAR_REGION,
        EAST_WEST,
        NATIONAL,
    }
    
    public enum NationalBattleMissionType
    {
        GAME_COUNT,
        WIN_COUNT
    }

    /// <summary>
    /// The values start at 1001. ModeEventType below also uses 1001 and 1002 for different members,
    /// so casting an integer between the two enums keeps the number but not the meaning.
    /// </summary>
    public enum ModeType
    {
        [Localization("team_levelup_text11")]
        STAR_CHALLENGE = 1001,
        [Localization("team_levelup_text12")]
        COMPETITION = 1002,
        [Localization("team_levelup_text13")]
        OFFICIAL_LEAGUE = 1003,
        [Localization("team_levelup_text14")]
        NATIONAL_BATTLE = 1004
    }

    /// <summary>
    /// The thousands digit groups the events: 1xxx are STAR_CHALLENGE events and 2xxx are
    /// NATIONAL_BATTLE events, with BINGO set apart at 9999.
    /// </summary>
    public enum ModeEventType
    {
        STAR_CHALLENGE_TEAM_EXP = 1001,
        STAR_CHALLENGE_PLAYER_EXP = 1002,

        NATIONAL_BATTLE_GAME_POINT = 2001,
        NATIONAL_BATTLE_TEAM_EXP = 2002,
        NATIONAL_BATTLE_PLAYER_EXP = 2003,

        BINGO = 9999,
    }

    /// <summary>
    /// PRESET1 is 0, so a default value selects the first preset.
    /// </summary>
    public enum LineupPreset
    {
        [Localization("lineup_preset_main_default_text01")]
        PRESET1 = 0,
        [Localization("lineup_preset_main_default_text02")]
        PRESET2,
        [Localization("lineup_preset_main_default_text03")]
        PRESET3
    }

    /// <summary>
    /// S is 1 and C is 4, so a smaller number is listed earlier. 0, the default, is not a member.
    /// </summary>
    public enum LineupSkillGrade
    {
        S = 1,
        A = 2,
        B = 3,
        C = 4,
    }

    public enum LineupSkillConditionType
    {
        COMMON = 0,
        SINGLE_TEAM = 1
    }

    /// <summary>
    /// C# has no octal literals, so the leading zero is ignored and 03000101 equals 3000101. The
    /// last two digits separate steps that share a prefix. For example,
    /// SELECT_PLAYER_POSITIONING_STEP is 3000301 and CHAHGE_PLAYER_STEP is 3000302, while
    /// ORDER_INTRODUCE_STEP starts the next prefix at 3000401.
    /// </summary>
    public enum TutorialStepType
    {
        ADVESTIMENT_AND_BRIEFING_STEP =03000101,
        START_INTRUDUCE_STEP =03000201,
        SELECT_PLAYER_POSITIONING_STEP =03000301,
        CHAHGE_PLAYER_STEP = 03000302,

        ORDER_INTRODUCE_STEP = 03000401,
        ORDER_STEP =03000501,
        ORDER_CHANGE_STEP = 03000601,

        PROPERTY_INTRODUCE_STEP = 03000701,
        PROPERTY_STEP = 03000801,
        PROPERTY_CHANGE_STEP = 03000901,

        GAMEOVERVIEW_INTRODUCE_STEP = 03001001,
        GAMEOVERVIEW_STEP = 03001101,
        GAMEOVERVIEW_CHANGE_STEP = 03001201,

        BATTING_RESULT_INTRODUCE_STEP = 03001301,
        BATTING_RESULT_STEP = 03001401,
        BATTING_RESULT_CHANGE_STEP = 03001501,

        NAME_INPUT_STEP = 03001601,
        BONUS_RECEIVE_STEP = 03001701,
    }

    /// <summary>
    /// Each tactic has an explicit value from 0 to 23 and a distinct short JsonEnumAlias string.
    /// Renaming a member leaves its alias unchanged, but changing an alias changes the string form.
    /// </summary>
    public enum OffensiveTactics
	{
        [JsonEnumAlias("N")]
        NONE = 0,
        [JsonEnumAlias("C")]
        CONTACT = 1,
        [JsonEnumAlias("P")]
        POWER = 2,
        [JsonEnumAlias("E")]
        EYE = 3,
        [JsonEnumAlias("HR")]
        HR = 4,
        [JsonEnumAlias("PA")]
        PATIENCE = 5,
        [JsonEnumAlias("LB")]
        LIGHT_BAT = 6,
        [JsonEnumAlias("HB")]
        HEAVY_BAT = 7,
        [JsonEnumAlias("PB")]
        PATIENT_BAT = 8,
        [JsonEnumAlias("SF")]
        SACRIFICE_FLY = 9,
        [JsonEnumAlias("HNR")]
        HIT_AND_RUN = 10,
        [JsonEnumAlias("B")]
        BUNT = 11,
        [JsonEnumAlias("SQ")]
        SQUEEZE_BUNT = 12,
        [JsonEnumAlias("SB2")]
        B2_SB = 13,
        [JsonEnumAlias("SB3")]
        B3_SB = 14,
        [JsonEnumAlias("SBH")]
        HOME_SB = 15,
        [JsonEnumAlias("DSB")]
        DOUBLE_SB = 16,
        /// <summary>
        /// The four pinch-hitter tactics, 17 to 20, correspond in count and numbering to the
        /// BENCH_1 to BENCH_4 slots of LineupOrder.
        /// </summary>
        [JsonEnumAlias("PH1")]
        PINCH_HITTER_BENCH_1 = 17,
        [JsonEnumAlias("PH2")]
        PINCH_HITTER_BENCH_2 = 18,
        [JsonEnumAlias("PH3")]
        PINCH_HITTER_BENCH_3 = 19,
        [JsonEnumAlias("PH4")]
        PINCH_HITTER_BENCH_4 = 20,
        /// <summary>
        /// The pinch-runner tactics are indexed by base, 1B to 3B, with values 21 to 23.
        /// </summary>
        [JsonEnumAlias("PR1")]
        PINCH_RUNNER_1B = 21,
        [JsonEnumAlias("PR2")]
        PINCH_RUNNER_2B = 22,
        [JsonEnumAlias("PR3")]
        PINCH_RUNNER_3B = 23,
    }

    /// <summary>
    /// PLAYER_SKILL is 0, the default.
    /// </summary>
    public enum NotificationType
    {
        PLAYER_SKILL,
        NEW_MAIL,
    }

    public enum MissionDifficulty
    {
        EASY,
        NORMAL,
        HARD
    }

    /// <summary>
    /// SUCCESS is 0, so an unset result reads as SUCCESS.
    /// </summary>
    public enum MissionResultCode
    {
        SUCCESS,
        FAIL,
        CANCEL
    }

    /// <summary>
    /// The members number implicitly from 0 to 16, and each has a distinct JsonEnumAlias. Several
    /// members share a Localization key: text02 is used by SF2, SC2, SA2 and SD2, and text08 by
    /// both walk-off missions. The text key alone therefore cannot identify a mission; the alias or
    /// the value can.
    /// </summary>
    public enum MissionType
	{
        [JsonEnumAlias("SW1"), Localization("ingame_mission_text08")]
        SCORE_WALK_OFF_1,
        [JsonEnumAlias("SW2"), Localization("ingame_mission_text08")]
        SCORE_WALK_OFF_2,
        [JsonEnumAlias("ST1"), Localization("ingame_mission_text04")]
        SCORE_TIE_1,
        [JsonEnumAlias("ST2"), Localization("ingame_mission_text04")]
        SCORE_TIE_2,
        [JsonEnumAlias("SF1"), Localization("ingame_mission_text03")]
        SCORE_FIRST_1,
        [JsonEnumAlias("SF2"), Localization("ingame_mission_text02")]
        SCORE_FIRST_2,
        [JsonEnumAlias("SC1"), Localization("ingame_mission_text06")]
        SCORE_CHASE_1,
        [JsonEnumAlias("SC2"), Localization("ingame_mission_text02")]
        SCORE_CHASE_2,
        [JsonEnumAlias("SA1"), Localization("ingame_mission_text05")]
        SCORE_AHEAD_1,
        [JsonEnumAlias("SA2"), Localization("ingame_mission_text02")]
        SCORE_AHEAD_2,
        [JsonEnumAlias("SD1"), Localization("ingame_mission_text01")]
        SCORE_ADDITIONAL_1,
        [JsonEnumAlias("SD2"), Localization("ingame_mission_text02")]
        SCORE_ADDITIONAL_2,
        [JsonEnumAlias("FG"), Localization("ingame_mission_text13")]
        FINISH_GAME_WITHOUT_RUN_ALLOWED,
        [JsonEnumAlias("DA1"), Localization("ingame_mission_text09")]
        DONT_ALLOW_1_RUN,
        [JsonEnumAlias("DA2"), Localization("ingame_mission_text10")]
        DONT_ALLOW_2_RUN,
        /// <summary>
        /// DONT_ALLOW_TIE_0 and DONT_ALLOW_TIE_1 share ingame_mission_text11 and differ only in
        /// alias and value.
        /// </summary>
        [JsonEnumAlias("DT0"), Localization("ingame_mission_text11")]
        DONT_ALLOW_TIE_0,
        [JsonEnumAlias("DT1"), Localization("ingame_mission_text11")]
        DONT_ALLOW_TIE_1
    }

    public enum LineupChangeInfoType
    {
        All,
        Skill
    }

    public enum LineupMenuType
    {
        ChangeLineup,
        LoadLineup,
        AutoLineup,
        ChangeBattingOrder,
        LineupSkill,
        LineupInfo,
        LineupPreset,
    }

    public enum LinkType
    {
        NONE,
        IN_LINK,
        OUT_LINK,
    }

    public enum MailReceivedType
    {
        NORMAL,
        BALL,
    }

    /// <summary>
    /// The existing comment covers ITEM and PLAYER_CARD, which have implicit values 2 and 3.
    /// </summary>
    public enum MailType
    {
        NORMAL,
        OPERATION,
        // 一括受取の対象（アイテム／選手カード）
        ITEM,
        PLAYER_CARD,
    }

    public enum LevelFilterType
    {
        Lv_1,
        Growth,
        Lv_Max,
    }

    /// <summary>
    /// UNKNOWN is 0, so an unset OS reads as UNKNOWN rather than ANDROID.
    /// </summary>
    public enum OsType
    {
        UNKNOWN,
        ANDROID,
        IOS
    }

	public enum OF_OperationPopupType
	{
		Edit,
		Confirm
	}

    /// <summary>
    /// The values are explicit from 0 to 5. NONE and PVP carry no Localization key.
    /// </summary>
    public enum LineupType
    {
        NONE    = 0,
        [Localization("OrderProperty_Pop_StarChallenge")]
        STAR_CHALLENGE = 1,
        [Localization("OrderProperty_Pop_NationalBattle")]
        NATIONAL_BATTLE = 2,
        [Localization("OrderProperty_Pop_LeagueWar")]
        OFFICIAL_LEAGUE = 3,
        [Localization("OrderProperty_Pop_RankBattle")]
        COMPETITION_RANKING = 4,
        PVP = 5,
    }

    /// <summary>
    /// Values 1 to 3 use the same Localization keys as LineupType, but 4 and 5 do not. Casting an
    /// integer between the two maps COMPETITION_RANKING to RankingBattle and PVP to PlayerLocker.
    /// </summary>
    public enum LineupPrevState
    {
        None = 0,
        [Localization("OrderProperty_Pop_StarChallenge")]
        StarChallenge = 1,
        [Localization("OrderProperty_Pop_NationalBattle")]
        NationalBattle = 2,
        [Localization("OrderProperty_Pop_LeagueWar")]
        OfficialLeague = 3,
        [Localization("common_gameMode_ranking")]
        RankingBattle = 4,
        [Localization("Player_locker_title01")]
        PlayerLocker = 5,
    }

    /// <summary>
    /// The explicit values from 0 to 3 make NORMAL the default.
    /// </summary>
    public enum MatchType
    {
        NORMAL = 0,
        RIVAL = 1,
        FRIEND = 2,
        SPECIAL = 3,
    }

    /// <summary>
    /// 試合を行っているモード
    /// </summary>
    public enum LeagueType
    {
        /// <summary>
        /// スターチャレンジ
        /// </summary>
        StarChallenge,
        /// <summary>
        /// 全国対決
        /// </summary>
        NationalBattle,
        /// <summary>
        /// 公式リーグ
        /// </summary>
        CompetitionRanking,
        /// <summary>
        /// エキシビジョン
        /// </summary>
        Exhibition,
        /// <summary>
        /// リアルタイム指示対戦
        /// </summary>
        RealtimeCommandBattle,
    }

    /// <summary>
    /// リーグ運営 施設タイプ
    /// </summary>
    public enum LeagueOperationType
    {
        /// <summary>
        /// Each facility pairs an icon name with a Text key and a Localization key. The
        /// League_manage key numbers (08, 09, 12, 11, 10) do not follow declaration order, so the
        /// key cannot be derived from the member's position.
        /// </summary>
        [Text("buff_facilities_icon"), Localization("League_manage_text08")]
        ADD_FACILITY,
        [Text("buff_locker_room_icon"), Localization("League_manage_text09")]
        IMPROVE_ROCKER,

        [Text("buff_owner_gift_icon"), Localization("League_manage_text12")]
        LEADER_PRESENT,
        [Text("buff_intensive_training_icon"), Localization("League_manage_text11")]
        CONCENTRATION_TRAINING,
        [Text("buff_night_training_icon"), Localization("League_manage_text10")]
        NIGHT_TRAINING,
    }

    /// <summary>
    /// WAIT is 0, the default state.
    /// </summary>
    public enum MatchChallengeStatus
    {
        WAIT,
        CHALLENGE,
        DENY,
        ACCEPT,
        CANCEL,
    }

    /// <summary>
    /// The eight directions number from 0 to 7 in the listed order, which groups Up variants, then
    /// Down variants, then Left and Right.
    /// </summary>
    public enum MoveDirection
    {
        Up,
        UpLeft,
        UpRight,
        Down,
        DownLeft,
        DownRight,
        Left,
        Right,
    }
}
