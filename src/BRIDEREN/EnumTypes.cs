using Valvador.LitJson;

namespace BRIDEREN {

/// <summary>
/// 시나리오에서 쓰는 평균 등급
/// </summary>
public enum AbilityGrade
{
    /// <summary>
    /// The values climb one step per grade from F = 0 to SSS = 17, so comparing two grades as
    /// integers orders them; inserting a grade in the middle shifts every higher value. The Text
    /// attribute holds the display string, which differs from the member name for the plus grades
    /// (DP shows "D+").
    /// </summary>
    [Text("F")] F = 0,
    [Text("E")] E = 1,
    [Text("D")] D = 2,
    [Text("D+")] DP = 3,
    [Text("C")] C = 4,
    [Text("C+")] CP = 5,
    [Text("B")] B = 6,
    [Text("B+")] BP = 7,
    [Text("A")] A = 8,
    [Text("A+")] AP = 9,
    [Text("A++")] APP = 10,
    [Text("S")] S = 11,
    [Text("S+")] SP = 12,
    [Text("S++")] SPP = 13,
    [Text("SS")] SS = 14,
    [Text("SS+")] SSP = 15,
    [Text("SS++")] SSPP = 16,
    [Text("SSS")] SSS = 17,
}

/// <summary>
/// These values are fixed codes rather than a 0-based sequence.
/// </summary>
public enum AchievementSns
{
    /// <summary>LINE</summary>
    LINE = 50051,

    /// <summary>TWITTER</summary>
    TWITTER = 50052,

}

/// <summary>
/// 타점 베이스 타입
/// </summary>
public enum AdvanceBase
{
    /// <summary>무진루</summary>
    N = 0,

    /// <summary>홈런</summary>
    H = 1,

    /// <summary>1루</summary>
    B = 2,

    /// <summary>2루</summary>
    E = 3,

    /// <summary>3루</summary>
    TE = 4,

    /// <summary>2루도루</summary>
    SB = 5,

    /// <summary>3루도루</summary>
    CS = 6,

    /// <summary>타자추가 무</summary>
    AB = 7,

    /// <summary>타자추가 만루</summary>
    ABO = 8,

    /// <summary>타자의 추가진루타 N루</summary>
    RT = 9,

    /// <summary>타자의 추가진루타 N루 아웃</summary>
    RTO = 10,

    /// <summary>타자의 추가진루타 X루</summary>
    XB = 11,

    /// <summary>타자의 추가진루타 X루 아웃</summary>
    XBO = 12,

    /// <summary>주자의 추가진루타 R루</summary>
    RB = 13,

    /// <summary>주자의 추가진루타 R루아웃</summary>
    RBO = 14,

    /// <summary>1루추가진루타 U3</summary>
    TU = 15,

    /// <summary>1루추가진루타 U3아웃</summary>
    TUO = 16,

    /// <summary>병살</summary>
    ET = 17,

    /// <summary>추가 아웃</summary>
    AO = 18,

    /// <summary>투수 견제</summary>
    PK = 19,
}
/// <summary>
/// Values 0 to 2 run from youngest to oldest.
/// </summary>
public enum AgeConfirmType
{
    /// <summary>UNDER_19 (monster) </summary>
    UNDER_19 = 0,

    /// <summary>AGE_19 (monster) </summary>
    AGE_19 = 1,

    /// <summary>OVER_19 (monster) </summary>
    OVER_19 = 2,

}

public enum AuthProvider
{
    /// <summary>게스트로 진입</summary>
    GUEST = 9999,

    /// <summary>페이스북 인증</summary>
    FACEBOOK = 101,

    /// <summary>트위터 인증</summary>
    TWITTER = 102,

    /// <summary>구글 인증</summary>
    GOOGLE = 103,

    /// <summary>애플 인증</summary>
    APPLE = 104,
    
    /// <summary>페이코 인증</summary>
    PAYCO = 105,

    /// <summary>이메일 인증</summary>
    EMAIL = 4,
    
    /// <summary>
    /// Sits below zero, away from the provider codes above; GUEST is out of order at 9999 and EMAIL
    /// is 4, so these values are fixed codes rather than a sequence, and renumbering one changes
    /// what is exchanged with the server.
    /// </summary>
    VALVADOR_INTERNAL = -1,
}
public enum AuthStatus
{
    /// <summary>연동 가능/ 연동 해제 가능</summary>
    LINKABLE = 0,

    /// <summary>연동 불가/ 연동 해제 불가</summary>
    UNLINKABLE = 1,

}

/// <summary>
/// Values are explicit, 0 and 1.
/// </summary>
public enum AutoLineupType
{
    /// <summary>
    /// Values are explicit.
    /// </summary>
    PLAYER_POWER = 0,
    PREFERED_TEAM = 1,
}

/// <summary>
/// Values are explicit, 0 to 3.
/// </summary>
public enum AutoTeamOperationType
{
    Kickball = 0,
    Teamwork = 1,
    Trust = 2,
    Bench = 3,
}

public enum BallCount
{
    /// <summary>
    /// Each name spells the count it carries, Bn balls and Sn strikes. Values run 0 to 11 in
    /// ball-major order, so the value equals Ball * 3 + Strike; for example B2S1 is 2 * 3 + 1 = 7.
    /// Three balls is the last row and no member has three strikes, so any code that builds a value
    /// from counts must keep both within these ranges.
    /// </summary>
    [BallCount(Ball = 0, Strike = 0)] B0S0=0,
    [BallCount(Ball = 0, Strike = 1)] B0S1,
    [BallCount(Ball = 0, Strike = 2)] B0S2,
    [BallCount(Ball = 1, Strike = 0)] B1S0,
    [BallCount(Ball = 1, Strike = 1)] B1S1,
    [BallCount(Ball = 1, Strike = 2)] B1S2,
    [BallCount(Ball = 2, Strike = 0)] B2S0,
    [BallCount(Ball = 2, Strike = 1)] B2S1,
    [BallCount(Ball = 2, Strike = 2)] B2S2,
    [BallCount(Ball = 3, Strike = 0)] B3S0,
    [BallCount(Ball = 3, Strike = 1)] B3S1,
    [BallCount(Ball = 3, Strike = 2)] B3S2,
}
public enum Base{
    NONE = 0,
    /// <summary>
    /// NONE is 0 and the bases are 1 to 4, so the value counts bases from first to home; only the
    /// four bases carry localization and an image.
    /// </summary>
    [Localization("cutscene_base_one", Image = "base_one")] B1 = 1,
    [Localization("cutscene_base_two", Image = "base_two")] B2 = 2,
    [Localization("cutscene_base_three", Image = "base_three")] B3 = 3,
    [Localization("cutscene_base_home", Image = "base_home")] H = 4,
}
/// <summary>
/// 타구종별
/// </summary>
public enum BattedBallType
{
    /// <summary>
    /// None is 0, so a zero value means no batted ball.
    /// </summary>
    None=0,
    
    /// <summary>
    /// 땅볼
    /// </summary>
    Grounder=1,

    /// <summary>
    /// 라이너
    /// </summary>
    Liner=2,

    /// <summary>
    /// 뜬공
    /// </summary>
    Fly=3,

    /// <summary>
    /// 팝플라이
    /// </summary>
    PopFly=4,
    
    /// <summary>
    /// 장타 (된공처리)
    /// </summary>
    OutfieldHit = 5,
}
public enum BingoPointType {
    /// <summary>POINT (monster) </summary>
    POINT = 0,

    /// <summary>FIX_POINT (monster) </summary>
    FIX_POINT = 1,

    /// <summary>USED_POINT (monster) </summary>
    USED_POINT = 2,

}
public enum BodyType
{
    /// <summary>
    /// No explicit values, so SMALL is 0 through TALLFAT at 5; the three FAT members repeat the
    /// size order of the first three, so FAT versions sit 3 higher.
    /// </summary>
    SMALL,
    NORMAL,
    TALL,
    SMALLFAT,
    NORMALFAT,
    TALLFAT,
}
/// <summary>
/// GRADE_UP sits at 1001, far from the sequential card types 0 to 3.
/// </summary>
public enum CardType {
    NORMAL = 0,
    INTER_LEAGUE_MVP = 1,
    MONTHLY_MVP = 2,
    SIGNATURE_ALLSTAR = 3,
    GRADE_UP = 1001
}

/// <summary>
/// 포구 위치
/// </summary>
public enum CatchLocation
{
    /// <summary>S존</summary>
    S = 0,
    /// <summary>B0존</summary>
    B0 = 1,
    /// <summary>B1존</summary>
    B1 = 2,
    /// <summary>B2존</summary>
    B2 = 3,
    /// <summary>B3존</summary>
    B3 = 4,
    /// <summary>B4존</summary>
    B4 = 5,
    /// <summary>B5존</summary>
    B5 = 6,
    /// <summary>B6존</summary>
    B6 = 7,
    /// <summary>B7존</summary>
    B7 = 8,
    /// <summary>B8존</summary>
    B8 = 9,
    /// <summary>B9존</summary>
    B9 = 10,
    /// <summary>B10존</summary>
    B10 = 11,
}

/// <summary>
/// USER is 0, so a default message type reads as USER.
/// </summary>
public enum ChatMessageType
{
    USER = 0,
    SYSTEM = 1,
}

public enum ChatSystemType
{
    /// <summary>잡음</summary>
    NONE = 0,

    /// <summary>합류함</summary>
    JOIN = 1,

    /// <summary>나감</summary>
    LEAVE = 2,

    /// <summary>강퇴</summary>
    KICK = 3,

}
public enum ClanInfoPopupResultState
{
    /// <summary>REQUEST (monster) </summary>
    REQUEST = 0,

    /// <summary>CANCEL (monster) </summary>
    CANCEL = 1,

}

public enum ClanIntroPopupType
{
    /// <summary>INTRO (monster) </summary>
    INTRO = 0,

    /// <summary>NOTICE (monster) </summary>
    NOTICE = 1,

}
public enum ClanMark
{
    [ClanMark(clanMarkId = 10001, clanMarkTextureName = "ClanEmblem_10001")] CLANMARK_10001 = 10001,
    [ClanMark(clanMarkId = 10002, clanMarkTextureName = "ClanEmblem_10002")] CLANMARK_10002 = 10002,
    [ClanMark(clanMarkId = 10003, clanMarkTextureName = "ClanEmblem_10003")] CLANMARK_10003 = 10003,
    /// <summary>
    /// Each member value, its clanMarkId and the number in its texture name are the same; a new
    /// mark has to keep all three equal.
    /// </summary>
    [ClanMark(clanMarkId = 10004, clanMarkTextureName = "ClanEmblem_10004")] CLANMARK_10004 = 10004,
    [ClanMark(clanMarkId = 10005, clanMarkTextureName = "ClanEmblem_10005")] CLANMARK_10005 = 10005,
    [ClanMark(clanMarkId = 10006, clanMarkTextureName = "ClanEmblem_10006")] CLANMARK_10006 = 10006,
    [ClanMark(clanMarkId = 10007, clanMarkTextureName = "ClanEmblem_10007")] CLANMARK_10007 = 10007,
    [ClanMark(clanMarkId = 10008, clanMarkTextureName = "ClanEmblem_10008")] CLANMARK_10008 = 10008,
    [ClanMark(clanMarkId = 10009, clanMarkTextureName = "ClanEmblem_10009")] CLANMARK_10009 = 10009,
    [ClanMark(clanMarkId = 10010, clanMarkTextureName = "ClanEmblem_10010")] CLANMARK_10010 = 10010,
    [ClanMark(clanMarkId = 10011, clanMarkTextureName = "ClanEmblem_10011")] CLANMARK_10011 = 10011,
    [ClanMark(clanMarkId = 10012, clanMarkTextureName = "ClanEmblem_10012")] CLANMARK_10012 = 10012,
}

public enum ClanMemberGrade
{
    /// <summary>NONE (monster) </summary>
    [ClanMemberGrade(iconSpriteName = "", isIconActive = false)] NONE = 0,

    /// <summary>MASTER (monster) </summary>
    [ClanMemberGrade(iconSpriteName = "icon_ClanPresident", isIconActive = true)] MASTER = 1,

    /// <summary>SUB_MASTER (monster) </summary>
    [ClanMemberGrade(iconSpriteName = "icon_ClanVicePresident", isIconActive = true)] SUB_MASTER = 2,

    /// <summary>MEMBER (monster) </summary>
    [ClanMemberGrade(iconSpriteName = "", isIconActive = false)] MEMBER = 9,

    /// <summary>INVITE (monster) </summary>
    [ClanMemberGrade(iconSpriteName = "", isIconActive = false)] INVITE = 9998,

    /// <summary>REQUEST (monster) </summary>
    [ClanMemberGrade(iconSpriteName = "", isIconActive = false)] REQUEST = 9999,

}
public enum ClanMemberSortType
{
    /// <summary>GRADE_DESCENDING (monster) </summary>
    [ClanMemberSortType(localizationKey = "Clan_ClanMembersList_SortingTxt01")] GRADE_DESCENDING = 1,

    /// <summary>GRADE_ASCENDING (monster) </summary>
    [ClanMemberSortType(localizationKey = "Clan_ClanMembersList_SortingTxt02")] GRADE_ASCENDING = 2,

    /// <summary>TEAMLEVEL_DESCENDING (monster) </summary>
    [ClanMemberSortType(localizationKey = "Clan_ClanMembersList_SortingTxt03")] TEAMLEVEL_DESCENDING = 3,

    /// <summary>TEAMLEVEL_ASCENDING (monster) </summary>
    [ClanMemberSortType(localizationKey = "Clan_ClanMembersList_SortingTxt04")] TEAMLEVEL_ASCENDING = 4,

    /// <summary>LASTATTENDANCE_DESCENDING (monster) </summary>
    [ClanMemberSortType(localizationKey = "Clan_ClanMembersList_SortingTxt05")] LASTATTENDANCE_DESCENDING = 5,

    /// <summary>LASTATTENDANCE_ASCENDING (monster) </summary>
    [ClanMemberSortType(localizationKey = "Clan_ClanMembersList_SortingTxt06")] LASTATTENDANCE_ASCENDING = 6,

}

public enum ClanSortType
{
    /// <summary>LEVEL_ASCENDING (monster) </summary>
    [ClanSortType(localizationKey = "Clan_ClanList_SortingTxt01", localizationLastIndexIntValue = 1)] LEVEL_ASCENDING = 1,

    /// <summary>LEVEL_DESCENDING (monster) </summary>
    [ClanSortType(localizationKey = "Clan_ClanList_SortingTxt02", localizationLastIndexIntValue = 2)] LEVEL_DESCENDING = 2,

    /// <summary>MEMBERCOUNT_ASCENDING (monster) </summary>
    [ClanSortType(localizationKey = "Clan_ClanList_SortingTxt03", localizationLastIndexIntValue = 3)] MEMBERCOUNT_ASCENDING = 3,

    /// <summary>MEMBERCOUNT_DESCENDING (monster) </summary>
    [ClanSortType(localizationKey = "Clan_ClanList_SortingTxt04", localizationLastIndexIntValue = 4)] MEMBERCOUNT_DESCENDING = 4,

}
public enum CommonItem {
    /// <summary> 선호팀 변경권 </summary>
    PREFERED_TEAM_CHANGE_ITEM=0,

    /// <summary> 팀네임 변경권 </summary>
    TEAM_NAME_CHANGE_ITEM=1,
    
    /// <summary> 라커확장권 </summary>
    PLAYER_LOCKER_EXTEND_ITEM=2,
}

/// <summary>
/// Values start at 1, so a default value matches no condition.
/// </summary>
public enum CompetitionEventConditionType
{
    /// <summary>등급이상 1</summary>
    GRADE_ABOVE = 1,

    /// <summary>등급이하 2</summary>
    GRADE_BELOW = 2,

    /// <summary>등급선수수 3 (파라미터 등급, 인원)예. 프3명 네명 이상(등급 선수수)</summary>
    EQUAL_GRADE_COUNT = 3,

    /// <summary> 포지션에 상관없이 중겨1,2,포수,우1,2,내야,우외1,2,좌외1,2,지명,외야,전등을 같은 순서로 구성(4등급,11명)</summary>
    TEAM12_PLAYERS_IN_ORDER = 4,

    /// <summary>특정 선수의 등급 이상</summary>
    GRADE_PLAYER_ABOVE=5,

    /// <summary>특정 선수의 등급 이하 (monster) </summary>
    GRADE_PLAYER_BELOW=6,
}

/// <summary>
/// NORMAL is 0, so it is also the default.
/// </summary>
public enum CompetitionGameType
{
    NORMAL = 0,
    REVENGE = 1,
}

public enum CompetitionGameViewType
{
    /// <summary>전체</summary>
    ALL = 1,

    /// <summary>도전하기</summary>
    CHALLENGE = 2,

    /// <summary>방어하기</summary>
    DEFENCE = 3,

}

public enum CompetitionOrderType
{
    /// <summary>
    /// 기간만료(최신) 순
    /// </summary>
    REMAIN_TIME = 1,

    /// <summary>
    /// 팀 전투력 순
    /// </summary>
    TEAM_POWER = 2,

    /// <summary>
    /// 명예 순위 순
    /// </summary>
    RANKING = 3,
}

public enum CompetitionReadType
{
    /// <summary>will be read (monster) </summary>
    READ = 0,

    /// <summary>UPDATED (monster) </summary>
    UPDATE = 1,

}

public enum CompetitionRewardRankType
{
    /// <summary>일반 순위</summary>
    RANK = 0,

    /// <summary>백분율 순위</summary>
    PERCENT = 1,
}

/// <summary>
/// Values run without a gap from 0 to 18.
/// </summary>
public enum ConditionType{
    GRADE = 0,
    BATTER = 1,
    PITCHER = 2,
    LEAGUE =3,
    HIT_HAND = 4,
    PITCH_HAND =5,
    LINEUP_POSITION = 6,
    LINEUP_ORDER =7,
    ABILITY=8,
    COLLECT_POSITION=9,
    AGE=10,
    FOREIGER=11,
    LIMITBREAK=12,
    TRAINING=13,
    PITCHTYPE=14,
    SP_SKILL=15,
    ABILITY_HIGH=16,
    SEASON=17,
    CARDTYPE=18
}
public enum ConditionalPackageType
{
    /// <summary>NONE (monster) </summary>
    NONE = 0,

    /// <summary>STAR_CHALLENGE (monster) </summary>
    STAR_CHALLENGE = 1,

    /// <summary>OFFICIAL_LEAGUE (monster) </summary>
    OFFICIAL_LEAGUE = 2,

    /// <summary>NATIONAL_BATTLE (monster) </summary>
    NATIONAL_BATTLE = 3,

}

/// <summary>
/// Values 0 to 3 are separate from the CurrencyType ids.
/// </summary>
public enum CostCurrencyType
{
    Gold = 0,
    Diamond = 1,
    LimitTicket = 2,
    TrainingTicket = 3,
}

public enum CurrencyType
{
    /// <summary>
    /// These item ids start at 10001 and run in sequence. CostCurrencyType, LackCurrencyType and
    /// CommonItem number their own members from 0 instead, so a value from one of those cannot be
    /// cast straight to this type.
    /// </summary>
    GOLD                    = 10001,
    DIAMOND                 = 10002,
    BALL                    = 10003,
    BALL_CHARGE_TICKET      = 10004,
    EVENT_COIN              = 10005,
    SP                      = 10006,
    LP                      = 10007,
    MIXER_COIN              = 10008,
    CLAN_PLOINT             = 10009,
    
}

/// <summary>
/// 수비성향
/// </summary>
public enum DefensiveTactics{

    /// <summary>N (monster) </summary>
    [JsonEnumAlias("N")]
    NONE,

    /// <summary>C (monster) </summary>
    [JsonEnumAlias("C")]
    CONTROL,

    /// <summary>M (monster) </summary>
    [JsonEnumAlias("M")]
    MOVEMENT,

    /// <summary>O (monster) </summary>
    [JsonEnumAlias("O")]
    OFFSPEED,

    /// <summary>K (monster) </summary>
    [JsonEnumAlias("K")]
    K,

    /// <summary>HB (monster) </summary>
    [JsonEnumAlias("HB")]
    HEAVY_BALL,

    /// <summary>GB (monster) </summary>
    [JsonEnumAlias("GB")]
    GROUND_BALL,

    /// <summary>FB (monster) </summary>
    [JsonEnumAlias("FB")]
    FLY_BALL,

    //- 고의4구
    /// <summary>IB (monster) </summary>
    [JsonEnumAlias("IB")]
    INTENTIONAL_BB,

    //- 베스트 피치 (좋은 공 1개)
    /// <summary>BP (monster) </summary>
    [JsonEnumAlias("BP")]
    BEST_PITCH,

    /// <summary>BPO (monster) </summary>
    [JsonEnumAlias("BPO")]
    BEST_PITCH_O,

    /// <summary>BPM (monster) </summary>
    [JsonEnumAlias("BPM")]
    BEST_PITCH_M,

    /// <summary>BPC (monster) </summary>
    [JsonEnumAlias("BPC")]
    BEST_PITCH_C,

    // - 페이크 투구(볼 선택)
    /// <summary>PA (monster) </summary>
    [JsonEnumAlias("PA")]
    PITCH_AROUND,

    //- 번트수비
    /// <summary>FBS (monster) </summary>
    [JsonEnumAlias("FBS")]
    FIELD_BUNT_SHIFT,

    //- 1루견제
    /// <summary>PK1 (monster) </summary>
    [JsonEnumAlias("PK1")]
    PICKOFF_1B,

    /// <summary>PK2 (monster) </summary>
    [JsonEnumAlias("PK2")]
    PICKOFF_2B,

    /// <summary>PK3 (monster) </summary>
    [JsonEnumAlias("PK3")]
    PICKOFF_3B,

    // - 마운드 방문
    /// <summary>MV (monster) </summary>
    [JsonEnumAlias("MV")]
    MOUND_VISIT,

    // - 마운드 불방
    /// <summary>RP1 (monster) </summary>
    [JsonEnumAlias("RP1")]
    RELIEVER_RELIEF_1,

    /// <summary>RP2 (monster) </summary>
    [JsonEnumAlias("RP2")]
    RELIEVER_RELIEF_2,

    /// <summary>RP3 (monster) </summary>
    [JsonEnumAlias("RP3")]
    RELIEVER_RELIEF_3,

    /// <summary>RP4 (monster) </summary>
    [JsonEnumAlias("RP4")]
    RELIEVER_RELIEF_4,

    /// <summary>RP5 (monster) </summary>
    [JsonEnumAlias("RP5")]
    RELIEVER_RELIEF_5,

    /// <summary>RPC (monster) </summary>
    [JsonEnumAlias("RPC")]
    RELIEVER_CL,

    // - 경기중 교체
    /// <summary>FC2 (monster) </summary>
    [JsonEnumAlias("FC2")]
    FIELDER_CHANGE_C,

    /// <summary>FC3 (monster) </summary>
    [JsonEnumAlias("FC3")]
    FIELDER_CHANGE_1B,

    /// <summary>FC4 (monster) </summary>
    [JsonEnumAlias("FC4")]
    FIELDER_CHANGE_2B,

    /// <summary>FC5 (monster) </summary>
    [JsonEnumAlias("FC5")]
    FIELDER_CHANGE_3B,

    /// <summary>FC6 (monster) </summary>
    [JsonEnumAlias("FC6")]
    FIELDER_CHANGE_SS,

    /// <summary>FC7 (monster) </summary>
    [JsonEnumAlias("FC7")]
    FIELDER_CHANGE_LF,

    /// <summary>FC8 (monster) </summary>
    [JsonEnumAlias("FC8")]
    FIELDER_CHANGE_CF,

    /// <summary>FC9 (monster) </summary>
    [JsonEnumAlias("FC9")]
    FIELDER_CHANGE_RF,

}
public enum EastNWest
{
    /// <summary>EAST (monster) </summary>
    EAST = 0,

    /// <summary>WEST (monster) </summary>
    WEST = 1,

}
/// <summary>
/// These values are explicit and run 0 to 5.
/// </summary>
public enum ErrorAction
{
    NONE = 0,
    LOGIN = 1,
    LOGOUT = 2,
    HOME =3,
    MARKET=4,
    MAINTENANCE=5
}

/// <summary>
/// 유효성 체크 타입 예외 목록(박스)
/// </summary>
public enum ErrorType
{
    /// <summary>UNKNOWN_EXCEPTION 결과값 예외</summary>
    UNKNOWN_EXCEPTION = 10000,

    /// <summary>PARAMETER_MISSED(파라미터 미존재) 결과값 예외</summary>
    PARAMETER_MISSED = 10011,

    /// <summary>PARAMETER_TYPE_MISMATCH(파라미터 타입 미스매치) 결과값 예외</summary>
    PARAMETER_TYPE_MISMATCH = 10012,

    /// <summary>PARAMETER_VALIDATION_FAILED(파라미터 체크 실패) 결과값 예외</summary>
    PARAMETER_VALIDATION_FAILED = 10013,

    /// <summary>SESSION_HEADER_REQUIRED(세션 헤더 미존재) 결과값 예외</summary>
    SESSION_HEADER_REQUIRED = 10021,

    /// <summary>SESSION_EXPIRED(세션 만료) 결과값 예외</summary>
    SESSION_EXPIRED = 10022,

    /// <summary>INVALID_PASSWORD 결과값 예외</summary>
    INVALID_PASSWORD = 10901,

    /// <summary>ALREADY_USED_TEAM_NAME(중복 팀명사용) 결과값 예외</summary>
    ALREADY_USED_TEAMNAME = 10101,

    /// <summary>ALREADY_EXIST_CRETAED_TEAM(팀 생성자 중복) 결과값 예외</summary>
    ALREADY_EXIST_CRETAED_TEAM = 10102,

    /// <summary>INVALID_TEAM_NAME_NOT_ALLOWED_CHARACTER(유효하지 않은 팀명) 결과값 예외</summary>
    INVALID_TEAMNAME_NOT_ALLOWED_CHARACTER = 10103,

    /// <summary>INVALID_TEAMNAME_LENGTH(유효하지 않은 팀명 : 7~12자) 결과값 예외</summary>
    INVALID_TEAMNAME_LENGTH = 10104,
}
/// <summary>
/// Values start at 1 and have no zero member, so a default EventModeType matches no name.
/// </summary>
public enum EventModeType {
    COMPETITION = 1, // 대회
    BINGO = 2, // 빙고
    LINK = 3, // 제휴
    LINK_AUTH_ID = 4, // 제휴 인증ID
}
/// <summary>
/// 시나리오 상 타구처리
/// </summary>
public enum FieldingAction{
    /// <summary>
    /// Values are implicit from 0 in declaration order, so removing a member marked unused would
    /// still shift every later value.
    /// </summary>
    NONE,

    /// <summary> 견제사</summary>
    PK,

    /// <summary> 번트 성공</summary>
    BT,

    /// <summary> 실책</summary>
    E,

    /// <summary> 아웃</summary>
    AO,

    /// <summary> 땅볼 굴리기</summary>
    GF,

    /// <summary> 중계</summary>
    TR,

    /// <summary> 펌블</summary>
    FP,

    /// <summary> 텔레비전 리플레이 확인</summary>
    RL,

    /// <summary> 득점 (미사용)</summary>
    TH,

    /// <summary> 오버 던지기</summary>
    EF,

    /// <summary> 폭투 (미사용)</summary>
    PB,

    /// <summary> 마지막 아웃 - 미사용</summary>
    SO,

    /// <summary> 마지막 아웃 - 중계 - 미사용</summary>
    SO_TR,
}
public enum FieldingTactics{
    /// <summary>
    /// Each member serializes through its JsonEnumAlias string, not its name or number.
    /// </summary>
    [JsonEnumAlias("N")] NONE,
    [JsonEnumAlias("IN")] IN,
    //- 사인 삼각 수비
    [JsonEnumAlias("CI")] CORNERS_IN,
    //- 왼손투수 일때 시프트(오른손 타자 상대시 펀치력 상승)
    [JsonEnumAlias("RS")] RHB_SHIFT,
    //- 오른손투수 일때 시프트(왼손 타자 상대시 터치력 상승)
    [JsonEnumAlias("LS")] LHB_SHIFT,
}
public enum FriebaseAuthStatus
{
    /// <summary>유효</summary>
    VALID = 0,

    /// <summary>(메뉴얼/로드럭) 만료</summary>
    INVALID = 1,
}

public enum FriendSearchType
{
    /// <summary>ID 검색</summary>
    ID = 0,

    /// <summary>팀명 검색</summary>
    TEAM_NAME = 1,

    /// <summary>추천 유저 검색</summary>
    RECOMMEND = 2,

}

public enum FriendStatus
{
    /// <summary>none (monster) </summary>
    NONE = 0,

    /// <summary>send (monster) </summary>
    SEND = 1,

    /// <summary>receive (monster) </summary>
    RECEIVE = 2,

    /// <summary>friend (monster) </summary>
    FRIEND = 3,

    /// <summary>revoked (monster) </summary>
    REVOKED = 4,

}
public enum FriendTab
{
    /// <summary>전체</summary>
    ALL = 0,

    /// <summary>친구 목록</summary>
    FRIEND_LIST = 1,

    /// <summary>친구 검색</summary>
    FRIEND_SEARCH = 2,

    /// <summary>받은 요청</summary>
    FRIEND_RECEIVE = 3,

    /// <summary>보낸 요청</summary>
    FRIEND_SEND = 4,

}

/// <summary>
/// AUTO_PLAY is 101, and it is the only member.
/// </summary>
public enum FunctionType{
    [Localization("team_levelup_text21")] AUTO_PLAY=101
}
/// <summary>
/// Values start at 1, so there is no zero member.
/// </summary>
public enum GachaCardType
{
    NORMAL = 1,

    FINAL = 2,
}

public enum GachaConditionType
{
    /// <summary>더 많이 구입</summary>
    MORE = 1,

    /// <summary>정확히 구입</summary>
    EQUAL = 2,
}

public enum GachaConsecutiveType
{
    /// <summary>
    /// Each value equals the number of draws it stands for.
    /// </summary>
    PICK1 = 1,

    PICK10 = 10,
}

public enum GachaType
{
    /// <summary>일반 뽑기 </summary>
    NORMAL = 1,

    /// <summary>무료 뽑기</summary>
    FREE = 2,

    /// <summary>한정 뽑기</summary>
    LIMIT = 3,

    /// <summary>등급 업 뽑기</summary>
    GRADE = 4,

    /// <summary>단계 성장 UP 뽑기</summary>
    STEPUP = 5
}
public enum GameDecision {
    /// <summary>승</summary>
    WIN = 0,

    /// <summary>패</summary>
    LOSS = 1,

    /// <summary>무</summary>
    TIE = 2,

}
/// <summary>
/// Values are implicit from 0, with NONE last at 7, so NONE is not the default value of this enum;
/// a zero-initialized GameMode reads as SINGLE_LEAGUE. Only the first three members carry Text.
/// </summary>
public enum GameMode{
    [Text("singleLeague_ingameitem_text03")]
    SINGLE_LEAGUE,
    [Text("singleLeague_ingameitem_text05")]
    RANKING,
    [Text("singleLeague_ingameitem_text06")]
    HOMERUN_DERBY,
    LEAGUE_BATTLE,
    INTENSIVE_TRAINING,
    OFFICIAL_LEAGUE,
    CHALLENGE_MODE,
    NONE,
}
public enum GamePlayingType
{
    /// <summary>
    /// No explicit values, so Playing is 0 through Tutorial at 3.
    /// </summary>
    Playing,
    PlayingResume,
    Result,
    Tutorial,
}

public enum GameStandingType {
    /// <summary>QS - ERA5이하, 6이닝 이상, 실점:0~3 : 상승픽업</summary>
    [Localization("StarChallenge_Reward_Tip_text03")]
    QS = 0,

    /// <summary>QS+ - Quality Start에서 실점이 1점 이하인 경우(선발 1자책점 게임)</summary>
    [Localization("StarChallenge_Reward_Tip_text04")]
    QS_PLUS = 1,

    /// <summary>CG - 9이닝 완투</summary>
    [Localization("StarChallenge_Reward_Tip_text05")]
    CG = 2,

    /// <summary>SHO- 9이닝 완봉</summary>
    [Localization("StarChallenge_Reward_Tip_text06")]
    SHO = 3,

    /// <summary>NO-HIT, NO-RUN- 노히트노런</summary>
    [Localization("StarChallenge_Reward_Tip_text25")]
    NO_HIT_NO_RUN = 4,

    /// <summary>PERFECT GAME - 퍼펙트 게임</summary>
    [Localization("StarChallenge_Reward_Tip_text26")]
    PERFECT_GAME = 5,

    /// <summary>HLD - 홀드</summary>
    [Localization("StarChallenge_Reward_Tip_text07")]
    HLD = 6,

    /// <summary>SV - 세이브</summary>
    [Localization("StarChallenge_Reward_Tip_text08")]
    SV = 7,

    /// <summary>SO - 탈삼진: 1승급</summary>
    [Localization("StarChallenge_Reward_Tip_text20")]
    SO = 8,

    /// <summary>DP - 더블플레이: 상승픽업</summary>
    [Localization("StarChallenge_Reward_Tip_text22")]
    DP = 9,

    /// <summary>TP	- 트리플 플레이: 상승픽업</summary>
    [Localization("StarChallenge_Reward_Tip_text23")]
    TP = 10,

    /// <summary>0ER - 무자책점: 1승급</summary>
    [Localization("StarChallenge_Reward_Tip_text09")]
    ZERO_ER = 11,

    /// <summary>3ER - 3자책이하:1승급</summary>
    [Localization("StarChallenge_Reward_Tip_text10")]
    UNDER_THREE_ER = 12,

    /// <summary>3rR -> OP3rR - 3점차 이상 리드:1승급</summary>
    [Localization("StarChallenge_Reward_Tip_text11")]
    SCORE_DIFF = 13,

    /// <summary>OP5rR - 5점차 이상 리드:2승급</summary>
    [Localization("StarChallenge_Reward_Tip_text27")]
    SCORE_DIFF_OVER_TEN = 14,

    /// <summary>CS - 클린업 득점 1승급</summary>
    [Localization("StarChallenge_Reward_Tip_text21")]
    CS = 15,

    /// <summary>R	- 득점 1승급</summary>
    [Localization("StarChallenge_Reward_Tip_text12")]
    R = 16,

    /// <summary>BB09HBP - 볼넷/사구0개: 1승급/패감소</summary>
    [Localization("StarChallenge_Reward_Tip_text13")]
    BB_HBP = 17,

    /// <summary>SH - 희생번트/희생플라이 안타: 상승픽업</summary>
    [Localization("StarChallenge_Reward_Tip_text14")]
    SH = 18,

    /// <summary>1H - 1타: 1승급</summary>
    [Localization("StarChallenge_Reward_Tip_text15")]
    H1 = 19,

    /// <summary>2H - 2쿠타:1승급</summary>
    [Localization("StarChallenge_Reward_Tip_text16")]
    H2 = 20,

    /// <summary>3H - 3타: 1승급</summary>
    [Localization("StarChallenge_Reward_Tip_text17")]
    H3 = 21,

    /// <summary>HR - 홈런:1승급</summary>
    [Localization("StarChallenge_Reward_Tip_text18")]
    HR = 22,

    /// <summary>SB - 도루: 상승픽업</summary>
    [Localization("StarChallenge_Reward_Tip_text19")]
    SB = 23,

    /// <summary>MB - 승리/승: 1승급</summary>
    [Localization("StarChallenge_Reward_Tip_text36")]
    WIN = 24,

    /// <summary>DB - 무승부/무: 상승픽업</summary>
    [Localization("StarChallenge_Reward_Tip_text42")]
    DRAW = 25,

    /// <summary>NB - 패배: 1승 차감</summary>
    [Localization("StarChallenge_Reward_Tip_text41")]
    LOSS = 26,

    /// <summary>YB - 연승보너스: 상승픽업</summary>
    [Localization("StarChallenge_Reward_Tip_text36")]
    WIN_BONUS = 27,

    /// <summary>5FY - 5연승달성: 상승픽업</summary>
    [Localization("StarChallenge_Reward_Tip_text43")]
    MISSION_EASY = 28,

    /// <summary>10FY - 10연승달성: 상승픽업</summary>
    [Localization("StarChallenge_Reward_Tip_text44")]
    MISSION_NORMAL = 29,

    /// <summary>15FY - 15연승달성: 상승픽업</summary>
    [Localization("StarChallenge_Reward_Tip_text45")]
    MISSION_HARD = 30,

    /// <summary>Tactic Score - 투수 전략 점수</summary>
    [Localization("StarChallenge_Reward_Tip_text46")]
    TACTIC_SCORE = 31,
}
/// <summary>
/// Values are explicit, 0 and 1.
/// </summary>
public enum GestureDirection
{
    Left = 0,
    Right = 1,
}
/// <summary>
/// These values follow their own order and do not line up with GameMode, where HOMERUN_DERBY and
/// LEAGUE_BATTLE are in swapped positions.
/// </summary>
public enum GuideType{
    SINGLE_LEAGUE=0,
    RANKING=1,
    LEAGUE_BATTLE=2,
    HOMERUN_DERBY=3,
    INTENSIVE_TRAINING=4,
    OFFICIAL_LEAGUE=5,
    PLAYER_GROWTH = 6,
    TEAM_GROWTH=7
}
public enum HitForm{
    /// <summary>
    /// NULL is the zero value, so an unset HitForm reads as NULL rather than STANDARD.
    /// </summary>
    NULL=0,
    /// <summary>
    /// Values are explicit, so lines can be reordered without changing them.
    /// </summary>
    STANDARD=1, // 스탠다드
    OPENSTANCE=2, // 오픈 스탠스
    LEGKICK=3, // 레그킥
    CROUCH=4, // 크라우치
}
public enum HitHand{
    /// <summary>
    /// No SWITCH equivalent exists in the pitching-hand enums shown; SWITCH is 2.
    /// </summary>
    [Localization("common_leftHitter")]LEFT=0,
    [Localization("common_rightHitter")]RIGHT=1,
    [Localization("common_switchHitter")]SWITCH=2
}
/// <summary>
/// No explicit values, so AWAY is 0 and HOME is 1; swapping the two lines would swap their meaning
/// wherever the number is stored or sent.
/// </summary>
public enum HomeAway {
    AWAY,
    HOME,
}

/// <summary>
/// Each member is read and written through its JsonEnumAlias short code. The aliases MV, HB, BP,
/// BPO, BPM and BPC are also used by DefensiveTactics, where HB names a different member, so a code
/// string only has meaning together with its enum type.
/// </summary>
public enum IngameBuffType{
    [JsonEnumAlias("SK0")]
    SKILL0,
    [JsonEnumAlias("SK1")]
    SKILL1,
    [JsonEnumAlias("SK2")]
    SKILL2,
    [JsonEnumAlias("SK3")]
    SKILL3,
    [JsonEnumAlias("SK4")]
    SKILL4,
    [JsonEnumAlias("SK5")]
    SKILL5,
    [JsonEnumAlias("SK6")]
    SKILL6,
    [JsonEnumAlias("SK7")]
    SKILL7,
    [JsonEnumAlias("SK8")]
    SKILL8,
    [JsonEnumAlias("SK9")]
    SKILL9,

    /// <summary>파워 인터셉션</summary>        
    [JsonEnumAlias("INT")]
    INTERRUPTION_POWER,            
        
    /// <summary>마우드 비짓 (작전 사용)</summary>
    [JsonEnumAlias("MV")]
    MOUND_VISIT,
        
    /// <summary>낫 센스 배터</summary>
    [JsonEnumAlias("LB")]
    LIGHT_BAT,
        
    /// <summary>베어링 배터</summary>
    [JsonEnumAlias("HB")]
    HEAVY_BAT,
        
    /// <summary>인사이팅 배터</summary>
    [JsonEnumAlias("PB")]
    PATIENT_BAT,

    /// <summary>구속구 인터셉션 1개</summary>
    [JsonEnumAlias("BP")]
    BEST_PITCH,
        
    /// <summary>구속구 인터셉션 후 감소 패턴 01</summary>
    [JsonEnumAlias("BPO")]
    BEST_PITCH_O,
        
    /// <summary>구속구 인터셉션 후 감소 패턴 02</summary>
    [JsonEnumAlias("BPM")]
    BEST_PITCH_M,        
        
    /// <summary>구속구 인터셉션 후 감소 패턴 03</summary>
    [JsonEnumAlias("BPC")]
    BEST_PITCH_C
}
/// <summary>
/// The ability values are not in declaration order: MOVEMENT is 5, OFFSPEED 6, CONTROL 7. Code that
/// maps by number must use these values, not the order the members appear in.
/// </summary>
public enum IngameItemEffectType
{
    /// <summary>타자 어빌리티 재능</summary>
    PLAYER_ABILITY_CONTACT = 0,
    /// <summary>타자 어빌리티 선구안</summary>
    PLAYER_ABILITY_EYE = 1,
    /// <summary>타자 어빌리티 파워</summary>
    PLAYER_ABILITY_POWER = 2,
    /// <summary>타자 어빌리티 주루</summary>
    PLAYER_ABILITY_RUNNING = 3,
    /// <summary>타자 어빌리티 수비</summary>
    PLAYER_ABILITY_FIELDING = 4,
    /// <summary>타자/투수 어빌리티 제구</summary>
    PLAYER_ABILITY_CONTROL = 7,
    /// <summary>타자/투수 어빌리티 변화구</summary>
    PLAYER_ABILITY_OFFSPEED = 6,
    /// <summary>타자/투수 어빌리티 구위</summary>
    PLAYER_ABILITY_MOVEMENT = 5,
    /// <summary>타자/투수 어빌리티 체력</summary>
    PLAYER_ABILITY_STAMINA = 8,
    /// <summary>투수 어빌리티 멘탈</summary>
    PLAYER_ABILITY_MENTAL = 9,
    /// <summary>모든 어빌리티</summary>
    PLAYER_ABILITY_ALL = 10,
    /// <summary>경기 결과에 선수 경험치</summary>
    EXP = 11,
    ///<summary>경기 결과에 팀 금화 획득</summary> 
    GOLD = 12,
    ///<summary>경기 결과에 팀 경험치 획득</summary>
    GAME_POINT = 13,
    ///<summary>선수능력 상승수치 예외 표시</summary>
    IGNORE_PLAYER_ABILITY_EFFECT_DEBUFF = 14,
}

public enum IngameItemType
{
    /// <summary>타격의 책</summary>
    TEACHING_BOOK_SWING = 0,
        
    /// <summary>신소재 배트</summary>
    NEW_MATERIAL_BAT = 1,
        
    /// <summary>스포츠형 고글</summary>
    SPORTS_GOGGLE= 2,
        
    /// <summary>특수 징</summary>
    SPECIAL_SPIKED = 3,

    /// <summary>고급 글러브</summary>
    HIGH_QUALITY_GLOVE = 4,

    /// <summary>투구 폼 비디오</summary> 
    PICHING_FORM_VIDEO = 5,

    /// <summary>변화구 투수 의 책</summary>
    TEACHING_BOOK_OFFSPEED = 6,

    /// <summary>송진 가루</summary> 
    ROSIN_BAG = 7,

    /// <summary>투수 응원</summary>
    CHEER_UP_CO_PLAYER = 8,

    /// <summary>영양식 마련</summary>
    NOURISHING_FOOD = 9,

    /// <summary>분석 비디오</summary>
    ANALYSIS_VIDEO = 10,

    /// <summary>머니바카라 부적</summary> 
    MONEY_LUCKY_CHARM = 11,

    /// <summary>팬들의 응원</summary>
    CHEER_OF_FANS = 12,

    /// <summary>감독의 조언</summary>
    ADVICE_OF_MANAGER = 13,

    /// <summary>좋은 컨디션</summary>
    TOP_CONDITION = 14,

    /// <summary>게임 일지</summary>
    GAME_RECORD_NOTE = 15,

    /// <summary>팬레터</summary>
    FAN_LETTER = 16,
}

/// <summary>
/// Only P has an explicit value; the rest count up from it, so C is 1 through PR at 11. PH and PR
/// share the same localization key, and DH, PH and PR carry no Image.
/// </summary>
public enum IngamePosition {
    [Pitcher]
    [Localization("common_position_pitcher", Image = "position_pitcher")] P=0,
    [Batter]
    [Localization("common_position_batter_catcher", Image = "position_batter_catcher")] C,
    [Batter]
    [Localization("common_position_batter_first", Image = "position_batter_first")] B1,
    [Batter]
    [Localization("common_position_batter_second", Image = "position_batter_second")] B2,
    [Batter]
    [Localization("common_position_batter_third", Image = "position_batter_third")] B3,
    [Batter]
    [Localization("common_position_batter_short", Image = "position_batter_short")] SS,
    [Batter]
    [Localization("common_position_batter_left", Image = "position_batter_left")] LF,
    [Batter]
    [Localization("common_position_batter_center", Image = "position_batter_center")] CF,
    [Batter]
    [Localization("common_position_batter_right", Image = "position_batter_right")] RF,
    [Batter]
    [Localization("common_position_batter_dh")] DH,
    [Batter]
    [Localization("common_position_batter_pinchhitter")] PH,
    [Batter]
    [Localization("common_position_batter_pinchhitter")] PR
}
public enum InitPlayerPositionGroup
{
    /// <summary>전체</summary>
    ALL = 0,

    /// <summary>타자</summary>
    BATTER = 1,

    /// <summary>투수</summary>
    PITCHER = 2,
}
/// <summary>
/// Value 3 and value 9 are not assigned.
/// </summary>
public enum ItemType
{
    /// <summary>통화(팀)</summary>
    CURRENCY = 1,

    /// <summary>공용 아이템(팀)</summary>
    COMMON_ITEM = 2,

    /// <summary>스킬 북 (선수)</summary>
    SKILL_BOOK = 4,

    /// <summary>경험치 북 (선수)</summary>
    EXP_BOOK = 5,

    /// <summary>베이스 체인지(선수)</summary>
    CHANGE_BASE = 6,

    /// <summary>선수 (선수)</summary>
    PLAYER_CARD = 7,

    /// <summary>라커 확장 (선수)</summary>
    LOCKER_EXPANSION = 8,

	/// <summary>선수 관리권 (선수)</summary>
	PLAYER_MANAGEMENT_TICKET = 10,

	/// <summary>팀 엠블렘</summary>
	EMBLEM_ITEM = 11,

	/// <summary>팀 스킬 블록</summary>
	PLAYER_SKILL_BLOCK = 12,

	/// <summary>팀 스킬 블록 팩</summary>
	PLAYER_SKILL_BLOCK_PACK = 13

}
/// <summary>
/// Only Gold has an explicit value; the rest follow by one each, so Diamond is 1, Ball 2, Sp 3 and
/// LimitTicket 4. Inserting a member shifts every value after it.
/// </summary>
public enum LackCurrencyType
{
    /// <summary>금화 부족</summary>
    Gold = 0,

    /// <summary>다이아 부족</summary>
    Diamond,

    /// <summary>볼 부족</summary>
    Ball,
    
    Sp,

    LimitTicket,
}

public enum League
{
    /// <summary>Central (monster) </summary>
    CENTRAL = 0,

    /// <summary>Pacific (monster) </summary>
    PACIFIC = 1,

}
/// <summary>
/// The values follow the order a match moves through, from reserving to finishing, so a greater
/// value means a later stage.
/// </summary>
public enum LeagueBattleGameStatus {
    NONE = 0,
    RESERVE = 1,
    MATCHING = 2,
    MATCHED = 3,
    PROCESSING = 4,
    FINISH = 5
}
/// <summary>
/// The values run in the order of the season phases, from not joined, through pre and main, to
/// reward and expired.
/// </summary>
public enum LeagueBattleStatus{
    NONE = 0,
    NOT_JOIN = 1,
    PRE = 2,
    MAIN = 3,
    REWARD = 4,
    EXPIRED = 5
}

/// <summary>
/// The values are signed steps, -1, 0 and +1, so they can be added directly to a current level.
/// </summary>
public enum LeagueOperationApplyType
{
    /// <summary>상점 하강</summary>
    DECREASE = -1,

    /// <summary>상점 유지</summary>
    KEEP = 0,

    /// <summary>상점 상승</summary>
    INCREASE = 1,
}

}
