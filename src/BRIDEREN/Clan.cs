/*
 * Defines clan and player data models exchanged as JSON under short keys, and reflection helpers
 * that read attributes on ClanMark and ClanMemberGrade enum fields. It also holds clan mission
 * state flags derived from progress, and the rules that decide whether a player meets a lineup
 * skill's conditions. LineupSkillCondition.Matches stores the checkApplyablePlayer flag first,
 * then requires every detail to pass DetailCondition, which reads that flag. PlayerFilter and
 * PlayerFilter_Album hold list-based criteria in which an empty list means no restriction. Both
 * match players or origins against those criteria and can be copied or reset; PlayerFilter can
 * also be turned into a query string.
 */
using System;
using System.Collections.Generic;
using Valvador;
using Valvador.LitJson;

namespace BRIDEREN
{
    public class Clan
    {
        [JsonProperty("cid")]
        public long clanId;                     // 클랜 아이디
        [JsonProperty("nme")]
        public string name;                     // 클랜명   
        [JsonProperty("cmk")]
        public int clanMark;                    // 클랜 마크    
        [JsonProperty("itr")]
        public string intro;                    // 클랜 소개   
        [JsonProperty("ntc")]
        public string notice;                   // 클랜 공지   
        [JsonProperty("atj")]
        public bool autoJoin;                   // 자동가입 여부     
        [JsonProperty("cur")]
        public string chatUrl;                  // 채팅 URL
        [JsonProperty("mct")]
        public int memberCount;                 // 멤버 수
        [JsonProperty("clv")]
        public int clanLevel;                   // 클랜 레벨       
        [JsonProperty("mex")]
        public int maxExp;                      // 다음 레벨까지의 누적 경험치     
        [JsonProperty("cex")]
        public int currentExp;                  // 현재 경험치
        [JsonProperty("cdt")]
        public DateTime createDtm;              // 클랜 생성 날짜
        [JsonProperty("cpw")]
        public int clanPower; 
    }

    /// <summary>
    /// Request body for creating a clan; it reuses Clan's nme, cmk and atj keys, so the same wire
    /// names appear in both directions.
    /// </summary>
    public class ClanCreationParam
    {
        [JsonProperty("nme")]
        public string name;                     // 클랜명   
        [JsonProperty("cmk")]
        public int clanMark;                    // 클랜 마크     
        [JsonProperty("atj")]
        public bool autoJoin;                   // 자동 가입 여부
    }

    /// <summary>
    /// Request body for editing a clan; only intro, mark and auto-join are carried, so the name
    /// cannot be changed through it.
    /// </summary>
    public class ClanManagementParam
    {        
        [JsonProperty("itr")]
        public string intro;                    // 클랜 소개        
        [JsonProperty("cmk")]
        public int clanMark;                    // 클랜 마크   
        [JsonProperty("atj")]
        public bool autoJoin;                   // 자동 가입 여부            
    }

	/// <summary>
	/// Has no JsonProperty attributes, so any JSON mapping uses the field names as they stand.
	/// </summary>
	public class ClanListModel 
	{
		public List<Clan> clans;
		public int clanCreationLevel;
		public int clanCreationDiamondCost;
		public long requestClanId;
	}

	/// <summary>
	/// Placed on ClanMark enum fields to attach a numeric id and a texture name, which
	/// ClanMarkExtensions reads back.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ClanMarkAttribute : Attribute 
	{
		public int clanMarkId;
		public string clanMarkTextureName;
	}

	public static class ClanMarkExtensions 
	{

		/// <summary>
		/// Finds the enum field named by clanMark.ToString(). GetField returns null for a value
		/// with no declared member, and GetCustomAttribute then throws, so only declared members
		/// are valid.
		/// </summary>
		private static ClanMarkAttribute GetAttribute(ClanMark clanMark)
		{
			return Attribute.GetCustomAttribute(typeof(ClanMark).GetField(clanMark.ToString()), typeof(ClanMarkAttribute)) as ClanMarkAttribute;
		}

		// id 얻기
		public static int GetClanMarkId(this ClanMark clanMark )
		{
			// Every ClanMark field must carry ClanMarkAttribute; if it is missing, attr is null
			// and reading clanMarkId throws NullReferenceException.
			var attr = GetAttribute( clanMark );
			return attr.clanMarkId;
		}

		// 텍스쳐명 얻기
		public static string GetClanMarkTextureName(this ClanMark clanMark )
		{
			// Same precondition as GetClanMarkId: an unmarked field leaves attr null.
			var attr = GetAttribute( clanMark );
			return attr.clanMarkTextureName;
		}
	}


	public class ClanMember
	{

		[JsonProperty("tid")]
		public long teamId;                     
		[JsonProperty("pft")]
		public TeamOrigin preferedTeam;          
		[JsonProperty("tnm")]
		public string teamName;         
		[JsonProperty("eid")]
		public int emblemId;    
		[JsonProperty("grd")]
		public ClanMemberGrade grade;           
		[JsonProperty("lvl")]
		public int level;  
		[JsonProperty("cid")]
		public int clanId;                 
		/// <summary>
		/// Both visit times are nullable, so a member may have no recorded attendance or visit.
		/// </summary>
		[JsonProperty("lat")]
		public DateTime? lastAttendanceDtm;     
		[JsonProperty("lvt")]
		public DateTime? lastClanVisitDtm;      
		[JsonProperty("jrs")]
		public long joinCoolTimeRemainSec;    
		[JsonProperty("ivt")]
		public bool invitable;          
		[JsonProperty("tpw")]
		public int teamPower;          		
	}

	/// <summary>
	/// iconSpriteName defaults to an empty string, so an attribute that sets only isIconActive
	/// still yields a non-null name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ClanMemberGradeAttribute : Attribute
	{
		public bool isIconActive;
		public string iconSpriteName = string.Empty;
	}

	public static class ClanMemberGradeExtensions
	{	
		/// <summary>
		/// Resolves the field by ToString() name; a value with no declared member makes GetField
		/// return null and GetCustomAttribute throw.
		/// </summary>
		private static ClanMemberGradeAttribute GetAttribute(ClanMemberGrade memberGrade)
		{
			return Attribute.GetCustomAttribute(typeof(ClanMemberGrade).GetField(memberGrade.ToString()), typeof(ClanMemberGradeAttribute)) as ClanMemberGradeAttribute;;
		}
		/// <summary>
		/// Every ClanMemberGrade field must carry ClanMemberGradeAttribute, or attr is null and the
		/// property access throws.
		/// </summary>
		public static bool IsShowIcon(this ClanMemberGrade memberGrade)
		{
			var attr = ClanMemberGradeExtensions.GetAttribute(memberGrade);
			return attr.isIconActive;
		}

        public static string GetIconSpriteName(this ClanMemberGrade sortType)
        {
            var attr = ClanMemberGradeExtensions.GetAttribute(sortType);
            return attr.iconSpriteName;
        }
	}


	public class ClanMissionRewardReceivedResult
    {
        public List<Item> rewards;
        public int clanExp;
        public Clan clan;
    }

    // 클랜 임무 상태 정보
	public class ClanMissionState 
	{	
		[JsonProperty("mid")]
		public int missionId;			
		[JsonProperty("ctt")]		
		public string content;
		[JsonProperty("dsc")]
        public string description;
		[JsonProperty("prg")]
		public int progress;			// 진행량
		[JsonProperty("cpv")]
		public int completeValue;		// 완료조건 값( target 7-4.)
		[JsonProperty("cex")]
		public int clanExp;				// 클랜 경험치.
		[JsonProperty("rws")]
		public List<Item> rewards;		// 보상품 리스트
		[JsonProperty("rwd")]
		public bool rewarded;			// 보상품 받았는지 여부.

        /// <summary>
        /// The three State_ properties are mutually exclusive. Ing holds while progress is below
        /// completeValue, whatever rewarded says; Complete means reached but unrewarded; Clear
        /// means reached and rewarded. Example: progress 7, completeValue 7, rewarded false gives
        /// Complete.
        /// </summary>
        public bool State_Ing
        {
            get { 
                return progress < completeValue; 
            }
        }

        public bool State_Complete
        {
            get {
                return progress >= completeValue  && !rewarded;
            }            
        }

        public bool State_Clear
        {
            get {
                return progress >= completeValue && rewarded;
            }
        }

        // 상태텍스트 얻기
        public string State_ObjName 
        { 
            // Returns the name matching whichever State_ property is true, tested in the same
            // order, so progress 2 of 5 yields "Ing" even when rewarded is set.
            get 
            {
                if ( progress < completeValue)
                    return "Ing";
                if ( progress >= completeValue && !rewarded)
                    return "Complete";

                return "Clear";
            }
        }
	}

	public class ClanShopTop
	{
		public List<Product> clanProducts;
		public int clanBall;
	}
	public class ClanTop
	{
        [JsonProperty("cln")]
        public Clan clan;
        [JsonProperty("mgr")]
        public ClanMemberGrade myGrade;
        [JsonProperty("arw")]
        public List<Item> attendanceRewards;
        [JsonProperty("ace")]
        public int attendanceClanExp;
        [JsonProperty("cma")]
        public bool clanMasterAutoChange;
		[JsonProperty("msb")]
		public bool missionBadge;
	}






    /// <summary>
    /// A player qualifies for the skill only if every entry in details passes DetailCondition;
    /// there is no OR between details.
    /// </summary>
    public class LineupSkillCondition
    {
        public int code;                                    // 라인업 스킬 코드
        public LineupSkillConditionType type;               // 라인업 스킬 타입
        public List<LineupSkillDetail> details;             // 라인업 스킬 디테일 조건
        /// <summary>
        /// Instance state written by each Matches call and read later by DetailCondition's
        /// LINEUP_POSITION case. A direct DetailCondition call therefore sees the flag left by the
        /// previous Matches, and using one instance with different flags at the same time makes
        /// them overwrite each other.
        /// </summary>
        private bool checkApplyablePlayer;                  // true일 경우 op계산 시 라인업포지션과 별개로 적용 가능 포지션으로 검사

        /// <summary>
        /// Overload without lineup context, so DetailCondition receives a null lineupPlayer.
        /// ABILITY then uses base abilities, COLLECT_POSITION passes and LINEUP_ORDER fails. A null
        /// player fails, and an empty details list passes.
        /// </summary>
        public bool Matches(Player player, bool checkApplyablePlayer = false) 
        {
            this.checkApplyablePlayer = checkApplyablePlayer;
            if (player == null)
                return false;

            var dataAccessor = DataAccessors.Get(typeof(PlayerOrigin));
            foreach (var detail in details)
            {
                if (DetailCondition(dataAccessor, detail, player))
                    continue;

                return false;
            }
            return true;
        }

        /// <summary>
        /// Same AND over all details, but with the lineup slot supplied, so the position, order and
        /// lineup-adjusted ability checks can use it.
        /// </summary>
        public bool Matches(Player player, LineupType lineupType, LineupPlayer lineupPlayer, bool checkApplyablePlayer = false)
        {
            this.checkApplyablePlayer = checkApplyablePlayer;
            if (player == null)
                return false;

            var dataAccessor = DataAccessors.Get(typeof(PlayerOrigin));
            foreach (var detail in details)
            {
                if (DetailCondition(dataAccessor, detail, player, lineupType, lineupPlayer))
                    continue;

                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks one detail. Most list cases parse each detail.value element's string with
        /// Enum.Parse, which accepts member names or numeric strings and throws on anything else;
        /// they pass if any parsed value equals the player's attribute. Range cases treat a null
        /// min or max as unbounded. An unrecognised type falls to default and fails.
        /// </summary>
        public bool DetailCondition(DataAccessor dataAccessor, LineupSkillDetail detail, Player player, LineupType lineupType = LineupType.STAR_CHALLENGE, LineupPlayer lineupPlayer = null)
        {
            switch (detail.type)
            {
                case ConditionType.GRADE:
                    #region grade
                    // With an empty value list no grade is compared and the case returns false;
                    // the same holds for league, pitch hand, order, season and card type.
                    var grade = PlayerGrade.NORMAL;
                    for (var i = 0; i < detail.value.Count; ++i)
                    {
                        grade = (PlayerGrade)Enum.Parse( typeof(PlayerGrade), detail.value[i].ToString());
                        if (grade == player.PlayerOrigin.grade)
                            return true;
                    }
                    return false;
                #endregion
                case ConditionType.BATTER:
                    #region batter
                    // BATTER and PITCHER split on IsBatter alone, so every player satisfies
                    // exactly one of them.
                    return player.IsBatter;
                #endregion
                case ConditionType.PITCHER:
                    #region pitcher
                    return !player.IsBatter;
                #endregion
                case ConditionType.LEAGUE:
                    #region league
                    var league = League.CENTRAL;
                    for (var i = 0; i < detail.value.Count; ++i)
                    {
                        league = (League)Enum.Parse(typeof(League), detail.value[i].ToString());
                        if (league == player.PlayerOrigin.league)
                            return true;
                    }
                    return false;
                #endregion
                case ConditionType.HIT_HAND:
                    #region hitHand
                    // Switch hitters satisfy any hit-hand condition, even one whose value list is
                    // empty.
                    if (player.PlayerOrigin.hitHand == HitHand.SWITCH)
                        return true;

                    var hitHand = HitHand.LEFT;

                    for (var i = 0; i < detail.value.Count; ++i)
                    {
                        hitHand = (HitHand)Enum.Parse(typeof(HitHand), detail.value[i].ToString());
                        if (hitHand == player.PlayerOrigin.hitHand)
                            return true;
                    }
                    return false;
                #endregion
                case ConditionType.PITCH_HAND:
                    #region pitchHand
                    var pitchHand = PitchHand.LEFT;
                    for (var i = 0; i < detail.value.Count; ++i)
                    {
                        pitchHand = (PitchHand)Enum.Parse(typeof(PitchHand), detail.value[i].ToString());
                        if (pitchHand == player.PlayerOrigin.pitchHand)
                            return true;
                    }
                    return false;
                #endregion
                case ConditionType.LINEUP_POSITION:
                    #region lineupPosition
                    var lineupPosition = LineupPosition.C;
                    for (var i = 0; i < detail.value.Count; ++i)
                    {
                        // 스카웃의 경우 적용 가능 포지션으로 비교한다.
                        lineupPosition = (LineupPosition)Enum.Parse(typeof(LineupPosition), detail.value[i].ToString());

                        // 포지션 스킬 계산은 옵션 체크, 나머진 라인업 포지션으로 체크
                        if (checkApplyablePlayer)
                        {
                            // Without the flag, the else branch reads lineupPlayer.lineupPosition.
                            // The lineup-less Matches overload therefore needs
                            // checkApplyablePlayer true whenever a detail has this type.
                            if (LineupPositionUtils.IsFit(lineupPosition, player))
                                return true;
                        }
                        else
                        {
                            if (lineupPlayer.lineupPosition == lineupPosition)
                                return true;
                        }
                    }
                    return false;
                #endregion
                case ConditionType.LINEUP_ORDER:
                    #region lineupOrder
                    // Without a lineup slot there is no batting order to compare, so the condition
                    // fails.
                    if (lineupPlayer != null)
                    {
                        var lineupOrder = LineupOrder.BATTER_1;
                        for (var i = 0; i < detail.value.Count; ++i)
                        {
                            lineupOrder = (LineupOrder)Enum.Parse(typeof(LineupOrder), detail.value[i].ToString());
                            if (lineupOrder == lineupPlayer.lineupOrder)
                                return true;
                        }
                    }
                    return false;
                #endregion
                case ConditionType.ABILITY:
                    #region ability
                    PlayerAbility playerAbility = null;
                    var abilityType = PlayerAbilityType.B_FIELDING;
                    // With a lineup slot, abilities come from GetLineupAbility for the player's
                    // position grade at that slot; otherwise the base playerAbility is used.
                    if (lineupPlayer != null)
                    {
                        playerAbility = player.GetLineupAbility(player.PlayerOrigin.GetPositionGrade(lineupPlayer.lineupPosition));
                    }
                    else
                    {
                        playerAbility = player.playerAbility;
                    }

                    // Unlike the list cases, every listed ability must fall within min..max. For
                    // example, min 50 with listed abilities at 60 and 40 fails on the second. An
                    // empty list passes.
                    for (var i = 0; i < detail.value.Count; ++i)
                    {
                        abilityType = (PlayerAbilityType)Enum.Parse(typeof(PlayerAbilityType), detail.value[i].ToString());
                        var value = PlayerAbilityTypeUtils.GetValue(playerAbility, abilityType);
                        if (detail.min != null && (int)detail.min > value)
                            return false;

                        if (detail.max != null && (int)detail.max < value)
                            return false;
                    }
                    return true;
                #endregion
                case ConditionType.COLLECT_POSITION:
                    #region collectPosition
                    // Passes only for a listed position that the player can fit and that equals
                    // his slot; with no slot supplied, the condition passes outright.
                    if (lineupPlayer != null)
                    {
                        var detailPosition = LineupPosition.C;
                        for (var i = 0; i < detail.value.Count; ++i)
                        {
                            detailPosition = (LineupPosition)Enum.Parse(typeof(LineupPosition), detail.value[i].ToString());

                            if (LineupPositionUtils.IsFit(detailPosition, player))
                            {
                                if (detailPosition == lineupPlayer.lineupPosition)
                                    return true;
                            }
                            else
                            {
                                // 적용 포지션이 없는 포지션은 스킵 (추후 카드를 AF로 등록할 수있는 케이스가 나오면 여기서 빠지게 됨.)
                                continue;
                            }
                        }
                    }
                    else
                        return true;
                    return false;
                #endregion
                case ConditionType.AGE:
                    #region age
                    // AGE, LIMITBREAK, TRAINING and PITCHTYPE share the same inclusive range
                    // check. With min 3 and max 5, values 3 to 5 pass, and a null bound is open.
                    if (detail.min != null && (int)detail.min > player.PlayerOrigin.age )
                        return false;

                    if (detail.max != null && (int)detail.max < player.PlayerOrigin.age )
                        return false;
                    return true;
                #endregion
                case ConditionType.FOREIGER:
                    #region foreigner
                    for (var i = 0; i < detail.value.Count; ++i)
                    {
                        // Each listed flag must equal the player's foreigner flag, so a list
                        // holding both true and false can never pass; an empty list passes.
                        if (Convert.ToBoolean(detail.value[i]) != player.PlayerOrigin.foreigner)
                            return false;
                    }
                    return true;
                #endregion
                case ConditionType.LIMITBREAK:
                    #region limitBreak
                    if (detail.min != null && (int)detail.min > player.limitPassCount)
                        return false;

                    if (detail.max != null && (int)detail.max < player.limitPassCount)
                        return false;
                    return true;
                #endregion
                case ConditionType.TRAINING:
                    #region training
                    if (detail.min != null && (int)detail.min > player.AquireTrainingStep())
                        return false;

                    if (detail.max != null && (int)detail.max < player.AquireTrainingStep())
                        return false;
                    return true;
                #endregion
                case ConditionType.PITCHTYPE:
                    #region pitchType
                    if (detail.min != null && (int)detail.min > player.PlayerOrigin.pitchingAbilities.Count)
                        return false;

                    if (detail.max != null && (int)detail.max < player.PlayerOrigin.pitchingAbilities.Count)
                        return false;
                    return true;
                #endregion
                case ConditionType.ABILITY_HIGH:
                    #region abilityHigh
                    PlayerAbility abilityHigh = null;
                    if (lineupPlayer != null)
                    {
                        abilityHigh = player.GetLineupAbility(player.PlayerOrigin.GetPositionGrade(lineupPlayer.lineupPosition));
                    }
                    else
                    {
                        abilityHigh = player.playerAbility;
                    }
                    // Candidate ability types come from the player's main position, so only the
                    // abilities tied to it are compared.
                    var abilityTypes = PlayerAbilityTypeUtils.AllAbilities(player.PlayerOrigin.mainPosition);

                    #region 어빌리티중 제일 높은 타입을 index 순서로 검색
                    // 들어갈 수 있는 타입. (한개 이상일 수 있다.)
                    List<PlayerAbilityType> highAbilityTypes = new List<PlayerAbilityType>();

                    // 어빌리티의 최대값.
                    int highestAbilityValue = 0;

                    // Collects every type tied for the highest value; for example, values 70, 80,
                    // 80 keep the last two. Because highestAbilityValue starts at 0, all-zero
                    // abilities tie and every type is kept, while negative values are never kept.
                    for (var i = 0; i < abilityTypes.Length; ++i)
                    {
                        PlayerAbilityType aType = abilityTypes[i];
                        int aValue = PlayerAbilityTypeUtils.GetValue(aType, abilityHigh);
                        if (aValue > highestAbilityValue)
                        {
                            // 최대값을 경신하면 초기화 후 추가한다.
                            highAbilityTypes.Clear();
                            highestAbilityValue = aValue;
                            highAbilityTypes.Add(aType);
                        }
                        else if (aValue == highestAbilityValue)
                        {
                            // 최대값이면 추가한다.
                            highAbilityTypes.Add(aType);
                        }
                        else
                        {
                            // 현재보다 낮은 어빌리티 이므로 무시한다.
                        }
                    }
                    #endregion

                    // ( 검출된 타입 ) 에 적용된 스킬 찾기
                    for (var i = 0; i < detail.value.Count; ++i)
                    {
                        // Passes if any listed type is among the tied highest, so on a tie either
                        // type can trigger the skill.
                        PlayerAbilityType detailAType = (PlayerAbilityType)Enum.Parse(typeof(PlayerAbilityType), detail.value[i].ToString());
                        if(highAbilityTypes.Contains(detailAType))
                        {
                            return true;
                        }
                    }
                    return false;
                #endregion
                case ConditionType.SEASON:
                    #region season
                    for (var i = 0; i < detail.value.Count; ++i)
                    {
                        var season = (Season)Enum.Parse(typeof(Season), detail.value[i].ToString());					
                        if (season == player.PlayerOrigin.season)
                            return true;
                    }
                    return false;
                #endregion
                case ConditionType.CARDTYPE:
                    #region cardtype
				    for (var i = 0; i < detail.value.Count; ++i)
				    {
					    var card = (CardType)Enum.Parse(typeof(CardType), detail.value[i].ToString());					    
                        if (card == player.PlayerOrigin.cardType)
						    return true;
				    }
                    return false;
                #endregion
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Player list filter in which each empty list imposes no restriction; IsDefault and the
    /// Matches methods never read type.
    /// </summary>
    public class PlayerFilter
    {
        public PlayerFilterType type;
        public List<Season> seasons;
        public List<TeamOrigin> teams;
        public List<PlayerGrade> grades;
        public List<Position> positions;
        public List<LineupType> lineupTypes;
        public List<LevelFilterType> levelTypes;


        public bool excludeLocked;

        public PlayerFilter(PlayerFilterType type)
        {
            this.type = type;
            this.seasons = new List<Season>();
            this.teams = new List<TeamOrigin>();
            this.grades = new List<PlayerGrade>();
            this.positions = new List<Position>();
            this.lineupTypes = new List<LineupType>();
            this.levelTypes = new List<LevelFilterType>();
        }

        /// <summary>
        /// True when no criterion narrows the result. type is not part of the test, so a filter
        /// built by Create with preset positions is not default.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return (
                    this.seasons.Count <= 0
                    && this.teams.Count <= 0
                    && this.grades.Count <= 0
                    && this.positions.Count <= 0
                    && this.lineupTypes.Count <= 0
                    && this.levelTypes.Count <= 0
                    && !this.excludeLocked
                    );
            }
        }

        /// <summary>
        /// Builds an All-type filter restricted only to the given grades; calling it with no grades
        /// gives a default filter.
        /// </summary>
        public static PlayerFilter CreateGradeFilter(params PlayerGrade[] grades)
        {
            var filter = new PlayerFilter(PlayerFilterType.All);
            filter.grades.AddRange(grades);
            return filter;
        }

        /// <summary>
        /// Joins the elements' enum names with commas, so a list of two values gives their two
        /// names separated by a single comma.
        /// </summary>
        static string JoinEnumList<T>(List<T> list)
        {
            return String.Join(",", list.ConvertAll<string>(i => i.ToString()).ToArray());
        }

        private static string bif<T>(T i)
        {
            return i.ToString();
        }

        /// <summary>
        /// Only teams, grades and positions are sent. Seasons, lineup types, level types and
        /// excludeLocked stay out of the query and are applied only through Matches. Returns null
        /// rather than an empty string when nothing is set.
        /// </summary>
        public string ToQuery()
        {
            var query = new KeyValueList();

            if (this.teams.Count > 0)
                query.Add("teamOrigins", JoinEnumList(teams));

            if (this.grades.Count > 0)
                query.Add("playerGrades", JoinEnumList(grades));

            if (this.positions.Count > 0)
                query.Add("mainPositions", JoinEnumList(positions));

            return query.Count == 0 ? null : query.ToQuery();
        }

        public void ResetSeason()
        {
            this.seasons.Clear();
        }

        public void ResetTeams()
        {
            this.teams.Clear();
        }

        public void ResetGrades()
        {
            this.grades.Clear();
        }

        public void ResetPositions()
        {
            this.positions.Clear();
        }

        public void ResetLineupTypes()
        {
            this.lineupTypes.Clear();
        }

        public void ResetLevelTypes()
        {
            this.levelTypes.Clear();
        }

        public void ResetExcludeLocked()
        {
            this.excludeLocked = false;
        }

        /// <summary>
        /// Clears every criterion but keeps type, so IsDefault is true afterwards.
        /// </summary>
        public void Reset()
        {
            ResetSeason();
            ResetTeams();
            ResetGrades();
            ResetPositions();
            ResetLineupTypes();
            ResetLevelTypes();

            ResetExcludeLocked();
        }

        /// <summary>
        /// Each list is rebuilt, so the copy can be edited without changing the original's lists.
        /// </summary>
        public PlayerFilter Copy()
        {
            return new PlayerFilter(this.type)
            {
                seasons = new List<Season>(this.seasons),
                teams = new List<TeamOrigin>(this.teams),
                grades = new List<PlayerGrade>(this.grades),
                positions = new List<Position>(this.positions),
                lineupTypes = new List<LineupType>(this.lineupTypes),
                levelTypes = new List<LevelFilterType>(this.levelTypes),
                excludeLocked = this.excludeLocked,
            };
        }

        /// <summary>
        /// positions is replaced by the list for the given type, while the other lists stay empty.
        /// </summary>
        public static PlayerFilter Create(PlayerFilterType type)
        {
            return new PlayerFilter(type)
            {
                positions = PlayerFilterTypeUtils.GetPlayerPositions(type)
            };
        }

        /// <summary>
        /// Criteria are ANDed: season, team and grade must each pass. Position then passes on an
        /// empty list, or on a match with either the main or the sub position.
        /// </summary>
        private bool Matches(PlayerOrigin player)
        {
            if (0 < this.seasons.Count && !this.seasons.Contains(player.season))
            {
                return false;
            }

            if (this.teams.Count > 0 && !this.teams.Contains(player.teamOrigin))
            {
                return false;
            }

            if (this.grades.Count > 0 && !this.grades.Contains(player.grade))
            {
                return false;
            }

            if (0 == this.positions.Count)
            {
                return true;
            }
            if (this.positions.Contains(player.mainPosition))
            {
                return true;
            }
            if (player.subPosition != null)
            {
                if (this.positions.Contains((Position)player.subPosition))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Dispatches on runtime type. A Player also runs the lineup, lock and level checks, while
        /// any other object, including null, fails.
        /// </summary>
        public bool Matches(object player)
        {
            if (player is Player)
                return MatchesPlayer(player as Player);
            else if (player is PlayerOrigin)
                return MatchesPlayerOrigin(player as PlayerOrigin);

            return false;
        }

        public bool MatchesPlayerOrigin(PlayerOrigin player)
        {
            if (!this.Matches(player))
            {
                return false;
            }
            return true;
        }

        public bool MatchesPlayer(Player player)
        {
            if (!this.Matches(player.PlayerOrigin))
            {
                return false;
            }

            if (!this.Matches_LineupType(player))
            {
                return false;
            }

            if (this.excludeLocked && player.locked)
            {
                return false;
            }

            if (!this.Matches_Level(player))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Passes if the player is in any listed lineup. LineupType.NONE matches players with no
        /// lineups at all, so NONE plus another type selects unassigned players and that lineup's
        /// members.
        /// </summary>
        private bool Matches_LineupType(Player player)
        {
            if (0 < this.lineupTypes.Count)
            {
                foreach (LineupType lineupType in this.lineupTypes)
                {
                    if (lineupType == LineupType.NONE)
                    {
                        if (0 == player.lineupTypes.Count)
                            return true;
                    }
                    else
                    {
                        if (player.IsInLineup(lineupType))
                            return true;
                    }
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the set of allowed levels from the chosen buckets, then tests the player's level
        /// against it. Growth covers levels strictly between 1 and maxLevel: with maxLevel 5 it
        /// adds 2, 3 and 4, and with maxLevel 2 or less it adds nothing.
        /// </summary>
        private bool Matches_Level(Player player)
        {
            if (0 < this.levelTypes.Count)
            {
                var levels = new List<int>();
                foreach (LevelFilterType levelType in this.levelTypes)
                {
                    switch (levelType)
                    {
                        case LevelFilterType.Lv_1:
                            levels.Add(1);
                            break;

                        case LevelFilterType.Growth:
                            for (var i = 2; i < player.maxLevel; ++i)
                                levels.Add(i);
                            break;

                        case LevelFilterType.Lv_Max:
                            levels.Add(player.maxLevel);
                            break;
                    }
                }

                if (!levels.Contains(player.level))
                {
                    return false;
                }
            }
            return true;
        }
    }


    /// <summary>
    /// Album variant that matches only PlayerOrigin, and whose season list starts with
    /// CommonData.currentSeason instead of empty.
    /// </summary>
    public class PlayerFilter_Album
    {
        public PlayerFilterType type;
        public List<Season> seasons;
        public List<PlayerGrade> grades;
        public List<Position> positions;
        public List<CardType> cardTypes;

        public PlayerFilter_Album(PlayerFilterType type)
        {
            this.type = type;
            this.seasons = new List<Season>();
            // The current season is read at construction time, so a filter built earlier keeps the
            // season that was current then.
            this.seasons.Add( CommonData.currentSeason );            
            this.grades = new List<PlayerGrade>();
            this.positions = new List<Position>();
            this.cardTypes = new List<CardType>();
        }

        /// <summary>
        /// Default means exactly the current season and no other criteria; a cleared season list,
        /// which matches every season, is not counted as default.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return 
                  (
                    this.seasons.Count == 1 && this.seasons.Contains( CommonData.currentSeason )                    
                    && this.grades.Count <= 0
                    && this.positions.Count <= 0
                    && !(this.cardTypes.Count > 0)
                  );
            }
        }

   

        /// <summary>
        /// Restores the current season rather than leaving the list empty.
        /// </summary>
        public void ResetSeason()
        {
            this.seasons.Clear();
            this.seasons.Add( CommonData.currentSeason );
        }

        public void ResetGrades()
        {
            this.grades.Clear();
        }

        public void ResetPositions()
        {
            this.positions.Clear();
        }

        public void ResetCardTypes()
        {
            this.cardTypes.Clear();
        }

        public void Reset()
        {
            ResetSeason();
            ResetGrades();
            ResetPositions();
            ResetCardTypes();
        }

        /// <summary>
        /// The constructor adds the current season, but the initializer then replaces seasons with
        /// a copy of this filter's list.
        /// </summary>
        public PlayerFilter_Album Copy()
        {
            return new PlayerFilter_Album(this.type)
            {
                seasons = new List<Season>(this.seasons),
                grades = new List<PlayerGrade>(this.grades),
                positions = new List<Position>(this.positions),
                cardTypes = new List<CardType>(this.cardTypes),
            };
        }

        public static PlayerFilter_Album Create(PlayerFilterType type)
        {
            return new PlayerFilter_Album(type)
            {
                positions = PlayerFilterTypeUtils.GetPlayerPositions(type)
            };
        }

        /// <summary>
        /// Same rules as PlayerFilter's origin match, with card type checked in place of team.
        /// </summary>
        private bool Matches( PlayerOrigin origin )
        {
            if (this.seasons.Count > 0 && !this.seasons.Contains( origin.season ))
            {
                return false;
            }


            if (this.grades.Count > 0 && !this.grades.Contains( origin.grade ))
            {
                return false;
            }

            if (this.cardTypes.Count > 0 && !this.cardTypes.Contains(origin.cardType))
            {
                return false;
            }

            if (0 == this.positions.Count)
            {
                return true;
            }            
            
            if ( this.positions.Contains( origin.mainPosition ))
            {
                return true;
            }
            if (origin.subPosition != null)
            {
                if ( this.positions.Contains( (Position)origin.subPosition ) )
                {
                    return true;
                }
            }

            return false;            
        }

        /// <summary>
        /// Only PlayerOrigin instances are tested; a Player or any other object fails.
        /// </summary>
        public bool Matches(object player)
        {
            if (player is PlayerOrigin)
                return Matches(player as PlayerOrigin);

            return false;
        }
    }
}
