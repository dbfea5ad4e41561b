/*
 * Keeps the live state of a baseball game: ball-count lookups, batting records mapped to JSON,
 * per-player batting and pitching counters, and the lineup that owns the players. IngameLineup
 * holds IngamePlayer objects, and each player owns one IngameBatterStat and one IngamePitcherStat.
 * UpdateOffenseStat and UpdateDefenseStat take the batting, running, pitching, allowed-run and
 * fielding entries of a PaResult and add each one to the stats of the player id it names.
 * Substitutions set the players' Playing flags and the lists of who has played. A player's buffs
 * exist only between BeginPA and EndPA.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Valvador.LitJson;

namespace BRIDEREN {
	public static class BallCountUtils
	{
		/// <summary>
		/// Reads the attribute by reflection from the enum field whose name is code.ToString().
		/// GetBall and GetStrike use the result directly, so every BallCount member they are given
		/// needs a BallCountAttribute.
		/// </summary>
		private static BallCountAttribute GetAttribute(BallCount code) {
			return Attribute.GetCustomAttribute(typeof(BallCount).GetField(code.ToString()), typeof(BallCountAttribute)) as BallCountAttribute;
		}
		public static int GetBall(this BallCount ballCount)
		{
			return GetAttribute(ballCount).Ball;
		}

		public static int GetStrike(this BallCount ballCount)
		{
			return GetAttribute(ballCount).Strike;
		}

		/// <summary>
		/// Checks every enum member in turn, using two reflection lookups per member, and returns
		/// the first one whose ball and strike both match. If no member matches, for example a ball
		/// value no attribute carries, the result falls back to B0S0.
		/// </summary>
		public static BallCount ToBallCount(int ball, int strike)
		{
			foreach (BallCount e in Enum.GetValues (typeof(BallCount))) {
				if (e.GetBall () == ball && e.GetStrike () == strike) {
					return e;
				}
			}
			return BallCount.B0S0;
		}
	}

	public class BattedBall
	{
		[JsonProperty("dir")]
		public float direction;
		[JsonProperty("ang")]
		public float launchAngle;
		[JsonProperty("spd")]
		public float launchSpeed;
	}

	public class Batting
	{
		[JsonProperty("pid")]
        public long playerId;
		[JsonProperty("s")]
		public Swing swing;
		/// <summary>
		/// Nullable, so a record can have no fielder.
		/// </summary>
		[JsonProperty("f")]
		public IngamePosition? fielder;
		[JsonProperty("b")]
		public BattedBall battedBall;
        [JsonProperty("t")]
        [JsonEnum(Option = JsonEnumOptions.UseAlias)] // 데이터의 문자열 값과, 정의된 명칭이 달라서 별칭으로 파싱하기.
        public OffensiveTactics? tactic;
        [JsonProperty("st")]
        public bool specialTactic;
    }

	public class IngameBatterStat {

		/// <summary>
		/// Holds every non-NONE PaResult, oldest first; it is only appended to, by
		/// UpdateBattingStat.
		/// </summary>
		List<PaResult> results = new List<PaResult> ();

		public IngameBatterStat() {
		}

		public int AB {
			get;
			private set;
		}

		public int H {
			get;
			private set;
		}

		public int HR {
			get;
			private set;
		}

		public int B {
			get;
			private set;
		}

		public int R {
			get;
			private set;
		}

		public int RBI {
			get;
			private set;
		}

		public int SB {
			get;
			private set;
		}

		public int CS {
			get;
			private set;
		}

		public int SB2 {
			get;
			private set;
		}

		public int CS2 {
			get;
			private set;
		}

		public int SB3 {
			get;
			private set;
		}

		public int CS3 {
			get;
			private set;
		}

		public int SBH {
			get;
			private set;
		}

		public int CSH {
			get;
			private set;
		}

		public int SO {
			get;
			private set;
		}

		public int E {
			get;
			private set;
		}

		public int DP {
			get;
			private set;
		}

		/// <summary>
		/// H divided by AB, with 0 when there are no at-bats; for example 3 hits in 10 AB gives
		/// 0.3.
		/// </summary>
		public float BA {
			get {
				return AB == 0 ? 0f : (float)H / (float)AB;
			}
		}

		/// <summary>
		/// Total bases are summed from every stored result on each read, not just the at-bats. For
		/// example, 4 AB where GetHitBase gives 1 and 4 for two of the results yields 5 / 4 = 1.25.
		/// </summary>
		public float SLG {
			get {
				int tb = 0;
				foreach (PaResult result in results) {
					tb += PaResultCodeUtils.GetHitBase (result.code);
				}
				return AB == 0 ? 0f : (float)tb / (float)AB;
			}
		}

		/// <summary>
		/// (H + B) / (AB + B + SF), with sacrifice flies counted by scanning the results; the local
		/// h is the denominator. Example: H=2, B=1, AB=5, SF=1 gives 3 / 7 ≈ 0.429.
		/// </summary>
		public float OBP {
			get {
				int sf = results.FindAll(e => e.code == PaResultCode.SF).Count;
				int h = AB + B + sf;
				return h == 0 ? 0f : (float)(H + B) / (float)h;
			}
		}

		/// <summary>
		/// Returns the live list, so changing it also changes SLG and OBP.
		/// </summary>
		public List<PaResult> Results {
			get {
				return results;
			}
		}

		/// <summary>
		/// With more than three results this is a copy of the last three, oldest first; with three
		/// or fewer it is the live list itself.
		/// </summary>
		public List<PaResult> LastThreeResult {
			get {
				int last = results.Count;
				if (last > 3) {
					return results.GetRange (last - 3, 3);
				} else {
					return results;
				}
            }
        }

        /// <summary>
        /// Same rule as LastThreeResult, with a window of ten.
        /// </summary>
        public List<PaResult> LastTenResult {
			get {
				int last = results.Count;
				if (last > 10) {
					return results.GetRange (last - 10, 10);
				} else {
					return results;
				}
			}
		}

		/// <summary>
		/// NONE results are ignored completely, RBI included. HR is counted on its own, apart from
		/// the other checks. H, B, SO and DP are exclusive and checked in that order, so a code
		/// matching both IsH and IsB counts only as a hit. RBI comes from the result's runnings
		/// through Running.CountRbi.
		/// </summary>
		public void UpdateBattingStat(PaResult result) {
			PaResultCode code = result.code;
			if (code == PaResultCode.NONE) {
				return;
			}
			results.Add (result);
			if (PaResultCodeUtils.IsAB (code)) {
				AB++;
			}
			if (PaResultCodeUtils.IsHR (code)) {
				HR++;
			}
			if (PaResultCodeUtils.IsH (code)) {
				H++;

			} else if (PaResultCodeUtils.IsB (code)) {
				B++;

			} else if (PaResultCodeUtils.IsSO (code)) {
				SO++;

			} else if (PaResultCodeUtils.IsDP (code)) {
				DP++;
			}
			RBI += Running.CountRbi (result.runnings);
		}

		/// <summary>
		/// A steal is checked before a caught stealing, so a running counts as at most one of them.
		/// Only destinations B2, B3 and H add to a per-base counter, so SB can be larger than SB2 +
		/// SB3 + SBH.
		/// </summary>
		public void UpdateRunningStat(Running running) {
			if (running.r) {
				R++;
			}
			if (running.IsSB) {
				SB++;
				switch (running.Destination) {
				case Base.B2:
					SB2++;
					break;
				case Base.B3:
					SB3++;
					break;
				case Base.H:
					SBH++;
					break;
				}

			} else if (running.IsCS) {
				CS++;
				switch (running.Destination) {
				case Base.B2:
					CS2++;
					break;
				case Base.B3:
					CS3++;
					break;
				case Base.H:
					CSH++;
					break;
				}
			}
		}

		/// <summary>
		/// The C_ counters record steal attempts against this player as catcher; only
		/// UpdateCatcherFieldingStat changes them.
		/// </summary>
		public int C_SB2 {
			get;
			private set;
		}

		public int C_CS2 {
			get;
			private set;
		}

		public int C_SB3 {
			get;
			private set;
		}

		public int C_CS3 {
			get;
			private set;
		}

		public int C_SBH {
			get;
			private set;
		}

		public int C_CSH {
			get;
			private set;
		}

		/// <summary>
		/// Splits attempts by base the same way as UpdateRunningStat, but keeps no total.
		/// </summary>
		public void UpdateCatcherFieldingStat(Running running)
        {
			if (running.IsSB) {
				switch (running.Destination) {
				case Base.B2:
					C_SB2++;
					break;
				case Base.B3:
					C_SB3++;
					break;
				case Base.H:
					C_SBH++;
					break;
				}

			} else if (running.IsCS) {
				switch (running.Destination) {
				case Base.B2:
					C_CS2++;
					break;
				case Base.B3:
					C_CS3++;
					break;
				case Base.H:
					C_CSH++;
					break;
				}
			}
		}

		public void UpdateFieldingStat(Fielding fielding)
        {
			E += fielding.e;
        }
	}

	public class IngameLineup {

		/// <summary>
		/// players keeps every non-null entry of the source lineup. batters has nine slots, indexed
		/// by batting order minus one. The two played lists keep player ids in order of first
		/// entry, with no duplicates.
		/// </summary>
		List<IngamePlayer> players;
		IngamePlayer[] batters = new IngamePlayer[9];
		List<long> playedBatters = new List<long> ();
		List<long> playedPitchers = new List<long> ();
		/// <summary>
		/// Fills in a level of 0 from CommonData where that player is found. Starting batters go
		/// into their slots through SubstituteBatter. Only the pitcher whose order equals
		/// startingPitcher becomes Pitcher. The position flags are reset last, because those
		/// substitutions set Position, and the first placement would otherwise count as a change.
		/// </summary>
		public IngameLineup(SimpleIngameLineup lineup, Team team) {
			Team = team;
			IsUser = lineup.user;
			players = lineup.players.FindAll (p => p != null);
			foreach (IngamePlayer player in players) {
				if (player.level == 0) {
					Player org = CommonData.FindPlayer (player.playerId);
					if (org != null) {
						player.level = org.level;
					}
				}
				LineupOrder order = player.lineupOrder;
				if (order.IsBatter ()) {
					if (order.IsStarter ()) {
						var sub = SubstituteBatter (new Substitution {
							playerId = player.playerId,
							battingOrder = order.GetOrder (),
							position = IngamePositionUtils.FromLineupPosition(player.lineupPosition)
						});
						sub.inPlayer.IsStarter = true;
					}
				} else {
					if (lineup.startingPitcher == order) {
						var sub = SubstitutePitcher (new Substitution {
							playerId = player.playerId,
							position = IngamePosition.P
						});
						sub.inPlayer.IsStarter = true;
					}
				}
			}
			ResetPositionChangeFlag ();
		}

		public Team Team {
			get;
			private set;
		}

		public TeamOrigin PreferedTeam {
			get {
				return Team.preferedTeam.Value;
			}
		}

		public bool IsUser {
			get;
			set;
		}

		public IngamePlayer Pitcher {
			get;
			private set;
		}

		public IngamePlayer[] Batters {
			get {
				return batters;
			}
		}
		/// <summary>
		/// battingOrder runs from 1 to 9; a value outside that range throws
		/// IndexOutOfRangeException, and an empty slot returns null.
		/// </summary>
		public IngamePlayer GetBatter (int battingOrder) {
			return batters [battingOrder - 1];
		}

		/// <summary>
		/// Played is never cleared, so once a bench player has entered they never come back to this
		/// list.
		/// </summary>
		public List<IngamePlayer> Benches {
			get {
				return players.FindAll(p => p.lineupPosition == LineupPosition.BP && !p.Played);
			}
		}

		/// <summary>
		/// Pitchers other than the starter who have not yet played.
		/// </summary>
		public List<IngamePlayer> Bullpen {
			get {
				return players.FindAll(p => p.lineupPosition.IsPitcher() && p.lineupPosition != LineupPosition.SP && !p.Played);
			}
		}

		public GameDecision? Decision {
			get;
			set;
		}

		/// <summary>
		/// Sorted by each player's current BattingOrder, then by first-entry order, because
		/// List.Sort is not stable. For example, a pinch hitter in slot 3 and the starter he
		/// replaced both keep BattingOrder 3, and the starter comes first since he entered earlier.
		/// </summary>
		public List<IngamePlayer> AllPlayedBatters {
			get {
				List<IngamePlayer> original = playedBatters.ConvertAll (FindPlayer);
				original.Sort(delegate(IngamePlayer x, IngamePlayer y) {
					int comp = x.BattingOrder.CompareTo(y.BattingOrder);
					if (comp != 0) {
						return comp;
					}
					return playedBatters.FindIndex(p => p == x.playerId).CompareTo(playedBatters.FindIndex(p => p == y.playerId));
				});
				return original;
			}
		}

		public List<IngamePlayer> AllPlayedPitchers {
			get {
                return playedPitchers.ConvertAll(FindPlayer);
            }
        }

		/// <summary>
		/// Returns the first player with this decision, or null if none has it.
		/// </summary>
		public IngamePlayer WinningPitcher {
			get {
				return players.Find(p => p.PitcherStat.Decision == PitcherDecision.W);
			}
		}

		public IngamePlayer LosingPitcher {
			get {
				return players.Find(p => p.PitcherStat.Decision == PitcherDecision.L);
			}
		}

		public IngamePlayer SavePitcher {
			get {
				return players.Find(p => p.PitcherStat.Decision == PitcherDecision.SV);
			}
		}

		/// <summary>
		/// Matches on lineup position, not on the current in-game Position.
		/// </summary>
		public IngamePlayer Catcher {
			get {
				return players.Find(p => p.lineupPosition == LineupPosition.C && p.Played);
			}
		}

		public void ResetPositionChangeFlag() {
			players.ForEach(p => p.IsPositionChanged = false);
		}

        /// <summary>
        /// Each FindPlayer overload returns the first match or null. The update methods below use
        /// the result without a null check, so the ids in a PaResult must belong to this lineup.
        /// </summary>
        public IngamePlayer FindPlayer(long playerId)
        {
			return players.Find(p => p.playerId == playerId);
        }

		public IngamePlayer FindPlayer(LineupOrder lineupOrder)
		{
			return players.Find(p => p.lineupOrder == lineupOrder);
		}

		public IngamePlayer FindPlayer (LineupPosition lineupPosition){
			return players.Find (p => p.lineupPosition == lineupPosition);
		}

		public IngamePlayer FindPlayer (IngamePosition ingamePosition){
			return players.Find (p => p.Position == ingamePosition);
		}

		public void UpdateOffenseStat(PaResult result)
        {
			if (result.batting != null) {
				FindPlayer (result.batting.playerId).BatterStat.UpdateBattingStat (result);
			}
			if (result.runnings != null) {
				foreach (Running running in result.runnings) {
					FindPlayer (running.playerId).BatterStat.UpdateRunningStat (running);
				}
			}
        }

        /// <summary>
        /// Catcher steal stats are only recorded for an SB non-PA result that has both fieldings
        /// and runnings. Every running in that result is credited to the player in the fielding
        /// entry at position C.
        /// </summary>
        public void UpdateDefenseStat(PaResult result)
        {
			if (result.pitching != null) {
				FindPlayer (result.pitching.playerId).PitcherStat.UpdatePitchingStat (result);
			}
			if (result.allowedRuns != null) {
				foreach (AllowedRun ar in result.allowedRuns) {
					FindPlayer (ar.playerId).PitcherStat.UpdateAllowedRunStat (ar);
				}
			}
			if (result.fieldings != null) {
				foreach (Fielding fielding in result.fieldings) {
					FindPlayer (fielding.playerId).BatterStat.UpdateFieldingStat (fielding);
				}
			}

			if (result.nonPa == NonPaResultCode.SB && result.fieldings != null && result.runnings != null) {
				Fielding catcherFielding = result.fieldings.Find (f => f.position == IngamePosition.C);
				if (catcherFielding != null) {
					var player = FindPlayer (catcherFielding.playerId);
					if (player != null) {
						foreach (Running running in result.runnings) {
							player.BatterStat.UpdateCatcherFieldingStat (running);
						}
					}
				}
			}
         }

		/// <summary>
		/// A null id or a player not found leaves the state unchanged.
		/// </summary>
		private void UpdatePitcherDecision(long? playerId, PitcherDecision decision)
		{
			if (playerId != null) {
				var player = FindPlayer (playerId.Value);
				if (player != null) {
					player.PitcherStat.Decision = decision;
				}
			}
		}

		/// <summary>
		/// BS and HLD are applied before W, L and SV, so a pitcher listed in bs and also as w ends
		/// with Decision W, while BS stays true. The QS, QSP and SHO flags never change Decision.
		/// </summary>
		public void UpdatPitcherDecision(PitcherDecisionResult result)
		{
			if (result.bs != null) {
				foreach (long pid in result.bs) {
					UpdatePitcherDecision (pid, PitcherDecision.BS);
					var player = FindPlayer (pid);
					if (player != null) {
						player.PitcherStat.BS = true;
					}
				}
			}
			if (result.hld != null) {
				foreach (long pid in result.hld) {
                    UpdatePitcherDecision (pid, PitcherDecision.HLD);
				}
			}
			if (result.qs != null) {
				foreach (long pid in result.qs) {
					var player = FindPlayer (pid);
					if (player != null) {
						player.PitcherStat.QS = true;
					}
                }
            }
			if (result.qsp != null)
			{
				foreach (long pid in result.qsp)
				{ 
					var player = FindPlayer(pid);
					if (player != null)
					{
						player.PitcherStat.QSP = true;
					}
				}
			}

			UpdatePitcherDecision (result.w, PitcherDecision.W);
			UpdatePitcherDecision(result.l, PitcherDecision.L);
			UpdatePitcherDecision(result.sv, PitcherDecision.SV);

			if (result.sho != null) {
				var player = FindPlayer (result.sho.Value);
				if (player != null) {
					player.PitcherStat.SHO = true;
				}
			}

		}

		/// <summary>
		/// The outgoing pitcher stays Playing only if he is the incoming player again; otherwise
		/// his Playing is set false, which also ends any PA he is in. substitution.playerId must be
		/// in this lineup, because the incoming player is used right away. Setting Position to P
		/// sets IsPositionChanged when it differs.
		/// </summary>
		public IngameSubstitution SubstitutePitcher(Substitution substitution)
		{
			var sub = new IngameSubstitution {
				substitution = substitution,
				inPlayer = FindPlayer (substitution.playerId),
				outPlayer = Pitcher
			};
			if (Pitcher != null) {
				Pitcher.Playing = substitution.playerId == Pitcher.playerId;
			}
			Pitcher = sub.inPlayer;
			Pitcher.Playing = true;
			Pitcher.Position = IngamePosition.P;
			if (!playedPitchers.Contains (substitution.playerId)) {
				playedPitchers.Add (substitution.playerId);
			}
			return sub;
		}

		/// <summary>
		/// battingOrder must be from 1 to 9 and position must have a value. The incoming player
		/// takes the slot and that BattingOrder, and the outgoing player keeps his own Position and
		/// BattingOrder.
		/// </summary>
		public IngameSubstitution SubstituteBatter(Substitution substitution)
		{
			var sub = new IngameSubstitution {
				substitution = substitution,
				inPlayer = FindPlayer (substitution.playerId),
				outPlayer = GetBatter (substitution.battingOrder)
			};
			IngamePlayer batter = sub.outPlayer;
			if (batter != null) {
				batter.Playing = substitution.playerId == batter.playerId;
			}
			batters [substitution.battingOrder - 1] = sub.inPlayer;
			batter = GetBatter (substitution.battingOrder);
			batter.Playing = true;
			batter.Position = substitution.position.Value;
			batter.BattingOrder = substitution.battingOrder;
			if (!playedBatters.Contains (substitution.playerId)) {
				playedBatters.Add (substitution.playerId);
			}
			return sub;
		}
	}

	public class IngamePitcherStat
	{
		public int PA;
		/// <summary>
		/// Outs recorded, in thirds of an inning.
		/// </summary>
		public int IP3;
		public int SO;
		public int H;
		public int PIT;
		public int RA;
		public int ER;
		public int B;
		public int HR;

		public IngamePitcherStat() {
		}

		/// <summary>
		/// For example, IP3=20 gives "6 ⅔" and IP3=18 gives "6". A negative IP3 gives a negative
		/// remainder, so the result is the empty string.
		/// </summary>
		public string IP {
			get {
				int intPart = IP3 / 3;
				switch (IP3 % 3) {
				case 0:
					return intPart.ToString ();
				case 1:
					return string.Format ("{0} ⅓", intPart);
				case 2:
					return string.Format ("{0} ⅔", intPart);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// 27 × ER / outs, which is earned runs per nine innings; for example 2 ER over IP3=18
		/// gives 3.0. With no outs the result is 0 if no earned runs were allowed and 99.9
		/// otherwise.
		/// </summary>
		public float ERA {
			get {
				if (IP3 == 0) {
					return ER == 0 ? 0f : 99.9f;
				} else {
					return 27f * (float)ER / (float)IP3;
				}
			}
		}

		public bool BS {
			get;
			set;
		}

		public bool SHO {
			get;
			set;
		}

		public bool CG {
			get;
			set;
		}

		public bool QS {
			get;
			set;
		}

		public bool QSP {
			get;
			set;
		}

		public PitcherDecision? Decision {
			get;
			set;
		}

		public float UsedHealth {
			get;
			set;
		}

		/// <summary>
		/// A NONE code still adds pitches, outs and used health; only other codes count a PA. H, SO
		/// and B are exclusive, with hits checked first. result.pitching must not be null.
		/// usedHealthPct is a percentage, so 35 adds 0.35.
		/// </summary>
		public void UpdatePitchingStat(PaResult result)
		{
			PaResultCode code = result.code;
			if (code != PaResultCode.NONE)
			{
				if (PaResultCodeUtils.IsHR(code))
				{
					HR++;
				}
				if (PaResultCodeUtils.IsH(code))
				{
					H++;

				}
				else if (PaResultCodeUtils.IsSO(code))
				{
					SO++;

				}
				else if (PaResultCodeUtils.IsB(code))
				{
					B++;
				}
				PA++;
			}
			PIT += result.pitching.pitches;
			IP3 += Fielding.CountPO(result.fieldings);

			UsedHealth += (float)(result.pitching.usedHealthPct * 0.01);
        }

		public void UpdateAllowedRunStat(AllowedRun allowedRun)
        {
			RA += allowedRun.ra;
			ER += allowedRun.er;
		}
	}

	[JsonAutoDetect(Property = false)]
	public class IngamePlayer : SimpleIngamePlayer {
		private IngamePosition position;
		private PlayerOrigin playerOrigin;
        /// <summary>
        /// Cached on first read of IsMyPlayer.
        /// </summary>
        bool? myPlayer;
        bool playing;

		public IngamePlayer() {
		}

		/// <summary>
		/// Setting true marks Played for good. Setting false during a plate appearance calls EndPA,
		/// which clears the buffs.
		/// </summary>
		public bool Playing {
            get {
                return playing;
            }

            set
            {
                playing = value;
                if (value)
                {
                    Played = true;
                }
                if (InPA && value == false)
                {
                    EndPA();
                }
            } }

        public int BattingOrder {
			get;
			set;
		}

		public bool IsStarter {
			get;
			set;
		}
        
		public bool Played {
			get;
			private set;
		}
        
		public bool InPA {
			get;
			private set;
		}

		public bool IsCharacteristicActive {
			get;
			private set;
        }
	
		public bool IsPositionChanged {
            get;
            set;
        }

		/// <summary>
		/// Only a real change sets IsPositionChanged.
		/// </summary>
		public IngamePosition Position {
            get {
                return position;
            }
            set {
                if (position != value) {
                    position = value;
                    IsPositionChanged = true;
                }
            }
        }

		IngameBatterStat batterStat = new IngameBatterStat ();
		public IngameBatterStat BatterStat {
			get {
				return batterStat;
			}
		}

        IngamePitcherStat pitcherStat = new IngamePitcherStat();
		public IngamePitcherStat PitcherStat {
			get {
				return pitcherStat;
			}
		}

		public PlayerOrigin PlayerOrigin {
			get {
				// Cached after the first non-null lookup; a null result is looked up again on the
				// next read.
				return playerOrigin ?? (playerOrigin = CommonData.FindPlayerOrigin (playerOriginId));
			}
		}

		/// <summary>
		/// A player with an alias counts as anonymous unless he is the user's own, and DisplayName
		/// then shows the alias.
		/// </summary>
		public bool IsAnonymous {
			get {
				return !string.IsNullOrEmpty(PlayerOrigin.alias) && !IsMyPlayer;
			}
		}

		public string DisplayName {
			get {
				return IsAnonymous ? PlayerOrigin.alias : PlayerOrigin.name;
			}
		}

		public bool IsBatter {
			get {
				return PositionUtils.IsBatter (mainPosition);
			}
		}

		public bool IsMyPlayer {
			get {
				if (myPlayer == null) {
					myPlayer = CommonData.FindPlayer (playerId) != null;
				}
				return myPlayer.Value;
			}
		}

        /// <summary>
        /// Null outside a plate appearance.
        /// </summary>
        List<IngameBuff> buff;
        public PlayerAbility BuffedAbility {
            get {
                if (buff == null)
                    return null;
                return PlayerAbility.Sum(buff.ConvertAll<PlayerAbility> (b => b.ability));
            }
        }

        float ppDebuff;
        /// <summary>
        /// Only a negative ppDebuff gives a value: the sum of current and buffed ability, minus the
        /// ability of the buff added through AddBuff, scaled by ppDebuff. Zero or positive gives
        /// null.
        /// </summary>
        public PlayerAbility PlayerPowerDebuff {
            get {
                if (ppDebuff < 0) {
                    var ability = PlayerAbility.Sum(new PlayerAbility[] { currentAbility, BuffedAbility });
                    if (AdditionalBuff != null) {
                        ability.Subtract(AdditionalBuff.ability);
                    }
                    return ability.MultiplyBy(ppDebuff);
                }
                return null;
            }
        }

        public PlayerAbility CurrentAbility { get { return currentAbility; } }
        public PlayerAbility CurrentAbilityWithTacticBuff {
            get {
                // TacticBuff is null when no plate appearance is active, so a null term is passed
                // to PlayerAbility.Sum in that case.
                var tacticBuff = TacticBuff;
                return PlayerAbility.Sum(currentAbility, tacticBuff == null ? null : PlayerAbility.Sum(tacticBuff.ConvertAll<PlayerAbility>(b => b.ability)));
            }
        }
        /// <summary>
        /// Outside a PA both buff terms are null and are passed to Sum that way.
        /// </summary>
        public PlayerAbility FinalAbility { get { return PlayerAbility.Sum(currentAbility, BuffedAbility, PlayerPowerDebuff); } }

        public IngameBuff AdditionalBuff {
            get;
            private set;
        }
        public List<IngameBuff> CurrentBuff {
            get {
                return buff;
            }
        }
        /// <summary>
        /// Each read makes a new filtered list.
        /// </summary>
        public List<IngameBuff> SkillBuff { get { return buff == null ? null : buff.FindAll(b => b.type.IsSkillBuff()); } }
        public List<IngameBuff> TacticBuff { get { return buff == null ? null : buff.FindAll(b => b.type.IsTacticBuff()); } }
        /// <summary>
        /// Returns the first buff of that type, or null when outside a PA or when no buff has that
        /// type.
        /// </summary>
        public PlayerAbility GetBuffAbility(IngameBuffType buffType) {
            if (buff != null)
            {
                var ingameBuff = buff.Find(b => b.type == buffType);
                if (ingameBuff != null)
                    return ingameBuff.ability;
            }
            return null;
        }
        /// <summary>
        /// A switch hitter bats from the side opposite the pitcher's hand: a right-handed pitcher
        /// gives LEFT.
        /// </summary>
        public HitHand GetHitHand(PitchHand pitchHand) {
            if (hitHand == HitHand.SWITCH)
                return pitchHand == PitchHand.RIGHT? HitHand.LEFT: HitHand.RIGHT;
            else
                return hitHand;
        }

        /// <summary>
        /// Base health minus the health this player has used pitching, clamped to 0–1; for example
        /// 0.8 − 0.35 gives 0.45.
        /// </summary>
        public float Health
        {
            get
            {
                return Mathf.Clamp01((float)health - PitcherStat.UsedHealth);
            }
        }
        /// <summary>
        /// Keeps the caller's list itself, or a new empty list for null, so AddBuff later changes
        /// that same list. AdditionalBuff is cleared for the new PA.
        /// </summary>
        public void BeginPA(List<IngameBuff> buff, bool characteristicActive, float ppDebuff = 0) {
            InPA = true;
            this.buff = buff ?? new List<IngameBuff>();
            IsCharacteristicActive = characteristicActive;
            AdditionalBuff = null;
            this.ppDebuff = ppDebuff;
        }
        /// <summary>
        /// Lets the debuff change during a PA without rebuilding the buffs.
        /// </summary>
        public void SetPlayerPowerDebuff(float ppDebuff) {
            this.ppDebuff = ppDebuff;
        }
        public void EndPA() {
            InPA = false;
            buff = null;
            AdditionalBuff = null;
            IsCharacteristicActive = false;
            ppDebuff = 0;
        }
        /// <summary>
        /// Does nothing outside a PA or for null. Any buff of the same type is replaced, and the
        /// new one is recorded as AdditionalBuff.
        /// </summary>
        public void AddBuff(IngameBuff add) {
            if (buff != null && add != null) {
                buff.RemoveAll(b => b.type == add.type);
                buff.Add(add);
                AdditionalBuff = add;
            }
        }
	}
}
