/*
 * Holds one player's data for the simplified game in JSON. SetPlayerOrigin copies identity and
 * handedness fields from a PlayerOrigin. SetPlayer sets a Player's id and level and then makes
 * that copy. SetPlayer_Movie does the same but swaps in one of two fixed origins picked by its
 * flag.
 */
using BRIDEREN;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
    [JsonAutoDetect( Property = false )]	// JsonPropertyアトリビュートが付いたopt関数のみデータ出力
    public class SimpleIngamePlayer
	{
		// システムユーザーは IDの降順（どんどんマイナスの値を取る）
		[JsonProperty("pid")]
		public long playerId;


		[JsonProperty("poi")]
		public long playerOriginId;

		[JsonProperty("lvl")]
		public int level;

		// 能力
		[JsonProperty("pss")]
		public List<PlayerSkill> playerSkills;
		
		// メインポジション
		[JsonProperty("mps")]
		public Position mainPosition;

		// サブポジション
		[JsonProperty("sps")]
		public Position? subPosition;

		// フォーム
		[JsonProperty("pcf")]
		public PitchForm pitchForm;

		// 投げ
		[JsonProperty("pch")]
		public PitchHand pitchHand;

		// 打席
		[JsonProperty("hth")]
		public HitHand hitHand;

		// 外国人
		[JsonProperty("frn")]
		public bool foreigner;

		// 特性
		[JsonProperty("cha")]
		public PlayerCharacteristic characteristic;
		
		// 評価
		[JsonProperty("grd")]
		public PlayerGrade grade;

		// 健康状態 0～100%
		[JsonProperty("hlt")]
		public double health;
		
		// 能力
		[JsonProperty("cat")]
		public PlayerAbility currentAbility; // ほとんど未使用

		// 選手力
		[JsonProperty("ppw")]
		public int playerPower;		// シミュレーションでは現在使用されています

		// 投手の変化球能力
		[JsonProperty("pab")]
		public List<PitchingAbility> pitchingAbilities; // ほとんど未使用

		// グランドでのポジション
		[JsonProperty("lps")]
		public LineupPosition lineupPosition;	// シミュレーションでは現在使用されています

		// 打順
		[JsonProperty("lod")]
		public LineupOrder lineupOrder;	// シミュレーションでは現在使用されています

		// レンタル選手
		[JsonProperty("rtp")]
		public bool rentalPlayer;

		// テスト用
		[JsonProperty("testAbilities")]
		public List<string> testAbilities; // ほとんど未使用

		/// <summary>
		/// Only origin fields change; skills, grade, health, power and lineup fields keep their
		/// values.
		/// </summary>
		public void SetPlayerOrigin( PlayerOrigin playerOrigin )
		{
			playerOriginId = playerOrigin.playerOriginId;
			mainPosition = playerOrigin.mainPosition;
			subPosition = playerOrigin.subPosition;
			// A missing pitch form becomes OVER.
			pitchForm = playerOrigin.pitchForm.HasValue ? playerOrigin.pitchForm.Value : PitchForm.OVER;
			pitchHand = playerOrigin.pitchHand;
			hitHand = playerOrigin.hitHand;
			foreigner = playerOrigin.foreigner;
			pitchingAbilities = playerOrigin.pitchingAbilities;
		}

		public void SetPlayer( Player player )
		{
			playerId = player.id;
			level = player.level;
			// Runs after id and level are set and overwrites every origin-derived field.
			SetPlayerOrigin( player.PlayerOrigin );
		}

		public void SetPlayer_Movie( Player player, bool isBatter )
		{
			// 有名選手を代用します。
			playerId = player.id;
			level = player.level;

			// The flag picks one of two fixed origin ids in place of player.PlayerOrigin. The
			// lookup must return an origin, since SetPlayerOrigin reads its fields directly.
			PlayerOrigin po = CommonData.FindPlayerOrigin( ( isBatter ? 101143 : 200253 ) );
			SetPlayerOrigin( po );
		}
	}
}
