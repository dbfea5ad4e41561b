/*
 * Developer login popup. The login button reads the id typed into Info/Id and starts a coroutine
 * that posts a login with an internal auth provider, the device model and the OS. While the
 * request runs, Loading is set. On success the returned team is stored in CommonData and the id is
 * saved to PlayerPrefs, so OnShow fills it in next time, and the login scene is told the result.
 * Whether the request succeeds or fails, the finally block clears Loading and closes the popup.
 */
using Valvador;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN {
    public class DevLoginPopup : NGUIPopup {
        public PopupState Open() {
            return ShowPopup();
        }

        protected override void OnFirstShow() {
            EventDelegate.Add(Find<UIButton>("Info/LoginBtn").onClick, OnClick_LoginBtn);
        }

        protected override void OnShow() {
            // The validator is attached on every show, before the saved id is written into the
            // field; an empty string is used when no id was saved.
            Find<UIInput>("Info/Id").onValidate = new UIInput.OnValidate(UnicodeUtils.ValidateInput);
            Find<UIInput>("Info/Id").value = PlayerPrefs.GetString("Dev-LoginId", string.Empty);
        }

        IEnumerator PostDevLogin(string id) {
            try {
                Loading = true;
                var param = new LoginParam();
                // The typed id becomes the local part of the email sent with the login.
                param.email = $"{id}@devteam.example";
                param.authProviders = new List<AuthProvider>() { AuthProvider.VALVADOR_INTERNAL };
                param.model = SystemInfo.deviceModel;
                param.osVersion = SystemInfo.operatingSystem;
                using (var req = HttpApi.PostLogin(param)) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }
                    if (!req.ResultState.IsOK()) {
                        // On failure yield break still runs the finally block, so the popup closes
                        // without saving the id.
                        yield break;
                    }

                    CommonData.team = req.GetResponse<Team>();
                    PlayerPrefs.SetString("Dev-LoginId", id);
                    PlayerPrefs.Save();
                }

                // LoginSuccess receives true when the response held no team.
                LoginSceneManager.instance.LoginSuccess(CommonData.team == null);
                ChatManager.Instance.Disconnect();
            }
            finally {
                Loading = false;
                Close();
            }
        }

        /// <summary>
        /// Posts a team-creation request and waits frame by frame for a final state; the response
        /// is not read, and only Loading is reset afterwards.
        /// </summary>
        IEnumerator PostCreateTeamDev() {
            try {
                Loading = true;
                using (var req = HttpApi.PostCreateTeamDev()) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }
                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }
                }
            }
            finally {
                Loading = false;
            }
        }

        void OnClick_LoginBtn() {
            string id = Find<UIInput>("Info/Id").value;
            StartCoroutine(PostDevLogin(id));
        }
    }
}
