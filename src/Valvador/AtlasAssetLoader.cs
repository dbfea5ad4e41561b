/*
 * Points the sibling UIAtlas's replacement at the atlas loaded from the bundle.
 */
using UnityEngine;

namespace Valvador
{
	[RequireComponent(typeof(UIAtlas))]
	public class AtlasAssetLoader : AssetLoader<UIAtlas>
	{
		protected override void SetAsset(UIAtlas asset)
		{
			GetComponent<UIAtlas>().replacement = asset;
		}
	}
}
