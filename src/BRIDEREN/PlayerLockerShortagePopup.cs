/*
 * Shown when the player locker is full and offers two ways out. Cleaning up opens the locker view.
 * Extending fetches the expansion info, opens PlayerLockerExtendPopup with it, and on OK posts the
 * expansion, shows a toast and closes.
 */
using UnityEngine;
using System.Collections;
using Valvador;

namespace BRIDEREN
{
    public class PlayerLockerShortagePopup : NGUIPopup
    {
        public PlayerLockerShortagePopup()
        {
        }

        public PopupState Open()
        {
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(this.Find<UIButton>("Info/CleanUpBtn").onClick, OnClick_CleanUpBtn);
            EventDelegate.Add(this.Find<UIButton>("Info/ExtendBtn").onClick, OnClick_ExtendBtn);
        }

        protected override void OnShow()
        {
            // Re-evaluated on every show, so the extend button follows the user's current ability
            // to add locker size.
            this.Find<UIButton>("Info/ExtendBtn").isEnabled = CommonData.user.IsPossibleAddLockerSize;
        }

        IEnumerator PostLockerExpansion()
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.PostLockerExpansion())
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    // On failure, the popup stays open and shows no toast.
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Player_locker_extend_text02");
                    Close();
                }
            }
            finally
            {
                Loading = false;
            }
        }

        void OnClick_CleanUpBtn()
        {
            UIManager.Instance.View<PlayerLockerView>().Show();
            Close();
        }

        void OnClick_ExtendBtn()
        {
            // The extend popup opens only once the expansion info response arrives.
            UIManager.Instance.WaitForResponse<LockerExpansion>(HttpApi.PostLockerExpansionInfo(false),
                (r) =>
                {
                    // Passing false makes the extend popup show and check the diamond cost.
                    var state = UIManager.Instance.Popup<PlayerLockerExtendPopup>()
                                            .Open(false, r);

                    state.OnOK = p =>
                    {
                        // The expansion request runs as a coroutine on this popup, which closes
                        // itself when it succeeds.
                        StartCoroutine(PostLockerExpansion());
                    };
                });
        }
    }
}
