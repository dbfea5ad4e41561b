/*
 * Holds a ball field's fence profile: a fence distance, height and normal for each whole degree of
 * direction from -90 to 90. The profile is loaded from a table asset and blended for fractional
 * directions.
 */
using UnityEngine;
using BRIDEREN.Collections;
using Valvador;

namespace BRIDEREN.Simulation
{
    /// <summary>
    /// フェンス情報
    /// </summary>
    public struct FenceHit
    {
        public float distance;
        public float height;
        public Vector3 normal;

        // リーダーからフェンス情報を読み込む
        public FenceHit(TableReader reader)
        {
            distance = reader.NextFloat(0f);
            height = reader.NextFloat(0f);
            normal = reader.NextVector3();
        }

        public static FenceHit Lerp(FenceHit hit1, FenceHit hit2, float t)
        {
            return new FenceHit
            {
                distance = Mathf.Lerp(hit1.distance, hit2.distance, t),
                height = Mathf.Lerp(hit1.height, hit2.height, t),
                normal = Vector3.Lerp(hit1.normal, hit2.normal, t),
            };
        }
    }

    /// <summary>
    /// 球場データ
    /// </summary>
    public class BallField
    {
        public const float DefaultBallRadius = 0.036888134f;

        /// <summary>
        /// Holds 181 slots, one per degree; a slot's index is its direction plus 90.
        /// </summary>
        private FenceHit[] fenceHits = new FenceHit[180 + 1];

        public float BallRadius
        {
            get { return DefaultBallRadius; }
        }

        // フェンス情報を読み込む
        public void LoadFenceHits(TextAsset asset)
        {
            TableReader.ReadAll(asset, reader =>
            {
                // Each row begins with its direction in degrees. Directions absent from the table
                // leave that slot at its default value.
                fenceHits[reader.NextInt() + 90] = new FenceHit(reader);
            });
        }

        // フェンス方向に合わせたフェンス情報を取得
        public FenceHit GetFenceHit(float direction)
        {
            int floor = Mathf.FloorToInt(direction);
            // For example, direction 12.25 gives floor 12 and t 0.25, blending slots 102 and 103.
            // Direction -10.5 gives floor -11 and t 0.5, blending slots 79 and 80.
            float t = direction - floor;
            // Directions at or beyond either edge clamp to the end slots, which also keeps floor +
            // 91 within the array.
            if (floor <= -90)
            {
                return fenceHits[0];
            }

            if (floor >= 90)
            {
                return fenceHits[fenceHits.Length - 1];
            }

            if (t == 0f)
            {
                return fenceHits[floor + 90];
            }

            return FenceHit.Lerp(fenceHits[floor + 90], fenceHits[floor + 91], t);
        }
    }
}
