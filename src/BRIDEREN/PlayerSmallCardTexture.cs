/*
 * Loads the portrait texture of a small player card by card id from a season asset bundle, falling
 * back to a batter or pitcher silhouette. Instances register in a static list in `Awake` so
 * `ReloadAll` can unload the bundles and refresh them. `Load` stores the card parameters and sets
 * `reload`; `LoadTexture` does the work only while `reload` is set, either at once when registered
 * or later from `Awake` or `OnEnable`. Lookup order is the "update" bundle, then the base bundle,
 * then the silhouette resource.
 */
using System;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	[RequireComponent(typeof(UITexture))]
	public class PlayerSmallCardTexture : MonoBehaviour
	{
		private bool loaded;
		private bool reload;

		private bool anonymous;
		private Season season;
		private CardType cardType;
		/// <summary>
		/// The asset name inside the bundle is this id written as decimal text; for example, id
		/// 1203 looks up asset "1203".
		/// </summary>
		private int mcardId;
		private Position mainPosition;

		public UITexture Texture;

		private static List<PlayerSmallCardTexture> all = new List<PlayerSmallCardTexture>();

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
			// Unloads both bundle variants for every season so fresh content is read on the next
			// load.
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
            return $"{SeasonUtils.GetYear(season)}s{SeasonUtils.GetSeason(season)}{subName}";
        }

		static void Reload(PlayerSmallCardTexture comp)
		{
			comp.Reload();
		}

		private void Reload()
		{
			// Only cards that have been loaded and are not anonymous are refreshed; inactive ones
			// keep `reload` set for `OnEnable`.
			if (loaded && !anonymous)
			{
				reload = true;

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
                    var assetName = $"{mcardId}";

                    texture = ResourceLoader.Instance.LoadFrom<Texture>(assetBundleName + "update", assetName);

					if (texture == null)
					{
						texture = ResourceLoader.Instance.LoadFrom<Texture>(assetBundleName, assetName);
					}
				}

				// Anonymous cards, and cards whose asset is found in neither bundle, get the
				// silhouette that matches their position.
				if (texture == null)
				{
                    // `PositionUtils.IsBatter` picks the batter silhouette; every other position
                    // uses the pitcher one.
                    var textrueFileName = PositionUtils.IsBatter(mainPosition) ? "silhouette_small_batter" : "silhouette_small_pitcher";
					texture = Resources.Load<Texture>($"Texture/Card/{textrueFileName}");
				}

				Texture.mainTexture = texture;

				reload = false;
			}
		}

		private void Load(bool anonymous, Season season, CardType cardType, int mcardId, Position mainPosition)
		{
			// Only a change in anonymity or card id updates the stored parameters; the other
			// arguments are stored only together with such a change.
			if (this.anonymous != anonymous || this.mcardId != mcardId)
			{
				loaded = true;
				reload = true;

				this.anonymous = anonymous;
				this.season = season;
				this.cardType = cardType;
				this.mcardId = mcardId;
				this.mainPosition = mainPosition;

				// Loads immediately only after `Awake` has registered the component; otherwise
				// `Awake` performs the load.
				if (all.Contains(this))
				{
					LoadTexture();
				}
			}
		}

		public void Load(bool anonymous, PlayerOrigin playerOrigin)
		{
			Load(anonymous, playerOrigin.season, playerOrigin.cardType, playerOrigin.mcardId, playerOrigin.mainPosition);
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
            // An initial player is resolved to its origin first, so it loads like any other
            // origin.
            PlayerOrigin playerOrigin = CommonData.FindPlayerOrigin(player.playerOriginId);
            Load(playerOrigin);
        }

		public static PlayerSmallCardTexture CreateMissing(UITexture texture)
		{
			// Reuses an existing component on the texture, or adds one wired to it.
			var component = texture.GetComponent<PlayerSmallCardTexture>();

			if (component == null)
			{
				component = texture.gameObject.AddComponent<PlayerSmallCardTexture>();
				component.Texture = texture;
			}

			return component;
		}
	}
}
