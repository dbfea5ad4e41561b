/*
 * Loads text assets from a downloaded asset bundle, falling back to Resources, and builds the game
 * data from them. Load takes the bundle from AssetBundleDownloader and Unload releases it; while
 * no bundle is held, lookups go straight to Resources, so LoadGameData run before Load reads only
 * from Resources. LoadGameData parses each JSON table into a new GameData, publishes it as
 * CommonData.gameData and then makes NGUI's Localization reload through NGUILocalizationLoad,
 * which uses the same lookup. The singleton survives scene changes.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// NanoBalls
    /// テキストアセットローダー
    /// </summary>
    public class TextAssetLoader : SingletonMonoBehaviour<TextAssetLoader>
    {

        ///////////////////////////////////////////////////////////////////////
        // Constant

        public const string assetBundleName = "textasset";

        ///////////////////////////////////////////////////////////////////////
        // Field

        private AssetBundle assetBundle;    // テキストアセットバンドル

        ///////////////////////////////////////////////////////////////////////
        // Property

        public bool Loaded { get { return this.assetBundle != null; } }

        ///////////////////////////////////////////////////////////////////////
        // Method

        protected override void OnAwakeSingleton() {
            // シーンが切り替わっても破棄しないようにする
            Object.DontDestroyOnLoad(this);
        }

        /// <summary>
        /// アセットバンドルロード
        /// </summary>
        public void Load()
        {
            // 各プラットフォーム向けアセットバンドル
            this.assetBundle = AssetBundleDownloader.Instance.GetAssetBundle(assetBundleName);
        }

        /// <summary>
        /// アセットバンドルアンロード
        /// </summary>
        public void Unload()
        {
            if(this.assetBundle != null) {
                // Passing true also unloads the assets already loaded from the bundle; clearing
                // the field makes Loaded false and sends later lookups to Resources.
                this.assetBundle.Unload(true);
                this.assetBundle = null;
            }
        }

        /// <summary>
        /// Bundle assets are looked up by the last path segment only:
        /// "TextAsset/GameData/LineupSkill" becomes "LineupSkill", and a path without '/' is
        /// returned whole.
        /// </summary>
        private static string GetAssetName(string path) {
            var categories = path.Split('/');
            return categories[categories.Length - 1];
        }

        /// <summary>
        /// Returns null when neither source has the asset; with includeResources false, a bundle
        /// miss returns null without a warning.
        /// </summary>
        public TextAsset LoadAsset(string assetPath, bool includeResources = true)
        {
            // アットバンドルから読み込み
            TextAsset asset = null;
            if( asset == null && this.assetBundle != null) {
                // The bundle is tried first, so a bundle asset with the same final name overrides
                // the Resources copy.
                asset = this.assetBundle.LoadAsset(GetAssetName(assetPath), typeof(TextAsset)) as TextAsset;
            }

            // Resourcesから読み込み
            if(includeResources && asset == null) {
                // Resources uses the full path, unlike the bundle lookup.
                asset = Resources.Load(assetPath, typeof(TextAsset)) as TextAsset;
                if(asset == null) {
                    Debug.LogWarningFormat("TextAsset {0} not found", assetPath);
                }
            }

            return asset;
        }

        /// <summary>指定したパスのアセットをロードロードして返す</summary>
        public string LoadString(string assetPath) {
            // Passing true lets either source supply the text.
            TextAsset textAsset = LoadAsset(assetPath, true);
            if ( textAsset == null ) {
                return null;
            }
            return textAsset.text;
        }

        /// <summary>指定したパスのアセットをjsonデータとして、指定した型のリストにして返す</summary>
        public void LoadJson<T>(string assetPath, out T obj)
        {
           // The whole text is parsed into T and assigned to obj; a missing asset passes null to
           // the mapper.
           obj = Valvador.LitJson.JsonMapper.ToObject<T>(LoadString(assetPath));
        }

        /// <summary>
        /// ゲームデータのロード
        /// </summary>
        public void LoadGameData()
        {
            // Tables are read in sequence into a fresh GameData, so CommonData.gameData is
            // replaced only after every LoadJson call has returned; if one throws, the previous
            // game data stays in place.
            GameData gameData = new GameData();

            // ラインアップスキルスタック情報
            LoadJson("TextAsset/GameData/LineupSkill", out gameData.lineupSkillData);
            // ラインアップスキルの発動条件情報
            LoadJson("TextAsset/GameData/LineupSkillConditions", out gameData.lineupSkillConditions);
            // ポジションペナルティ情報
            LoadJson("TextAsset/GameData/PositionPenaltyProperty", out gameData.positionPenaltyData);
            // PP
            LoadJson("TextAsset/GameData/PlayerPowerProperty", out gameData.ppProperty);
            // ラインアップスキルTP計算
            LoadJson("TextAsset/GameData/LineupSkillAddTpProperty", out gameData.lineupSkillAddTpProperty);
            // 特能パラメーター
            LoadJson("TextAsset/GameData/AbilityGradeRanges", out gameData.abilityGradeRanges);
            // 自動編成タイプ
            LoadJson("TextAsset/GameData/TeamOperationAuto", out gameData.autoTeamOperationTypes);
            // トレーニング
            LoadJson("TextAsset/GameData/TrainingProperty", out gameData.trainingPropertys);
            // 限界突破
            LoadJson("TextAsset/GameData/LimitBreakProperty", out gameData.limitBreakPropertys);
            // 選手経験値テーブル
            LoadJson("TextAsset/GameData/PlayerExpTable", out gameData.playerLevelExpPropertys);
            // チーム経験値テーブル
            LoadJson("TextAsset/GameData/TeamExpTable", out gameData.teamLevelExpPropertys);
            // 特能枠拡張（星入手）条件
            LoadJson("TextAsset/GameData/AquireStarConditionProperty", out gameData.aquireStarConditionPropertys);
            // itemデータ
            LoadJson("TextAsset/GameData/itemDataTable", out gameData.itemDataTable);
            //シナリオバトルボスマッチ勝利報酬
            LoadJson("TextAsset/GameData/sc_BossRewardPropertys", out gameData.sc_BossRewardPropertys);
            //シナリオバトルボスマッチリピート報酬
            LoadJson("TextAsset/GameData/sc_BossRewardRepeatPropertys", out gameData.sc_BossRewardRepeatPropertys);
            //シナリオバトル通常試合勝利報酬
            LoadJson("TextAsset/GameData/sc_RoundRewardPropertys",out gameData.sc_RoundRewardPropertys);
            //シナリオバトルリーグ勝利リピート報酬
             LoadJson("TextAsset/GameData/sc_RoundRewardRepeatPropertys", out gameData.sc_RoundRewardRepeatPropertys);
            //シナリオバトルリーグ1戦無失点報酬
            LoadJson("TextAsset/GameData/sc_StagePerfectRewardPropertys", out gameData.sc_StagePerfectRewardPropertys);
            
            // バフチームオリジン情報
            LoadJson("TextAsset/GameData/teamOriginInfo", out gameData.teamOriginInfoDic);

            //公式リーグ 勝利報酬
            LoadJson("TextAsset/GameData/OfficialLeagueRewardPropertys",out gameData.officialLeagueRewardProperty);
            //公式リーグオペレーション効果慣用表
            LoadJson("TextAsset/GameData/OfficialLeagueOperationEffectProperty", out gameData.officialLeagueOperationEffectProperty);
            //公式リーグオペレーション効果
            LoadJson("TextAsset/GameData/OfficialLeagueOperationLevelLP", out gameData.officialLeagueOperationLevelLP);
            //選手解雇値段
            LoadJson("TextAsset/GameData/PlayerReleaseRefundProperty", out gameData.playerReleaseRefundProperty);
            //プレイヤースキル
            LoadJson("TextAsset/GameData/PlayerSkillPropertys", out gameData.playerSkillPropertys);
            // 特徴リスト
            LoadJson("TextAsset/GameData/CharacteristicProperty", out gameData.characteristicProperties);

            // チュートリアル音声
            LoadJson("TextAsset/GameData/TutorialModeGuideProperty", out gameData.tutorialModeGuideProperties);

            // レアリティ上昇コスト、ウェポンポイント
            LoadJson("TextAsset/GameData/OfficialLeageTrainingCostProperty", out gameData.officialLeageTrainingCostProperties);

            // ビンゴ報酬
            LoadJson("TextAsset/GameData/BingoRewardProperty", out gameData.bingoRewardProperty);

            // 公式リーグ戦術
            this.LoadJson("TextAsset/GameData/OfficialLeagueTacticsProperty", out gameData.officialLeagueTacticsProperties);

            // リセット訓練報酬リスト
            this.LoadJson("TextAsset/GameData/TransferTrainingResetRewardData", out gameData.transferTrainingResetRewardData);

            // / レアアップに必要なデータ
            this.LoadJson("TextAsset/GameData/RarityUpProperty", out gameData.rarityUpProperties);

            // Other code reads the tables through CommonData.gameData, for example ItemIconUI's
            // item lookup.
            CommonData.gameData = gameData;

            //ロードしたローカライズファイルで上書き
            ReloadLocalization();
        }

        /// <summary>
        /// 各プラットフォーム向けのローカライズ設定ロード
        /// </summary>
        private void ReloadLocalization()
        {
            // アセットバンドルから読み込むように
            Localization.localizationHasBeenSet = false;
            // Clearing localizationHasBeenSet and swapping in NGUILocalizationLoad makes NGUI
            // fetch its text through LoadAsset, so the bundle copy of Localization.txt takes
            // precedence over the Resources one.
            Localization.loadFunction = NGUILocalizationLoad;
            var dic = Localization.dictionary;
            //...loadを直接呼び出しても読み込まれないので
            UIRoot.Broadcast("OnLocalize");
        }

        /// <summary>
        /// Returns the same file for any name NGUI passes: the bytes of TextAsset/Localization.txt,
        /// found in the bundle as "Localization.txt" or in Resources by the full path, or null if
        /// neither has it.
        /// </summary>
        public byte[] NGUILocalizationLoad(string name)
        {
            // アットバンドルから読み込み
            string assetPath = "TextAsset/Localization.txt";
            var asset = LoadAsset(assetPath, true);
            if (asset != null)
            {
                byte[] bytes = asset.bytes;
                return bytes;
            }
            return null;
        }
    }
}
