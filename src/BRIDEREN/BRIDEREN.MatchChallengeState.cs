/*
 * Holds a match challenge received from the server and adjusts its remaining timeout by the local
 * time elapsed since it arrived. Call SetReceived when the data arrives; the public
 * CalcMillisRemain then subtracts the elapsed milliseconds from timeoutRemain.
 */
using Valvador.LitJson;

namespace BRIDEREN {
    public class MatchChallengeState {
        [JsonProperty("seq")]
        public long seq;
        [JsonProperty("cid")]
        public long challengerId;
        [JsonProperty("cha")]
        public SimpleIngameTeam challenger;
        [JsonProperty("stt")]
        public MatchChallengeStatus status;
        [JsonProperty("tmo")]
        public long timeout;
        [JsonProperty("tor")]
        public long timeoutRemain;

        /// <summary>
        /// Stores seconds since startup at the moment of receipt; 0 means SetReceived has not been
        /// called.
        /// </summary>
        private float receivedTime;

        /// <summary>
        /// 受信した時刻を保持する
        /// </summary>
        public void SetReceived() {
            receivedTime = UnityEngine.Time.realtimeSinceStartup;
        }

        /// <summary>
        /// 受信から現在までの経過ミリ秒を取得する
        /// </summary>
        /// <returns>経過ミリ秒</returns>
        public long CalcMillisElpased() {
            var elapsed = UnityEngine.Time.realtimeSinceStartup - receivedTime;
            // Converts elapsed seconds to whole milliseconds; for example, 1.2 seconds gives 1200.
            return UnityEngine.Mathf.RoundToInt(elapsed * 1000f);
        }

        /// <summary>
        /// 残りミリ秒と受信から現在までの経過ミリ秒から残りミリ秒を計算する。
        /// </summary>
        /// <param name="remain">残りミリ秒。ミリ秒がわからないときは-1を渡す</param>
        /// <returns>計算後の残りミリ秒</returns>
        private long CalcMillisRemain(long remain) {
            // With no receive time recorded, the server's remaining time is returned unadjusted.
            if (receivedTime == 0f) {
                return remain;
            }

            // The result never goes below 0. For example, a remain of 5000 with 1200 ms elapsed
            // gives 3800, and with 6000 ms elapsed gives 0.
            if (remain <= CalcMillisElpased()) {
                return 0;
            }

            return remain - CalcMillisElpased();
        }

        /// <summary>
        /// 残りミリ秒を計算する
        /// </summary>
        /// <returns>残りミリ秒</returns>
        public long CalcMillisRemain() {
            return CalcMillisRemain(this.timeoutRemain);
        }
    }
}
