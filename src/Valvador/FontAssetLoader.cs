/*
 * Points the sibling UIFont's replacement at the font loaded from the bundle.
 */
using UnityEngine;

namespace Valvador
{
	[RequireComponent(typeof(UIFont))]
	public class FontAssetLoader : AssetLoader<UIFont>
	{
		protected override void SetAsset(UIFont asset)
		{
			GetComponent<UIFont>().replacement = asset;
		}
	}
}
