using Valvador.LitJson;
namespace BRIDEREN {
    /// <summary>
    /// 球種
    /// </summary>
    public enum PitchType
    {
        /// <summary>
        /// ストレート
        /// </summary>
        [JsonEnumAlias("FA")][Localization("pitcher_ballStyle_straight")]FASTBALL,

        /// <summary>
        /// カーブ
        /// </summary>
        [JsonEnumAlias("CU")][Localization("pitcher_ballStyle_curve")]CURVEBALL,

        /// <summary>
        /// スライダー
        /// </summary>
        [JsonEnumAlias("SL")][Localization("pitcher_ballStyle_slider")]SLIDER,

        /// <summary>
        /// チェンジアップ
        /// </summary>
        [JsonEnumAlias("CH")][Localization("pitcher_ballStyle_changeup")]CHANGEUP,

        /// <summary>
        /// フォーク
        /// </summary>
        [JsonEnumAlias("FO")][Localization("pitcher_ballStyle_fork")]FORKBALL,

        /// <summary>
        /// カットボール
        /// </summary>
        [JsonEnumAlias("FC")][Localization("pitcher_ballStyle_cutter")]CUTTER,

        /// <summary>
        /// シンカー
        /// </summary>
        [JsonEnumAlias("SI")][Localization("pitcher_ballStyle_sinker")]SINKER,

        /// <summary>
        /// シュート
        /// </summary>
        [JsonEnumAlias("SH")][Localization("pitcher_ballStyle_shoot")]SHUUTO,

        /// <summary>
        /// 2シーム
        /// </summary>
        [JsonEnumAlias("FT")][Localization("pitcher_ballStyle_twoSeam")]TWO_SEAMER,

        /// <summary>
        /// 高速スライダー
        /// </summary>
        [JsonEnumAlias("HSL")][Localization("pitcher_ballStyle_HSlider")]H_SLIDER,

        /// <summary>
        /// 高速シュート
        /// </summary>
        [JsonEnumAlias("HSH")][Localization("pitcher_ballStyle_HShoot")]H_SHUUTO,

        /// <summary>
        /// スローカーブ
        /// </summary>
        [JsonEnumAlias("SCU")][Localization("pitcher_ballStyle_slowCurve")]SLOW_CURVE,

        /// <summary>
        /// ドロップカーブ
        /// </summary>
        [JsonEnumAlias("DCU")][Localization("pitcher_ballStyle_DCurve")]D_CURVE,

        /// <summary>
        /// ナックルカーブ
        /// </summary>
        [JsonEnumAlias("KCU")][Localization("pitcher_ballStyle_knuckleCurve")]KNUCKLE_CURVE,

        /// <summary>
        /// 高速シンカー
        /// </summary>
        [JsonEnumAlias("HSI")][Localization("pitcher_ballStyle_HSinker")]H_SINKER,

        /// <summary>
        /// サークルチェンジ
        /// </summary>
        [JsonEnumAlias("CC")][Localization("pitcher_ballStyle_circleChange")]CIRCLE_CHANGEUP,

        /// <summary>
        /// ナックル
        /// </summary>
        [JsonEnumAlias("KN")][Localization("pitcher_ballStyle_knuckle")]KNUCKLEBALL,

        /// <summary>
        /// パームボール
        /// </summary>
        [JsonEnumAlias("PA")][Localization("pitcher_ballStyle_palm")]PALMBALL,

        /// <summary>
        /// 高速縦スラ
        /// </summary>
        [JsonEnumAlias("VSL")][Localization("pitcher_ballStyle_VSlider")]V_SLIDER,

        /// <summary>
        /// スプリット
        /// </summary>
        [JsonEnumAlias("FS")][Localization("pitcher_ballStyle_sff")]SPLITTER,

        /// <summary>
        /// 高速2シーム
        /// </summary>
        [JsonEnumAlias("VFT")][Localization("pitcher_ballStyle_twoSeam")]V_TWO_SEAMER,

        /// <summary>
        /// スクリューボール
        /// </summary>
        [JsonEnumAlias("SC")][Localization("pitcher_ballStyle_screw")]SCREWBALL,

        /// <summary>
        /// 高速スクリュー
        /// </summary>
        [JsonEnumAlias("HSC")][Localization("pitcher_ballStyle_HScrew")]H_SCREWBALL

    }

}
