/*
 * Keeps a material's texture in step with TextureName, using a TextureCache (the assigned one or
 * the default). A cached name applies at once. An http or https name shows DefaultTexture while
 * the DownloadTexture coroutine fetches it, then shows the result or FallbackTexture. Any other
 * name is loaded through the cache directly. Each texture set disposes the previous CachedTexture,
 * which also happens on destroy.
 */
using System.Collections;
using UnityEngine;

namespace Valvador
{
	public class MeshTextureLoader : MonoBehaviour
	{
		[SerializeField]
		private string textureName;
		public TextureCache Cache;
		public float DownloadDelay;
		public Texture2D DefaultTexture;
		public Texture2D FallbackTexture;
		public string shaderTextureName;
		public Material material;

		private CachedTexture currentTexture;
		/// <summary>
		/// Non-null only while a download is pending, and cleared when the coroutine finishes.
		/// </summary>
		private string dowloadingUrl;

		public bool IsDownloading { get { return !string.IsNullOrEmpty(dowloadingUrl); } }
		public string TextureName {
			get { return textureName; }
			set {
				// Only a changed name reloads, and only when a material is there to receive it.
				if (textureName != value) {
					textureName = value;
					if (material != null) {
						Load();
					}
				}
			}
		}

		private void Awake()
		{
			Load();
		}

		private void OnDestroy()
		{
			SetTexture(null);
		}

		private void OnEnable() {
			// Deactivating the object halts its coroutines, so a download still pending is
			// restarted here.
			if (!string.IsNullOrEmpty(dowloadingUrl)) {
				Load();
			}
		}

		private void SetTexture(CachedTexture tex)
		{
			if (currentTexture != null) {
				currentTexture.Dispose();
			}
			currentTexture = tex;
			if (material == null) {
				return;
			}

			// A null name targets the main texture slot; any other value is used as the shader
			// property name.
			if (shaderTextureName == null) {
				material.mainTexture = tex;
			} else {
				material.SetTexture(shaderTextureName, tex);
			}
		}

		private void SetDefault()
		{
			if (DefaultTexture != null) {
				SetTexture(new CachedTexture(DefaultTexture));
			}
		}

		public void Load()
		{
			if (string.IsNullOrEmpty(textureName)) {
				SetTexture(null);
				return;
			}

			var cache = Cache ?? TextureCache.DefaultCache;
			var cachedTex = cache.Get(textureName);
			// Any earlier download is cancelled first so a stale URL cannot overwrite the newly
			// chosen texture.
			StopCoroutine("DownloadTexture");
			dowloadingUrl = null;
			if (cachedTex != null) {
				SetTexture(cachedTex);
			} else if (textureName.StartsWith("http://") || textureName.StartsWith("https://")) {
				SetDefault();
				dowloadingUrl = textureName;
				// Coroutines cannot start on an inactive object; the stored URL lets OnEnable
				// start the download later.
				if (gameObject.activeInHierarchy) {
					StartCoroutine("DownloadTexture");
				}
			} else {
				SetTexture(cache.Load(textureName));
			}
		}

		IEnumerator DownloadTexture()
		{
			if (DownloadDelay > 0) { yield return new WaitForSeconds(DownloadDelay); }

			var cache = Cache ?? TextureCache.DefaultCache;
			yield return cache.Download(dowloadingUrl);
			var tex = cache.Get(dowloadingUrl);
			if (tex != null) {
				SetTexture(tex);
			} else if (FallbackTexture != null) {
				SetTexture(new CachedTexture(FallbackTexture));
			}
			dowloadingUrl = null;
		}
	}
}
