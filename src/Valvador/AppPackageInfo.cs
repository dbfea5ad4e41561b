using BRIDEREN;

namespace Valvador
{
	/// <summary>The reply of HttpApi.PostInit: the asset list of this app package.</summary>
	public class AppPackageInfo
	{
		public AssetInfo assetInfo;
	}
}
