/*
 * Defines shapes for in-game API responses and for the box score of a game. Per-batter,
 * per-fielder and per-pitcher stat lines are grouped into one LineupResult per side, each with a
 * LineScore of runs per inning. IngameResult finds a player's line by id across both sides.
 * LineScore keeps its inning list and run total in step through SetInning, AddR and SetR.
 */
using System.Collections.Generic;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN {
    public class IngameApiResult {
        [JsonProperty("igs")]
        public SimpleIngameSync ingameSync; // 選手ごとのレベルを差分更新
    }

    /// <summary>
    /// The generic form adds the call's payload under rst, next to the same igs sync data as the
    /// plain form.
    /// </summary>
    public class IngameApiResult<T> {
        [JsonProperty("rst")]
        public T result;
        [JsonProperty("igs")]
        public SimpleIngameSync ingameSync; // 選手ごとのレベルを差分更新
    }


    [JsonAutoDetect(Property = false)]
    public class IngameBatterResult {
        [JsonProperty("pid")]
        public long playerId;
        public bool starter;
        public int pa; // 打席数
        public int ab; // 打数
        public int r; // 得点
        public int h; // 安打
        public int h1; // 単打
        public int h2; // 二塁打
        public int h3; // 三塁打
        public int hr; // 本塁打
        public int tb; // 塁打
        public int rbi; // 打点
        public int sb; // 盗塁
        public int cs; // 盗塁死
        public int sh; // 犠打
        public int sf; // 犠飛
        public int bb; // 四球
        public int ibb; // 意図的四球
        public int hbp; // 死球
        public int so; // 三振
        public int gidp; // 併殺打
        public int gitp;
        public int absp;
        public int hsp;
        public int absp2o;
        public int hsp2o;
        public int fc; // 野手選択
        public int go; // ゴロ
        public int ao;
        public int ifh; // 内野安打
        public int rboe; // 失策がらみで得た打点
        public int hr1; // ソロ本塁打
        public int hr2; // 2ラン本塁打
        public int hr3; // 3ラン本塁打
        public int grandslam; // グランドスラム
        public int bunth; // バント安打
        public int hnr; // ノーランをやぶる安打
        [JsonProperty("wrbi")]
        public int winningRbi; // サヨナラ打とかで勝ち投手にゲームの勝利打点
        public double wpa;
        public List<PaResultCode> paResults;
        public List<IngameFielderResult> fielderResults;
    }

    [JsonAutoDetect(Property = false)]
    public class IngameFielderResult {
        [JsonProperty("pid")]
        public long playerId;
        [JsonProperty("pos")]
        public IngamePosition position;
        public int e; // 失策
        public int a;
        public int po; // 刺殺
        public int pb; // 捕逸
        public int ip3; // 9回の1/3単位
    }

    [JsonAutoDetect(Property = false)]
    public class IngamePitcherResult {
        [JsonProperty("pid")]
        public long playerId;
        public bool starter;
        [JsonProperty("tr")]
        public bool toughReliever; // スタミナ不足を無視できるリリーバー
        public PitcherDecision? decision;
        public bool cg; // 投手の完投
        public bool sho; // 完封
        public bool bs;
        public bool qs;
        public bool qsp;
        public bool noHitter;
        public bool perfect;
        public int pa; // 打席数
        public int ab; // 打数
        public int pit; // 投球数
        public int ip3; // イニングを3倍したもの
        public int h; // 安打
        public int h1; // 単打
        public int h2; // 二塁打
        public int h3; // 三塁打
        public int hr; // 本塁打
        public int bb; // 四球
        public int ibb; // 意図的四球
        public int hbp; // 死球
        public int so; // 三振
        public int wp; // ワイルドピッチ
        public int r; // 失点
        public int er; // 自責点
        public int ips3; // イニングを3倍したもの(Starter)
        public int go; // ゴロアウト
        public int ao;
        public int gidp; // 併殺打
        public int gitp;
        public int absp;
        public int hsp;
        public int sb; // 盗塁
        public int cs; // 盗塁死
        public int a;
        public int po; // 刺殺
        public int e; // 失策
        public double wpa;
        public double gmLi;
        public double usedHealthPct; // 消費したスタミナ%
        public List<PaResultCode> paResults;

        [JsonProperty("nhp")]
        public int normalHealthPa;

        /// <summary>
        /// Turns thirds of an inning into display text: whole innings come from ip3 / 3 and a
        /// fraction glyph from the remainder. For example, ip3 of 6 gives "2", 7 gives "2 ⅓", and 8
        /// gives "2 ⅔". A negative ip3 that is not a multiple of 3 leaves a negative remainder that
        /// no case matches, so it returns an empty string.
        /// </summary>
        public string IP {
            get {
                var i = ip3 / 3;
                switch (ip3 % 3) {
                    case 0:
                        return i.ToString();
                    case 1:
                        return string.Format("{0} ⅓", i);
                    case 2:
                        return string.Format("{0} ⅔", i);
                }
                return string.Empty;
            }
        }
    }

    [JsonAutoDetect(Property = false)]
    public class IngameResult {
        public LineupResult away; // アウェーチーム
        public LineupResult home; // ホームチーム

        public int? winningRbiPa; // サヨナラ打の場合の該当バッターのPA回数 (Home.BatterResultに含まれている)
        public long heroPlayerId;

        /// <summary>
        /// Searches the away lineup first and then home, returning null when neither has the id.
        /// home is only searched when away has no match.
        /// </summary>
        public IngameBatterResult BatterReuslt(long playerId) {
            return away.FindBatterResult(playerId) ?? home.FindBatterResult(playerId);
        }

        /// <summary>
        /// Uses the same away-then-home order as BatterReuslt, but for pitcher lines.
        /// </summary>
        public IngamePitcherResult PitcherResult(long playerId) {
            return away.FindPitcherResult(playerId) ?? home.FindPitcherResult(playerId);
        }
    }

    [JsonAutoDetect(Property = false)]
    public class LineupResult {
        public GameDecision decision;
        public LineScore lineScore;

        public List<IngameBatterResult> batters;
        public List<IngamePitcherResult> pitchers;
        public int er;
        public long heroPlayerId;
        public int heroPoints;

        /// <summary>
        /// List.Find returns null when no batter has the id.
        /// </summary>
        public IngameBatterResult FindBatterResult(long playerId) {
            return batters.Find(p => p.playerId == playerId);
        }

        public IngamePitcherResult FindPitcherResult(long playerId) {
            return pitchers.Find(p => p.playerId == playerId);
        }
    }

    public class LineScore {
        public int r;
        public int h;
        public int e;
        public int b;

        /// <summary>
        /// The list starts empty, so SetInning must add an inning before AddR or SetR can write to
        /// it.
        /// </summary>
        [JsonProperty("scores")]
        public List<int> inningScores = new List<int>();

        /// <summary>
        /// inning is 1-based, so inning 3 reads index 2. An inning beyond the recorded count
        /// returns null instead of throwing.
        /// </summary>
        public int? GetInningScore(int inning) {
            if (inningScores.Count < inning) {
                return null;
            }
            return inningScores[inning - 1];
        }

        /// <summary>
        /// Resizes the list to exactly inning entries. For example, with 3 entries, SetInning(5)
        /// appends two zeros and SetInning(2) drops the third entry. r is not changed here.
        /// </summary>
        public void SetInning(int inning) {
            while (inningScores.Count < inning) {
                inningScores.Add(0);
            }
            if (inningScores.Count > inning) {
                inningScores.RemoveRange(inning, inningScores.Count - inning);
            }
        }

        /// <summary>
        /// Sums the inning list and does not read the r field.
        /// </summary>
        public int CurrentScore() {
            var totalScore = 0;
            foreach (var s in inningScores) {
                totalScore += s;
            }
            return totalScore;
        }

        /// <summary>
        /// Adds to both the run total and the last inning in the list; a negative value lowers
        /// both, and 0 changes nothing.
        /// </summary>
        public void AddR(int r) {
            if (r != 0) {
                this.r += r;
                inningScores[inningScores.Count - 1] += r;
            }
        }

        /// <summary>
        /// Sets the run total by adding the difference to the current inning. For example, with r
        /// at 3, SetR(5) adds 2 to the last inning.
        /// </summary>
        public void SetR(int r) {
            AddR(r - this.r);
        }

        /// <summary>
        /// Sums runs through the given inning, clamping it to the list length. For example,
        /// GetR(20) with 9 innings sums all nine, and an inning of 0 or less gives 0.
        /// </summary>
        public int GetR(int inning) {
            var score = 0;
            inning = Mathf.Min(inning, inningScores.Count);
            for (var i = 0; i < inning; ++i) {
                score += inningScores[i];
            }
            return score;
        }

        public void AddH(int h = 1) {
            this.h += h;
        }

        public void AddE(int e = 1) {
            this.e += e;
        }

        public void AddB(int b = 1) {
            this.b += b;
        }
    }
}
