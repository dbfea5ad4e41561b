using UnityEngine;

namespace Valvador
{
	[RequireComponent(typeof(UITexture))]
	public class TextureAssetLoader : AssetLoader<Texture2D>
	{
		/// <summary>
		/// Shows the bundle-loaded Texture2D by assigning it as the sibling UITexture's
		/// mainTexture.
		/// </summary>
		protected override void SetAsset(Texture2D asset)
		{
			GetComponent<UITexture>().mainTexture = asset;
		}
	}
}
