/*
 * Shows a texture on the required UITexture, taken by name or URL from a TextureCache: Cache, or
 * the default cache when Cache is unset. Load picks the source: an empty name clears the texture,
 * a cache hit is shown at once, an http or https name shows the default and starts the
 * DownloadTexture coroutine, and any other name is loaded through the cache. SetTexture is the
 * single place the shown texture changes; it disposes the previous CachedTexture and toggles
 * DefaultSprite. dowloadingUrl marks a download in progress so OnEnable can restart it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Valvador
{
    [RequireComponent(typeof(UITexture))]
    public class TextureLoader : MonoBehaviour
    {
        [SerializeField]
        private string textureName = null;

        public TextureCache Cache = null;

        // 원본 사이즈대로 픽셀퍼펙트하게 만들것인가
        public bool MakePixelPerfect = false;

        // 다운로드까지 기다리는 시간
        public float DownloadDelay = 0.0f;

        // 텍스쳐가 없을 때 나타낼 기본 텍스쳐
        public Texture2D DefaultTexture = null;

        // 다운로드 받다가 실패했을 때 보여줄 텍스쳐
        public Texture2D FallbackTexture = null;

        // DefaultTexture가 없을 경우 보여줄 Default Sprite
        public UISprite DefaultSprite = null;
        
        UITexture texture = null; // RequireComponent
        CachedTexture currentTexture = null;

        string dowloadingUrl = null;

        public bool IsDownloading
        {
            get
            {
                return !string.IsNullOrEmpty(dowloadingUrl);
            }
        }

        public string TextureName
        {
            get { return textureName; }
            set
            {
                // Reloads only on a real change, and only after Awake has found the UITexture;
                // before that, Awake's own Load picks up the new name.
                if (textureName != value)
                {
                    textureName = value;

                    if (texture != null)
                        Load();
                }
            }
        }


        void Awake()
        {
            texture = GetComponent<UITexture>();
            Load();
        }
        void OnDestroy()
        {
            // Clearing the texture releases the current CachedTexture through Dispose.
            SetTexture(null);
        }
        /// <summary>
        /// Coroutines stop when the object is deactivated and cannot start while it is inactive, so
        /// a pending download is restarted here through Load.
        /// </summary>
        void OnEnable()
        {
            // 다운로드 중이면 이어서 받는다.
            if (!string.IsNullOrEmpty(dowloadingUrl))
                Load();
        }

        private void SetTexture(CachedTexture tex)
        {
            // The previous CachedTexture is disposed before the new one takes its place.
            if (currentTexture != null)
                currentTexture.Dispose();

            // 새 텍스쳐를 참조
            currentTexture = tex;
            texture.mainTexture = tex;

            if (MakePixelPerfect)
                texture.MakePixelPerfect();

            // 텍스쳐가 있을 때는 기본 스프라이트를 숨김
            if (DefaultSprite != null)
                DefaultSprite.enabled = (tex == null);
        }

        private void SetDefault()
        {
            // With neither DefaultTexture nor DefaultSprite set, nothing changes and the previous
            // texture stays visible.
            if (DefaultTexture != null)
                SetTexture(new CachedTexture(DefaultTexture));
            else if (DefaultSprite != null)
                SetTexture(null);
        }

        private void Load()
        {
            if (string.IsNullOrEmpty(textureName))
            {
                SetTexture(null);
                return;
            }

            var cache = Cache != null ? Cache : TextureCache.DefaultCache;
            // URLs are looked up in the cache first too, so an already downloaded URL is shown
            // without a new download.
            var cachedTexture = cache.Get(textureName);

            // 기존 다운로드 중지
            StopCoroutine("DownloadTexture"); // 종료할 코루틴의 메소드명을 넣어준다.
            // Any download for an earlier name is dropped; it was stopped by the same method-name
            // string it was started with.
            dowloadingUrl = null;

            if (cachedTexture != null)
            {
                SetTexture(cachedTexture);
            }
            else if (textureName.StartsWith("http://") || textureName.StartsWith("https://"))
            {
                SetDefault();
                dowloadingUrl = textureName;

                // An inactive object keeps dowloadingUrl set so that OnEnable starts the download
                // later.
                if (gameObject.activeInHierarchy)
                    StartCoroutine("DownloadTexture");
            }
            else
            {
                SetTexture(cache.Load(textureName));
            }
        }

        private IEnumerator DownloadTexture()
        {
            if (DownloadDelay > 0)
                yield return new WaitForSeconds(DownloadDelay);

            TextureCache cache = (Cache != null ? Cache : TextureCache.DefaultCache);
            // After the cache download finishes, the texture is read back from the cache by URL;
            // null means it failed.
            yield return cache.Download(dowloadingUrl, 1f);

            CachedTexture tex = cache.Get(dowloadingUrl);
            // On failure without a FallbackTexture, whatever SetDefault showed stays in place.
            if (tex != null)
            {
                SetTexture(tex);
            }
            else
            {
                // Load failed! check internet or server state!
                if (FallbackTexture != null)
                    SetTexture(new CachedTexture(FallbackTexture));
            }

            // Cleared only at the end, so IsDownloading stays true through both the delay and the
            // download.
            dowloadingUrl = null;
        }

    }
}
