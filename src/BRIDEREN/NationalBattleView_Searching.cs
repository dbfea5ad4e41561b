/*
 * Shows the matched opponent during the national battle search as two panels that slide in and out
 * with TweenPosition. Show resets both panels off-screen, fills in the user's level badge and the
 * opponent's details, then slides the title in. The opponent panel stays hidden until
 * PlaySearchingComplete, which the map animation calls after its search effects. PlayUIHide then
 * slides both panels back out.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class NationalBattleView_Searching : UILayer
    {
        [SerializeField]
        private NationalBattleView nationalBattleView;

        public override UILayerTypes LayerType => UILayerTypes.Default;

        public void Show(NationalBattleOverview overview)
        {
            Init();
            RenderTargetPlayerInfo(overview);
            ShowLayer();
            StartTween();
        }

        protected override void OnFirstShow()
        {
            
        }

        /// <summary>
        /// The title parks at y 800 and the opponent panel at y -800, hidden, so every Show starts
        /// its slide-ins from off-screen.
        /// </summary>
        private void Init()
        {
            Find<Transform>("Title").localPosition = new Vector3(0, 800, 0.0f);
            Find<Transform>("TargetPlayerInfo").localPosition = new Vector3(0, -800, 0.0f);
            Find("TargetPlayerInfo").SetActive(false);
        }

        private void StartTween()
        {
            // The title slides from 800 to 380 in 0.6 seconds.
            TweenPosition.Begin(Find("Title"), 0.6f, new Vector3(0, 380, 0.0f));
        }

        private void RenderTargetPlayerInfo(NationalBattleOverview overview)
        {
            var level = overview.myLevel;
            var levelIndex = (int) level;
            
            Find<UITexture>("Title/RegionStep/Step").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", level.GetTextureName());
            Find<UITexture>("Title/RegionStep/Step/Num").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", string.Format(Localization.Get("txtNB_regionNum_{0}"), level.GetDepartment()));

            // Same rule as the lobby: levels 6 to 10 get an East or West badge, here taken from
            // the user's own prefecture.
            if (levelIndex >= 6 && levelIndex <= 10)
            {
                Find<UITexture>("Title/RegionStep/Step/EastWest").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", overview.myPrefecture.GetEastNWest() == EastNWest.EAST ? "iconNB_Title_Step3_East" : "iconNB_Title_Step3_West");
                Find("Title/RegionStep/Step/EastWest").SetActive(true);
            }
            else
            {
                Find("Title/RegionStep/Step/EastWest").SetActive(false);
            }
            
            SpriteStyles.LargeTeamLogo(Find<UISprite>("TargetPlayerInfo/TeamLogo/Sprite"), overview.opponentTeamOrigin, true);
            Find<UILabel>("TargetPlayerInfo/Prefecture").text = I18nUtils.ToLocalizedString(overview.opponentPrefecture);
            Find<UILabel>("TargetPlayerInfo/Fame").text = overview.opponentTeamFame.ToString("N0");
            Find<UILabel>("TargetPlayerInfo/TP").text = overview.opponentTeamPower.ToString("N0");
            Find<UILabel>("TargetPlayerInfo/Name").text = overview.opponentTeamName;
            Find<UILabel>("TargetPlayerInfo/Level").Text(Localization.Get("NB_Searching_text02"), overview.opponentTeamLevel);
            TextureStyles.EmblemTexture(Find<UITexture>("TargetPlayerInfo/Emblem"), overview.opponentTeamEmblemId);
        }

        public void PlaySearchingComplete()
        {
            Find("TargetPlayerInfo").SetActive(true);
            // The panel slides from -800 up to -367 in 0.6 seconds.
            TweenPosition.Begin(Find("TargetPlayerInfo"), 0.6f, new Vector3(0, -367f, 0.0f));
            SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_15");
        }

        public void PlayUIHide()
        {
            // Both panels return to their Init positions, but the opponent panel stays active.
            TweenPosition.Begin(Find("Title"), 0.6f, new Vector3(0, 800f, 0.0f));
            TweenPosition.Begin(Find("TargetPlayerInfo"), 0.6f, new Vector3(0, -800f, 0.0f));
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
