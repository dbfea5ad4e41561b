/*
 * Loads the grade background texture of a small player card from a season asset bundle and assigns
 * it to a `UITexture`. Every live instance registers itself in a static list in `Awake`, so
 * `ReloadAll` can unload the season bundles and refresh each card. `Load` stores the card's
 * parameters and sets `reload`; `LoadTexture` runs only while `reload` is set, and it runs from
 * `Load` when the component is registered, or later from `Awake` or `OnEnable`. Textures are first
 * read from the bundle with the "update" suffix and then from the base bundle.
 */
using System;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	[RequireComponent(typeof(UITexture))]
	public class PlayerSmallCardBGTexture : MonoBehaviour
	{
		/// <summary>
		/// Set once `Load` has stored parameters; before that, `Reload` ignores this component.
		/// </summary>
		private bool loaded;
		/// <summary>
		/// A pending-load flag, so a texture requested while the object is inactive or not yet
		/// awake is loaded on the next `Awake` or `OnEnable`.
		/// </summary>
		private bool reload;

		private bool anonymous;
		private Season season;
		private CardType cardType;
		private PlayerGrade grade;

		public UITexture Texture;

		/// <summary>
		/// Registry of awake instances used by `ReloadAll`; `OnDestroy` removes entries.
		/// </summary>
		private static List<PlayerSmallCardBGTexture> all = new List<PlayerSmallCardBGTexture>();

		void Awake()
		{
			all.Add(this);

			if (Texture == null)
			{
				Texture = GetComponent<UITexture>();
			}

            LoadTexture();
		}

		void OnDestroy()
		{
			all.Remove(this);
		}

		void OnEnable()
		{
			LoadTexture();
		}
		
		public static void ReloadAll() {
			// Both the "update" bundle and the base bundle are unloaded for each season, so the
			// next load reads them fresh.
			foreach (var cardType in Enum.GetValues(typeof(CardType))) {
				foreach (var season in Enum.GetValues(typeof(Season))) {
					string lMainUpdateName = GetAssetBundleName((Season)season, (CardType)cardType) + "update";
					ResourceLoader.Instance.UnloadAssetBundle(lMainUpdateName);
					string lMainName = GetAssetBundleName((Season)season, (CardType)cardType);
					ResourceLoader.Instance.UnloadAssetBundle(lMainName);
				}
			}

			all.ForEach(Reload);
		}

        static string GetAssetBundleName(Season season, CardType cardType)
        {
			string subName = string.Empty;
            // The name is built only from the season's year and season parts.
            return $"{SeasonUtils.GetYear(season)}s{SeasonUtils.GetSeason(season)}{subName}";
        }

		static void Reload(PlayerSmallCardBGTexture comp)
		{
			comp.Reload();
		}

		private void Reload()
		{
			// Anonymous cards show no texture, so there is nothing to refresh for them.
			if (loaded && !anonymous)
			{
				reload = true;

				// Inactive objects keep `reload` set and load when they are next enabled.
				if (gameObject.activeInHierarchy)
				{
					LoadTexture();
				}
			}
		}

		private void LoadTexture()
		{
			if (Texture != null && reload)
			{
				Texture texture = null;

				if (!anonymous)
				{
					var assetBundleName = GetAssetBundleName(season, cardType);
                    var assetName = $"GradeBG_{PlayerGradeUtils.GetCode(grade)}";

                    texture = ResourceLoader.Instance.LoadFrom<Texture>(assetBundleName + "update", assetName);

					// Falls back to the base bundle when the "update" bundle lacks the asset.
					if (texture == null)
					{
						texture = ResourceLoader.Instance.LoadFrom<Texture>(assetBundleName, assetName);
					}
				}

				// For anonymous cards this assigns null, which clears any earlier background.
				Texture.mainTexture = texture;

				reload = false;
			}
		}

		private void Load(bool anonymous, Season season, CardType cardType, PlayerGrade grade)
		{
			// Only a change in anonymity or grade updates the stored parameters; calls that differ
			// only in season or card type leave them as they are.
			if (this.anonymous != anonymous || this.grade != grade)
			{
				loaded = true;
				reload = true;

				this.anonymous = anonymous;
				this.season = season;
				this.cardType = cardType;
				this.grade = grade;

				// Before `Awake` the component is not registered yet, so loading is left to
				// `Awake`.
				if (all.Contains(this))
				{
					LoadTexture();
				}
			}
		}

		public void Load(bool anonymous, PlayerOrigin playerOrigin)
		{
			Load(anonymous, playerOrigin.season, playerOrigin.cardType, playerOrigin.grade);
		}

		public void Load(PlayerOrigin playerOrigin)
		{
			Load(playerOrigin.IsAnonymous, playerOrigin);
		}

		public void Load(Player player)
		{
			Load(player.IsAnonymous, player.PlayerOrigin);
		}

		public void Load(IngamePlayer player)
		{
			Load(player.IsAnonymous, player.PlayerOrigin);
		}

		public void Load(InitialPlayer player)
		{
			// Initial players always use the normal card type and are never anonymous.
			Load(false, player.seasonName, CardType.NORMAL, player.grade);
		}

		public static PlayerSmallCardBGTexture CreateMissing(UITexture texture)
		{
			// Returns the existing component, or attaches a new one bound to this texture.
			var component = texture.GetComponent<PlayerSmallCardBGTexture>();

			if (component == null)
			{
				component = texture.gameObject.AddComponent<PlayerSmallCardBGTexture>();
				component.Texture = texture;
			}

			return component;
		}
	}
}
