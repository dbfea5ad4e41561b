using UnityEngine;

namespace Valvador
{
	/// <summary>
	/// A full screen. Each view declares its own Show methods; LoadLevel and GoBack call the one
	/// named Show.
	/// </summary>
	public class UIView : UILayer
	{
		[SerializeField]
		private string bgmKey;

		public override UILayerTypes LayerType
		{
			get { return UILayerTypes.View; }
		}

		public string BgmKey
		{
			get { return bgmKey; }
			set { bgmKey = value; }
		}

		internal override void OnEscapePressed()
		{
			UIManager.Instance.GoBack();
		}
	}
}
