namespace BRIDEREN {
    /// <summary>
    /// 選手能力タイプ
    /// </summary>
    public enum PlayerAbilityType
    {
        /// <summary>
        /// <code>BatterAttribute</code>
        /// <code>TextAttribute("Contact")</code>
        /// </summary>
        [Batter, Text("Contact"), Localization("common_ability_batter_contact")] CONTACT,

        /// <summary>
        /// <code>BatterAttribute</code>
        /// <code>TextAttribute("Power")</code>
        /// </summary>
        [Batter, Text("Power"), Localization("common_ability_batter_power")] POWER,

        /// <summary>
        /// <code>BatterAttribute</code>
        /// <code>TextAttribute("Eye")</code>
        /// </summary>
        [Batter, Text("Eye"), Localization("common_ability_batter_eye")] EYE,

        /// <summary>
        /// <code>BatterAttribute</code>
        /// <code>TextAttribute("Running")</code>
        /// </summary>
        [Batter, Text("Running"), Localization("common_ability_batter_running")] RUNNING,

        /// <summary>
        /// <code>BatterAttribute</code>
        /// <code>TextAttribute("BatterFielding")</code>
        /// </summary>
        [Batter, Text("BatterFielding"), Localization("common_ability_batter_fielding")] B_FIELDING,

        /// <summary>
        /// <code>PitcherAttribute</code>
        /// <code>TextAttribute("Offspeed")</code>
        /// </summary>
        [Pitcher, Text("Offspeed"), Localization("common_ability_pitcher_offSpeed")] OFFSPEED,

        /// <summary>
        /// <code>PitcherAttribute</code>
        /// <code>TextAttribute("Movement")</code>
        /// </summary>
        [Pitcher, Text("Movement"), Localization("common_ability_pitcher_movement")] MOVEMENT,

        /// <summary>
        /// <code>PitcherAttribute</code>
        /// <code>TextAttribute("Control")</code>
        /// </summary>
        [Pitcher, Text("Control"), Localization("common_ability_pitcher_control")] CONTROL,

        /// <summary>
        /// <code>PitcherAttribute</code>
        /// <code>TextAttribute("Stamina")</code>
        /// </summary>
        [Pitcher, Text("Stamina"), Localization("common_ability_pitcher_stamina")] STAMINA,

        /// <summary>
        /// <code>PitcherAttribute</code>
        /// <code>TextAttribute("PitcherFielding")</code>
        /// </summary>
        [Pitcher, Text("PitcherFielding"), Localization("common_ability_pitcher_fielding")] P_FIELDING
    }

    /// <summary>
    ///   <para>8列目 S特性(actual)</para>
    /// </summary>
    public enum PlayerCharacteristic {
        /// <summary>
        /// Batter characteristics occupy the 1001 block and pitcher characteristics the 2001 block,
        /// so the leading digit separates the two groups. A new batter entry takes the next free
        /// 10xx number and a new pitcher entry the next 20xx number; the numbers are not positions
        /// in the list.
        /// </summary>
        PINCH_HITTER = 1001,        // 代打○
        HOMERUN_RAGE_HITTER = 1002,        // ホームラン欲
        HIT_RAGE_HITTER = 1003,        // ヒット欲
        TWO_OUT_HITTER = 1004,        // 2死○
        AFTER_THIRD_PA_HITTER = 1005,        // 3打席以降○
        REVERSAL_HITTER = 1006,        // 逆境
        RISP_HITTER = 1007,        // 走者得点圏
        CHANCE_MAKE_HITTER = 1008,        // ここ一番
        FESTIVAL_HITTER = 1009,        // お祭り男
        FULL_BASE_HITTER = 1010,        // 満塁○
        FIRST_PA_HITTER = 1011,        // 1打席目○
        INNING_LEADOFF_HITTER = 1012,        // イニング先頭
        LHP_ENEMY_HITTER = 1013,        // 左投手巧者
        RHP_ENEMY_HITTER = 1014,        // 右投手巧者
        HOME_HITTER = 1015,        // 本拠地巧者
        AWAY_HITTER = 1016,        // 敵地巧者
        YAKULT_ENEMY_HITTER = 1017,        // 天敵(ヤクルト)
        GIANTS_ENEMY_HITTER = 1018,        // 天敵(巨人)
        DENA_ENEMY_HITTER = 1019,        // 天敵(DeNA)
        CHUNICHI_ENEMY_HITTER = 1020,        // 天敵(中日)
        HIROSHIMA_ENEMY_HITTER = 1021,        // 天敵(広島)
        HANSHIN_ENEMY_HITTER = 1022,        // 天敵(阪神)
        RAKUTEN_ENEMY_HITTER = 1023,        // 天敵(楽天)
        SEIBU_ENEMY_HITTER = 1024,        // 天敵(西武)
        ORIX_ENEMY_HITTER = 1025,        // 天敵(オリックス)
        LOTTE_ENEMY_HITTER = 1026,        // 天敵(ロッテ)
        NIPPONHAM_ENEMY_HITTER = 1027,        // 天敵(日本ハム)
        SOFTBANK_ENEMY_HITTER = 1028,        // 天敵(ソフトバンク)
        BUNT_HITTER = 1029,        // 送バン◎
        GROUND_BALL_HITTER = 1030,        // ゴロヒッター◎
        FLY_BALL_HITTER = 1031,        // フライヒッター◎
        HOMERUN_HITTER = 1032,        // ホームランヒッター◎
        PATIENT_HITTER = 1033,        // 選球眼◎

        /// <summary>
        /// 火消し
        /// </summary>
        FIRE_FIGHTER_PITCHER = 2001,

        /// <summary>
        /// 出塁後○
        /// </summary>
        AFTER_ON_BASE_PITCHER = 2002,

        /// <summary>
        /// 逆境○
        /// </summary>
        REVERSAL_PITCHER = 2003,

        /// <summary>
        /// 6回以上先発
        /// </summary>
        AFTER_6_STARTING_PITCHER = 2004,

        /// <summary>
        /// 走者得点圏
        /// </summary>
        RISP_PITCHER = 2005,

        /// <summary>
        /// 左の対戦巧者
        /// </summary>
        LHB_ENEMY_PITCHER = 2006,

        /// <summary>
        /// 右の対戦巧者
        /// </summary>
        RHB_ENEMY_PITCHER = 2007,

        /// <summary>
        /// 本拠地巧者
        /// </summary>
        HOME_PITCHER = 2008,

        /// <summary>
        /// 敵地巧者
        /// </summary>
        AWAY_PITCHER = 2009,

        /// <summary>
        /// お祭り男
        /// </summary>
        FESTIVAL_PITCHER = 2010,

        /// <summary>
        /// 満塁○
        /// </summary>
        FULL_BASE_PITCHER = 2011,

        /// <summary>
        /// クリンナップの対戦巧者
        /// </summary>
        CLEANUP_ENEMY_PITCHER = 2012,

        /// <summary>
        /// 無死○
        /// </summary>
        NO_OUT_PITCHER = 2013,

        /// <summary>
        /// 2死○
        /// </summary>
        TWO_OUT_PITCHER = 2014,

        /// <summary>
        /// 天敵(ヤクルト)
        /// </summary>
        YAKULT_ENEMY_PITCHER = 2015,

        /// <summary>
        /// 天敵(巨人)
        /// </summary>
        GIANTS_ENEMY_PITCHER = 2016,

        /// <summary>
        /// 天敵(DeNA)
        /// </summary>
        DENA_ENEMY_PITCHER = 2017,

        /// <summary>
        /// 天敵(中日)
        /// </summary>
        CHUNICHI_ENEMY_PITCHER = 2018,

        /// <summary>
        /// 天敵(広島)
        /// </summary>
        HIROSHIMA_ENEMY_PITCHER = 2019,

        /// <summary>
        /// 天敵(阪神)
        /// </summary>
        HANSHIN_ENEMY_PITCHER = 2020,

        /// <summary>
        /// 天敵(楽天)
        /// </summary>
        RAKUTEN_ENEMY_PITCHER = 2021,

        /// <summary>
        /// 天敵(西武)
        /// </summary>
        SEIBU_ENEMY_PITCHER = 2022,

        /// <summary>
        /// 天敵(オリックス)
        /// </summary>
        ORIX_ENEMY_PITCHER = 2023,

        /// <summary>
        /// 天敵(ロッテ)
        /// </summary>
        LOTTE_ENEMY_PITCHER = 2024,

        /// <summary>
        /// 天敵(日本ハム)
        /// </summary>
        NIPPONHAM_ENEMY_PITCHER = 2025,

        /// <summary>
        /// 天敵(ソフトバンク)
        /// </summary>
        SOFTBANK_ENEMY_PITCHER = 2026,

        /// <summary>
        /// 奪三振○
        /// </summary>
        K_PITCHER = 2027,

        /// <summary>
        /// 重球◎
        /// </summary>
        HEAVY_BALL_PITCHER = 2028,

        /// <summary>
        /// ゴロピッチャー◎
        /// </summary>
        GROUND_BALL_PITCHER = 2029,

        /// <summary>
        /// フライピッチャー◎
        /// </summary>
        FLY_BALL_PITCHER = 2030,
    }

    /// <summary>
    /// 選手フィルタタイプ
    /// </summary>
    public enum PlayerFilterType
    {
        /// <summary>
        /// 無指定＋全て
        /// <code>BatterAttribute</code>
        /// <code>PitcherAttribute</code>
        /// </summary>
        [Batter, Pitcher] All = 0,

        /// <summary>
        /// 野手のみ
        /// </summary>
        [Batter] Batter,

        /// <summary>
        /// 投手のみ
        /// </summary>
        [Pitcher] Pitcher,

        /// <summary>
        /// 先発のみ
        /// </summary>
        [Pitcher] StartingPitcher,

        /// <summary>
        /// 救援のみ
        /// </summary>
        [Pitcher] ReliefPitcher
    }

    /// <summary>
    /// 選手グレード
    /// 6列目グレード
    /// </summary>
    public enum PlayerGrade
    {
        /// <summary>
        /// ノーマル
        /// <code>CodeAttribute("N")</code>
        /// <code>TextAttribute("Normal")</code>
        /// <code>PlayerGradeInfoAttribute(MaxLevel = 30, MaxSkillSlot = 0, MaxLimitBreak = 3)</code>
        /// </summary>
        [Code("N"), Text("Normal"), PlayerGradeInfo(MaxLevel = 30, MaxSkillSlot = 0, MaxLimitBreak = 3)]
        NORMAL = 1,

        /// <summary>
        /// レア
        /// <code>CodeAttribute("R")</code>
        /// <code>TextAttribute("Rare")</code>
        /// <code>PlayerGradeInfoAttribute(MaxLevel = 40, MaxSkillSlot = 1, MaxLimitBreak = 3)</code>
        /// </summary>
        [Code("R"), Text("Rare"), PlayerGradeInfo(MaxLevel = 40, MaxSkillSlot = 1, MaxLimitBreak = 3)]
        RARE = 2,

        /// <summary>
        /// スーパーレア
        /// <code>CodeAttribute("SR")</code>
        /// <code>TextAttribute("SuperRare")</code>
        /// <code>PlayerGradeInfoAttribute(MaxLevel = 50, MaxSkillSlot = 2, MaxLimitBreak = 4)</code>
        /// </summary>
        [Code("SR"), Text("SuperRare"), PlayerGradeInfo(MaxLevel = 50, MaxSkillSlot = 2, MaxLimitBreak = 4)]
        S_RARE = 3,

        /// <summary>
        /// 超スーパーレア
        /// <code>CodeAttribute("SSR")</code>
        /// <code>TextAttribute("DoubleSuperRare")</code>
        /// <code>PlayerGradeInfoAttribute(MaxLevel = 60, MaxSkillSlot = 3, MaxLimitBreak = 5)</code>
        /// </summary>
        [Code("SSR"), Text("DoubleSuperRare"), PlayerGradeInfo(MaxLevel = 60, MaxSkillSlot = 3, MaxLimitBreak = 5)]
        SS_RARE = 4,

        /// <summary>
        /// アルティメットレア
        /// <code>CodeAttribute("UR")</code>
        /// <code>TextAttribute("UtimateRare")</code>
        /// <code>PlayerGradeInfoAttribute(MaxLevel = 70, MaxSkillSlot = 3, MaxLimitBreak = 5)</code>
        /// </summary>
        [Code("UR"), Text("UtimateRare"), PlayerGradeInfo(MaxLevel = 70, MaxSkillSlot = 3, MaxLimitBreak = 5)]
        U_RARE = 5
    }

    /// <summary>
    /// 2列目 傾向コード
    /// </summary>
    public enum PlayerGrowthType
    {
        /// <summary>
        /// <code>BatterAttribute</code>
        /// <code>LocalizationAttribute("common_abilityType_batter_hit")</code>
        /// <code>PlayerAbilityTypeAttribute(PlayerAbilityType.CONTACT)</code>
        /// </summary>
        [Batter, Localization("common_abilityType_batter_hit"),
        PlayerAbilityType(PlayerAbilityType.CONTACT)
        ]
        CONTACT = 1,

        /// <summary>
        ///        野手：選球眼
        /// <code>BatterAttribute</code>
        /// <code>LocalizationAttribute("common_abilityType_batter_battingEye")</code>
        /// <code>PlayerAbilityTypeAttribute(PlayerAbilityType.EYE)</code>
        /// </summary>
        [Batter, Localization("common_abilityType_batter_battingEye"),
        PlayerAbilityType(PlayerAbilityType.EYE)
        ]
        EYE = 3,

        /// <summary>
        /// <code>BatterAttribute</code>
        /// <code>LocalizationAttribute("common_abilityType_batter_power")</code>
        /// <code>PlayerAbilityTypeAttribute(PlayerAbilityType.POWER)</code>
        /// </summary>
        [Batter, Localization("common_abilityType_batter_power"),
        PlayerAbilityType(PlayerAbilityType.POWER)
        ]
        POWER = 2,

        /// <summary>
        /// <code>BatterAttribute</code>
        /// <code>LocalizationAttribute("common_abilityType_batter_running")</code>
        /// <code>PlayerAbilityTypeAttribute(PlayerAbilityType.RUNNING)</code>
        /// </summary>
        [Batter, Localization("common_abilityType_batter_running"),
        PlayerAbilityType(PlayerAbilityType.RUNNING)
        ]
        RUNNING = 4,

        /// <summary>
        ///        野手：守備
        /// <code>BatterAttribute</code>
        /// <code>LocalizationAttribute("common_abilityType_batter_fielding")</code>
        /// <code>PlayerAbilityTypeAttribute(PlayerAbilityType.B_FIELDING)</code>
        /// </summary>
        [Batter, Localization("common_abilityType_batter_fielding"),
        PlayerAbilityType(PlayerAbilityType.B_FIELDING)
        ]
        B_FIELDING = 6,

        /// <summary>
        /// <code>PitcherAttribute</code>
        /// <code>LocalizationAttribute("common_abilityType_pitcher_movement")</code>
        /// <code>PlayerAbilityTypeAttribute(PlayerAbilityType.MOVEMENT)</code>
        /// </summary>
        [Pitcher, Localization("common_abilityType_pitcher_movement"),
        PlayerAbilityType(PlayerAbilityType.MOVEMENT)
        ]
        MOVEMENT = 102,

        /// <summary>
        /// <code>PitcherAttribute</code>
        /// <code>LocalizationAttribute("common_abilityType_pitcher_offspeed")</code>
        /// <code>PlayerAbilityTypeAttribute(PlayerAbilityType.OFFSPEED)</code>
        /// </summary>
        [Pitcher, Localization("common_abilityType_pitcher_offspeed"),
        PlayerAbilityType(PlayerAbilityType.OFFSPEED)
        ]
        OFFSPEED = 103,

        /// <summary>
        ///        投手：制球力
        /// <code>PitcherAttribute</code>
        /// <code>LocalizationAttribute("common_abilityType_pitcher_command")</code>
        /// <code>PlayerAbilityTypeAttribute(PlayerAbilityType.CONTROL)</code>
        /// </summary>
        [Pitcher, Localization("common_abilityType_pitcher_command"),
        PlayerAbilityType(PlayerAbilityType.CONTROL)
        ]
        CONTROL = 101,

        /// <summary>
        /// <code>PitcherAttribute</code>
        /// <code>LocalizationAttribute("common_abilityType_pitcher_stamina")</code>
        /// <code>PlayerAbilityTypeAttribute(PlayerAbilityType.STAMINA)</code>
        /// </summary>
        [Pitcher, Localization("common_abilityType_pitcher_stamina"),
        PlayerAbilityType(PlayerAbilityType.STAMINA)
        ]
        STAMINA = 400,

        /// <summary>
        ///        投手：守備
        /// <code>PitcherAttribute</code>
        /// <code>LocalizationAttribute("common_abilityType_pitcher_mental")</code>
        /// <code>PlayerAbilityTypeAttribute(PlayerAbilityType.P_FIELDING)</code>
        /// </summary>
        [Pitcher, Localization("common_abilityType_pitcher_mental"),
        PlayerAbilityType(PlayerAbilityType.P_FIELDING)
        ]
        P_FIELDING = 104
    }

    /// <summary>
    /// 選手情報 トグル状態
    /// </summary>
    public enum PlayerInfoToggleState
    {
        /// <summary>
        /// The members take the values 0, 1 and 2 in declaration order, so Ability is the default
        /// state.
        /// </summary>
        Ability,
        Skill,
        Characteristic
    }

    /// <summary>
    /// No member has an explicit value, so the members are 0, 1 and 2 in declaration order. Any
    /// stored or compared number changes meaning if the members are reordered.
    /// </summary>
    public enum PlayerLimitPassMaterialType {
        EQUAL_GRADE_PLAYER,
        MAX_LEVEL_LOWER_GRADE_PLAYER,
        EQUAL_GRADE_LIMIT_PASS_TICKET,
    }

    /// <summary>
    /// The numeric values 1 to 3 are set explicitly and do not follow the order of the localization
    /// keys: value 2 uses text06 and value 3 uses text05. Keep each value paired with its current
    /// key when reordering or adding members.
    /// </summary>
    public enum PlayerMaxLevelDataType {
        // 1 => "限界突破素材"
        [Localization("playerMaxLevel_Pop_text04")]
        PLAYER_LIMIT_PASS = 1,

        // 2 => "スキル育成"
        [Localization("playerMaxLevel_Pop_text06")]
        PLAYER_SKILL_LEVEL = 2,

        // 3 => "育成素材"
        [Localization("playerMaxLevel_Pop_text05")]
        PLAYER_TRAINING = 3,
    }

    /// <summary>
    /// スキルブロックのグレード
    /// </summary>
    public enum PlayerSkillBlockGrade
    {
        /// <summary>
        /// The values run from 1 and increase with the grade, so numeric comparison follows grade
        /// order. Zero is not a member, so an uninitialised field of this type matches no grade.
        /// </summary>
        BRONZE = 1,
        SILVER = 2,
        GOLD = 3,
        PLATINUM = 4,
    }

    /// <summary>
    /// Only T1 is given a value, so the rest number on from it in declaration order: T1 to T4 are 1
    /// to 4, N1 to N4 are 5 to 8, J1 to J4 are 9 to 12, L1 to L4 are 13 to 16, I1 and I2 are 17 and
    /// 18, and O1 is 19. Inserting a member anywhere but the end shifts every value after it.
    /// </summary>
    public enum PlayerSkillBlockType {
        /// <summary>
        /// The letter groups have four, four, four, four, two and one members. Code that walks a
        /// group by adding an offset to its first member must respect these sizes.
        /// </summary>
        T1 = 1, T2, T3, T4,
        N1, N2, N3, N4,
        J1, J2, J3, J4,
        L1, L2, L3, L4,
        I1, I2,
        O1,
    }

    /// <summary>
    /// 滅多無矢に追加しないようご注意
    /// </summary>
    public enum PlayerSkillGroup
    {
        /// <summary>
        /// ability
        /// </summary>
        [Localization("common_button_ability")]
        Ability,

        /// <summary>
        /// mainSkill
        /// </summary>
        [Localization("common_button_mainSkill")]
        MainSkill,

        /// <summary>
        /// subSkill
        /// </summary>
        [Localization("common_button_subSkill")]
        SubSkill,
    }

    /// <summary>
    /// 選手ソートフィールド
    /// </summary>
    public enum PlayerSortField
    {
        /// <summary>
        /// None is the first member, so it is the default value of an unset field of this type and
        /// of a zero that has been cast to it.
        /// </summary>
        None,
        Grade,
        Level,
        PP,
        CreateTime
    }

    /// <summary>
    /// 選手ソートオーダー
    /// </summary>
    public enum PlayerSortOrder
    {
        /// <summary>
        /// None is the first member, so it is the default value of this type. It is kept apart from
        /// both directions, which lets a sort field be chosen with no order set.
        /// </summary>
        None,
        Ascending,
        Descending
    }
}
