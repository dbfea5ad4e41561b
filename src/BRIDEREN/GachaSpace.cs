/*
 * Drives the card reveal for one pulled player. Init is a coroutine that binds the player's card
 * texture and silhouette and waits until both loaders stop downloading; CardOpen then plays the
 * reveal. Cards below SS_RARE use the cover-down animation, while SS_RARE and above use the
 * cover-up animation with a rarity material. U_RARE also vibrates. AnimationEnd and Skippable
 * expose progress, and Skip jumps straight to the end.
 */
using System.Collections;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{

	public class GachaSpace : MonoBehaviour
	{
		[SerializeField] private Animator cardOpenAnim;
		[SerializeField] private ParticleSystemRenderer silhouettePlayer;
		[SerializeField] private UITexture playerTexture;
		[SerializeField] private MeshRenderer rairityRender;
		[SerializeField] private Material mat_SSR;
		[SerializeField] private Material mat_UR;

		private PlayerOrigin origin;
		private bool bSkip = false;

		public bool AnimationEnd {get; private set;}
		public bool Skippable {get; private set;}
		public PlayerGrade Grade { get => origin.grade; }

		public IEnumerator Init(PlayerOrigin origin)
		{
			this.origin = origin;
			this.AnimationEnd = false;
			this.Skippable = false;
			cardOpenAnim.enabled = false;
			playerTexture.enabled = false;
			TextureStyles.LargePlayerCard(playerTexture, origin);
			TextureLoader loaderPlayer = UIUtils.Find<TextureLoader>(playerTexture.gameObject, string.Empty);
			if (loaderPlayer != null)
			{
				while(loaderPlayer.IsDownloading)
				{
					yield return null;
				}
			}

			ParticleTextureStyles.GachaSilhouettePlayerCard(silhouettePlayer, origin);
			MeshTextureLoader loaderSilhouette = UIUtils.Find<MeshTextureLoader>(silhouettePlayer.gameObject, string.Empty);
			if (loaderSilhouette != null)
			{
				while(loaderSilhouette.IsDownloading)
				{
					yield return null;
				}
			}
		}

		public void CardOpen()
		{
			bSkip = false;
			cardOpenAnim.enabled = true;
			playerTexture.enabled = true;

			// Grades are compared by enum value, so every grade ranked at or above SS_RARE takes
			// the cover-up branch. Any such grade other than SS_RARE gets mat_UR.
			if ((int)origin.grade < (int)PlayerGrade.SS_RARE)
			{
				cardOpenAnim.Play("GatchaCover_Down", 0, 0.0f);
			}
			else
			{
				rairityRender.material = origin.grade == PlayerGrade.SS_RARE ? this.mat_SSR : mat_UR;

				cardOpenAnim.Play("GatchaCover_UP", 0, 0.0f);
				PlayVibrate();
			}
		}

		private void PlayVibrate()
		{
			if (origin.grade == PlayerGrade.U_RARE)
			{
				// Vibration runs only for U_RARE, and only when the gacha vibration setting is on.
				GameSetting setting = new GameSetting();
				if (setting.gachaVibrationEnable)
				{
					Handheld.Vibrate();
				}
			}
		}

		public void Skip()
		{
			bSkip = true;

			if ((int)origin.grade < (int)PlayerGrade.SS_RARE)
			{
				// A normalized time of 1.0 jumps the state to its last frame. bSkip stays set, so
				// PlaySound stays silent until the next CardOpen.
				cardOpenAnim.Play("GatchaCover_Down", 0, 1.0f);
			}
			else
			{
				cardOpenAnim.Play("GatchaCover_UP", 0, 1.0f);
				PlayVibrate();
			}
			

			AnimationEnd = true;
			Skippable = false;
		}

		public void GachaCardOpen_AnimationEnd()
		{
			AnimationEnd = true;
			Skippable = false;
		}

		public void GachaSkippable_AniEvent()
		{
			Skippable = true;
		}

		public void PlaySound(string soundkey)
		{
			if (!bSkip)
			{
				SoundManager.Instance.PlaySoundByKey(soundkey);
			}
		}
	}
}
