/*
 * Base for components that pull one named asset from a named bundle through the ResourceLoader
 * singleton, on Awake or from the Reload context menu, and pass it to SetAsset.
 */
using System;
using UnityEngine;

namespace Valvador
{
	[ExecuteInEditMode]
	public abstract class AssetLoader<T> : MonoBehaviour
		where T : UnityEngine.Object
	{
		public string AssetBundleName;
		public string AssetName;

		private void Awake()
		{
			Reload();
		}

		[ContextMenu("Reload")]
		public void Reload()
		{
			SetAsset(SingletonMonoBehaviour <ResourceLoader>.Instance.LoadFrom<T>(AssetBundleName, AssetName));
		}

		protected abstract void SetAsset(T asset);
	}
}
