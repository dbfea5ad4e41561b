/*
 * Fixed reach tables for a fielder's glove in several postures, plus one first-base catch point
 * and the spine's starting position and direction. The code here only declares these values, and
 * every reader shares the same arrays.
 */
using UnityEngine;

namespace BRIDEREN.Ingame
{
    /// <summary>
    /// Glove and spine positions of a right-handed fielder, relative to his feet, facing +z
    /// (metres). Each glove table is sorted by ascending height for MathUtils.LerpY.
    /// </summary>
    public static class IngameConstants
    {
        /// <summary>
        /// Negative x keeps the glove on the fielder's left. The five rows climb from 0.1 m to 2.5
        /// m, the widest height range of all the tables.
        /// </summary>
        public static readonly Vector3[] GlovePositions =
        {
            new Vector3(-0.2f, 0.1f, 0.5f), new Vector3(-0.3f, 0.6f, 0.5f), new Vector3(-0.3f, 1.2f, 0.4f),
            new Vector3(-0.2f, 1.8f, 0.3f), new Vector3(-0.1f, 2.5f, 0.1f),
        };

        public static readonly Vector3[] RunningGlovePositions =
        {
            new Vector3(-0.5f, 0.2f, 0.4f), new Vector3(-0.5f, 0.8f, 0.3f), new Vector3(-0.4f, 1.4f, 0.2f),
            new Vector3(-0.3f, 2.0f, 0.1f), new Vector3(-0.2f, 2.5f, 0.0f),
        };

        public static readonly Vector3[] FrontForehandGlovePositions =
        {
            new Vector3(-0.4f, 0.1f, 0.6f), new Vector3(-0.4f, 1.0f, 0.5f), new Vector3(-0.3f, 2.2f, 0.3f),
        };

        /// <summary>
        /// Mirrors the forehand rows in x and uses the same three heights, so a lookup at 1.5 m
        /// falls between the 1.0 m and 2.2 m rows.
        /// </summary>
        public static readonly Vector3[] FrontBackhandGlovePositions =
        {
            new Vector3(0.3f, 0.1f, 0.6f), new Vector3(0.3f, 1.0f, 0.5f), new Vector3(0.2f, 2.2f, 0.3f),
        };

        public static readonly Vector3[] LeftBackhandGlovePositions =
        {
            new Vector3(0.8f, 0.1f, 0.1f), new Vector3(0.8f, 1.0f, 0.0f), new Vector3(0.6f, 2.0f, 0.0f),
        };

        public static readonly Vector3[] RightForehandGlovePositions =
        {
            new Vector3(-0.9f, 0.1f, 0.1f), new Vector3(-0.9f, 1.0f, 0.0f), new Vector3(-0.7f, 2.0f, 0.0f),
        };

        public static readonly Vector3 FirstBaseCatchPosition = new Vector3(-0.6f, 1.0f, 0.8f);

        public static readonly Vector3 InitialSpinePosition = new Vector3(0.0f, 1.0f, 0.0f);
        /// <summary>
        /// Points straight up, not along the +z facing that the glove tables use.
        /// </summary>
        public static readonly Vector3 InitialSpineForward = Vector3.up;
    }
}
