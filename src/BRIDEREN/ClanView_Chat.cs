/*
 * Chat sub-layer. Show stores the ClanTop; the first show finds the parent ClanView and wires the
 * zoom button. Each show initializes the controller with the clan and the parent's system-message
 * handler before enabling it. Hide deactivates the layer and disables the controller.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class ClanView_Chat : UILayer   
	{
		[SerializeField]
		ClanChatController chatController;

		ClanView clanView;
		ClanTop clanTop;


		public override UILayerTypes LayerType { get { return UILayerTypes.Default; }}

		public void Show(ClanTop clanTop)
		{
			this.clanTop = clanTop;
			ShowLayer(); 
			gameObject.SetActive(true);
		}

		protected override void OnFirstShow()
		{
			clanView = transform.parent.GetComponent<ClanView>();
			EventDelegate.Add(Find<UIButton>("ChatUI/ZoomBtn").onClick, OnClick_ZoomInBtn);
		}

		protected override void OnShow()
		{
			InitChatData();

			chatController.EnableController();
		}

		private void InitChatData()
		{
			chatController.Initialize(clanTop.clan, clanView.OnChatSystemMessageAction);
		}

		void OnClick_ZoomInBtn()
		{
			clanView.ShowLobbyPage(clanTop);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			chatController.DisableController();
		}
	}
}
