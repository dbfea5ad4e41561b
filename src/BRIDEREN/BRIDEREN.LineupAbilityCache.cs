/*
 * Caches per-player ability values for one Lineup, keyed by player id. GetDefaultAbility and
 * GetLineupAbility answer from their dictionaries and, on a miss, call CalcAbility, which computes
 * and stores the basic, lineup and training values together, so one miss fills all three caches.
 * Entries are never removed here, so values stay as first computed for the life of the instance.
 */
using Valvador;
using UnityEngine;
using System.Collections.Generic;

namespace BRIDEREN
{
    /// <summary>
    /// NanoBalls
    /// ラインナップ内能力値キャッシュ
    /// </summary>
    public class LineupAbilityCache
    {
        ///////////////////////////////////////////////////////////////////////
        // Field
        private Lineup lineup;

        // ラインアップ内での、基本能力と特能（トレーニング含む）
        private Dictionary<long, PlayerAbility> defaultAbilities = new Dictionary<long, PlayerAbility>();
        /// <summary>
        /// Basic plus limit-pass plus training ability, reduced by the position penalty when the
        /// player has a lineup position.
        /// </summary>
        private Dictionary<long, PlayerAbility> lineupAbilities = new Dictionary<long, PlayerAbility>();
        // 特能トレーニングの値（ポジションペナルティは考慮してない）
        private Dictionary<long, PlayerAbility> trainingAbilities = new Dictionary<long, PlayerAbility>();
        ///////////////////////////////////////////////////////////////////////
        // Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LineupAbilityCache(Lineup lineup)
        {
            this.lineup = lineup;
        }

        ///////////////////////////////////////////////////////////////////////
        // Method

        /// <summary>
        /// ラインナップスキル反映後の能力値計算
        /// </summary>
        /// <param name="lineupSkills">ラインナップスキル</param>
        /// <param name="player">選手</param>
        private PlayerAbility CalcLineupSkillAbility(List<LineupSkill> lineupSkills, Player player)
        {
            var adjAbility = new PlayerAbility();

           if (lineupSkills != null)
            {
                foreach (var lS in lineupSkills)
                {
                    // スタックの発動フラグを読んで
                    if (lS.apply)
                    {
                    }
                }
            }
            return adjAbility;
        }

        public PlayerAbility GetDefaultAbility(Player player) {
            // A null player or id 0 yields a fresh empty ability that is not cached.
            if(player == null || player.id == 0) {
                return new PlayerAbility();
            }

            PlayerAbility ability;
            if(defaultAbilities.TryGetValue(player.id, out ability)) {
                return ability;
            }

            // CalcAbility always writes both defaultAbilities and lineupAbilities for this id, so
            // the indexer after it cannot miss.
            CalcAbility(player);
            return defaultAbilities[player.id];
        }

        public PlayerAbility GetLineupAbility(Player player) {
            if(player == null || player.id == 0) {
                return new PlayerAbility();
            }

            PlayerAbility ability;
            if(lineupAbilities.TryGetValue(player.id, out ability)) {
                return ability;
            }

            CalcAbility(player);
            return lineupAbilities[player.id];
        }

        /// <summary>
        /// ラインナップ内能力値計算
        /// </summary>
        /// <param name="player">選手</param>
        private void CalcAbility(Player player)
        {
            // Null when the player is not in this lineup; then no position penalty is applied.
            var lineupPlayer = lineup.GetLineupPlayer(player.id);

            // 基本能力
            var basic = player.PlayerOrigin.defaultAbility;
            // 限凸上昇分
            var limitPass = player.limitPassAbility;
            // 特能トレーニング反映分
            var training = player.trainingAbility;

            // 基本・限凸・特能反映
            var abilityAllPassTraining = PlayerAbility.Sum(basic, limitPass, training);

            // ラインアップ情報が存在する場合だけ、ポジション補正を掛けます。
            if(lineupPlayer != null) {

                var positionGrade = player.PlayerOrigin.GetPositionGrade(lineupPlayer.lineupPosition);
                var positionPenalty = CommonData.gameData.GetPositionPenalty(positionGrade);

                // Values are scaled by 1 minus the penalty for the grade of the player's lineup
                // position; for example a penalty of 0.2 gives a factor of 0.8.
                abilityAllPassTraining = abilityAllPassTraining.Copy().MultiplyBy(1 - positionPenalty);
            }
           
            // キャッシュに保存（ラインナップで使う際の計算はこちらを使用）
            defaultAbilities[player.id] = basic;
            lineupAbilities[player.id] = abilityAllPassTraining;
            trainingAbilities[player.id] = training;
        } // ラインナップでの技能値

    }//class LineupAbilityCache
}
