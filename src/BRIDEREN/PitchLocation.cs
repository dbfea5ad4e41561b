namespace BRIDEREN {
    /// <summary>
    /// 投球位置
    /// </summary>
    public enum PitchLocation
    {
        /// <summary>
        /// ストライクゾーン　外角低め
        /// </summary>
        [Rect(0.1f,0.913f,0.2f,0.237f)]
        S0,

        /// <summary>
        /// ストライクゾーン　真ん中低め
        /// </summary>
        [Rect(-0.1f,0.913f,0.2f,0.237f)]
        S1,

        /// <summary>
        /// ストライクゾーン　内角低め
        /// </summary>
        [Rect(-0.3f,0.913f,0.2f,0.237f)]
        S2,

        /// <summary>
        /// ストライクゾーン　外角ベルト
        /// </summary>
        [Rect(0.1f,0.677f,0.2f,0.237f)]
        S3,

        /// <summary>
        /// ストライクゾーン　真ん中
        /// </summary>
        [Rect(-0.1f,0.677f,0.2f,0.237f)]
        S4,

        /// <summary>
        /// ストライクゾーン　内角ベルト
        /// </summary>
        [Rect(-0.3f,0.677f,0.2f,0.237f)]
        S5,

        /// <summary>
        /// ストライクゾーン　外角高め
        /// </summary>
        [Rect(0.1f,0.44f,0.2f,0.237f)]
        S6,

        /// <summary>
        /// ストライクゾーン　真ん中高め
        /// </summary>
        [Rect(-0.1f,0.44f,0.2f,0.237f)]
        S7,

        /// <summary>
        /// ストライクゾーン　内角高め
        /// </summary>
        [Rect(-0.3f,0.44f,0.2f,0.237f)]
        S8,

        /// <summary>
        /// 外角低め
        /// </summary>
        [Rect(0.3f,1.15f,0.2f,0.109f)]
        B0,

        /// <summary>
        /// 低め
        /// </summary>
        [Rect(-0.3f,1.15f,0.6f,0.109f)]
        B1,

        /// <summary>
        /// 内角低め
        /// </summary>
        [Rect(-0.5f,1.15f,0.2f,0.109f)]
        B2,

        /// <summary>
        /// 外角
        /// </summary>
        [Rect(0.3f,0.44f,0.2f,0.71f)]
        B3,

        /// <summary>
        /// 内角
        /// </summary>
        [Rect(-0.5f,0.44f,0.2f,0.71f)]
        B4,

        /// <summary>
        /// 外角高め
        /// </summary>
        [Rect(0.3f,0.329f,0.2f,0.111f)]
        B5,

        /// <summary>
        /// 高め
        /// </summary>
        [Rect(-0.3f,0.329f,0.6f,0.111f)]
        B6,

        /// <summary>
        /// 内角高め
        /// </summary>
        [Rect(-0.5f,0.329f,0.2f,0.111f)]
        B7,

        /// <summary>
        /// 大外
        /// </summary>
        [Rect(0.79f,0.99f,0.02f,0.02f)]
        B8,

        /// <summary>
        /// 大内
        /// </summary>
        [Rect(-0.81f,0.99f,0.02f,0.02f)]
        B9

    }

}
