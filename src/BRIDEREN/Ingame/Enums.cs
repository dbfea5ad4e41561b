/*
 * Declares the in-game enums used for character customisation, camera placement, play results,
 * view selection and on-field roles. Some are built from others: face parts pair a face colour
 * with a body build, and camera positions pair a horizontal spot with a height. Play results from
 * Strike to GrandSlam carry localisation keys. Each player role carries its short name and the
 * customisation character type it uses.
 */
namespace BRIDEREN.Ingame
{
    /// <summary>
    /// Values are the build plus 2 for the catcher variant: NOMAL 0, FAT 1, CATCHER_NORMAL 2,
    /// CATCHER_FAT 3.
    /// </summary>
    public enum BodyPartsType
    {
        NOMAL,
        FAT,
        CATCHER_NORMAL,
        CATCHER_FAT,
    }

    public enum CustomizeBodyType
    {
        NORMAL,
        FAT,
    }

    public enum CustomizeCharacterType
    {
        BATTER,
        PITCHER,
        CATCHER,
        RUNNER,
        FIELDER,
        MANAGER,
    }

    /// <summary>
    /// Each value is the FaceType plus three times the CustomizeBodyType. For example, YELLOW (1)
    /// with FAT (1) gives 1 + 3 × 1 = 4, which is YELLOW_FAT.
    /// </summary>
    public enum FacePartsType
    {
        WHITE_NORMAL,
        YELLOW_NORMAL,
        BLACK_NORMAL,
        WHITE_FAT,
        YELLOW_FAT,
        BLACK_FAT,
    }

    public enum FaceType
    {
        WHITE,
        YELLOW,
        BLACK,
    }

    /// <summary>
    /// Each value is twice the column (LEFT 0, CENTER 1, RIGHT 2) plus 1 for UPPER, so RIGHT_UPPER
    /// is 2 × 2 + 1 = 5.
    /// </summary>
    public enum GroundCameraPosition
    {
        LEFT_LOWER,
        LEFT_UPPER,
        CENTER_LOWER,
        CENTER_UPPER,
        RIGHT_LOWER,
        RIGHT_UPPER,
    }

    public enum GroundCameraTarget
    {
        BALL,
        FIELDER,
    }

    public enum HandPartsType
    {
        HAND,
        BATTER_GLOVE,
        GLOVE,
        CATCHER_GLOVE,
    }

    public enum HandType
    {
        LEFT,
        RIGHT,
    }

    public enum IngameEvents
    {
        /// <summary>
        /// None through Inplay, and Fastball and Offspeed, carry no localisation key.
        /// </summary>
        None,
        Score1,
        Score2,
        Score3,
        Score4,
        Inplay,
        [Localization( "ingame_result_strike" )]
        Strike,
        [Localization( "ingame_result_ball" )]
        Ball,
        [Localization( "ingame_result_foul" )]
        Foul,
        [Localization( "ingame_result_strikeOut" )]
        StrikeOut,
        [Localization( "ingame_result_BB" )]
        BaseOnBalls,
        [Localization( "ingame_result_HBP" )]
        HitByPitch,
        [Localization( "ingame_result_safe" )]
        Safe,
        [Localization( "ingame_result_out" )]
        Out,
        [Localization( "ingame_result_IF" )]
        InfieldFly,
        [Localization( "ingame_result_HR01" )]
        SoloHomerun,
        /// <summary>
        /// TwoRunHomerun and ThreeRunHomerun share one key and differ only in the extra argument, 2
        /// or 3.
        /// </summary>
        [Localization( "ingame_result_HR02" , 2)]
        TwoRunHomerun,
        [Localization( "ingame_result_HR02" , 3)]
        ThreeRunHomerun,
        [Localization( "ingame_result_HR03" )]
        GrandSlam,
        Fastball,
        Offspeed,
    }

    public enum IngameViewType
    {
        BATTER,
        PITCHER,
        GROUND,
        HOME,
        PITCHING,
        MOUND_VISIT,
        RUNNER_1,
        RUNNER_2,
        RUNNER_3,
    }

    /// <summary> 役位置 </summary>
    public enum PlayerRole
    {
        /// <summary>
        /// Each name repeats its member's identifier. Values run from BT = 0 to FM = 13, and the
        /// type groups the roles into three RUNNER members and seven FIELDER members.
        /// </summary>
        [PlayerRoleAttribute( name = "BT", type = CustomizeCharacterType.BATTER )]
        BT,  // バッター

        [PlayerRoleAttribute( name = "R1", type = CustomizeCharacterType.RUNNER )]
        R1,  // 1塁ランナー

        [PlayerRoleAttribute( name = "R2", type = CustomizeCharacterType.RUNNER )]
        R2,  // 2塁ランナー

        [PlayerRoleAttribute( name = "R3", type = CustomizeCharacterType.RUNNER )]
        R3,  // 3塁ランナー

        [PlayerRoleAttribute( name = "P", type = CustomizeCharacterType.PITCHER )]
        P,  // ピッチャー

        [PlayerRoleAttribute( name = "C", type = CustomizeCharacterType.CATCHER )]
        C,  // キャッチャー

        [PlayerRoleAttribute( name = "B1", type = CustomizeCharacterType.FIELDER )]
        B1,  // ファースト

        [PlayerRoleAttribute( name = "B2", type = CustomizeCharacterType.FIELDER )]
        B2,  // セカンド

        [PlayerRoleAttribute( name = "B3", type = CustomizeCharacterType.FIELDER )]
        B3,  // サード

        [PlayerRoleAttribute( name = "SS", type = CustomizeCharacterType.FIELDER )]
        SS,  // ショート

        [PlayerRoleAttribute( name = "LF", type = CustomizeCharacterType.FIELDER )]
        LF,  // レフト

        [PlayerRoleAttribute( name = "CF", type = CustomizeCharacterType.FIELDER )]
        CF,  // センター

        [PlayerRoleAttribute( name = "RF", type = CustomizeCharacterType.FIELDER )]
        RF, // ライト
        
        [PlayerRoleAttribute( name = "FM", type = CustomizeCharacterType.MANAGER )]
        FM, // マネージャー
    }

    /// <summary>
    /// This enum is separate from PlayerRole, so the numbers differ: UmpireRole.B1 is 1 while
    /// PlayerRole.B1 is 6, and a cast between the two does not keep the base.
    /// </summary>
    public enum UmpireRole
    {
        HOME,   // ホーム
        B1,     // ファースト
        B2,     // セカンド
        B3,     // サード
    }
}
