/*
 * Extension methods that fill UITexture widgets with player card art, icons and emblems. Card
 * methods build CDN URLs from BuildPhaseSetting and give them to a TextureLoader on the widget,
 * with cached textures as default and position-based fallback. Anonymous players instead get a
 * cached silhouette assigned directly. Icon methods load named textures from the ResourceLoader
 * folders "item", "common" and "ingame". The cached textures are private static fields filled at
 * type initialization and loaded again whenever backCard compares equal to null.
 */
using Valvador;
using BRIDEREN;
using UnityEngine;

public static class TextureStyles
{
	/// <summary>
	/// Default shown by large card loaders. Each private card method checks it for null as the
	/// signal to reload all seven cached textures.
	/// </summary>
	private static Texture2D backCard;

	private static Texture2D defaultCard_Batter_L;

	private static Texture2D defaultCard_Pitcher_L;

	private static Texture2D silhouetteCard_Batter_L;

	private static Texture2D silhouetteCard_Pitcher_L;

	/// <summary>
	/// Holds the middle-size silhouette images, despite the default prefix in their names.
	/// </summary>
	private static Texture2D defaultCard_Batter_M;

	private static Texture2D defaultCard_Pitcher_M;

	static TextureStyles()
	{
		backCard = Resources.Load<Texture2D>("Texture/Card/bg_black");
		defaultCard_Batter_L = Resources.Load<Texture2D>("Texture/Card/default_large_batter");
		defaultCard_Pitcher_L = Resources.Load<Texture2D>("Texture/Card/default_large_pitcher");
		silhouetteCard_Batter_L = Resources.Load<Texture2D>("Texture/Card/silhouette_large_batter");
		silhouetteCard_Pitcher_L = Resources.Load<Texture2D>("Texture/Card/silhouette_large_pitcher");
		defaultCard_Batter_M = Resources.Load<Texture2D>("Texture/Card/silhouette_middle_batter");
		defaultCard_Pitcher_M = Resources.Load<Texture2D>("Texture/Card/silhouette_middle_pitcher");
		LoadDefault();
	}

	/// <summary>
	/// For example, id 42 gives "{cdnUrl}/playerBigCards/42.jpg".
	/// </summary>
	public static string GetBigCardUrl(long playerOriginId)
	{
		return $"{BuildPhaseSetting.Instance.cdnUrl}/playerBigCards/{playerOriginId}.jpg";
	}

	/// <summary>
	/// The private MiddlePlayerCard builds this same string inline rather than calling this method.
	/// </summary>
	public static string GetGachaSilhouetteUrl(int mcardId)
	{
		return $"{BuildPhaseSetting.Instance.cdnUrl}/gacha_SilhouettePlayer/{mcardId}.png";
	}

	public static string GetBigCardUrl(BRIDEREN.Player player)
	{
		return GetBigCardUrl(player.playerOriginId);
	}

	public static string GetGachaSilhouetteUrl(BRIDEREN.PlayerOrigin origin)
	{
		return GetGachaSilhouetteUrl(origin.mcardId);
	}

	/// <summary>
	/// Reassigns all seven cached fields from Resources. Unity's == null is also true for a
	/// destroyed texture, so such textures get reloaded too.
	/// </summary>
	private static void LoadDefault()
	{
		backCard = Resources.Load<Texture2D>("Texture/Card/bg_black");
		defaultCard_Batter_L = Resources.Load<Texture2D>("Texture/Card/default_large_batter");
		defaultCard_Pitcher_L = Resources.Load<Texture2D>("Texture/Card/default_large_pitcher");
		silhouetteCard_Batter_L = Resources.Load<Texture2D>("Texture/Card/silhouette_large_batter");
		silhouetteCard_Pitcher_L = Resources.Load<Texture2D>("Texture/Card/silhouette_large_pitcher");
		defaultCard_Batter_M = Resources.Load<Texture2D>("Texture/Card/silhouette_middle_batter");
		defaultCard_Pitcher_M = Resources.Load<Texture2D>("Texture/Card/silhouette_middle_pitcher");
	}

	/// <summary>
	/// Assigns the large silhouette directly. If a TextureLoader already exists, its TextureName is
	/// set to null first. No loader is added here.
	/// </summary>
	private static UITexture SilhouetteLargePlayerCardTexture(this UITexture texture, Position position)
	{
		if (backCard == null)
		{
			LoadDefault();
		}
		TextureLoader component = texture.GetComponent<TextureLoader>();
		if (component != null)
		{
			component.TextureName = null;
		}
		texture.mainTexture = (position.IsBatter() ? silhouetteCard_Batter_L : silhouetteCard_Pitcher_L);
		return texture;
	}

	/// <summary>
	/// Reuses the widget's TextureLoader or adds one, then configures it. TextureName is assigned
	/// last, after the default and fallback textures are in place.
	/// </summary>
	private static UITexture LargePlayerCard(this UITexture texture, Position position, long playerOriginId)
	{
		if (backCard == null)
		{
			LoadDefault();
		}
		string bigCardUrl = GetBigCardUrl(playerOriginId);
		TextureLoader textureLoader = texture.GetComponent<TextureLoader>();
		if (textureLoader == null)
		{
			textureLoader = texture.gameObject.AddComponent<TextureLoader>();
		}
		textureLoader.MakePixelPerfect = false;
		textureLoader.DefaultTexture = backCard;
		textureLoader.FallbackTexture = (position.IsBatter() ? defaultCard_Batter_L : defaultCard_Pitcher_L);
		textureLoader.TextureName = bigCardUrl;
		return texture;
	}

	/// <summary>
	/// Anonymous origins take the silhouette path and others take the URL path. The three overloads
	/// after this one apply the same rule to other player types.
	/// </summary>
	public static UITexture LargePlayerCard(this UITexture texture, BRIDEREN.PlayerOrigin playerOrigin)
	{
		if (playerOrigin.IsAnonymous)
		{
			texture.SilhouetteLargePlayerCardTexture(playerOrigin.mainPosition);
		}
		else
		{
			texture.LargePlayerCard(playerOrigin.mainPosition, playerOrigin.playerOriginId);
		}
		return texture;
	}

	public static UITexture LargePlayerCard(this UITexture texture, BRIDEREN.Player player)
	{
		if (player.IsAnonymous)
		{
			texture.SilhouetteLargePlayerCardTexture(player.PlayerOrigin.mainPosition);
		}
		else
		{
			texture.LargePlayerCard(player.PlayerOrigin.mainPosition, player.playerOriginId);
		}
		return texture;
	}

	public static UITexture LargePlayerCard(this UITexture texture, BRIDEREN.IngamePlayer player)
	{
		if (player.IsAnonymous)
		{
			texture.SilhouetteLargePlayerCardTexture(player.PlayerOrigin.mainPosition);
		}
		else
		{
			texture.LargePlayerCard(player.PlayerOrigin.mainPosition, player.playerOriginId);
		}
		return texture;
	}

	/// <summary>
	/// InitialPlayer has no anonymity check, so it always loads the big card URL.
	/// </summary>
	public static UITexture LargePlayerCard(this UITexture texture, BRIDEREN.InitialPlayer player)
	{
		texture.LargePlayerCard(player.mainPosition, player.playerOriginId);
		return texture;
	}

	/// <summary>
	/// Mirrors the large silhouette path but uses the middle-size cached images.
	/// </summary>
	private static UITexture SilhouetteMiddlePlayerCardTexture(this UITexture texture, Position position)
	{
		if (backCard == null)
		{
			LoadDefault();
		}
		TextureLoader component = texture.GetComponent<TextureLoader>();
		if (component != null)
		{
			component.TextureName = null;
		}
		texture.mainTexture = (position.IsBatter() ? defaultCard_Batter_M : defaultCard_Pitcher_M);
		return texture;
	}

	public static UITexture MiddlePlayerCard(this UITexture texture, BRIDEREN.Player player)
	{
		return texture.MiddlePlayerCard(player.PlayerOrigin);
	}

	public static UITexture MiddlePlayerCard(this UITexture texture, PlayerOrigin origin)
	{
		if (origin.IsAnonymous)
		{
			SilhouetteMiddlePlayerCardTexture(texture, origin.mainPosition);
		}
		else
		{
			texture.MiddlePlayerCard(origin.mainPosition, origin.mcardId);
		}
		return texture;
	}

	/// <summary>
	/// Unlike the large path, this sets neither DefaultTexture nor MakePixelPerfect, so an existing
	/// loader keeps its earlier values for those.
	/// </summary>
	private static UITexture MiddlePlayerCard(this UITexture texture, Position position, int mcardId)
	{
		if (backCard == null)
		{
			LoadDefault();
		}
		string text = $"{BuildPhaseSetting.Instance.cdnUrl}/gacha_SilhouettePlayer/{mcardId}.png";
		TextureLoader textureLoader = texture.GetComponent<TextureLoader>();
		if (textureLoader == null)
		{
			textureLoader = texture.gameObject.AddComponent<TextureLoader>();
		}
		textureLoader.FallbackTexture = (position.IsBatter() ? defaultCard_Batter_M : defaultCard_Pitcher_M);
		textureLoader.TextureName = text;
		return texture;
	}

	/// <summary>
	/// The SmallPlayerCard and SmallPlayerCardBG overloads differ only in argument type. Each calls
	/// CreateMissing on the widget, loads the player through the returned object and returns the
	/// same widget.
	/// </summary>
	public static UITexture SmallPlayerCard(this UITexture texture, BRIDEREN.PlayerOrigin playerOrigin)
	{
		PlayerSmallCardTexture.CreateMissing(texture).Load(playerOrigin);
		return texture;
	}

	public static UITexture SmallPlayerCard(this UITexture texture, BRIDEREN.Player player)
	{
		PlayerSmallCardTexture.CreateMissing(texture).Load(player);
		return texture;
	}

	public static UITexture SmallPlayerCard(this UITexture texture, BRIDEREN.IngamePlayer player)
	{
		PlayerSmallCardTexture.CreateMissing(texture).Load(player);
		return texture;
	}

	public static UITexture SmallPlayerCard(this UITexture texture, BRIDEREN.InitialPlayer player)
	{
		PlayerSmallCardTexture.CreateMissing(texture).Load(player);
		return texture;
	}

	public static UITexture SmallPlayerCardBG(this UITexture texture, BRIDEREN.PlayerOrigin playerOrigin)
	{
		PlayerSmallCardBGTexture.CreateMissing(texture).Load(playerOrigin);
		return texture;
	}

	public static UITexture SmallPlayerCardBG(this UITexture texture, BRIDEREN.Player player)
	{
		PlayerSmallCardBGTexture.CreateMissing(texture).Load(player);
		return texture;
	}

	public static UITexture SmallPlayerCardBG(this UITexture texture, BRIDEREN.IngamePlayer player)
	{
		PlayerSmallCardBGTexture.CreateMissing(texture).Load(player);
		return texture;
	}

	public static UITexture SmallPlayerCardBG(this UITexture texture, BRIDEREN.InitialPlayer player)
	{
		PlayerSmallCardBGTexture.CreateMissing(texture).Load(player);
		return texture;
	}

	/// <summary>
	/// Loads directly from Resources, unlike the sprite version of this method in SpriteStyles.
	/// </summary>
	public static UITexture LoadSmallCardTeamFrame(this UITexture texture, TeamOrigin teamOrigin)
	{
		texture.mainTexture = Resources.Load<Texture>($"Texture/Card/Minicard_teamcolor_{teamOrigin.GetSpriteName()}");
		return texture;
	}

	public static UITexture ItemIcon(this UITexture texture, ItemData data)
	{
		texture.mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("item", data.imageFileName);
		return texture;
	}

	/// <summary>
	/// Builds "title_small_" plus the team's sprite name in the "common" folder, then resizes to
	/// native size.
	/// </summary>
	public static UITexture TeamNameImage(this UITexture texture, TeamOrigin originalTeam)
	{
		texture.mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common", $"title_small_{originalTeam.GetSpriteName()}");
		texture.MakePixelPerfect();
		return texture;
	}

	public static UITexture SeasonTextImage(this UITexture texture, Season season)
	{
		texture.mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common", season.GetSprite());
		texture.MakePixelPerfect();
		return texture;
	}

	public static UITexture OfficialLeagueLevelIcon(this UITexture texture, OfficialLeagueType type)
	{
		// Uses the enum's int value, so a type whose value is 2 loads "league_level_2".
		texture.mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common", $"league_level_{(int)type}");
		texture.MakePixelPerfect();
		return texture;
	}

	/// <summary>
	/// A null product or an empty imageName clears mainTexture instead of loading, and the size is
	/// left unchanged.
	/// </summary>
	public static UITexture MoneyShopProductTexture(this UITexture texture, Product product)
	{
		if (product != null && !string.IsNullOrEmpty(product.imageName))
		{
			texture.mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("item", product.imageName);
			texture.MakePixelPerfect();
		}
		else
		{
			texture.mainTexture = null;
		}
		return texture;
	}

	/// <summary>
	/// An id of zero or below clears the texture. For example, id 12 loads "emblem_12" from "item".
	/// </summary>
	public static UITexture EmblemTexture(this UITexture texture, long id)
	{
		if (id > 0)
		{
			texture.mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("item", $"emblem_{id}");
			texture.MakePixelPerfect();
		}
		else
		{
			texture.mainTexture = null;
		}
		return texture;
	}

	/// <summary>
	/// Same rule as EmblemTexture with the "ClanEmblem_" prefix, but resizing only happens when
	/// requested.
	/// </summary>
	public static UITexture ClanMarkTexture(this UITexture texture, long id, bool IsMakePixelPerfect = false)
	{
		if (id > 0)
		{
			texture.mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("item", $"ClanEmblem_{id}");
			if (IsMakePixelPerfect)
			{
				texture.MakePixelPerfect();
			}
		}
		else
		{
			texture.mainTexture = null;
		}
		return texture;
	}

	/// <summary>
	/// A null category or an unlisted value keeps "Empty". For example, POWER loads
	/// "ingame_PersonalityBlock_Yellow".
	/// </summary>
	public static UITexture TacticBlock(this UITexture texture, TacticCategory? category, bool IsMakePixelPerfect = false)
	{
		string empty = "Empty";
		if (category.HasValue)
		{
			switch (category.Value)
			{
			case TacticCategory.CONTACT:
				empty = "Green";
				break;
			case TacticCategory.POWER:
				empty = "Yellow";
				break;
			case TacticCategory.EYE:
				empty = "Blue";
				break;
			case TacticCategory.TACTIC:
				empty = "Purple";
				break;
			case TacticCategory.DEFENSE:
				empty = "Gray";
				break;
			}
		}
		texture.mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("ingame", $"ingame_PersonalityBlock_{empty}");
		if (IsMakePixelPerfect)
		{
			texture.MakePixelPerfect();
		}
		return texture;
	}
}
