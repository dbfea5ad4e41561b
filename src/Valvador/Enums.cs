/*
 * Declares shared enums under Valvador for HTTP request and result states, data-sync and post body
 * kinds, popup outcomes and states, and UI layers. It also declares game enums under BRIDEREN for
 * rewards, swing choice, team origins, tactics, tickers, training and tutorials. Team origins
 * carry league, names, sprite name and sort order, and the three tactic enums give each member a
 * short JsonEnumAlias code. Several enums pin explicit numbers, so their zero value and any gaps
 * matter when values are cast or compared.
 */
using System;
using Valvador.LitJson;

namespace Valvador
{
    public enum DataSyncMethods
    {
        PUT,
        DELETE,
        EXPIRE
    }

    /// <summary>
    /// Backed by ushort. Done is 7, and Aborted, Error and TimedOut take 8, 9 and 10.
    /// </summary>
    public enum HttpRequestStates : ushort
    {
        /// <summary>Request is not initialized yet.</summary>
        Unsent,

        /// <summary>Connection is opened.</summary>
        Opened,

        /// <summary>Data is being sent to the server.</summary>
        Sending,

        /// <summary>Data sent to the server.</summary>
        Sent,

        /// <summary>Header of the response is received.</summary>
        HeaderReceived,

        /// <summary>Response is being downloaded.</summary>
        Loading,

        /// <summary>Request failed. Retrying.</summary>
        Retrying,

        /// <summary>All downloading finished.</summary>
        Done,

        /// <summary>Aborting process.</summary>
        Aborted,

        /// <summary>Something went wrong.</summary>
        Error,

        /// <summary>The process has exceeded the given time.</summary>
        TimedOut
    }

    /// <summary>
    /// NotFinished is 0 and OK is pinned at 2, so Redirected through Exception count on from 3 to
    /// 8, and 1 names no member.
    /// </summary>
    public enum HttpResultStates : ushort
    {
        NotFinished,
        OK = 2,
        Redirected,
        ClientError,
        ServerError,
        Aborted,
        TimedOut,
        Exception
    }

    public enum PostContentTypes
    {
        UrlEncodedForm,
        Json
    }

    /// <summary>
    /// The members are distinct powers of two, so results combine; for example, OK | Cancel is 3,
    /// and None (0) has no flag set.
    /// </summary>
    [Flags]
    public enum PopupResults
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 4,
        No = 8,
        Close = 16
    }

    public enum PopupStates
    {
        NotOpen,
        Open,
        Closed
    }

    public enum UILayerTypes
    {
        Default,
        Background,
        View,
        Header,
        Footer,
        Popup
    }
}

namespace BRIDEREN
{
    public enum StarChallengeRewardType
    {
        FinalStage,
        RoundGetStar,
        StagePerfect,
    }

    /// <summary>
    /// NONE is 0, so a default Swing means no swing.
    /// </summary>
    public enum Swing
    {
        NONE,      // スイングしない.
        NORMAL,    // スイングする.
        BUNT       // バント.
    }

    /// <summary>チーム解放報酬の報酬種別</summary>
    public enum TeamLevelupRewardType
    {
        Ball,
        OpenMode,
        OpenFunction,
        OpenSupportSlot,
    }

    /// <summary>
    /// Numbering starts at 1, so a default TeamOrigin is 0 and matches no member; the last member
    /// is 12.
    /// </summary>
    public enum TeamOrigin
    {
        /// <summary>
        /// SortOrder runs from 1 to 6 on the PACIFIC members and from 7 to 12 on the CENTRAL ones,
        /// with no repeats. An ascending sort therefore lists every PACIFIC team first, unlike
        /// declaration order, where the first member has 9.
        /// </summary>
        [TeamOriginAttribute(League = League.CENTRAL, FullName = "Yomiuri Giants", ShortName = "Yomiuri", SpriteName = "giants", AbbName = "G", SortOrder = 9)]
        YOMIURI_GIANTS = 1,
        [TeamOriginAttribute(League = League.CENTRAL, FullName = "CHUNICHI DRAGONS", ShortName = "Chunichi", SpriteName = "dragons", AbbName = "D", SortOrder = 11)]
        CHUNICHI_DRAGONS,
        [TeamOriginAttribute(League = League.CENTRAL, FullName = "Hanshin Tigers", ShortName = "Hanshin", SpriteName = "tigers", AbbName = "T", SortOrder = 12)]
        HANSHIN_TIGERS,
        [TeamOriginAttribute(League = League.CENTRAL, FullName = "Tokyo Yakult Swallows", ShortName = "Yakult", SpriteName = "swallows", AbbName = "S", SortOrder = 8)]
        TOKYO_YAKULT_SWALLOWS,
        [TeamOriginAttribute(League = League.CENTRAL, FullName = "HIROSHIMA TOYO CARP", ShortName = "Hiroshima", SpriteName = "carp", AbbName = "C", SortOrder = 7)]
        HIROSHIMA_TOYO_CARP,
        [TeamOriginAttribute(League = League.CENTRAL, FullName = "YOKOHAMA DeNA BAYSTARS", ShortName = "DeNA", SpriteName = "baystars", AbbName = "DB", SortOrder = 10)]
        YOKOHAMA_DENA_BAYSTARS,
        [TeamOriginAttribute(League = League.PACIFIC, FullName = "Saitama Seibu Lions", ShortName = "Seibu", SpriteName = "lions", AbbName = "L", SortOrder = 1)]
        SAITAMA_SEIBU_LIONS,
        [TeamOriginAttribute(League = League.PACIFIC, FullName = "Fukuoka SoftBank HAWKS", ShortName = "SoftBank", SpriteName = "hawks", AbbName = "H", SortOrder = 2)]
        FUKUOKA_SOFTBANK_HAWKS,
        [TeamOriginAttribute(League = League.PACIFIC, FullName = "Chiba Lotte Marines", ShortName = "Lotte", SpriteName = "marines", AbbName = "M", SortOrder = 5)]
        CHIBA_LOTTE_MARINES,
        [TeamOriginAttribute(League = League.PACIFIC, FullName = "Hokkaido Nippon-Ham Fighters", ShortName = "Nippon-Ham", SpriteName = "fighters", AbbName = "F", SortOrder = 3)]
        HOKKAIDO_NIPPONHAM_FIGHTERS,
        [TeamOriginAttribute(League = League.PACIFIC, FullName = "ORIX Buffaloes", ShortName = "ORIX", SpriteName = "buffaloes", AbbName = "Bs", SortOrder = 4)]
        ORIX_BUFFALOES,
        [TeamOriginAttribute(League = League.PACIFIC, FullName = "TOHOKU RAKUTEN GOLDEN EAGLES", ShortName = "Rakuten", SpriteName = "eagles", AbbName = "E", SortOrder = 6)]
        TOHOKU_RAKUTEN_GOLDEN_EAGLES,
    }

    /// <summary>マスター上のroute(戦術選択ノードの種類)の値</summary>
    public enum TacticCategory
    {
        /// <summary>
        /// The letter "P" here is also TacticDecision.PERFECT's code, so a code only has meaning
        /// together with its enum type.
        /// </summary>
        [JsonEnumAlias("C")] CONTACT, //コンタクト
        [JsonEnumAlias("P")] POWER,   //パワー
        [JsonEnumAlias("E")] EYE,     //アイ
        [JsonEnumAlias("T")] TACTIC,  //戦略
        [JsonEnumAlias("D")] DEFENSE  //守備
    }
    /// <summary> マスター上の成績値、API上のapiTacticPointType の値 </summary>
    public enum TacticDecision
    {
        /// <summary>
        /// NONE is both the zero value and the "X" code; the others run from BAD (1) to CRAZY (5).
        /// </summary>
        [JsonEnumAlias("X")] NONE,  //指定無し
        [JsonEnumAlias("B")] BAD,   //ダメ
        [JsonEnumAlias("N")] NOT_BAD,   //ナイス
        [JsonEnumAlias("G")] GOOD,  //グッド
        [JsonEnumAlias("P")] PERFECT,  //パーフェクト
        [JsonEnumAlias("C")] CRAZY  //クレイジー
    }
    /// <summary>API上のapiTacticPointStatusの値</summary>
    public enum TacticStatus
    {
        /// <summary>
        /// NORMAL is 0. The down variants alternate win and loss by value: WIN_DOWN1 is 7,
        /// LOSS_DOWN1 8, WIN_DOWN2 9 and LOSS_DOWN2 10.
        /// </summary>
        [JsonEnumAlias("NO")] NORMAL, //正常
        [JsonEnumAlias("CA")] CANCEL, //キャンセル
        [JsonEnumAlias("NU")] NULLITY,//無効
        [JsonEnumAlias("WI")] WIN,    //勝ち
        [JsonEnumAlias("LO")] LOSS,   //負け
        [JsonEnumAlias("DR")] DRAW,   //引き分け
        [JsonEnumAlias("WU")] WIN_POWER_UP,  //勝ちパワーアップ
        [JsonEnumAlias("W1")] WIN_DOWN1,     //勝ち一段階下
        [JsonEnumAlias("L1")] LOSS_DOWN1,    //負け一段階下
        [JsonEnumAlias("W2")] WIN_DOWN2,     //勝ち二段階下
        [JsonEnumAlias("L2")] LOSS_DOWN2,    //負け二段階下
    }

    /// <summary>ティッカー通知タイプ</summary>
    public enum TickerType
    {
        NOTICE,         // お知らせ
        GET_UR,         // UR獲得
        GET_SSR,        // SSR獲得
        COMPETITION_EVENT_END, // イベント期間終了のお知らせ
        PVP_INVITED_USER,   // 友達招待お知らせ
        
    }

    /// <summary>
    /// Starts at 1, so 0 names no cost type.
    /// </summary>
    public enum TrainingCostType
    {
        DIAMOND = 1,
        TICKET = 2
    }

    public enum TrainingViewState
    {
        Select,
        Detail,
        Material
    }

    public enum TutorialExtraType
    {
        Levelup
    }

    public enum TutorialMentType
    {
        Type_A,
        Type_B,
        Type_C
    }

    /// <summary>
    /// The steps count from 1 to 6, and FINISH jumps to 999, so comparing by value puts FINISH
    /// after every other step.
    /// </summary>
    public enum TutorialStep
    {
        LOBBY_BASIC = 1,
        GACHA,
        LINE_UP,
        LINE_UP_TEAM_RULE,
        STAR_CHALLENGE,
        STAR_CHALLENGE_FINISHED,
        FINISH = 999
    }

    public enum TutorialTrigger
    {
        PLAYER_LIMIT_PASS,
        COMBINE_SUB_SKILL_BOOK,
        BUILD_TEAM_FACILITY,
        MINI_GAME_HOMERUN_DERBY_INGAME_GUIDE,
        MINI_GAME_STRIKE_DERBY_INGAME_GUIDE
    }

    public enum TutorialType
    {
        LOSE_THREE_STAR_CHALLENGE,
        LOSE_JAPANESE_FIRST,
        LOSE_THREE_NATIONAL
    }
}
