/*
 * Reads pitch rows from a table and turns a target location into a launch direction. Each row
 * stores a release point, speed, spin and two sampled angle tables. GetDirection indexes these
 * tables by the target offset scaled by 20, and mirrors the horizontal angle, release point and
 * side spin for the other hand. PitchingData groups rows by form and returns one that matches type
 * and decision, chosen at random when several match.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN.Simulation
{
    public class PitchParameters
    {
        public PitchForm pitchForm;
        public PitchType pitchType;
        public string decision;

        Vector3 releasePoint;
        public float speed;

        BallSpin pitchSpin;

        float[] theta;
        float[] phi;

        /// <summary>
        /// The read order must match the column order of each row, which ends with 31 theta values
        /// and then 41 phi values.
        /// </summary>
        public PitchParameters(TableReader reader)
        {
            pitchForm = reader.NextEnum<PitchForm>();
            pitchType = reader.NextEnum<PitchType>();
            decision = reader.NextString();
            releasePoint = reader.NextVector3();
            speed = reader.NextFloat();
            pitchSpin.wb = reader.NextFloat();
            pitchSpin.ws = reader.NextFloat();
            pitchSpin.wg = reader.NextFloat();
            theta = reader.NextFloatArray(31);
            phi = reader.NextFloatArray(41);
        }

        /// <summary>
        /// Linear lookup at a fractional index, clamped to the ends. For example, 2.25 on {0, 10,
        /// 20, 30} gives 22.5, while -1 and 5 give 0 and 30.
        /// </summary>
        public static float GetInterpolatated(float[] array, float value)
        {
            var i = Mathf.FloorToInt(value);
            var ti = value - i;
            if (i < 0) {
                return array[0];
            }
            if (i >= array.Length - 1) {
                return array[array.Length - 1];
            }
            return Mathf.Lerp(array[i], array[i + 1], ti);
        }

        public BallDirection GetDirection(bool rightHanded, float x, float y)
        {
            x *= 20.0f;
            y *= 20.0f;
            var direction = new BallDirection();
            direction.theta = GetInterpolatated(theta, y);
            if (rightHanded) {
                // The phi table is centred on its middle index, 20, so x = 0.1 becomes index 22.
                // The other hand reads the mirrored index 18 and reflects the angle as 360 minus
                // it.
                direction.phi = GetInterpolatated(phi, x + (phi.Length - 1) / 2);
            }
            else
            {
                direction.phi = 360 - GetInterpolatated(phi, (phi.Length - 1) / 2 - x);
            }
            return direction;
        }

        public Vector3 GetVelocity(bool rightHanded, Vector3 pos)
        {
            return GetDirection(rightHanded, pos.x, pos.y).ToVector() * speed / 3.6f;
        }

        public Vector3 GetReleasePoint(bool rightHanded)
        {
            return rightHanded ? releasePoint : new Vector3(-releasePoint.x, releasePoint.y, releasePoint.z);
        }

        public BallSpin GetPitchSpin(bool rightHanded)
        {
            // For the other hand only the ws component changes sign.
            return rightHanded ? pitchSpin : new BallSpin(pitchSpin.wb, -pitchSpin.ws, pitchSpin.wg);
        }

        public bool Matches(PitchType pitchType, string decision)
        {
            if (this.pitchType != pitchType) {
                return false;
            }
            // An empty decision on either side acts as a wildcard, so rows without a decision
            // match any request.
            if (string.IsNullOrEmpty(this.decision) || string.IsNullOrEmpty(decision)) {
                return true;
            }
            return this.decision == decision;
        }
    }

    public class PitchingData
    {
        Dictionary<PitchForm, List<PitchParameters>> tables = new Dictionary<PitchForm, List<PitchParameters>>();

        public void Load(TextAsset table)
        {
            TableReader.ReadAll(table, (reader) => {
                var param = new PitchParameters(reader);
                if (!tables.ContainsKey(param.pitchForm)) {
                    tables[param.pitchForm] = new List<PitchParameters>();
                }
                tables[param.pitchForm].Add(param);
            });
        }

        public PitchParameters Get(PitchForm pitchForm, PitchType pitchType, string decision)
        {
            // The form must have been loaded, because the dictionary indexer throws for an unknown
            // key. A null result means no row matched.
            var list = tables[pitchForm].FindAll((p) => p.Matches(pitchType, decision));
            var count = list.Count;
            if (count == 0) {
                return null;
            }
            if (count == 1) {
                return list[0];
            }
            return list[UnityEngine.Random.Range(0, count)];
        }
    }
}
