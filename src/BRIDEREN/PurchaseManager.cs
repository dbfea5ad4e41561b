/*
 * Drives shop purchases. BuyProduct stores the product and callbacks in fields. For IAP products
 * it then runs the age check, a confirm popup, server validation and the Android activity's
 * PurchaseItem call; for in-game currencies it checks the balance and runs the PurchaseItem
 * coroutine. The string handlers split store results on "|||". Each receipt is saved to
 * PlayerPrefs as a JSON list of "||"-joined strings before SendIAPReceipt posts it, and is removed
 * on success or on a few error codes, so CheckIncompletePurchase can resend leftovers. Age type
 * and monthly spend are kept per user id and cap IAP amounts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    /// <summary>
    /// 재화 구매 관리자
    /// </summary>
    public class PurchaseManager : SingletonMonoBehaviour<PurchaseManager>
    {
        /// <summary>
        /// Holds one store transaction. Only iapProductId, signedData and signature go into the
        /// saved "||" string, so a receipt rebuilt from PlayerPrefs has no price, currency,
        /// transactionId or transactionReceipt.
        /// </summary>
        public class IAPReceipt
        {
            public string iapProductId;
            public string signature;
            public string signedData;
            public string transactionId;
            public string transactionReceipt;

            public string price;
            public string currency;
        }

        /// <summary>
        /// The product of the purchase in progress. BuyProduct sets it; FailToPurchase and a
        /// successful response clear it. SendIAPReceipt reads it for the monthly total and for
        /// tracking, so those steps use whatever purchase is pending when the response arrives.
        /// </summary>
        Product currentProduct;
        /// <summary>
        /// Callbacks for the purchase in progress. Each BuyProduct call replaces all three, and
        /// both receipt recovery paths replace purchaseSuccess with a lambda that only shows a
        /// recovery message.
        /// </summary>
        System.Action<object> purchaseSuccess;
        System.Action purchaseFail;
        System.Action purchaseCancel;

        // AOS > 어노테이션 클래스 : 구매내역 소비 처리 등에 사용
        AndroidJavaObject activity;

        /// <summary>
        /// On Android, takes the activity from UnityPlayer's static currentActivity field. On other
        /// platforms activity stays null and every activity.Call below is skipped.
        /// DontDestroyOnLoad keeps this manager and its coroutines alive across scene loads.
        /// </summary>
        protected override void OnAwakeSingleton()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            }

            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// 처리되지 않은 구매 내역 복구
        /// </summary>
        public void CheckIncompletePurchase()
        {
            // Resends locally saved receipts first. On Android, the activity is then asked, with
            // no arguments, to handle purchases that were never consumed.
            CheckIncompleteIAPReceipt();

            // AOS만 구글 자체 Api를 통해 한번 더 구매내역 체크
            if (activity != null && Application.platform == RuntimePlatform.Android)
            {
                activity.Call("ConsumeUnconsumedPurchase", new object[] { });
            }
        }

        /// <summary>
        /// 결재 후  미처리된 Receipt를 체크하여 서버에 요청
        /// </summary>
        private void CheckIncompleteIAPReceipt()
        {
            // A missing key gives an empty string. Any parse failure or null result becomes an
            // empty list, so unreadable data simply means nothing is resent.
            string receiptJson = PlayerPrefs.GetString(receiptSaveKey, string.Empty);
            List<string> receiptList = null;
            try
            {
                receiptList = Valvador.LitJson.JsonMapper.ToObject<List<string>>(receiptJson);
            }
            catch { receiptList = null; }
            if (receiptList == null)
            {
                receiptList = new List<string>();
            }

            if (receiptList != null && receiptList.Count > 0)
            {
                Debug.LogWarning("Process incomplete Receipt " + receiptList.Count.ToString());
                // The loop has no increment: RemoveAt(i) with i fixed at 0 drains the list front
                // to back. For example, three entries start three SendIAPReceipt coroutines and
                // the loop ends when Count reaches 0. Only the in-memory copy shrinks. PlayerPrefs
                // keeps each entry until the server accepts it or returns one of the codes that
                // drop it, so a failed resend is tried again later.
                for (int i = 0; i < receiptList.Count;)
                {
                    string receiptValue = receiptList[i];
                    // Parts 0, 1 and 2 are product id, signed data and signature, matching the
                    // join order in SavePurchaseReceipt.
                    string[] splitData = receiptValue.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);

                    // Recovered receipts report success through a message popup instead of a
                    // caller's callback. Every iteration assigns the same lambda, and it stays
                    // until BuyProduct replaces it.
                    purchaseSuccess = (object r) =>
                        {
                            NPBUIManager.Instance.MessagePopup.Open("Success_Get_Incomplete_Purchase");
                        };

                    // Starts the coroutine by name with the receipt as its single argument, so all
                    // resends run at the same time rather than one after another.
                    base.StartCoroutine("SendIAPReceipt", new IAPReceipt()
                    {
                        iapProductId = splitData[0],
                        signedData = splitData[1],
                        signature = splitData[2],
                    });

                    receiptList.RemoveAt(i);
                }
            }
            else
            {
                Debug.LogWarning("No incomplete Receipts...");
            }
        }

        /// <summary>
        /// 구매가능여부
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public bool BuyPossible(Product product)
        {
            // IAP always passes here; its limits are checked later by the age rules in BuyProduct.
            // Each currency method needs the price item to match the method and the balance to
            // cover salesPrice. For example, a GOLD product priced 500 passes with 500 gold and
            // fails with 499. Methods not listed fall through to false.
            switch (product.purchaseMethod)
            {
                case PurchaseMethod.IAP:
                    return true;
                case PurchaseMethod.GOLD:
                    return product.priceItemId == ItemId.GOLD && CommonData.user.gold >= product.salesPrice;
                case PurchaseMethod.DIAMOND:
                    return product.priceItemId == ItemId.DIA && CommonData.user.diamond >= product.salesPrice;
                case PurchaseMethod.BALL:
                    return product.priceItemId == ItemId.BALL && CommonData.user.ball >= product.salesPrice;
                case PurchaseMethod.EVENT_COIN:
                    return product.priceItemId == 10005 && CommonData.user.eventCoin >= product.salesPrice;
                case PurchaseMethod.CLAN_BALL:
                    return product.priceItemId == 10403 && CommonData.user.clanBall >= product.salesPrice;
            }

            return false;
        }

        /// <summary>
        /// 상품 구매
        /// </summary>
        /// <param name="product"></param>
        /// <param name="OnSuccess"></param>
        public void BuyProduct(Product product, System.Action<object> OnSuccess, System.Action OnFail = null, System.Action OnCancel = null)
        {
            // These are stored before anything else because popups, responses and coroutines later
            // read the fields, not the arguments. A second BuyProduct call before the first
            // finishes replaces them.
            currentProduct = product;
            purchaseSuccess = OnSuccess;
            purchaseFail = OnFail;
            purchaseCancel = OnCancel;

            if (product.purchaseMethod == PurchaseMethod.IAP)
            {
                // Resends saved receipts and, on Android, asks about unconsumed purchases before
                // the new purchase starts.
                CheckIncompletePurchase();

                // The lambda runs at once when the stored age record is current, otherwise only
                // after OK in the age popup. Inside it, AgePurchasePossible checks this price
                // against the monthly cap.
                CheckAgeConfirm(() =>
                {
                    if (AgePurchasePossible(product.price))
                    {
                        // Diamond products use their own confirm popup. Other products get a
                        // generic OK/Cancel message with the price formatted as N0, e.g. 12000
                        // shown as 12,000 in a culture that groups with commas.
                        if (product.shopType == ShopType.DIAMOND)
                        {
                            // 다이아몬드 인 경우
                            var popup = NPBUIManager.Instance.Popup<ChargeDiamondConfirmPopup>().Open(product);

                            popup.OnOK = p =>
                            {
                                // The server validates the product before any store call. A valid
                                // product proceeds, passing the returned token as the transaction
                                // id. An invalid one reloads the lobby, and no fail or cancel
                                // callback runs.
                                UIManager.Instance.WaitForResponse<PurchaseValidate>(HttpApi.CheckValidateIAPPurchase(product.productId), res =>
                                {
                                    if (res.validProduct)
                                    {
                                        PurchaseIAP(product, res.iapTokenString);
                                    }
                                    else
                                    {
                                        NPBUIManager.Instance.ReloadLobby();
                                    }

                                    return;
                                });
                            };

                            popup.OnCancel = p =>
                            {
                                if (purchaseCancel != null)
                                {
                                    purchaseCancel();
                                }
                            };
                        }
                        else
                        {
                            var popup = NPBUIManager.Instance.MessagePopup.Open(string.Format(Localization.Get("currencyShop_buyDia_text01"), product.price.ToString("N0")),
                                PopupResults.OK | PopupResults.Cancel,
                                Localization.Get("currencyShop_buyDia_title01"));
                            popup.OnOK = p =>
                            {
                                UIManager.Instance.WaitForResponse<PurchaseValidate>(HttpApi.CheckValidateIAPPurchase(product.productId), res =>
                                {
                                    if (res.validProduct)
                                    {
                                        PurchaseIAP(product, res.iapTokenString);
                                    }
                                    else
                                    {
                                        NPBUIManager.Instance.ReloadLobby();
                                    }

                                    return;
                                });
                            };

                            popup.OnCancel = p =>
                            {
                                if (purchaseCancel != null)
                                {
                                    purchaseCancel();
                                }
                            };
                        }
                    }
                    else
                    {
                        // The price would exceed the cap. Message pair 01 is shown when some
                        // amount is already recorded, pair 02 otherwise. Example: UNDER_19 with 0
                        // recorded and a 5000 product gives 5000 > 3000, so the check fails and
                        // pair 02 is shown.
                        AgeConfirmInfo ageConfirmInfo = GetAgeConfirmInfo();
                        if (ageConfirmInfo != null && ageConfirmInfo.cumulativeAmount > 0f)
                        {
                            NPBUIManager.Instance.MessagePopup.Open("currencyShop_buyFailed_text01", false, true, "currencyShop_buyFailed_title01");
                        }
                        else
                        {
                            NPBUIManager.Instance.MessagePopup.Open("currencyShop_buyFailed_text02", false, true, "currencyShop_buyFailed_title02");
                        }
                    }
                });
            }
            else
            {
                // 재화 보유 수량이 구매가능한 경우
                if (BuyPossible(product))
                {
                    // Every case that does not return assigns popup, so the OnOK and OnCancel
                    // wiring below always has a popup to attach to.
                    PopupState popup;
                    switch (product.shopType)
                    {
                        // Returns straight after starting the coroutine, so this type has no
                        // confirmation and no cancel path.
                        case ShopType.BALL:
                            {
                                // 볼(프리미엄 탭에서 상시 판매되는 볼) //구매 팝업 대신 바로 구매로 처리
                                StartCoroutine("PurchaseItem", product);
                            }
                            return;
                        case ShopType.DIAMOND:
                            popup = NPBUIManager.Instance.Popup<ChargeDiamondConfirmPopup>().Open(product);
                            break;
                        default:
                            // The message names the product, the price item (looked up by
                            // priceItemId) and salesPrice formatted as N0.
                            ItemData itemData = CommonData.gameData.GetItemData(product.priceItemId);
                            popup = NPBUIManager.Instance.MessagePopup.Open(string.Format(Localization.Get("purchase_product_popup_text01"), product.productName, itemData.Name, product.salesPrice.ToString("N0")),
                            PopupResults.OK | PopupResults.Cancel,
                            "currencyShop_buyDia_title01");
                            break;
                    }

                    popup.OnOK = p =>
                    {
                        StartCoroutine("PurchaseItem", product);
                    };

                    popup.OnCancel = p =>
                    {
                        if (purchaseCancel != null)
                        {
                            purchaseCancel();
                        }
                    };
                }
                else
                {
                    // Reached when the balance is short or the price item does not match the
                    // method. The popup is chosen by the price item id.
                    ShowLackOfCurrency(product.priceItemId);
                }
            }
        }

        /// <summary>
        /// 결제 진행(구글, 애플, 원스토어 등에서 구매 후 영수증을 받아오기 시작)
        /// </summary>
        /// <param name="product"></param>
        private void PurchaseIAP(Product product, string transactionId)
        {
            // Turns the loading overlay on. SendIAPReceipt's finally block and FailToPurchase are
            // where it is turned off. On Android, the activity's PurchaseItem receives the store
            // product id, the server token and "inapp".
            UIManager.Instance.CurrentView.Loading = true;
            if (activity != null && Application.platform == RuntimePlatform.Android)
            {
                activity.Call("PurchaseItem", new object[] { product.iapProductId, transactionId, "inapp" });
            }
        }

        /// <summary>
        /// 성공 콜백
        /// </summary>
        /// <param name="receipt"></param>
        public void OnCompleteTransactionReceipt(IAPReceipt receipt)
        {
            // Unlike GOOGLE_OnComplete, this path does not save the receipt to PlayerPrefs before
            // sending it.
            StartCoroutine("SendIAPReceipt", receipt);
        }

        /// <summary>
        /// IAP 구매 영수증을 가져와서 서버에 구매 완료처리 요청
        /// </summary>
        /// <param name="receipt"></param>
        private IEnumerator SendIAPReceipt(IAPReceipt receipt)
        {
            // The finally block clears loading on every exit, including yield break, and the using
            // block disposes the request in the same way.
            try
            {
                UIManager.Instance.CurrentView.Loading = true;
                using (var req = HttpApi.SendIAPReceipt(receipt))
                {
                    // Polls once per frame until the request reaches a final state.
                    while (req.State.IsFinal() == false)
                    {
                        yield return null;
                    }

                    if (req.ResultState.IsOK() == false)
                    {
                        var errorResult = HttpApiUtils.GetErrorResult(req);
                        if (errorResult != null)
                        {
                            // Only these three codes drop the stored receipt so it is not resent.
                            // Any other code, or a null error result, leaves it in PlayerPrefs for
                            // the next CheckIncompleteIAPReceipt. The fail callback runs in every
                            // error case.
                            switch (errorResult.code)
                            {
                                case 80002:
                                case 80005:
                                case 80008:
                                    // 오류가 발생하더라도, 무시해도 되는 오류일 경우 로컬 저장 영수증 삭제 
                                    RemovePurchaseReceipt(receipt);
                                    break;
                                default:
                                    break;
                            }
                        }
                        // 구매에 실패함
                        FailToPurchase();
                        yield break;
                    }
                    else
                    {
                        // 구매영수증이 완료 처리가 되었으므로, 로컬의 영수증을 삭제
                        RemovePurchaseReceipt(receipt);

                        // 구매에 성공함
                        if (currentProduct != null)
                        {
                            // The price joins the monthly total only while a purchase is pending.
                            // AddAgeConfirmInfoPurchase also skips users with no stored age
                            // record.
                            AddAgeConfirmInfoPurchase(currentProduct.price);
                        }

                        // The parsed result goes to purchaseSuccess. After a recovery path, that
                        // is the message-popup lambda rather than a BuyProduct caller's callback.
                        PurchaseResult purchaseResult = HttpApiUtils.GetResponse<PurchaseResult>(req);
                        if (purchaseSuccess != null)
                        {
                            purchaseSuccess(purchaseResult);
                        }

                        if (purchaseResult.firstPay) //최초결제
                        {
                            SdkManager.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_First_Pay);
                        }

                        // Tracking runs before currentProduct is cleared, so it receives the
                        // pending purchase's product, if any.
                        SdkManager.Instance.TrackPurchase(receipt, currentProduct);

                        currentProduct = null;
                    }
                }
            }
            finally
            {
                UIManager.Instance.CurrentView.Loading = false;
            }
        }

        /// <summary>
        /// Formatted with the user id, so id 123 gives "123AgeConfirmInfo". Each account on the
        /// device therefore keeps its own age record and total.
        /// </summary>
        private const string ageConfirmInfoPrefKey = "{0}AgeConfirmInfo";
        /// <summary>
        /// 재화구매(IAP 제외)
        /// </summary>
        /// <param name="product"></param>
        private IEnumerator PurchaseItem(Product product)
        {
            try
            {
                UIManager.Instance.CurrentView.Loading = true;
                using (var req = HttpApi.PurchaseProduct(product.productId))
                {
                    while (req.State.IsFinal() == false)
                    {
                        yield return null;
                    }

                    if (req.ResultState.IsOK() == false)
                    {
                        // 에러 발생시 처리
                        FailToPurchase();
                        yield break;
                    }
                    else
                    {
                        PurchaseResult purchaseResult = HttpApiUtils.GetResponse<PurchaseResult>(req);

                        if (purchaseSuccess != null)
                        {
                            purchaseSuccess(purchaseResult);
                        }

                        currentProduct = null;
                    }
                }
            }
            finally
            {
                UIManager.Instance.CurrentView.Loading = false;
            }
        }

        /// <summary>
        /// 결제 진행 후에 실패
        /// </summary>
        public void FailToPurchase()
        {
            // Public so other code can end a purchase. The stored callbacks are kept; only the
            // pending product is cleared.
            currentProduct = null;

            if (purchaseFail != null)
            {
                purchaseFail();
            }

            UIManager.Instance.CurrentView.Loading = false;
        }

        /// <summary>
        /// 연령과 결재내역 관리(매달 1일 새로 조회하여 판단해야한다.)
        /// </summary>
        /// <returns></returns>
        private AgeConfirmInfo GetAgeConfirmInfo()
        {
            // 결재 누적 정보를 로컬에 보관
            return PrefsUtils.GetObject<AgeConfirmInfo>(string.Format(ageConfirmInfoPrefKey, CommonData.user.id), null);
        }

        /// <summary>
        /// 매달 1일에 연령 구분 팝업을 띄워서 나이 체크함
        /// </summary>
        /// <param name="confirmSuccess"></param>
        public void CheckAgeConfirm(System.Action confirmSuccess)
        {
            // The popup opens when there is no record, or when the type is not OVER_19 and the
            // month number of confirmDate differs from today's. OVER_19 is never asked again.
            // Example: UNDER_19 confirmed in month 3 and checked in month 4 opens the popup. Only
            // OK runs confirmSuccess.
            AgeConfirmInfo ageConfirmInfo = GetAgeConfirmInfo();
            if (ageConfirmInfo == null ||
                (ageConfirmInfo.ageConfirmType != AgeConfirmType.OVER_19 && ageConfirmInfo.confirmDate.Month != DateTime.Now.Month))
            {
                var popup = NPBUIManager.Instance.Popup<AgeConfirmPopup>().Open();
                popup.OnOK = p =>
                {
                    if (confirmSuccess != null)
                    {
                        confirmSuccess();
                    }
                };
            }
            else
            {
                // 체크 끝
                if (confirmSuccess != null)
                {
                    confirmSuccess();
                }
            }
        }

        /// <summary>
        /// 연령 체크 팝업에서 판단된 나이에 따른 구별값을 보존
        /// </summary>
        /// <param name="type"></param>
        public void SaveAgeConfirmInfo(AgeConfirmType type)
        {
            // Writes a fresh record stamped with the current time. The previous cumulativeAmount
            // is not copied over, so the total restarts from the new object's value.
            AgeConfirmInfo savedInfo = new AgeConfirmInfo();
            savedInfo.ageConfirmType = type;
            savedInfo.confirmDate = DateTime.Now;

            PrefsUtils.SetObject(string.Format(ageConfirmInfoPrefKey, CommonData.user.id), savedInfo);
        }

        /// <summary>
        /// 구매 연령 체크에 대해 판단하여 체크하지 못한 경우 false를 반환
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>
        private bool AgePurchasePossible(float price)
        {
            // The cap includes the new price: AGE_19 allows up to 20000 in total and UNDER_19 up
            // to 3000. Any other type, or a missing record, passes. Example: AGE_19 with 18000
            // recorded allows a 2000 product (exactly 20000) but not a 2500 one (20500).
            AgeConfirmInfo ageConfirmInfo = GetAgeConfirmInfo();
            if (ageConfirmInfo != null)
            {
                // AGE_19는 월 2만원이하, AGE_0은 월 3천원이하 구매만 가능함.
                switch (ageConfirmInfo.ageConfirmType)
                {
                    case AgeConfirmType.AGE_19:
                        return ageConfirmInfo.cumulativeAmount + price <= 20000f;
                    case AgeConfirmType.UNDER_19:
                        return ageConfirmInfo.cumulativeAmount + price <= 3000f;
                }
            }

            return true;
        }

        /// <summary>
        /// 결재 누적 금액에 결재 금액을 누적
        /// </summary>
        /// <param name="price"></param>
        private void AddAgeConfirmInfoPurchase(float price)
        {
            // Adds only when a record exists, then saves it back under the same per-user key.
            AgeConfirmInfo savedInfo = GetAgeConfirmInfo();
            if (savedInfo != null)
            {
                savedInfo.cumulativeAmount += price;
                PrefsUtils.SetObject(string.Format(ageConfirmInfoPrefKey, CommonData.user.id), savedInfo);
            }
        }

        /// <summary>
        /// 재화 부족시 팝업
        /// </summary>
        /// <param name="type"></param>
        public void ShowLackOfCurrency(ShortageGoodsType type)
        {
            // Maps the enum to an item id; unmapped types fall back to gold.
            ShowLackOfCurrency(GetItemDataByShortageGoodsType(type));
        }

        /// <summary>
        /// 구매 부족시 팝업
        /// </summary>
        /// <param name="itemId"></param>
        public void ShowLackOfCurrency(int itemId)
        {
            // Both strings stay empty when the id has no item data, but a listed id still opens
            // its popup. Despite their names, titleKey and textKey hold formatted text, not keys.
            // Gold, diamond and ball get an OK/Cancel popup whose OK opens the matching currency
            // shop; the other listed ids get Close-only popups.
            PopupState popup;
            ItemData itemData = CommonData.gameData.GetItemData(itemId);
            string titleKey = string.Empty;
            string textKey = string.Empty;
            if (itemData != null)
            {
                titleKey = string.Format(Localization.Get("charge_shortage_popup_main01"), itemData.Name);
                textKey = string.Format(Localization.Get(IsChargePossibleItem(itemId) ? "charge_shortage_popup_text01" : "shortage_popup_text05"), itemData.Name);
            }

            Debug.LogError(itemId);

            switch (itemId)
            {
                case ItemId.GOLD:// 골드 10001
                    popup = NPBUIManager.Instance.MessagePopup.Open(textKey, PopupResults.OK | PopupResults.Cancel, titleKey);
                    popup.OnOK = m => { NPBUIManager.Instance.OpenMoneyShopPopup(ShopType.GOLD); };
                    break;
                case ItemId.DIA: // 다이아몬드 10002
                    popup = NPBUIManager.Instance.MessagePopup.Open(textKey, PopupResults.OK | PopupResults.Cancel, titleKey);
                    popup.OnOK = m => { NPBUIManager.Instance.OpenMoneyShopPopup(ShopType.DIAMOND); };
                    break;
                case ItemId.BALL: // 볼 10003 
                    popup = NPBUIManager.Instance.MessagePopup.Open(textKey, PopupResults.OK | PopupResults.Cancel, titleKey);
                    popup.OnOK = m => { NPBUIManager.Instance.OpenMoneyShopPopup(ShopType.BALL); };
                    break;
                case 10005: //이벤트 코인
                    NPBUIManager.Instance.MessagePopup.Open(textKey, PopupResults.Close, titleKey);
                    break;
                case ItemId.SKILLPOINT: //스킬 포인트
                    NPBUIManager.Instance.MessagePopup.Open(textKey, PopupResults.Close, titleKey);
                    break;
                case ItemId._limit_100001:
                    NPBUIManager.Instance.MessagePopup.Open(textKey, PopupResults.Close, titleKey);
                    break;
                case ItemId._limit_100002:
                    NPBUIManager.Instance.MessagePopup.Open(textKey, PopupResults.Close, titleKey);
                    break;
                case ItemId._limit_100003:
                    NPBUIManager.Instance.MessagePopup.Open(textKey, PopupResults.Close, titleKey);
                    break;
                case ItemId._Plunder_10401:
                case ItemId._Plunder_10402:
                case ItemId._Plunder_10403:
                    NPBUIManager.Instance.MessagePopup.Open(textKey, PopupResults.Close, titleKey);
                    break;
                // Ids not listed only log an error, and no popup is shown.
                default:
                    Debug.LogError(string.Format("Not supported currency itemId : {0}", itemId));
                    break;
            }
        }

        /// <summary>
        /// 결재 가능 재화타입인지 판단
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        private bool IsChargePossibleItem(int itemId)
        {
            // Only gold, diamond and ball are chargeable, which selects the charge_shortage text
            // in ShowLackOfCurrency.
            switch (itemId)
            {
                case ItemId.GOLD:
                case ItemId.DIA:
                case ItemId.BALL:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 재화타입에 대한 itemId 변환
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private int GetItemDataByShortageGoodsType(ShortageGoodsType type)
        {
            switch (type)
            {
                case ShortageGoodsType.Gold:
                    return ItemId.GOLD;
                case ShortageGoodsType.Dia:
                    return ItemId.DIA;
                case ShortageGoodsType.Ball:
                    return ItemId.BALL;
                case ShortageGoodsType.LimitTicket_SR:
                    return ItemId._limit_100001;
                case ShortageGoodsType.LimitTicket_SSR:
                    return ItemId._limit_100002;
                case ShortageGoodsType.LimitTicket_UR:
                    return ItemId._limit_100003;
                case ShortageGoodsType.SkillPoint:
                    return ItemId.SKILLPOINT;
                default:
                    return ItemId.GOLD;
            }
        }

        /// <summary>
        /// PlayerPrefs key holding a JSON array of pending receipts, each stored as
        /// productId||signedData||signature.
        /// </summary>
        private string receiptSaveKey = "PurchaseReceipt";

        /// <summary>
        /// Adds the joined string unless the same string is already stored, so saving one receipt
        /// twice keeps a single entry. PlayerPrefs.Save flushes at once, so the receipt survives
        /// the app closing before the server confirms it.
        /// </summary>
        public void SavePurchaseReceipt(IAPReceipt receipt)
        {
            string newReceiptValue = string.Join("||", new string[]
            {
                receipt.iapProductId,
                receipt.signedData,
                receipt.signature
            });



            string receiptJson = PlayerPrefs.GetString(receiptSaveKey, string.Empty);
            List<string> receiptList = null;
            try
            {
                receiptList = Valvador.LitJson.JsonMapper.ToObject<List<string>>(receiptJson);
            }
            catch { receiptList = null; }

            if (receiptList == null)
            {
                receiptList = new List<string>();
            }

            if (!receiptList.Contains(newReceiptValue))
            {
                receiptList.Add(newReceiptValue);
            }

            PlayerPrefs.SetString(receiptSaveKey, Valvador.LitJson.JsonMapper.ToJson(receiptList));
            PlayerPrefs.Save();
        }

        private void RemovePurchaseReceipt(IAPReceipt receipt)
        {
            // Rebuilds the same "||" string, so removal needs all three fields to match exactly.
            // The list is rewritten and flushed even when nothing matched.
            string targetReceiptValue = string.Join("||", new string[]
            {
                receipt.iapProductId,
                receipt.signedData,
                receipt.signature
            });

            string receiptJson = PlayerPrefs.GetString(receiptSaveKey, string.Empty);
            List<string> receiptList = null;
            try
            {
                receiptList = Valvador.LitJson.JsonMapper.ToObject<List<string>>(receiptJson);
            }
            catch { receiptList = null; }

            if (receiptList == null)
            {
                receiptList = new List<string>();
            }

            if (receiptList.Contains(targetReceiptValue))
            {
                receiptList.Remove(targetReceiptValue);
            }

            PlayerPrefs.SetString(receiptSaveKey, Valvador.LitJson.JsonMapper.ToJson(receiptList));
            PlayerPrefs.Save();
        }

        private void GOOGLE_OnComplete(string arg)
        {
            // Expects exactly five "|||"-separated parts: product id, signed data, signature,
            // price and currency. Because empty parts are dropped, a result with an empty field
            // counts fewer than five and fails the purchase. The receipt is saved before sending
            // so CheckIncompleteIAPReceipt can retry an interrupted send.
            string[] splitedValues = arg.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
            Debug.LogError("GOOGLE_OnComplete  @@@@@@@  " + splitedValues.Length.ToString());
            if (splitedValues.Length != 5)
            {
                FailToPurchase();
                return;
            }

            var receiptData = new IAPReceipt()
            {
                iapProductId = splitedValues[0],
                signedData = splitedValues[1],
                signature = splitedValues[2],
                price = splitedValues[3],
                currency = splitedValues[4]
            };

            SavePurchaseReceipt(receiptData);
            base.StartCoroutine("SendIAPReceipt", receiptData);
        }

        private void GOOGLE_OnError(string arg)
        {
            Debug.LogError("GOOGLE_OnError : " + arg);
            // Logs the error and runs the normal failure path, which also clears loading.
            FailToPurchase();
        }

        private void GOOGLE_OnProcess(string arg)
        {
            // Only logs; the purchase stays pending.
            Debug.LogError("GOOGLE_OnProcess : " + arg);
        }

        private void OnConsumeUnconsumedPurchase(string arg)
        {
            Debug.LogError("OnConsumeUnconsumedPurchase");
            // Reads the first three "|||"-separated parts without checking the count. Then, like
            // the recovery loop, it swaps purchaseSuccess for the recovery popup, saves the
            // receipt and sends it.
            string[] splitedValues = arg.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);

            purchaseSuccess = (object r) =>
            {
                NPBUIManager.Instance.MessagePopup.Open("Success_Get_Incomplete_Purchase");
            };

            var receiptData = new IAPReceipt()
            {
                iapProductId = splitedValues[0],
                signedData = splitedValues[1],
                signature = splitedValues[2],
            };
            SavePurchaseReceipt(receiptData);
            base.StartCoroutine("SendIAPReceipt", receiptData);
        }

        private void OnConsumeUnconsumedPurchaseError(string arg)
        {
            // Only logs; no fail callback runs and the loading state is left unchanged.
            Debug.LogError("OnConsumeUnconsumedPurchaseError : " + arg);
        }
    }
}
