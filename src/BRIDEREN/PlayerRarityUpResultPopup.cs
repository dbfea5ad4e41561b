/*
 * Plays the reveal animation for a card whose rarity went from one origin to another. Open stores
 * both origins and starts SetInfo as a coroutine. SetInfo hides Next, resets the animator and all
 * three effects, and marks the current view as loading while the result texture and the
 * before-card mesh texture download. It then plays the result clip and waits. Animation events
 * drive the rest: AniEvent_ShowGradeEffect turns on the effect for the result grade, and
 * AniEvent_RarityUpEnd releases SetInfo to show Next and turn off the UI 3D camera.
 */
using System.Collections;

namespace BRIDEREN
{
    public class PlayerRarityUpResultPopup : Valvador.NGUIPopup
    {
	    [UnityEngine.SerializeField] private UnityEngine.Animator animator;
		[UnityEngine.SerializeField] private UnityEngine.MeshRenderer beforePlayerRender;
		[UnityEngine.SerializeField] private UITexture resultPlayerTexture;

		[UnityEngine.SerializeField] private EffectManager effect_Default;
		[UnityEngine.SerializeField] private EffectManager effect_SSR;
		[UnityEngine.SerializeField] private EffectManager effect_UR;

		private PlayerOrigin beforeOrigin;
		private PlayerOrigin resultOrigin;

		/// <summary>
		/// Cleared at the start of SetInfo and set only by AniEvent_RarityUpEnd. SetInfo polls it
		/// once per frame.
		/// </summary>
		private bool animationEnd;

		public PlayerRarityUpResultPopup()
		{
		}

		public Valvador.PopupState Open(PlayerOrigin beforeOrigin, PlayerOrigin resultOrigin)
		{
			this.beforeOrigin = beforeOrigin;
			this.resultOrigin = resultOrigin;

			ShowLayer();

			StartCoroutine(SetInfo());

			return this.state;
		}

		protected override void OnFirstShow()
		{
	        EventDelegate.Add(this.Find<UIButton>("NextBtn").onClick, OnClick_NextBtn);
		}

		protected override void OnShow()
		{
		}

		private IEnumerator SetInfo()
		{
			this.animationEnd = false;
			Find("NextBtn").SetActive(false);

			// Jumps to the empty clip at time 0, so a pose left from an earlier run does not show
			// while textures load.
			this.animator.Play("RarityUpEmpty", 0, 0f);

			this.effect_Default.Set(false);
			this.effect_SSR.Set(false);
			this.effect_UR.Set(false);

            Valvador.UIManager.Instance.CurrentView.Loading = true;

			TextureStyles.LargePlayerCard(this.resultPlayerTexture, this.resultOrigin);
			var loaderPlayer = Valvador.UIUtils.Find<Valvador.TextureLoader>(this.resultPlayerTexture.gameObject);
			// With no loader component there is nothing to wait for, and the code moves straight
			// on.
			if (loaderPlayer != null)
			{
				while (loaderPlayer.IsDownloading == true)
				{
					yield return null;
				}
			}

            MeshTextureStyles.LargePlayerCard(this.beforePlayerRender, null, this.beforeOrigin);
            var loaderBeforePlayer = Valvador.UIUtils.Find<Valvador.MeshTextureLoader>(this.beforePlayerRender.gameObject);
            if (loaderBeforePlayer != null)
            {
                while (loaderBeforePlayer.IsDownloading == true)
                {
                    yield return null;
                }
            }

            Valvador.UIManager.Instance.CurrentView.Loading = false;

            // The 3D camera is on only while the result clip plays. It is switched off again after
            // the end event.
            Valvador.NPBUIManager.Instance.SetActive_UI3DCamera(true);

            this.animator.Play("RarityUpResult", 0, 0f);

			// Next stays hidden until the clip fires AniEvent_RarityUpEnd.
			while (this.animationEnd == false)
			{
				yield return null;
			}

			Find("NextBtn").SetActive(true);

			Valvador.NPBUIManager.Instance.SetActive_UI3DCamera(false);
		}

		private void OnClick_NextBtn()
		{
			Close();
		}

		public void AniEvent_ShowGradeEffect()
		{
			// SS_RARE and U_RARE each get their own effect and sound. Every other grade gets the
			// default effect and no sound.
			switch (this.resultOrigin.grade)
			{
			case PlayerGrade.SS_RARE:
				this.effect_SSR.Set(true);
				SoundManager.Instance.PlaySoundByKey("RARITYUP_CARD_SSR");
				break;
			case PlayerGrade.U_RARE:
				this.effect_UR.Set(true);
				SoundManager.Instance.PlaySoundByKey("RARITYUP_CARD_UR");
                break;
			default:
				this.effect_Default.Set(true);
				break;
			}
		}

		public void AniEvent_RarityUpEnd()
		{
			this.animationEnd = true;
		}

        /// <summary>
        /// Animation events call this with the sound key.
        /// </summary>
        public void AniEvent_PlaySound(string soundkey)
        {
            SoundManager.Instance.PlaySoundByKey(soundkey);
        }
    }
}
