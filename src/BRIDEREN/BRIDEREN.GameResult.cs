/*
 * Maps the JSON returned after a game: team progress, per-player progress, reward items and mode
 * events. IncreasedTeamExp also derives the total amount gained and whether the level rose.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {
    public class GameResult {
        [JsonProperty("ite")]
        public IncreasedTeamExp increasedTeamExp; // 獲得した総合力進捗情報
        [JsonProperty("ipe")]
        public List<IncreasedPlayerExp> increasedPlayerExp; // 獲得した選手枠100%レベル進捗情報
        [JsonProperty("rws")]
        public List<Item> rewards; // 獲得アイテム
        [JsonProperty("mev")]
        public List<ModeEvent> modeEvents; // モードイベント報酬

        public GameResult() {
        }
    }

    public class IncreasedTeamExp {
        [JsonProperty("bfe")]
        public int beforeExp; // レベルアップ前の蓄積力
        [JsonProperty("gme")]
        public int gameExp; // 試合によって獲得した力
        [JsonProperty("eve")]
        public int eventExp; // カムバック等のイベントによって獲得した力
        [JsonProperty("blv")]
        public int beforeLevel; // レベルアップ前のレベル
        [JsonProperty("alv")]
        public int afterLevel; // レベルアップ後のレベル(レベルアップしていない場合はbeforeLevelと同じ)
        [JsonProperty("lbg")]
        public int levelupBallGift; // レベルアップしたことによって得たボール枚数
        [JsonProperty("omd")]
        public List<ModeType> openModes; // レベルアップしたことによって開放されたモードのID
        [JsonProperty("ofc")]
        public List<FunctionType> openFunctions; // レベルアップしたことによって開放された要素のID

        public IncreasedTeamExp() {
        }

        /// <summary>
        /// Adds the game and event gains and leaves out beforeExp. For example, gameExp 120 and
        /// eventExp 30 give 150.
        /// </summary>
        public int TotalAquireExp {
            get { return gameExp + eventExp; }
        }

        /// <summary>
        /// The comparison is strict, so equal levels, which afterLevel's comment says mean no
        /// level-up, give false.
        /// </summary>
        public bool IsLevelup {
            get { return beforeLevel < afterLevel; }
        }
    }

    public class IncreasedPlayerExp {
        [JsonProperty("pid")]
        public long playerId; // ユーザ選手ID
        [JsonProperty("bfe")]
        public int beforeExp; // 元の選手枠100%Lvアップまでに必要な経験
        [JsonProperty("gme")]
        public int gameExp; // 試合によって獲得した経験値
        [JsonProperty("eve")]
        public int eventExp; // カムバック等のイベントによって獲得した経験値
        [JsonProperty("apa")]
        public PlayerAbility addedPlayerAbility; // 加算された選手パワー上昇値

        public IncreasedPlayerExp() {
        }
    }

    /// <summary>
    /// value is typed object, so readers must cast it themselves.
    /// </summary>
    public class TeamLevelupRewardData {
        public TeamLevelupRewardType type;
        public object value;
    }
}
