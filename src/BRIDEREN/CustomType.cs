/*
 * Collects player-list helpers and data classes mapped to JSON. The filter-type extensions return
 * cached filters and fresh copies of position and growth-type lists. The sort comparisons feed
 * PlayerSortOption, which applies the chosen field and direction, then fixed tie-breakers down to
 * the id. Plain classes carry requests and responses for help, errors, sessions, emblems,
 * currencies, events and friends. In the second namespace block, GachaProduct turns remaining
 * seconds from the server into local deadlines so its countdowns keep falling between reads, and
 * the odds entries build their localized headers on demand.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using BRIDEREN;
using UnityEngine;
using Valvador.LitJson;

namespace BRIDEREN
{

	/// <summary>
	/// プレイヤーリストの絞り込み種別
	/// </summary>
	public static class PlayerFilterTypeUtils
	{
		/// <summary>
		/// Each filter is built once when the class initializes, and GetFilter returns these same
		/// instances on every call instead of creating new ones.
		/// </summary>
		static PlayerFilter AllFilter = PlayerFilter.Create(PlayerFilterType.All);
		static PlayerFilter BatterFilter = PlayerFilter.Create(PlayerFilterType.Batter);
		static PlayerFilter PitcherFilter = PlayerFilter.Create(PlayerFilterType.Pitcher);
		static PlayerFilter StartingPitcherFilter = PlayerFilter.Create(PlayerFilterType.StartingPitcher);
		static PlayerFilter ReliefPitcherFilter = PlayerFilter.Create(PlayerFilterType.ReliefPitcher);

		/// <summary>
		/// フィルターの取得
		/// </summary>
		public static PlayerFilter GetFilter(this PlayerFilterType type)
		{
			// Each listed type maps to its cached filter; any other PlayerFilterType value falls
			// out of the switch and yields null.
			switch (type)
			{
				case PlayerFilterType.All:
					return AllFilter;
				case PlayerFilterType.Batter:
					return BatterFilter;
				case PlayerFilterType.Pitcher:
					return PitcherFilter;
				case PlayerFilterType.StartingPitcher:
					return StartingPitcherFilter;
				case PlayerFilterType.ReliefPitcher:
					return ReliefPitcherFilter;
			}
			return null;
		}

		/// <summary>
		/// 選手ポジション一覧の取得
		/// </summary>
		public static List<Position> GetPlayerPositions(this PlayerFilterType type)
		{
			// Every branch returns a new list copied from its source, so callers can add or remove
			// entries without changing the collections held by PositionUtils; an unlisted type
			// returns null.
			switch (type)
			{
				case PlayerFilterType.All:
					// Enum.GetValues returns an array whose runtime type is Position[], so the
					// cast succeeds and All gets every declared Position value.
					return new List<Position>((Position[])Enum.GetValues(typeof(Position)));
				case PlayerFilterType.Batter:
					return new List<Position>(PositionUtils.Batters);
				case PlayerFilterType.Pitcher:
					return new List<Position>(PositionUtils.Pitchers);
				case PlayerFilterType.StartingPitcher:
					return new List<Position>(PositionUtils.StartingPitchers);
				case PlayerFilterType.ReliefPitcher:
					return new List<Position>(PositionUtils.ReliefPitchers);
			}
			return null;
		}

		/// <summary>
		/// 選手成長タイプ一覧の取得
		/// </summary>
		public static List<PlayerGrowthType> GetPlayerGrowthTypes(this PlayerFilterType type)
		{
			
			// As with positions, each call copies into a new list, and an unlisted type gives
			// null.
			switch (type)
			{
				case PlayerFilterType.All:
					return new List<PlayerGrowthType>((PlayerGrowthType[])Enum.GetValues(typeof(PlayerGrowthType)));
				case PlayerFilterType.Batter:
					return new List<PlayerGrowthType>(PlayerGrowthTypeUtils.BatterGrowthTypes);
				case PlayerFilterType.Pitcher:
				// Starting and relief pitchers do not narrow the growth types: all three pitcher
				// filters share the pitcher set.
				case PlayerFilterType.StartingPitcher:
				case PlayerFilterType.ReliefPitcher:
					return new List<PlayerGrowthType>(PlayerGrowthTypeUtils.PitcherGrowthTypes);
			}
			return null;
		}

	}

	/// <summary>
	/// パワー系パラメータ（PP,JP,LV)保持用クラス
	/// </summary>
	public class PlayerPowerProperty
	{
		/// <summary>
		/// Both dictionaries start null and nothing here allocates them, so whoever fills this
		/// object must create them before adding entries.
		/// </summary>
		public Dictionary<PlayerGrade, int> grades = null;
		public Dictionary<Season, int> seasons = null;
		public int level = 0;
		public int limitpass = 0;
		public int training = 0;
		public int ability = 0;
	}

    public static class PlayerSortFieldUtils
    {
        /// <summary>
        /// Always reports a tie, so sorting by None leaves the order entirely to the tie-breakers
        /// in PlayerSortOption.
        /// </summary>
        public static int CompareNone(Player player1, Player player2)
        {
            return 0;
        }

        public static int CompareGrade(Player player1, Player player2)
        {
            // Players are ranked by the grade of their PlayerOrigin, through the origin overload
            // below.
            return CompareGrade(player1.PlayerOrigin, player2.PlayerOrigin);
        }

        public static int CompareLevel(Player player1, Player player2)
        {
            return player1.level.CompareTo(player2.level);
        }

        public static int ComparePP(Player player1, Player player2)
        {
            // Both sides call GetPP with a null LineupPosition, so the two players are measured on
            // the same basis.
            return player1.GetPP(new LineupPosition?()).CompareTo(player2.GetPP(new LineupPosition?()));
        }

        public static int CompareCreateTime(Player player1, Player player2)
        {
            return player1.createDtm.CompareTo(player2.createDtm);
        }

        public static int CompareNone(PlayerOrigin player1, PlayerOrigin player2)
        {
            return 0;
        }

        public static int ComparePP(PlayerOrigin player1, PlayerOrigin player2)
        {
            return player1.GetPP().CompareTo(player2.GetPP());
        }

        public static int CompareGrade(PlayerOrigin player1, PlayerOrigin player2)
        {
            return player1.grade.CompareTo(player2.grade);
        }

        public static int CompareValue(PlayerOrigin player1, PlayerOrigin player2)
        {
            return player1.value.CompareTo(player2.value);
        }

        /// <summary>
        /// Returns null for any field without a case. PlayerSortOption invokes the result without a
        /// null check, so its sortBy must be one of the five listed fields when sorting players.
        /// </summary>
        public static Comparison<Player> GetPlayerComparison(this PlayerSortField field)
        {
            switch (field)
            {
                case PlayerSortField.None:
                    return new Comparison<Player>(CompareNone);
                case PlayerSortField.Grade:
                    return new Comparison<Player>(CompareGrade);
                case PlayerSortField.Level:
                    return new Comparison<Player>(CompareLevel);
                case PlayerSortField.PP:
                    return new Comparison<Player>(ComparePP);
                case PlayerSortField.CreateTime:
                    return new Comparison<Player>(CompareCreateTime);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only None, Grade and PP have origin comparisons. Level and CreateTime fall to default
        /// and give null, so sorting origins needs sortBy to be one of those three.
        /// </summary>
        public static Comparison<PlayerOrigin> GetPlayerOriginComparison(this PlayerSortField field)
        {
            switch (field)
            {
                case PlayerSortField.None:
                    return new Comparison<PlayerOrigin>(CompareNone);
                case PlayerSortField.Grade:
                    return new Comparison<PlayerOrigin>(CompareGrade);
                case PlayerSortField.PP:
                    return new Comparison<PlayerOrigin>(ComparePP);
                default:
                    return null;
            }
        }
    }
    /// <summary>
    /// Implements both comparers so that one saved option can order full players and player origins
    /// with the same field and direction.
    /// </summary>
    public class PlayerSortOption : IComparer<Player>, IComparer<PlayerOrigin>
    {
        public PlayerSortOrder sortOrder;
        public PlayerSortField sortBy;
        public bool IsDefault
        {
            get
            {
                // Default means the zero value of the order enum together with no sort field.
                return sortOrder == default(PlayerSortOrder) && sortBy == PlayerSortField.None;
            }
        }
        public List<PlayerSortField> disableSortField = new List<PlayerSortField>();

        /// <summary>
        /// Only the chosen field honors sortOrder, and any order other than Ascending negates it.
        /// The fallbacks are fixed: higher grade first, then higher level, then later creation
        /// time, and finally ascending id. Example: sorting by Level ascending with two level-5
        /// players of grades 3 and 4, the level step gives 0; CompareGrade gives -1 for the grade-3
        /// player, which is negated to 1, so the grade-4 player comes first.
        /// </summary>
        public int Compare(Player x, Player y)
        {
            int result = PlayerSortFieldUtils.GetPlayerComparison(sortBy)(x, y);
            if (result != 0)
                return sortOrder == PlayerSortOrder.Ascending ? result : -result;

            result = PlayerSortFieldUtils.CompareGrade(x, y);
            if (result != 0)
                return -result;

            result = PlayerSortFieldUtils.CompareLevel(x, y);
            if (result != 0)
                return -result;

            result = PlayerSortFieldUtils.CompareCreateTime(x, y);
            if (result != 0)
                return -result;
			
			// The id breaks any remaining tie, so players with distinct ids never compare equal
			// and repeated sorts give the same order.
			return x.id.CompareTo(y.id);
        }

        /// <summary>
        /// Same pattern for origins: the chosen field with its direction, then grade descending,
        /// then origin id ascending.
        /// </summary>
        public int Compare(PlayerOrigin x, PlayerOrigin y)
        {
            int result = PlayerSortFieldUtils.GetPlayerOriginComparison(sortBy)(x, y);
            if (result != 0)
                return sortOrder == PlayerSortOrder.Ascending ? result : -result;
            result = PlayerSortFieldUtils.CompareGrade(x, y);
            if (result != 0)
                return -result;
            return x.playerOriginId.CompareTo(y.playerOriginId);
        }

        /// <summary>
        /// Reads the option saved under key through PrefsUtils, passing null as the default. Save
        /// stores this instance under the key it is given, so both sides must use the same key
        /// string.
        /// </summary>
        public static PlayerSortOption Load(string key)
        {
            return PrefsUtils.GetObject<PlayerSortOption>(key, null);
        }

        public void Save(string key)
        {
            PrefsUtils.SetObject(key, this);
        }

        public PlayerSortOption Copy()
        {
            // MemberwiseClone is shallow: the copy gets its own sortOrder and sortBy, but shares
            // the same disableSortField list object with the original.
            return (PlayerSortOption)MemberwiseClone();
        }
    }

	/// <summary>
	/// プレイヤー取得時の未取得時保持クラス
	/// </summary>
	public class UnknownPlayer
	{
		public long playerId;
		public long playerOriginId;
		PlayerOrigin playerOrigin = null;
		public UnknownPlayer(long playerId, long playerOriginId)
		{
			this.playerId = playerId;
			this.playerOriginId = playerOriginId;
		}
		/// <summary>
		/// Resolves the origin on the first read and caches it. While the lookup returns null
		/// nothing is cached, so each later read searches again.
		/// </summary>
		public PlayerOrigin PlayerOrigin
		{
			get
			{
				if (playerOrigin == null)
				{
					playerOrigin = CommonData.FindPlayerOrigin(playerOriginId);
				}
				return playerOrigin;
			}
		}
	}

	/// <summary>
	/// Help request body; each field is serialized under the short key in its JsonProperty.
	/// </summary>
	public class UserHelpParam
	{
		[JsonProperty("htp")]
		public HelpType helpType;

		[JsonProperty("sbj")]
		public string subject;

		[JsonProperty("cnt")]
		public string content;

		[JsonProperty("eml")]
		public string email;

		/// <summary>
		/// Holds a list, so one request can carry several phone number strings.
		/// </summary>
		[JsonProperty("pnm")]
		public List<string> phoneNumber;

		public enum HelpType
		{
			ACCOUNT,
			EXECUTE,
			PAYMENT,
			ERROR,
			REPAIR,
			ETC,
			NONE,
		}
	}

	/// <summary>
	/// エラー情報
	/// </summary>
	public class ErrorResult
	{
		/// <summary>
		/// Error details: a numeric code, message text, an ErrorAction, and start and end values
		/// held as long integers.
		/// </summary>
		[JsonProperty("cod")]
		public int code;
		[JsonProperty("msg")]
		public string message;
		[JsonProperty("eac")]
		public ErrorAction errorAction;
		[JsonProperty("sdt")]
		public long startDtm;
		[JsonProperty("edt")]
		public long endDtm;
	}

	/// <summary>
	/// セッションデータ
	/// </summary>
	public class Session
	{
		[JsonProperty("sid")]
		public string sessionId;
		[JsonProperty("uid")]
		public long userId;
		[JsonProperty("cvs")]
		public string clientVersion;
		[JsonProperty("otp")]
		public OsType osType;
		[JsonProperty("ahs")]
		public string assetHash;
	}

	/// <summary> 
	/// エンブレム取得情報画面 
	/// </summary> 
	public class EmblemItem
	{
		[JsonProperty("eid")]
		public long emblemId;
		[JsonProperty("own")]
		public bool own;
	}

	public static class CostCurrencyTypeUtils
	{
		/// <summary>
		/// Gold and Diamond map to fixed sprite names. Both ticket types cast param to PlayerGrade,
		/// which unboxes it, so param must be a boxed PlayerGrade: null throws
		/// NullReferenceException and any other type throws InvalidCastException. The grade's code
		/// is appended to the prefix, so a training ticket yields ticket_training_ followed by
		/// GetCode of the grade. Any other currency returns an empty string.
		/// </summary>
		public static string GetSpriteName(this CostCurrencyType type, object param = null)
		{
			string result = string.Empty;
			switch (type)
			{
				case CostCurrencyType.Gold:
					result = "main_coin_icon";
					break;

				case CostCurrencyType.Diamond:
					result = "main_dia_icon";
					break;

				case CostCurrencyType.LimitTicket:
					PlayerGrade limitPlayerGrade = (PlayerGrade)param;
					result = string.Format("ticket_{0}", PlayerGradeUtils.GetCode(limitPlayerGrade));
					break;

				case CostCurrencyType.TrainingTicket:
					PlayerGrade trainingPlayerGrade = (PlayerGrade)param;
					result = string.Format("ticket_training_{0}", trainingPlayerGrade.GetCode());
					break;
			}

			return result;
		}
	}

	//通貨情報
	public class CostCurrencyData
	{
		public CostCurrencyType type;
		public int amount;
		/// <summary>
		/// Untyped extra value; for ticket currencies, the param of GetSpriteName must hold a
		/// PlayerGrade.
		/// </summary>
		public object param;
	}

	//おいくら不足情報
	public class CostCurrencyInfo
	{
		/// <summary>
		/// The text fields start empty and datas starts as an empty list, so a new instance can be
		/// filled or shown without null checks.
		/// </summary>
		public string title = string.Empty;
		public string desc = string.Empty;
		public string okBtn = string.Empty;
		public List<CostCurrencyData> datas = new List<CostCurrencyData>();
	}

	public static class GameModeUtils
	{
		public static string GetText(this GameMode mode)
        {
            // Returns the text registered for the mode through TextAttribute.
            return TextAttribute.GetText<GameMode>(mode);
        }
    }

	public static class MatchTypeUtils
	{
		public static string GetSpriteName(this MatchType type)
		{
			// Only rival, friend and special have sprites; any other MatchType returns null, so
			// callers must handle a missing name.
			switch (type)
			{
				case MatchType.RIVAL:
					return "txt_rival";

				case MatchType.FRIEND:
					return "txt_friend";

				case MatchType.SPECIAL:
					return "txt_spacial";
			}

			return null;
		}
	}

	public class EventModeBridge
	{
		/// <summary>
		/// Start and end arrive as DateTime values; the remaining keys describe an image, with its
		/// width and height, and a link.
		/// </summary>
		[JsonProperty("ete")]
		public EventModeType eventType;
		//イベント開始日時
		[JsonProperty("sdt")]
		public DateTime startDtm;
		//イベント終了日時
		[JsonProperty("edt")]
		public DateTime endDtm;
		//画像URL
		[JsonProperty("imu")]
		public string imageUrl;
		//横幅
		[JsonProperty("iwt")]
		public int imageWidth;
		//縦幅
		[JsonProperty("ihg")]
		public int imageHeight;
		//URL
		[JsonProperty("lur")]
		public string linkUrl;
	}

	public class FriendSearchParam
	{
		[JsonProperty("fst")]
		public FriendSearchType friendSearchType;

		[JsonProperty("kwd")]
		public string keyword;
	}

	/// <summary>
	/// フレンドデータ保持用
	/// </summary>
	public  class FriendData
	{
		/// <summary>
		/// Friend entry; the two DateTime fields record the friend's last login and the time of the
		/// request.
		/// </summary>
		[JsonProperty("fdi")]
		public long id;

		[JsonProperty("fai")]
		public string authId;

		[JsonProperty("nme")]
		public string teamName;

		[JsonProperty("sts")]
		public FriendStatus status;

		[JsonProperty("lvl")]
		public int level;

		[JsonProperty("fll")]
		public DateTime lastLogin;

		[JsonProperty("rdm")]
		public DateTime requestDtm;

		[JsonProperty("ptm")]
		public TeamOrigin preferedTeam;

		[JsonProperty("sdb")]
		public bool sendable;

		[JsonProperty("rcv")]
		public bool receivable;

		[JsonProperty("eid")]
		public long emblemId;

		[JsonProperty("tpw")]
		public int teamPower;
	}

	/// <summary>
	/// フレンド画面取得用
	/// </summary>
	public class FriendViewResponse
	{
		/// <summary>
		/// 最大フレンド数
		/// </summary>
		[JsonProperty("maf")]
		public int maxFriend;

		/// <summary>
		///フレンド申請最大数
		/// </summary>
		[JsonProperty("mar")]
		public int maxFriendRequest;

		/// <summary>
		/// 最大フレンド検索数
		/// </summary>
		[JsonProperty("mas")]
		public int maxFriendSearch;

		/// <summary>
		/// 招待イベント準備済状態かどうか。
		/// </summary>
		[JsonProperty("ieo")]
		public bool invitedEventOpened;

		/// <summary>
		/// The four lists hold current friends, recommendations, received requests and sent
		/// requests, each as FriendData.
		/// </summary>
		[JsonProperty("frl")]
		public List<FriendData> friendList;

		[JsonProperty("fsl")]
		public List<FriendData> recommandList;

		[JsonProperty("rdl")]
		public List<FriendData> receivedList;

		[JsonProperty("rql")]
		public List<FriendData> sentList;

		/// <summary>
		/// Returns 0 instead of throwing when friendList is null.
		/// </summary>
		public int friendCount { get { return friendList != null ? friendList.Count : 0; } }
	}

}


namespace BRIDEREN
{
	/// <summary>
	/// Product entry for one gacha: costs and counts for the single and ten pulls, odds lists, step
	/// data and three countdowns.
	/// </summary>
	public class GachaProduct
	{
		/// <summary>
		/// 商品ID
		/// </summary>
		[JsonProperty("pid")]
		public string productId;

		/// <summary>
		/// 商品タイプ
		/// </summary>
		[JsonProperty("pte")]
		public ProductType productType;

		/// <summary>
		/// 対象ショップタイプ
		/// </summary>
		[JsonProperty("st")]
		public ShopType shopType;

		/// <summary>
		/// スタンプタイプ
		/// </summary>
		[JsonProperty("ste")]
		public StampType stampType;

		/// <summary>
		/// ガチャタイプ
		/// </summary>
		[JsonProperty("gte")]
		public GachaType gachaType;

		/// <summary>
		/// 画像URL
		/// </summary>
		[JsonProperty("imu")]
		public string imageUrl;

		/// <summary>
		/// 画像横幅
		/// </summary>
		[JsonProperty("iwt")]
		public long imageWidth;

		/// <summary>
		/// 画像縦幅
		/// </summary>
		[JsonProperty("iht")]
		public long imageHeight;

		/// <summary>
		/// 1回引き有無
		/// </summary>
		[JsonProperty("p1g")]
		public bool pick1Gacha;
		/// <summary>
		/// 10回引き有無
		/// </summary>
		[JsonProperty("p10g")]
		public bool pick10Gacha;

		/// <summary>
		/// 必要アイテムID現在ガチャ無料回数使用時0
		/// </summary>
		[JsonProperty("p1nii")]
		public int pick1needItemId;
		/// <summary>
		/// 必要アイテム数現在ガチャ無料回数使用時0
		/// </summary>
		[JsonProperty("p1nic")]
		public int pick1needItemCount;

		/// <summary>
		/// 必要アイテムID現在ガチャ無料回数使用時0
		/// </summary>
		[JsonProperty("p10nii")]
		public int pick10needItemId;
		/// <summary>
		/// 必要アイテム数現在ガチャ無料回数使用時0
		/// </summary>
		[JsonProperty("p10nic")]
		public int pick10needItemCount;

		/// <summary>
		/// Each limit pairs with a user count below; the Remain properties subtract the user's
		/// count from the limit.
		/// </summary>
		[JsonProperty("p1lbc")]
		public int pick1LimitBuyCount;
		[JsonProperty("p10lbc")]
		public int pick10LimitBuyCount;

		[JsonProperty("p1ubc")]
		public int pick1UserBuyCount;
		[JsonProperty("p10ubc")]
		public int pick10UserBuyCount;

		[JsonProperty("p1ubcv")]
		public bool pick1UserBuyCountVisible;
		[JsonProperty("p10ubcv")]
		public bool pick10UserBuyCountVisible;

		/// <summary>
		/// The user's free counts are subtracted from the free counts in Pick1RemainFreeBuyCount
		/// and Pick10RemainFreeBuyCount.
		/// </summary>
		[JsonProperty("p1ufbc")]
		public int pick1UserFreeBuyCount;
		[JsonProperty("p10ufbc")]
		public int pick10UserFreeBuyCount;
		
		[JsonProperty("p1fbc")]
		public int pick1FreeBuyCount;
		[JsonProperty("p10fbc")]
		public int pick10FreeBuyCount;
		/// <summary>
		/// 特別記載事項
		/// </summary>
		[JsonProperty("dsc")]
		public string description;

		/// <summary>
		/// ガチャ終了日
		/// </summary>
		[JsonProperty("esd")]
		public long? endSaleDate;

		/// <summary>
		/// プレイヤー抽選率保持リスト
		/// </summary>
		[JsonProperty("pts")]
		public List<GachaPercentageInfo> percentages;
		/// <summary>
		/// ステップの確率リスト
		/// </summary>
		[JsonProperty("sps")]
		public Dictionary<int, List<GachaPercentageInfo>> stepPercentages;
		/// <summary>
		/// ステップの選手リスト
		/// </summary>
		[JsonProperty("spi")]
		public Dictionary<int, List<long>> stepPlayerOriginIds;

		/// <summary>
		/// 獲得可能プレイヤー系ID一覧
		/// </summary>
		[JsonProperty("poi")]
		public List<long> playerOriginIds;

		/// <summary>
		/// 現在ステップ数
		/// </summary>
		[JsonProperty("cst")]
		public int currentStep;
		/// <summary>
		/// 最大ステップ数
		/// </summary>
		[JsonProperty("mst")]
		public int maxStep;

		[JsonProperty("srt")]
		public bool stepRotation;

		/// <summary>
		/// Absolute local deadlines behind the three countdown properties; null means no countdown.
		/// </summary>
		DateTime? remainFreeTime_Pick1;
		DateTime? remainFreeTime_Pick10;
		DateTime? remainResetFreeTime;

		/// <summary>
		/// 残り1回無料時間
		/// </summary>
		[JsonProperty("rp1ft")]
		public int remainPick1FreeTime
		{
			// Returns the whole seconds left, rounded up and never below 0, or -1 when no deadline
			// is set. Example: set to 90 at time T, a read at T plus 30.2 seconds gives ceil(59.8)
			// = 60, and any read after T plus 90 gives 0.
			get
			{
				if (remainFreeTime_Pick1.HasValue)
				{
					return Mathf.Max(Mathf.CeilToInt((float)(remainFreeTime_Pick1.Value - DateTime.Now).TotalSeconds), 0); ;
				}
				return -1;
			}
			// Deserializing stores Now plus the given seconds rather than the number itself, so
			// later reads count down, while a negative value clears the deadline. The deadline
			// rests on the device's local clock, so changing that clock shifts the countdown.
			set
			{
				if (value >= 0)
				{
					remainFreeTime_Pick1 = DateTime.Now.AddSeconds(value);
				}
				else
				{
					remainFreeTime_Pick1 = null;
				}
			}
		}

		/// <summary>
		/// 残り10回無料時間
		/// </summary>
		[JsonProperty("rp10ft")]
		public int remainPick10FreeTime
		{
			// Same countdown rule as the single pull: seconds left rounded up, clamped at 0, and
			// -1 when unset.
			get
			{
				if (remainFreeTime_Pick10.HasValue)
				{
					return Mathf.Max(Mathf.CeilToInt((float)(remainFreeTime_Pick10.Value - DateTime.Now).TotalSeconds), 0); ;
				}
				return -1;
			}
			set
			{
				if (value >= 0)
				{
					remainFreeTime_Pick10 = DateTime.Now.AddSeconds(value);
				}
				else
				{
					remainFreeTime_Pick10 = null;
				}
			}
		}

		/// <summary>
		/// 履歴リセットまでの残り時間
		/// </summary>
		[JsonProperty("rrh")]
		public int remainResetHistoryTime
		{
			// Same rule applies to the time until the history reset.
			get
			{
				if (remainResetFreeTime.HasValue)
				{
					return Mathf.Max(Mathf.CeilToInt((float)(remainResetFreeTime.Value - DateTime.Now).TotalSeconds), 0); ;
				}
				return -1;
			}
			set
			{
				if (value >= 0)
				{
					remainResetFreeTime = DateTime.Now.AddSeconds(value);
				}
				else
				{
					remainResetFreeTime = null;
				}
			}
		}

		// 無料枠を考慮した残り回数を取得
		public int Pick1RemainFreeBuyCount
		{
			// The result is not clamped: if the user's count exceeds the free count it goes
			// negative, e.g. 1 - 2 = -1.
			get { return pick1FreeBuyCount - pick1UserFreeBuyCount; }
		}
		public int Pick10RemainFreeBuyCount
		{
			get { return pick10FreeBuyCount - pick10UserFreeBuyCount; }
		}

		//残り購入回数取得
		public int Pick1RemainLimitBuyCount
		{
			// Limit minus the count bought, e.g. a limit of 5 with 3 bought gives 2; this is also
			// unclamped.
			get { return pick1LimitBuyCount - pick1UserBuyCount; }
		}
		public int Pick10RemainLimitBuyCount
		{
			get { return pick10LimitBuyCount - pick10UserBuyCount; }
		}

		// 今のステップ数を返す
		public string DisplayCurrentStep
		{
			// Caps the shown step at maxStep: currentStep 6 with maxStep 5 displays 5, while 3
			// displays 3.
			get { return currentStep > maxStep ? maxStep.ToString() : currentStep.ToString(); }
		}
	}

	public class GachaProductRespone
	{
		//通常ガチャ
		public List<GachaProduct> gachaNormals;

		//シーズンガチャ
		public List<GachaProduct> gachaSeasons;

		//マイレージ交換ガチャ
		public List<GachaProduct> gachaMileage;
	}

	//チュートリアルガチャ取得
	public class GachaProductRespone_Tutorial
	{
		public List<Player> players;
		public List<GachaProduct> gachaNormals;
	}

    /// <summary>
    /// Odds for one pull pattern: the five rate fields give a rate for each card rarity, and
    /// Description builds a localized header for the entry.
    /// </summary>
    public class GachaPercentageInfo
    {
        [JsonProperty("cct")]
        public GachaConsecutiveType consecutiveType;

        [JsonProperty("pct")]
        public int pickCount;

        [JsonProperty("cte")]
        public GachaCardType cardType;

        [JsonProperty("gct")]
        public GachaConditionType conditionType;

        [JsonProperty("nrt")]
        public double nRate;

        [JsonProperty("rrt")]
        public double rRate;

        [JsonProperty("srr")]
        public double srRate;

        [JsonProperty("ssrr")]
        public double ssrRate;

        [JsonProperty("urr")]
        public double urRate;

        public string Description
        {
            get
            {
                string header = string.Empty;
                string countInfo = string.Empty;
                string cardTypeInfo = string.Empty;
                // A single pull uses one fixed header; every other consecutive type builds its
                // header from a count text and a card type text.
                if (consecutiveType == GachaConsecutiveType.PICK1)
                {
                    header = Localization.Get("gacha_info_rate_popup_text02");
                }
                else
                {
                    countInfo = Localization.Get("gacha_info_rate_popup_text03");
                    // NORMAL picks text05, and any other card type picks text06.
                    cardTypeInfo = cardType == GachaCardType.NORMAL ? Localization.Get("gacha_info_rate_popup_text05") : Localization.Get("gacha_info_rate_popup_text06");

                    // With no positive pick count, the header is just the count text and the card
                    // type; a positive count inserts a formatted count between them.
                    if (pickCount <= 0)
                    {
                        header = string.Format("{0} {1}", countInfo, cardTypeInfo);
                    }
                    else
                    {
                        string tmp = string.Empty;
                        // EQUAL formats pickCount with text04 and any other condition uses text07.
                        // For example, pickCount 10 with EQUAL gives the text03 string, a colon,
                        // text04 filled with 10, then the card type text.
                        if (conditionType == GachaConditionType.EQUAL)
                        {
                            tmp = string.Format(Localization.Get("gacha_info_rate_popup_text04"), pickCount);
                            header = string.Format("{0} : {1} {2}", countInfo, tmp, cardTypeInfo);
                        }
                        else
                        {
                            tmp = string.Format(Localization.Get("gacha_info_rate_popup_text07"), pickCount);
                            header = string.Format("{0} : {1} {2}", countInfo, tmp, cardTypeInfo);
                        }
                    }
                }
                return header;
            }
        }
    }

    /// <summary>
    /// Adds an item id and player origin ids to the odds entry; poi is the same key that
    /// GachaProduct uses for its obtainable origin ids.
    /// </summary>
    public class PackageProductPercentageInfo : GachaPercentageInfo
    {
        [JsonProperty("iid")]
        public int itemId;

        [JsonProperty("poi")]
        public List<long> playerOriginIds;

        public string itemName
        {
            get
            {
                // Looks the item up on every read and gives an empty string when it is not found.
                ItemData itemData = CommonData.gameData.GetItemData(itemId);
                return itemData != null ? itemData.Name : string.Empty;
            }
        }
    }

	//ガチャ抽選リクエストパラメータ
	public class GachaObtainParams
	{
		//通常ガチャならガチャNO　PickupならガチャNOとPlayerNot、SP ならガチャNO
		[JsonProperty("pid")]
		public string productId;

		/// <summary>
		/// Sent under p10g along with the product id when requesting a draw.
		/// </summary>
		[JsonProperty("p10g")]
		public bool pick10Gacha;
	}

}
