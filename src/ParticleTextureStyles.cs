/*
 * Points a particle renderer's material at a player's gacha silhouette image. The method gets the
 * CDN URL from TextureStyles and reuses or adds a MeshTextureLoader on the renderer's object. It
 * sets the loader's default, fallback, material and shader property name before the URL.
 */
using Valvador;
using BRIDEREN;
using UnityEngine;

public static class ParticleTextureStyles
{
	public static Texture2D backCard = Resources.Load<Texture2D>("Texture/Card/back_card_L");

	public static Texture2D defaultCard_Batter_M = Resources.Load<Texture2D>("Texture/Card/silhouette_middle_batter");

	public static Texture2D defaultCard_Pitcher_M = Resources.Load<Texture2D>("Texture/Card/silhouette_middle_pitcher");

	public static ParticleSystemRenderer GachaSilhouettePlayerCard(this ParticleSystemRenderer renderer, BRIDEREN.PlayerOrigin origin, string shaderTextureName = null)
	{
		string gachaSilhouetteUrl = TextureStyles.GetGachaSilhouetteUrl(origin.mcardId);
		MeshTextureLoader meshTextureLoader = renderer.GetComponent<MeshTextureLoader>();
		if (meshTextureLoader == null)
		{
			meshTextureLoader = renderer.gameObject.AddComponent<MeshTextureLoader>();
		}
		meshTextureLoader.DefaultTexture = backCard;
		// Batters get the batter silhouette as fallback, and every other position gets the pitcher
		// one.
		meshTextureLoader.FallbackTexture = (origin.mainPosition.IsBatter() ? defaultCard_Batter_M : defaultCard_Pitcher_M);
		meshTextureLoader.material = renderer.material;
		meshTextureLoader.shaderTextureName = shaderTextureName;
		meshTextureLoader.TextureName = gachaSilhouetteUrl;
		return renderer;
	}
}
