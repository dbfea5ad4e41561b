/*
 * Holds one owned player as read from JSON under short keys, and derives its power points (PP),
 * abilities and eligibility flags from those fields plus master data reached through CommonData.
 * PP is the sum of four parts: origin, level-ups, limit breaks and training. Each part is computed
 * on first read and cached in a nullable field, so later edits to level, limit-pass count,
 * abilities or trainings show only after the matching Calculate_ method runs again, as AddLevel
 * does for levels. PlayerOrigin, the combined ability and the own-player flag are likewise looked
 * up lazily and kept.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Valvador;
using Valvador.LitJson;

namespace BRIDEREN {

	[JsonAutoDetect(Property = false)]
	public class Player : IKeyedItem<long> {

		[JsonProperty("id")]
		public long id;

		[JsonProperty("poi")]
		public long playerOriginId;

		[JsonProperty("lvl")]
		public int level;

		[JsonProperty("exp")]
		public int exp;

		[JsonProperty("cex")]
		public int currentExp;

		[JsonProperty("nex")]
		public int needExp;

		[JsonProperty("lpc")]
		public int limitPassCount;

		[JsonProperty("lpb")]
		public PlayerAbility limitPassAbility;

		[JsonProperty("tab")]
		public PlayerAbility trainingAbility;

		[JsonProperty("lck")]
		public bool locked;

		[JsonProperty("cdt")]
		public DateTime createDtm;

		[JsonProperty("mvl")]
		public int maxLevel;

		// 編成しているポジションのペナルティ補正値（本編成）
		[JsonProperty("mpn")]
		public double mainLineupPositionPenalty = 1.0d;

		// 編成しているポジションのペナルティ補正値（イベント編成）
		[JsonProperty("epn")]
		public double eventLineupPositionPenalty = 1.0d;

		[JsonProperty("rga")]
		public int releaseGoldAmount;
        
		[JsonProperty("lts")]
		public List<LineupType> lineupTypes;
        
		[JsonProperty("stt")]
		public PlayerStatus status;

		[JsonProperty("ppw")]
		public int playerPower;

		[JsonProperty("trs")]
		public List<Training> trainings;

		[JsonProperty("sks")]
		public List<PlayerSkill> skills;

		[JsonProperty("crt")]
		public int? characteristic;

		[JsonProperty("mlb")]
		public List<PlayerMaxLevelBuffInfo> maxLevelBuffs;

		// 初回配布のポポカラか
		[JsonProperty("fpo")]
		public bool? firstPlayerOrigin;

		PlayerOrigin playerOrigin;
		PlayerAbility _playerAbility;
		bool? myPlayer;

		/// <summary>
		/// PP part caches; null means not yet computed, and each Calculate_ method stores its
		/// result here.
		/// </summary>
		int? originPP;
		int? levelupPP;
		int? limitBreakPP;
		int? trainingPP;
		int? penaltyPP;
		LineupPosition? penaltyPosition;

		/// <summary>
		/// Unlock levels for skill slots 1, 2 and 3 in order; GetPlayerSkillDatas indexes it by
		/// slot number minus one.
		/// </summary>
		readonly private int[] skillUnLockLevels = { 10, 20, 30 };

		long IKeyedItem<long>.ItemKey {
			get { return this.id; }
		}

		// 初期PP
		public int OriginPP {
			get { return this.originPP != null ? (int)this.originPP : Calculate_OriginPP(); }
		}

		// レベルアップ分
		public int LevelupPP {
			get { return this.levelupPP != null ? (int)this.levelupPP : Calculate_LevelupPP(); }
		}

		// 限界突破PP
		public int LimitBreakPP {
			get { return this.limitBreakPP != null ? (int)this.limitBreakPP : Calculate_LimitBreakPP(); }
		}

		// トレーニングPP
		public int TrainingPP {
			get { return this.trainingPP != null ? (int)this.trainingPP : Calculate_TrainingPP(); }
		}

		/// <summary>
		/// Shallow copy: lists and ability objects stay shared with the original, and the cached
		/// values are copied as they stand.
		/// </summary>
		public Player Copy() {
			return (Player)this.MemberwiseClone();
		}

		int Calculate_OriginPP() {
			this.originPP = this.PlayerOrigin.GetPP();
			return (int)this.originPP;
		}

		int Calculate_LevelupPP() {
			// Level 1 adds nothing; e.g. level 5 with a per-level value of 10 gives (5 - 1) * 10 =
			// 40.
			this.levelupPP = (this.level - 1) * CommonData.gameData.ppProperty.level;
			return (int)this.levelupPP;
		}

		int Calculate_LimitBreakPP() {
			// A missing ability is replaced by an empty one so Total reads as zero; this also
			// fills the field itself.
			if (this.limitPassAbility == null) {
				this.limitPassAbility = new PlayerAbility();
			}

			this.limitBreakPP = (this.limitPassCount * CommonData.gameData.ppProperty.limitpass) + (this.limitPassAbility.Total * CommonData.gameData.ppProperty.ability);
			return (int)this.limitBreakPP;
		}

		int Calculate_TrainingPP() {
			if (this.trainingAbility == null) {
				this.trainingAbility = new PlayerAbility();
			}

			// Counts only non-empty trainings, then adds the training ability total, weighted like
			// limit-pass abilities.
			this.trainingPP = (GetTraiingCount() * CommonData.gameData.ppProperty.training) + (this.trainingAbility.Total * CommonData.gameData.ppProperty.ability);
			return (int)this.trainingPP;
		}

		int Calculate_PenaltyPP(LineupPosition? lineupPosition) {
			if (lineupPosition != null) {
				// The penalty is taken from the unpenalized total, so GetPP(position) plus this
				// value equals GetPP(null) while both use the same caches.
				int total = Calculate_PP(null);
				float p = CommonData.gameData.GetPositionPenalty(this.PlayerOrigin.GetPositionGrade((LineupPosition)lineupPosition));
				this.penaltyPP = Mathf.CeilToInt(total * p);
			}
			else {
				// With no position there is no penalty.
				this.penaltyPP = 0;
			}
			return (int)this.penaltyPP;
		}

		int Calculate_PP(LineupPosition? lineupPosition) {
			// 獲得PP
			int addPP = this.LevelupPP + this.LimitBreakPP + this.TrainingPP;
            
			int gp = this.OriginPP + addPP;

			// 現在のポジションペナルティをかける
			if (lineupPosition != null) {
				float p = CommonData.gameData.GetPositionPenalty(this.PlayerOrigin.GetPositionGrade((LineupPosition)lineupPosition));
				// Subtracts the penalty rounded up; e.g. gp 1001 at a rate of 0.15 loses
				// ceil(150.15) = 151, leaving 850.
				gp -= Mathf.CeilToInt(gp * p);
			}

			return gp;
		}

		public int GetPP(LineupPosition? lineupPosition = null) {
			return Calculate_PP(lineupPosition);
		}

		/// <summary>
		/// The penalty is cached for the position it was computed for; another position computes
		/// it again.
		/// </summary>
		public int GetPenaltyPP(LineupPosition? lineupPosition) {
			if (this.penaltyPP == null || this.penaltyPosition != lineupPosition) {
				this.penaltyPosition = lineupPosition;
				Calculate_PenaltyPP(lineupPosition);
			}
			return (int)this.penaltyPP;
		}

		public PlayerAbility playerAbility {
			// Built once from the origin's default ability plus limit-pass and training abilities;
			// Sum skips null parts, and later edits to those parts do not reach the cached sum.
			get { return this._playerAbility ?? (this._playerAbility = PlayerAbility.Sum(PlayerOrigin.defaultAbility, limitPassAbility, trainingAbility)); }
		}

		public bool IsInLineup(LineupType lineupType) {
			if (lineupTypes.Count > 0) {
				return lineupTypes.Contains(lineupType);
			}
			return false;
		}

		private PlayerAbility CalcDefaultAbility(float positionPenalty) {
			// Works on a copy so the origin's default ability stays unchanged; each stat is scaled
			// by 1 - penalty and floored, e.g. 55 at a 0.1 penalty gives 49.
			return this.PlayerOrigin.defaultAbility.Copy().MultiplyBy(1f - positionPenalty);
		}

		PlayerAbility CalcLineupAbility(float positionPenalty) {
			// Only the default part is reduced by the position penalty; limit-pass and training
			// gains are added in full.
			return PlayerAbility.Sum(
				CalcDefaultAbility(positionPenalty),
				this.limitPassAbility,
				this.trainingAbility
			);
		}

		public PlayerAbility GetDefaultAbility(PositionGrade grade = PositionGrade.S) {
			return this.CalcDefaultAbility(CommonData.gameData.GetPositionPenalty(grade));
		}

		public PlayerAbility GetLineupAbility(PositionGrade grade) {
			return this.CalcLineupAbility(CommonData.gameData.GetPositionPenalty(grade));
		}

		public PlayerOrigin PlayerOrigin {
			// Looked up by playerOriginId on first use; a null result is not kept, so the lookup
			// repeats on every access until it succeeds.
			get { return playerOrigin ?? (playerOrigin = CommonData.FindPlayerOrigin(playerOriginId)); }
		}

		public bool IsAnonymous {
			// Anonymous only when the origin has an alias and the player is not the user's own, so
			// own players always show the real name.
			get { return (this.PlayerOrigin != null && !(string.IsNullOrEmpty(this.PlayerOrigin.alias)) && this.IsMyPlayer == false); }
		}
		public string DisplayName {
			get { return (IsAnonymous) ? this.PlayerOrigin.alias : this.PlayerOrigin.name; }
		}

		public bool IsBatter {
			get { return PositionUtils.IsBatter(this.PlayerOrigin.mainPosition); }
		}

		public bool IsPlaying {
			get {
				return this.lineupTypes.Count > 0;
			}
		}

		public bool IsMyPlayer {
			get { return this.myPlayer != null ? (bool)this.myPlayer : (bool)(this.myPlayer = CommonData.FindPlayer(id) != null); }
		}

		// MAXのレベルに達しているか
		public bool IsMaxLevel {
			get {
				// Compares with the deserialized maxLevel field rather than the grade's MaxLevel
				// attribute.
				return this.level >= maxLevel;
			}
		}

		public bool MaxLimitBreaked {
			get {
				return (this.limitPassCount >= PlayerGradeUtils.GetMaxLimitBreakCount(this.PlayerOrigin.grade));
			}
		}

		public bool LimitBreakMaterialAvailable {
			get {
				// Same conditions as IsValidTransferMaterial; IsReleasable drops the anonymous
				// check and IsValidGradeUpMaterial drops the status check.
				return this.status == PlayerStatus.NORMAL
				&& !this.PlayerOrigin.IsAnonymous
				&& !this.locked
				&& !this.IsPlaying;
			}
		}

		public bool IsReleasable {
			get {
				return this.status == PlayerStatus.NORMAL
				&& !this.locked
				&& !this.IsPlaying;
			}
		}

		public bool IsValidTransferMaterial {
			get {
				return this.status == PlayerStatus.NORMAL
				&& !this.PlayerOrigin.IsAnonymous
				&& !this.locked
				&& !this.IsPlaying;
			}
		}

		public bool IsValidGradeUpMaterial {
			get {
				return !this.PlayerOrigin.IsAnonymous
				&& !this.locked
				&& !this.IsPlaying;
			}
		}

		public int GetAciveTrainingCount() {
			// Counts the same trainings as GetTraiingCount; both return 0 for a null list.
			return (this.trainings != null ? this.trainings.FindAll(p => { return !p.IsEmpty(); }).Count : 0);
		}

		public int GetTraiingCount() {
			var cnt = 0;
			if (this.trainings != null && this.trainings.Count > 0) {
				foreach (var t in trainings) {
					if (!t.IsEmpty()) cnt++;
				}
			}
			return cnt;
		}

		public void AddLevel(int level) {
			this.level = this.level + level;
			// Refreshes only the cached level-up PP so LevelupPP reflects the new level.
			this.Calculate_LevelupPP();
		}

		public List<PlayerSkillData> GetPlayerSkillDatas() {
			var list = new List<PlayerSkillData>();
			var maxSkillSlotNum = PlayerGradeUtils.GetMaxSkillSlot(this.PlayerOrigin.grade);
			var slotNum = 1;
			// Slot numbers run from 1 to the grade's MaxSkillSlot; e.g. at level 25 slot 2 (unlock
			// 20) is unlocked and slot 3 (unlock 30) is not, and a slot with no matching skill
			// gets null.
			for (int i = 0; i < maxSkillSlotNum; i++) {
				var data = new PlayerSkillData();
				{
					data.unlockLevel = this.skillUnLockLevels[slotNum - 1];
					data.bUnlock = (this.level >= this.skillUnLockLevels[slotNum - 1]);
					data.slotNum = slotNum;
					data.skill = (this.skills != null ? this.skills.Find(p => p.slot == slotNum) : null); // あればスキルセット
				}

				list.Add(data);
				slotNum++;
			}
			return list;
		}

		public int GetTotalSkillLevel() {
			int sum = 0;
			foreach (var s in skills) {
				sum += s.level;
			}
			return sum;
		}

		// 到達しているトレーニング段階
		public int AquireTrainingStep() {
			if (this.trainings == null) {
				return 0;
			}

			// Scans steps from 10 down to 1 and returns the highest step whose training is not
			// empty, or 0 when none is.
			for (int i = 10; i >= 1; i--) {
				var tr = this.trainings.Find(p => p.step == i);
				if (tr != null && !tr.IsEmpty()) {
					return tr.step;
				}
			}
			return 0;
		}

		public int GetCurrentExtendMaxLevel() {
			if (this.maxLevelBuffs == null) {
				return 0;
			}

			var lv = 0;
			foreach (var mlb in maxLevelBuffs) {
				// Only buffs applied now count here; GetTotalExtendMaxLevel below adds every buff.
				if (mlb.apply) {
					lv += mlb.addMaxLevel;
				}
			}

			return lv;
		}

		public int GetTotalExtendMaxLevel() {
			if (this.maxLevelBuffs == null) {
				return 0;
			}

			var lv = 0;
			foreach (var mlb in maxLevelBuffs) {
				lv += mlb.addMaxLevel;
			}

			return lv;
		}

		// スキル強化するのに未開放の最大レベル拡張開放バフが解放される状況であればtrue
		public bool IsExtendMaxLevel_FromSkill(List<PlayerMaxLevelBuffInfo> beforeMaxLevelBuffs) {
			// Compares with a buff list taken before a skill change: true once a skill-level buff
			// whose condition the current total skill level meets is applied now but was not
			// applied in the earlier entry with the same condition; a buff with no earlier
			// counterpart does not count.
			var totalSkillLevel = GetTotalSkillLevel();
			var buffs = this.maxLevelBuffs.FindAll(p => p.buffType == PlayerMaxLevelDataType.PLAYER_SKILL_LEVEL);
			if (buffs.Count > 0) {
				foreach (var buff in buffs) {
					if (totalSkillLevel < buff.condition) {
						continue;
					}
					var beforeBuff = beforeMaxLevelBuffs.Find(p => p.buffType == PlayerMaxLevelDataType.PLAYER_SKILL_LEVEL && p.condition == buff.condition);

					if (beforeBuff != null && buff.apply && !beforeBuff.apply) {
						return true;
					}
				}
			}

			return false;
		}
	}
}
