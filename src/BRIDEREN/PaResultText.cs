namespace BRIDEREN {
    /// <summary>
    /// 打席結果(文言)
    /// </summary>
    public enum PaResultText
    {
        /// <summary>
        /// 投ゴ
        /// </summary>
        [Localization("common_batter_record_out01")]
        GO_P,

        /// <summary>
        /// 捕ゴ
        /// </summary>
        [Localization("common_batter_record_out02")]
        GO_C,

        /// <summary>
        /// 一ゴ
        /// </summary>
        [Localization("common_batter_record_out03")]
        GO_B1,

        /// <summary>
        /// 二ゴ
        /// </summary>
        [Localization("common_batter_record_out04")]
        GO_B2,

        /// <summary>
        /// 三ゴ
        /// </summary>
        [Localization("common_batter_record_out05")]
        GO_B3,

        /// <summary>
        /// 遊ゴ
        /// </summary>
        [Localization("common_batter_record_out06")]
        GO_SS,

        /// <summary>
        /// 投ライ
        /// </summary>
        [Localization("common_batter_record_out07")]
        LO_P,

        /// <summary>
        /// 一ライ
        /// </summary>
        [Localization("common_batter_record_out08")]
        LO_B1,

        /// <summary>
        /// 二ライ
        /// </summary>
        [Localization("common_batter_record_out09")]
        LO_B2,

        /// <summary>
        /// 三ライ
        /// </summary>
        [Localization("common_batter_record_out10")]
        LO_B3,

        /// <summary>
        /// 遊ライ
        /// </summary>
        [Localization("common_batter_record_out11")]
        LO_SS,

        /// <summary>
        /// 投直
        /// </summary>
        [Localization("common_batter_record_out07")]
        LDP_P,

        /// <summary>
        /// 捕直
        /// </summary>
        [Localization("common_batter_record_out13")]
        LDP_C,

        /// <summary>
        /// 一直
        /// </summary>
        [Localization("common_batter_record_out08")]
        LDP_B1,

        /// <summary>
        /// 二直
        /// </summary>
        [Localization("common_batter_record_out09")]
        LDP_B2,

        /// <summary>
        /// 三直
        /// </summary>
        [Localization("common_batter_record_out10")]
        LDP_B3,

        /// <summary>
        /// 遊直
        /// </summary>
        [Localization("common_batter_record_out11")]
        LDP_SS,

        /// <summary>
        /// 投直三重殺
        /// </summary>
        [Localization("common_batter_record_out07")]
        LTP_P,

        /// <summary>
        /// 一直三重殺
        /// </summary>
        [Localization("common_batter_record_out08")]
        LTP_B1,

        /// <summary>
        /// 二直三重殺
        /// </summary>
        [Localization("common_batter_record_out09")]
        LTP_B2,

        /// <summary>
        /// 三直三重殺
        /// </summary>
        [Localization("common_batter_record_out10")]
        LTP_B3,

        /// <summary>
        /// 遊直三重殺
        /// </summary>
        [Localization("common_batter_record_out11")]
        LTP_SS,

        /// <summary>
        /// 投飛
        /// </summary>
        [Localization("common_batter_record_out12")]
        PFO_P,

        /// <summary>
        /// 捕飛
        /// </summary>
        [Localization("common_batter_record_out13")]
        PFO_C,

        /// <summary>
        /// 一飛
        /// </summary>
        [Localization("common_batter_record_out14")]
        PFO_B1,

        /// <summary>
        /// 二飛
        /// </summary>
        [Localization("common_batter_record_out15")]
        PFO_B2,

        /// <summary>
        /// 三飛
        /// </summary>
        [Localization("common_batter_record_out16")]
        PFO_B3,

        /// <summary>
        /// 遊飛
        /// </summary>
        [Localization("common_batter_record_out17")]
        PFO_SS,

        /// <summary>
        /// 左飛
        /// </summary>
        [Localization("common_batter_record_out18")]
        AO_LF,

        /// <summary>
        /// 中飛
        /// </summary>
        [Localization("common_batter_record_out19")]
        AO_CF,

        /// <summary>
        /// 右飛
        /// </summary>
        [Localization("common_batter_record_out20")]
        AO_RF,

        /// <summary>
        /// 捕邪飛
        /// </summary>
        [Localization("common_batter_record_out21")]
        IFFO_C,

        /// <summary>
        /// 投邪飛
        /// </summary>
        [Localization("common_batter_record_out22")]
        IFFO_P,

        /// <summary>
        /// 一邪飛
        /// </summary>
        [Localization("common_batter_record_out23")]
        IFFO_B1,

        /// <summary>
        /// 二邪飛
        /// </summary>
        [Localization("common_batter_record_out24")]
        IFFO_B2,

        /// <summary>
        /// 三邪飛
        /// </summary>
        [Localization("common_batter_record_out25")]
        IFFO_B3,

        /// <summary>
        /// 遊邪飛
        /// </summary>
        [Localization("common_batter_record_out26")]
        IFFO_SS,

        /// <summary>
        /// 左邪飛
        /// </summary>
        [Localization("common_batter_record_out27")]
        OFFO_LF,

        /// <summary>
        /// 右邪飛
        /// </summary>
        [Localization("common_batter_record_out28")]
        OFFO_RF,

        /// <summary>
        /// 空振り三振
        /// </summary>
        [Localization("common_batter_record_out29")]
        SO_SWING,

        /// <summary>
        /// 見逃し三振
        /// </summary>
        [Localization("common_batter_record_out30")]
        SO_LOOKING,

        /// <summary>
        /// 振り逃げ
        /// </summary>
        [Localization("common_batter_record_out29")]
        U3K,

        /// <summary>
        /// 捕ゴロ併殺
        /// </summary>
        [Localization("common_batter_record_out31")]
        GDP_C,

        /// <summary>
        /// 一ゴロ併殺
        /// </summary>
        [Localization("common_batter_record_out32")]
        GDP_B1,

        /// <summary>
        /// 二ゴロ併殺
        /// </summary>
        [Localization("common_batter_record_out33")]
        GDP_B2,

        /// <summary>
        /// 三ゴロ併殺
        /// </summary>
        [Localization("common_batter_record_out34")]
        GDP_B3,

        /// <summary>
        /// 遊ゴロ併殺
        /// </summary>
        [Localization("common_batter_record_out35")]
        GDP_SS,

        /// <summary>
        /// 投ゴロ併殺
        /// </summary>
        [Localization("common_batter_record_out36")]
        GDP_P,

        /// <summary>
        /// 捕ゴロ三重殺
        /// </summary>
        [Localization("common_batter_record_out31")]
        GTP_C,

        /// <summary>
        /// 一ゴロ三重殺
        /// </summary>
        [Localization("common_batter_record_out32")]
        GTP_B1,

        /// <summary>
        /// 二ゴロ三重殺
        /// </summary>
        [Localization("common_batter_record_out33")]
        GTP_B2,

        /// <summary>
        /// 三ゴロ三重殺
        /// </summary>
        [Localization("common_batter_record_out34")]
        GTP_B3,

        /// <summary>
        /// 遊ゴロ三重殺
        /// </summary>
        [Localization("common_batter_record_out35")]
        GTP_SS,

        /// <summary>
        /// 投ゴロ三重殺
        /// </summary>
        [Localization("common_batter_record_out36")]
        GTP_P,

        /// <summary>
        /// 投内野安打
        /// </summary>
        [Localization("common_batter_record_hit01")]
        IFH_P,

        /// <summary>
        /// 捕内野安打
        /// </summary>
        [Localization("common_batter_record_hit02")]
        IFH_C,

        /// <summary>
        /// 一内野安打
        /// </summary>
        [Localization("common_batter_record_hit03")]
        IFH_B1,

        /// <summary>
        /// 二内野安打
        /// </summary>
        [Localization("common_batter_record_hit04")]
        IFH_B2,

        /// <summary>
        /// 三内野安打
        /// </summary>
        [Localization("common_batter_record_hit05")]
        IFH_B3,

        /// <summary>
        /// 遊内野安打
        /// </summary>
        [Localization("common_batter_record_hit06")]
        IFH_SS,

        /// <summary>
        /// 左翼安打
        /// </summary>
        [Localization("common_batter_record_hit07")]
        H1_LF,

        /// <summary>
        /// 中安
        /// </summary>
        [Localization("common_batter_record_hit08")]
        H1_CF,

        /// <summary>
        /// 右安
        /// </summary>
        [Localization("common_batter_record_hit09")]
        H1_RF,

        /// <summary>
        /// 左二
        /// </summary>
        [Localization("common_batter_record_hit10")]
        H2_LF,

        /// <summary>
        /// 中二
        /// </summary>
        [Localization("common_batter_record_hit11")]
        H2_CF,

        /// <summary>
        /// 右二
        /// </summary>
        [Localization("common_batter_record_hit12")]
        H2_RF,

        /// <summary>
        /// 左三
        /// </summary>
        [Localization("common_batter_record_hit13")]
        H3_LF,

        /// <summary>
        /// 中三
        /// </summary>
        [Localization("common_batter_record_hit14")]
        H3_CF,

        /// <summary>
        /// 右三
        /// </summary>
        [Localization("common_batter_record_hit15")]
        H3_RF,

        /// <summary>
        /// 左本
        /// </summary>
        [Localization("common_batter_record_homerun01")]
        HR_LF,

        /// <summary>
        /// 中本
        /// </summary>
        [Localization("common_batter_record_homerun02")]
        HR_CF,

        /// <summary>
        /// 右本
        /// </summary>
        [Localization("common_batter_record_homerun03")]
        HR_RF,

        /// <summary>
        /// 左本(ランニング本塁打)
        /// </summary>
        [Localization("common_batter_record_homerun01")]
        IPHR_LF,

        /// <summary>
        /// 中本(ランニング本塁打)
        /// </summary>
        [Localization("common_batter_record_homerun02")]
        IPHR_CF,

        /// <summary>
        /// 右本(ランニング本塁打)
        /// </summary>
        [Localization("common_batter_record_homerun03")]
        IPHR_RF,

        /// <summary>
        /// 投ゴE
        /// </summary>
        [Localization("common_batter_record_error01")]
        GE_P,

        /// <summary>
        /// 捕ゴE
        /// </summary>
        [Localization("common_batter_record_error02")]
        GE_C,

        /// <summary>
        /// 一ゴE
        /// </summary>
        [Localization("common_batter_record_error03")]
        GE_B1,

        /// <summary>
        /// 二ゴE
        /// </summary>
        [Localization("common_batter_record_error04")]
        GE_B2,

        /// <summary>
        /// 三ゴE
        /// </summary>
        [Localization("common_batter_record_error05")]
        GE_B3,

        /// <summary>
        /// 遊ゴE
        /// </summary>
        [Localization("common_batter_record_error06")]
        GE_SS,

        /// <summary>
        /// 投ライE
        /// </summary>
        [Localization("common_batter_record_error01")]
        LE_P,

        /// <summary>
        /// 捕ライE
        /// </summary>
        [Localization("common_batter_record_error02")]
        LE_C,

        /// <summary>
        /// 一ライE
        /// </summary>
        [Localization("common_batter_record_error03")]
        LE_B1,

        /// <summary>
        /// 二ライE
        /// </summary>
        [Localization("common_batter_record_error04")]
        LE_B2,

        /// <summary>
        /// 三ライE
        /// </summary>
        [Localization("common_batter_record_error05")]
        LE_B3,

        /// <summary>
        /// 遊ライE
        /// </summary>
        [Localization("common_batter_record_error06")]
        LE_SS,

        /// <summary>
        /// 投フライE
        /// </summary>
        [Localization("common_batter_record_error01")]
        PFE_P,

        /// <summary>
        /// 捕フライE
        /// </summary>
        [Localization("common_batter_record_error02")]
        PFE_C,

        /// <summary>
        /// 一フライE
        /// </summary>
        [Localization("common_batter_record_error03")]
        PFE_B1,

        /// <summary>
        /// 二フライE
        /// </summary>
        [Localization("common_batter_record_error04")]
        PFE_B2,

        /// <summary>
        /// 三フライE
        /// </summary>
        [Localization("common_batter_record_error05")]
        PFE_B3,

        /// <summary>
        /// 遊フライE
        /// </summary>
        [Localization("common_batter_record_error06")]
        PFE_SS,

        /// <summary>
        /// 左外野フライE
        /// </summary>
        [Localization("common_batter_record_error07")]
        AE_LF,

        /// <summary>
        /// 中堅フライE
        /// </summary>
        [Localization("common_batter_record_error08")]
        AE_CF,

        /// <summary>
        /// 右外野フライE
        /// </summary>
        [Localization("common_batter_record_error09")]
        AE_RF,

        /// <summary>
        /// 投犠打E
        /// </summary>
        [Localization("common_batter_record_error10")]
        SHE_P,

        /// <summary>
        /// 捕犠打E
        /// </summary>
        [Localization("common_batter_record_error11")]
        SHE_C,

        /// <summary>
        /// 一犠打E
        /// </summary>
        [Localization("common_batter_record_error12")]
        SHE_B1,

        /// <summary>
        /// 二犠打E
        /// </summary>
        [Localization("common_batter_record_error13")]
        SHE_B2,

        /// <summary>
        /// 三犠打E
        /// </summary>
        [Localization("common_batter_record_error14")]
        SHE_B3,

        /// <summary>
        /// 投犠打
        /// </summary>
        [Localization("common_batter_record_sacrifice01")]
        SH_P,

        /// <summary>
        /// 捕犠打
        /// </summary>
        [Localization("common_batter_record_sacrifice02")]
        SH_C,

        /// <summary>
        /// 一犠打
        /// </summary>
        [Localization("common_batter_record_sacrifice03")]
        SH_B1,

        /// <summary>
        /// 二犠打
        /// </summary>
        [Localization("common_batter_record_sacrifice04")]
        SH_B2,

        /// <summary>
        /// 三犠打
        /// </summary>
        [Localization("common_batter_record_sacrifice05")]
        SH_B3,

        /// <summary>
        /// 左犠飛
        /// </summary>
        [Localization("common_batter_record_sacrifice06")]
        SF_LF,

        /// <summary>
        /// 中犠飛
        /// </summary>
        [Localization("common_batter_record_sacrifice07")]
        SF_CF,

        /// <summary>
        /// 右犠飛
        /// </summary>
        [Localization("common_batter_record_sacrifice08")]
        SF_RF,

        /// <summary>
        /// 四球
        /// </summary>
        [Localization("common_batter_record_walks01")]
        BB,

        /// <summary>
        /// 敬遠
        /// </summary>
        [Localization("common_batter_record_walks02")]
        IBB,

        /// <summary>
        /// 死球
        /// </summary>
        [Localization("common_batter_record_walks03")]
        HBP,

        /// <summary>
        /// 野選
        /// </summary>
        [Localization("common_batter_record_etc01")]
        FC,

        /// <summary>
        /// 犠打野選
        /// </summary>
        [Localization("common_batter_record_etc01")]
        SHFC,

        /// <summary>
        /// 盗塁
        /// </summary>
        [Localization("result_normal_steel")]
        SB,

        /// <summary>
        /// 盗塁失敗
        /// </summary>
        [Localization("result_normal_steelFail")]
        CS,

        /// <summary>
        /// 牽制死
        /// </summary>
        [Localization("common_batter_record_PK")]
        PK,

        /// <summary>
        /// 捕逸
        /// </summary>
        [Localization("common_batter_record_PB")]
        PB,

        /// <summary>
        /// 暴投
        /// </summary>
        [Localization("common_batter_record_WP")]
        WP,

        /// <summary>
        /// 不明
        /// </summary>
        [Localization("UNKNOWN")]
        UNKNOWN


    }

}
