/*
 * Shows what a player would earn for a Hall of Fame registration and sends the registration
 * request. The static Open first fetches the reward list for the player's id and opens the popup
 * once the response arrives. The instance Open fills the player slot, season label and reward
 * grid. OnFirstShow wires the Register button and the grid's render and press handlers, so they
 * are attached once. Pressing Register starts a coroutine that posts the request and closes with
 * OK only when the server reports success.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
    public class HF_RegistrationPopup : NGUIPopup
    {
        private Player registerPlayer;

        public static void Open(Player registerPlayer)
        {
            UIManager.Instance.WaitForResponse(HttpApi.GetHallOfFameRewardInfo(registerPlayer.id), (List<Item> res) =>
            {
                UIManager.Instance.Popup<HF_RegistrationPopup>().Open(registerPlayer, res);
            });
        }

        public PopupState Open(Player registerPlayer, List<Item> rewards)
        {
            // The slot and the register request both use this copy.
            this.registerPlayer = registerPlayer.Copy();
            ShowPopup();
            SetHallOfFramePlayer();
            SetRewards(rewards);
            return state;
        }

        protected override void OnFirstShow()
        {
            // Handlers are attached here, not in Open, so repeated opens do not add them twice.
            EventDelegate.Add(Find<UIButton>("Info/RegisterBtn").onClick, OnClick_Register);
            Find<DataGridPanel>("Info/Rewards/RewardGrid").RenderItem = OnRender_Item;
            Find<DataGridPanel>("Info/Rewards/RewardGrid").AddChildEventListener(new DataEvents
            {
                OnPress = NPBUIManager.Instance.OnPress_ItemInfo,
            });
        }

        private void SetHallOfFramePlayer()
        {
            Find<DataHolder>("Info/Slot").Data = registerPlayer;
            Find<UILabel>("Info/Season").text = registerPlayer.PlayerOrigin.season.GetText();
        }

        private void SetRewards(List<Item> rewards)
        {
            Find<DataHolder>("Info/Rewards/RewardGrid").Data = rewards;
            Find<UIGrid>("Info/Rewards/RewardGrid").repositionNow = true;
        }

        /// <summary>
        /// Skips the cell when the item id has no ItemData. N0 formats with group separators and no
        /// decimals, e.g. 12345 becomes 12,345 under an English culture.
        /// </summary>
        private void OnRender_Item(UnityEngine.GameObject go, object value)
        {
            var item = (Item)value;
            ItemData itemData = CommonData.gameData.GetItemData(item.id);
            if (itemData != null)
            {
                UIUtils.Find<UILabel>(go, "Amount").Text(item.amount.ToString("N0"));
                UIUtils.Find<UITexture>(go, "Icon").ItemIcon(itemData);
            }
        }

        private void OnClick_Register()
        {
            // Started by method name, so renaming PostRegisterHF breaks this silently.
            StartCoroutine("PostRegisterHF");
        }

        private IEnumerator PostRegisterHF()
        {
            try
            {
                Loading = true;
                // Waits one frame after setting Loading before sending.
                yield return null;

                using (var req = HttpApi.PostRegisterHallOfFame(registerPlayer.id))
                {
                    // Polls once per frame until the request reaches a final state; the using
                    // block disposes it afterwards.
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }
                    if (!req.ResultState.IsOK())
                    {
                        // On failure the coroutine ends without a result, so the popup stays open.
                        yield break;
                    }
                    OnResult(PopupResults.OK);
                }
            }
            finally
            {
                // Runs on success, failure and yield break alike, so Loading is always cleared.
                Loading = false;
            }
        }
    }
}
