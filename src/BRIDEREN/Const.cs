/*
 * Holds program-wide constants, namely display thresholds, an animation time key and
 * number-drawing offsets, next to small status enums for versions, rankings, pitcher fatigue,
 * fielding shifts, accounts, league management, push notifications and league events. Several of
 * these enums give an undefined state the value -1 or start their values at 2001 or 100001.
 * Default-initialized fields therefore land on the zero member, or on no named member at all.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
    /// <summary>
    /// The class holds only const and static readonly members. The const ints are copied into
    /// referencing code when it is compiled.
    /// </summary>
    public class Const
    {
        /// <summary>
        /// 1万の位表示
        /// </summary>
        public const int DISPLAY_THRESHOLD_1DIGITS_ABOVE = 1000000;

        /// <summary>
        /// 1千万の位表示
        /// </summary>
        public const int DISPLAY_THRESHOLD_3DIGITS_ABOVE = 1000000;

        #region ammusement
        public const string SD2_ANIMATION_TIMEKEY_MISSIONBOARD = "MissionBoard";
        /// <summary>
        /// static readonly fixes each reference after type initialization. Each NumberDrawPoint
        /// instance is created once, with the constructor argument shown.
        /// </summary>
        public static readonly NumberDrawPoint ANMUS_MISSION_SCORE_NUMBER_DRAW_POINT = new NumberDrawPoint(-15);
        public static readonly NumberDrawPoint ANMUS_OUTS_NUMBER_DRAW_POINT = new NumberDrawPoint(-20);
        public static readonly NumberDrawPoint ANMUS_INING_NUMBER_DRAW_POINT = new NumberDrawPoint(-20);
        #endregion
    }

    /// <summary>
    /// UNDEFINED is -1 and placed last, yet VALID (0) remains the default value.
    /// </summary>
    public enum GameVersionStatus
    {
        VALID,
        INVALID,
        DATA_UPDATE,

        UNDEFINED = -1,
    }

    /// <summary>
    /// NORMAL is 0 and is therefore the default, while UNDEFINED has the explicit -1.
    /// </summary>
    public enum PowerRankingStatus
    {
        UNDEFINED = -1,

        NORMAL = 0,
        UP,
        DOWN
    }

    /// <summary>
    /// 投手疲労状態
    /// </summary>
    public enum PitcherFatigueStatus
    {
        NORMAL,
        UNEASY,
        DOWN,
        VERY_DOWN
    }

    /// <summary>
    /// 守備シフト
    /// </summary>
    public enum ShiftType
    {
        NORMAL,
        SIFT_1,
        SIFT_2,
        SIFT_3,
        SIFT_4,
        SIFT_5,
        SidewaysStrikeLeft,
        SidewaysStrikeRight
    }

    /// <summary>
    /// アカウントステータス
    /// </summary>
    public enum AccountStatus
    {
        [Text("account_status_permission")]
        PERMISSION,
        [Text("account_status_warning")]
        WARNING,
        [Text("account_status_retirement")]
        RETIREMENT,
        [Text("account_status_permission")]
        OBSERVATION
    }

    /// <summary>
    /// リーグ運営状態
    /// </summary>
    public enum LeagueManageStatus
    {
        /// <summary>
        /// The values start at 2001, so 0, the default, is not a named status.
        /// </summary>
        [Text("common_text_isU_true"), Localization("")]
        IN_PROGRESS = 2001,
        [Text("common_text_isU_wait"), Localization("")]
        WAITING = 2002,
        [Text("common_text_isU_invite"), Localization("")]
        INVITING = 2003,
    }

    /// <summary>
    /// リモートプッシュタイプ
    /// </summary>
    public enum PushType : int
    {
        /// <summary>
        /// 短冊購入
        /// </summary>
        PAYMENT_TANZAKU = 100001,
        /// <summary>
        /// 投手強化
        /// </summary>
        IMPROVE_PITCHER = 100002,
        /// <summary>
        /// 野手強化
        /// </summary>
        IMPROVE_BATTER = 100003,
        /// <summary>
        /// ガチャ
        /// </summary>
        GACHA = 100004,
        /// <summary>
        /// 1周年抽選会
        /// </summary>
        LOTTERY = 100005,
        /// <summary>
        /// 全国対決
        /// </summary>
        NATIONAL_BATTLE = 100006,
    }

    /// <summary>
    /// リーグイベントタイプ
    /// </summary>
    public enum LeagueEventType
    {
        /// <summary>
        /// NORMAL is 0, the default event type.
        /// </summary>
        NORMAL,
        LEAGUE_COMING_SOON
    }
}
