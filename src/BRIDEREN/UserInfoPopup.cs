/*
 * Shows the account and team settings for the current user. It wires its buttons once and
 * refreshes the login-provider state and team details each time it is shown. Linking Twitter or
 * Google is allowed only for guest accounts. It sets Loading, asks the SDK to link, then tells the
 * server and redraws on success. Logout asks for confirmation, then clears the local user,
 * disconnects chat and returns to the download screen. The team, team-name and emblem buttons each
 * open their own change popup.
 */
using Valvador;
using System;
using UnityEngine;

namespace BRIDEREN
{
	public class UserInfoPopup : NGUIPopup
	{
		public UserInfoPopup()
		{
		}

		public PopupState Open()
		{
			return this.ShowPopup();
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(this.Find<UIButton>("Info/Btn_CopyId").onClick, new EventDelegate.Callback(this.OnClick_CopyId));
			EventDelegate.Add(this.Find<UIButton>("Info/Btn_Twitter").onClick, new EventDelegate.Callback(this.OnClick_LinkTwitter));
			EventDelegate.Add(this.Find<UIButton>("Info/Btn_Google").onClick, new EventDelegate.Callback(this.OnClick_LinkGoogle));
			EventDelegate.Add(this.Find<UIButton>("Info/Btn_Logout").onClick, new EventDelegate.Callback(this.OnClick_Logout));
			EventDelegate.Add(this.Find<UIButton>("Info/TeamInfo/Team/ChangeBtn").onClick, new EventDelegate.Callback(this.OnClick_ChangeTeam));
			EventDelegate.Add(this.Find<UIButton>("Info/TeamInfo/TeamName/ChangeBtn").onClick, new EventDelegate.Callback(this.OnClick_ChangeTeamName));
			EventDelegate.Add(this.Find<UIButton>("Info/TeamInfo/Emblem/ChangeBtn").onClick, new EventDelegate.Callback(this.OnClick_ChangeEmblem));
			UIEventListener regionInfoListener = UIEventListener.Get(this.Find("Info/TeamInfo/Region/InfoBtn"));
			regionInfoListener.onPress = new UIEventListener.BoolDelegate(this.OnPress_RegionChangeInfo);
			// The link buttons are hidden when SdkManager.isCbt is set.
			this.Find("Info/Btn_Twitter").SetActive(!SdkManager.isCbt);
			this.Find("Info/Btn_Google").SetActive(!SdkManager.isCbt);
		}

		protected override void OnShow()
		{
			this.UpdateAuthState();
			this.UpdateTeamInfo();
		}

		private void OnSyncUser()
		{
			this.UpdateTeamInfo();
		}

		private void OnSyncTeam()
		{
			this.UpdateTeamInfo();
		}

		private void UpdateAuthState()
		{
			SdkManager.LoginType loginTypeState = SdkManager.Instance.GetLoginTypeState();
			string text = string.Empty;
			// Login type is a bit-flag set. A guest shows only "Guest" and leaves the link
			// buttons' On and Off children as they were. Otherwise the label lists the linked
			// providers, for example "Twitter/Google" when both bits are set, or stays empty when
			// neither is.
			if ((loginTypeState & SdkManager.LoginType.GUEST) == SdkManager.LoginType.GUEST)
			{
				text = "Guest";
			}
			else
			{
				if ((loginTypeState & SdkManager.LoginType.TWITTER) == SdkManager.LoginType.TWITTER)
				{
					text = "Twitter";
					this.Find("Info/Btn_Twitter/On").SetActive(true);
					this.Find("Info/Btn_Twitter/Off").SetActive(false);
				}
				else
				{
					this.Find("Info/Btn_Twitter/On").SetActive(false);
					this.Find("Info/Btn_Twitter/Off").SetActive(true);
				}
				if ((loginTypeState & SdkManager.LoginType.GOOGLE) == SdkManager.LoginType.GOOGLE)
				{
					// The slash is added only when Twitter was already written, so Google alone
					// gives "Google".
					text += ((string.IsNullOrEmpty(text) ? "Google" : "/Google"));
					this.Find("Info/Btn_Google/On").SetActive(true);
					this.Find("Info/Btn_Google/Off").SetActive(false);
				}
				else
				{
					this.Find("Info/Btn_Google/On").SetActive(false);
					this.Find("Info/Btn_Google/Off").SetActive(true);
				}
			}
			this.Find<UILabel>("Info/AuthProviderLabel").text = text;
			this.Find<UILabel>("Info/IdLabel").text = SdkManager.Instance.GetUserId();
		}

		private void UpdateTeamInfo()
		{
			TeamOrigin? preferedTeam = CommonData.team.preferedTeam;
			// A team label of "-" means no preferred team is set.
			if (preferedTeam != null)
			{
				this.Find<UILabel>("Info/TeamInfo/Team/TeamLabel").text = preferedTeam.Value.GetLocalizedName();
			}
			else
			{
				this.Find<UILabel>("Info/TeamInfo/Team/TeamLabel").text = "-";
			}
			this.Find<UILabel>("Info/TeamInfo/TeamName/TeamNameLabel").text = CommonData.team.name;
			TextureStyles.EmblemTexture(this.Find<UITexture>("Info/TeamInfo/Emblem/EmblemTexture"), CommonData.team.emblemId);
			this.Find<UILabel>("Info/TeamInfo/Region/RegionLabel").text = CommonData.team.prefecture.ToLocalizedString();
		}

		private void OnClick_CopyId()
		{
			UniClipboard.SetText(SdkManager.Instance.GetUserId());
			NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("settings_toast_copySuccess");
		}

		private void OnClick_LinkTwitter()
		{
			// Linking goes ahead only when the GUEST bit is set. For other accounts the tap is
			// ignored without any message.
			if ((SdkManager.Instance.GetLoginTypeState() & SdkManager.LoginType.GUEST) != SdkManager.LoginType.GUEST)
			{
				return;
			}
			// Loading is cleared either by the failure callback or after the server confirms the
			// link in OnSuccessLinkAccount.
			this.Loading = true;
			SdkManager.Instance.LinkAccount(SdkManager.LoginType.TWITTER, new Action(this.OnSuccessLinkAccount), new Action(this.FailLinkAccount));
		}

		private void OnClick_LinkGoogle()
		{
			if ((SdkManager.Instance.GetLoginTypeState() & SdkManager.LoginType.GUEST) != SdkManager.LoginType.GUEST)
			{
				return;
			}
			this.Loading = true;
			SdkManager.Instance.LinkAccount(SdkManager.LoginType.GOOGLE, new Action(this.OnSuccessLinkAccount), new Action(this.FailLinkAccount));
		}

		private void OnClick_Logout()
		{
			string text = Localization.Get("settings_logout_text01");
			// The extra warning line is added only when the login type is exactly GUEST. A guest
			// flag combined with other bits does not get it.
			if (SdkManager.Instance.GetLoginTypeState() == SdkManager.LoginType.GUEST)
			{
				text = text + "\n" + Localization.Get("settings_logout_text02");
			}
			NPBUIManager.Instance.MessagePopup.Open(text, PopupResults.OK | PopupResults.Cancel, "settings_logout_title01", string.Empty).OnOK = delegate(PopupState ps)
			{
				// The SDK listener release and logout run only when the user has no
				// VALVADOR_INTERNAL auth provider; the local reset below always runs.
				if (!CommonData.user.authProviders.Exists((AuthProvider m) => m == AuthProvider.VALVADOR_INTERNAL))
				{
					SdkManager.Instance.ReleaseAuthChangeListener();
					SdkManager.Instance.Logout();
				}
				// The user data is cleared only after the provider check above has read it.
				CommonData.user = null;
				ChatManager.Instance.Disconnect();
				NPBUIManager.Instance.GoToDownload();
			};
		}

		private void OnSuccessLinkAccount()
		{
			// The server is told about the new provider list first. The redraw, the end of loading
			// and the success message all wait for its reply.
			UIManager.Instance.WaitForResponse<bool>(HttpApi.PostLinkAccount(SdkManager.Instance.GetAuthProviders()), delegate(bool res)
			{
				this.OnShow();
				this.Loading = false;
				NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("settings_login_text05");
			});
		}

		private void FailLinkAccount()
		{
			this.Loading = false;
			NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("settings_login_text04");
		}

		private void OnClick_ChangeTeam()
		{
			NPBUIManager.Instance.Popup<TeamChangePopup>().Open();
		}

		private void OnClick_ChangeTeamName()
		{
			NPBUIManager.Instance.Popup<TeamNameChangePopup>().Open();
		}

		private void OnClick_ChangeEmblem()
		{
			NPBUIManager.Instance.Popup<EmblemChangePopup>().Open();
		}

		private void OnPress_RegionChangeInfo(GameObject sender, bool pressed)
		{
			// The tooltip stays open only while the info button is held down and closes when it is
			// released.
			if (pressed)
			{
				UIManager.Instance.Popup<Tooltip_MessagePopup>().Open(Localization.Get("settings_userInfo_tooltipTitle"), Localization.Get("settings_userInfo_tooltipContents"));
			}
			else
			{
				UIManager.Instance.Popup<Tooltip_MessagePopup>().Close();
			}
		}
	}
}
