/*
 * Sets _MainTex on this renderer's own material instance to the loaded texture.
 */
using UnityEngine;

namespace Valvador
{
	public class MaterialTextureAssetLoader : AssetLoader<Texture>
	{
		protected override void SetAsset(Texture asset)
		{
			GetComponent<Renderer>().material.SetTexture("_MainTex", asset);
		}
	}
}
