/*
 * Data shapes for a downloadable asset list. AssetInfo pairs the list of Asset entries with one
 * hash string. Each Asset maps short JSON keys to its version, bundle name, hash code, URL path
 * and file size in bytes.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
    public class AssetInfo
    {
        public List<Asset> assets; // Assetの一覧
        public string assetHash; // アセットの一覧をJSONにした際に、暗号化したもの
    }

    /**
     * アセットの定義
     **/
    public class Asset
    {
        [JsonProperty("ver")]
        public string version; // バージョン
        [JsonProperty("bdn")]
        public string bundleName; // バンドル名
        [JsonProperty("hsc")]
        public string hashCode; // 暗号化したハッシュコード
        [JsonProperty("url")]
        public string urlPath; // URLのパス
        [JsonProperty("fsz")]
        public long fileSize; // ファイルのサイズ
    }
}
