/*
 * Puts a large player card picture on a MeshRenderer's material. The public overloads first pick a
 * fallback texture by whether the main position is a batter. Anonymous players get that fallback
 * assigned directly, while other players go through the private overload, which sets up a
 * MeshTextureLoader with a CDN URL built from the origin id. The static backCard is shared across
 * all calls: each public call replaces it, and the private overload hands it to the loader as the
 * default texture.
 */
using UnityEngine;
using Valvador;
using BRIDEREN;

public static class MeshTextureStyles
{
    /// <summary>
    /// Starts as the card back, but every public call overwrites it, so after the first call it
    /// holds whichever position default was loaded last.
    /// </summary>
    static Texture2D backCard = Resources.Load<Texture2D>("Texture/Card/back_card_L");

    /// <summary>
    /// Reuses the given loader, else one already on the object, else adds one, so repeated calls
    /// keep a single loader per object. The URL is the CDN root plus "/playerBigCards/" plus the id
    /// plus ".jpg"; id 1024 gives "{cdn}/playerBigCards/1024.jpg". Reading renderer.material gives
    /// this renderer its own material instance.
    /// </summary>
    private static MeshRenderer LargePlayerCard(this MeshRenderer renderer, Valvador.MeshTextureLoader loader, long playerOriginId, string shaderTextureName)
    {
        string playerOriginPictureUrl = string.Format("{0}/playerBigCards/{1}.jpg", BuildPhaseSetting.Instance.cdnUrl, playerOriginId);
        if (loader == null)
        {
            loader = renderer.GetComponent<Valvador.MeshTextureLoader>();
            if (loader == null) loader = renderer.gameObject.AddComponent<Valvador.MeshTextureLoader>();
        }
        loader.DefaultTexture = backCard;
        loader.material = renderer.material;
        loader.shaderTextureName = shaderTextureName;
        loader.TextureName = playerOriginPictureUrl;
        return renderer;
    }

    public static MeshRenderer LargePlayerCard(this MeshRenderer renderer, Valvador.MeshTextureLoader loader, PlayerOrigin playerOrigin)
    {
        // Runs before the anonymous check, so anonymous players also replace the shared default.
        backCard = Resources.Load<Texture2D>(PositionUtils.IsBatter(playerOrigin.mainPosition) ? "Texture/Card/default_Fielder_L" : "Texture/Card/default_Pitcher_L");
        // Anonymous players get no loader and no download; the position default becomes the main
        // texture at once.
        if (playerOrigin.IsAnonymous)
        {
            if (PositionUtils.IsBatter(playerOrigin.mainPosition))
                renderer.material.mainTexture = Resources.Load<Texture>("Texture/Card/default_Fielder_L");
            else
                renderer.material.mainTexture = Resources.Load<Texture>("Texture/Card/default_Pitcher_L");
        }
        else
        {
            // Passes null as the shader texture name; the four-argument overload below differs
            // only in forwarding a name chosen by the caller.
            renderer.LargePlayerCard(loader, playerOrigin.playerOriginId, null);
        }
        return renderer;
    }

    public static MeshRenderer LargePlayerCard(this MeshRenderer renderer, Valvador.MeshTextureLoader loader, PlayerOrigin playerOrigin, string shaderTextureName)
    {
        backCard = Resources.Load<Texture2D>(PositionUtils.IsBatter(playerOrigin.mainPosition) ? "Texture/Card/default_Fielder_L" : "Texture/Card/default_Pitcher_L");
        if (playerOrigin.IsAnonymous)
        {
            if (PositionUtils.IsBatter(playerOrigin.mainPosition))
                renderer.material.mainTexture = Resources.Load<Texture>("Texture/Card/default_Fielder_L");
            else
                renderer.material.mainTexture = Resources.Load<Texture>("Texture/Card/default_Pitcher_L");
        }
        else
        {
            renderer.LargePlayerCard(loader, playerOrigin.playerOriginId, shaderTextureName);
        }
        return renderer;
    }
}
