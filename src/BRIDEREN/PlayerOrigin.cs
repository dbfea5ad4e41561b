using System;
using System.Collections.Generic;
using UnityEngine;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// Master data of one player card. It is read two ways: with JsonUtility from the
	/// "playerorigin" bundle, where the keys are the field names, and with the LitJson mapper from
	/// server replies (practice gacha), where the keys are the terse names. JsonUtility reads no
	/// nullable field, so the sub position and the pitching form are stored as plain enums whose
	/// NULL member means none, and offered as nullables.
	/// </summary>
	[Serializable]
	[JsonAutoDetect(Property = false)]
	public class PlayerOrigin {

		[JsonProperty("poi")]
		public long playerOriginId;

		// 同一人物のカードで共通
		[JsonProperty("pcd")]
		public int personCode;

		[JsonProperty("nam")]
		public string name;

		// 匿名選手の表示名（空なら実名）
		[JsonProperty("als")]
		public string alias;

		[JsonProperty("grd")]
		public PlayerGrade grade;

		[JsonProperty("ctp")]
		public CardType cardType;

		// レアリティアップ後の PlayerOrigin
		[JsonProperty("gui")]
		public long gradeupId;

		[JsonProperty("mci")]
		public int mcardId;

		[JsonProperty("ssn")]
		public Season season;

		[JsonProperty("toi")]
		public TeamOrigin teamOrigin;

		[JsonProperty("lge")]
		public League league;

		[JsonProperty("mps")]
		public Position mainPosition;

		[JsonProperty("sps")]
		public Position subPositionType;

		[JsonProperty("pcf")]
		public PitchForm pitchFormType;

		[JsonProperty("pch")]
		public PitchHand pitchHand;

		[JsonProperty("hth")]
		public HitHand hitHand;

		[JsonProperty("frn")]
		public bool foreigner;

		[JsonProperty("age")]
		public int age;

		// デビュー年
		[JsonProperty("dbt")]
		public int debut;

		[JsonProperty("bno")]
		public string backNumber;

		[JsonProperty("bdt")]
		public BodyType bodyType;

		[JsonProperty("skc")]
		public SkinColor skinColor;

		// 選手価値
		[JsonProperty("vlu")]
		public int value;

		[JsonProperty("dab")]
		public PlayerAbility defaultAbility;

		[JsonProperty("pab")]
		public List<PitchingAbility> pitchingAbilities;

		[JsonProperty("chs")]
		public List<PlayerCharacteristic> characteristics;

		// 月間MVPバッジのスプライト名
		[JsonProperty("bdg")]
		public string badgeSpriteName;

		public Position? subPosition {
			get { return this.subPositionType == Position.NULL ? (Position?)null : this.subPositionType; }
		}

		public PitchForm? pitchForm {
			get { return this.pitchFormType == PitchForm.NULL ? (PitchForm?)null : this.pitchFormType; }
		}

		/// <summary>
		/// An origin with an alias is shown under that alias.
		/// </summary>
		public bool IsAnonymous {
			get { return !string.IsNullOrEmpty(this.alias); }
		}

		public string DisplayName {
			get { return this.IsAnonymous ? this.alias : this.name; }
		}

		public string BadgeSpriteName {
			get { return this.badgeSpriteName; }
		}

		/// <summary>
		/// The fastest of the pitching abilities, 0 when there is none.
		/// </summary>
		public int MaxPitchVelocity {
			get {
				int max = 0;
				if (this.pitchingAbilities != null) {
					foreach (var ability in this.pitchingAbilities) {
						max = Mathf.Max(max, ability.velocity);
					}
				}
				return max;
			}
		}

		/// <summary>
		/// The card's own PP: the grade and season values of the PP table plus the base ability
		/// total times its ability factor, as Player adds the limit-break and training parts.
		/// </summary>
		public int GetPP() {
			var gameData = CommonData.gameData;
			int abilityTotal = this.defaultAbility != null ? this.defaultAbility.Total : 0;
			return gameData.GetPlayerGradePPVale(this.grade) + gameData.GetSeasonPPVale(this.season) + abilityTotal * gameData.ppProperty.ability;
		}

		/// <summary>
		/// S at a lineup position that fits the main position, A at one that fits only the sub
		/// position, NONE elsewhere.
		/// </summary>
		public PositionGrade GetPositionGrade(LineupPosition lineupPosition) {
			if (lineupPosition.IsFit(this.mainPosition)) {
				return PositionGrade.S;
			}
			if (this.subPosition != null && lineupPosition.IsFit(this.subPosition.Value)) {
				return PositionGrade.A;
			}
			return PositionGrade.NONE;
		}
	}
}
