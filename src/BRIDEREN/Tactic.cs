/*
 * Team tactic settings held as eight integers mapped to short JSON keys. Copy makes a separate
 * instance, and EqualTactic compares two instances one field at a time. Calling EqualTactic on a
 * copy returns true until one of its fields changes.
 */
using System;
using Valvador.LitJson;

namespace BRIDEREN
{
    [Serializable]
    public class Tactic
    {
        [JsonProperty("stl")] public int steal;
        [JsonProperty("run")] public int running;
        [JsonProperty("bnt")] public int bunt;
        [JsonProperty("har")] public int hitAndRun;
        [JsonProperty("spc")] public int startingPitcherChnge;
        [JsonProperty("clc")] public int closerChange;
        [JsonProperty("pht")] public int pinchHitter;
        [JsonProperty("prn")] public int pinchRunner;

		/// <summary>
		/// Copies all eight fields into a new object; because they are ints, later edits to either
		/// object leave the other unchanged.
		/// </summary>
		public Tactic Copy()
        {
            return new Tactic
            {
                steal = this.steal,
                running = this.running,
                bunt = this.bunt,
                hitAndRun = this.hitAndRun,
                startingPitcherChnge = this.startingPitcherChnge,
                closerChange = this.closerChange,
                pinchHitter = this.pinchHitter,
                pinchRunner = this.pinchRunner
            };
        }

        /// <summary>
        /// Checks the fields in declaration order and returns false at the first one that differs,
        /// true only when all eight match; the argument must not be null, since its fields are read
        /// directly.
        /// </summary>
        public bool EqualTactic(Tactic tactic)
        {
            if (steal != tactic.steal)
            {
                return false;
            }

            if (running != tactic.running)
            {
                return false;
            }

            if (bunt != tactic.bunt)
            {
                return false;
            }

            if (hitAndRun != tactic.hitAndRun)
            {
                return false;
            }

            if (startingPitcherChnge != tactic.startingPitcherChnge)
            {
                return false;
            }

            if (closerChange != tactic.closerChange)
            {
                return false;
            }

            if (pinchHitter != tactic.pinchHitter)
            {
                return false;
            }

            if (pinchRunner != tactic.pinchRunner)
            {
                return false;
            }

            return true;
        }
    }
}
