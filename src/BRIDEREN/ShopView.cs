/*
 * Shows three product lists (item, event and package) from a ShopProductData and runs purchases
 * through PurchaseManager. Show() requests the catalogue and re-enters through Show(data), which
 * stores it and shows the layer; OnShow then binds the three lists to their panels. A buy click
 * records the product in currentProduct, and the success callback uses it to find that product in
 * whichever list holds it, replace or remove it, and rebind all panels. So currentProduct must
 * stay set until a callback runs. Both render methods share the same price logic: IAP products
 * show a yen price, while the rest show an item price or an original and discounted pair.
 */
using DG.Tweening;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class ShopView : UIView
    {
        /// <summary>
        /// Cached catalogue; its three lists are edited in place after a purchase and reassigned to
        /// the panels, so it must be set before OnShow binds them.
        /// </summary>
        private ShopProductData shopProductData;
        /// <summary>
        /// Product of the pending purchase; set on a buy click and cleared by both the success and
        /// the failure callback.
        /// </summary>
        private Product currentProduct;

        protected override void OnFirstShow()
        {
            // Handlers are attached once per created row and read the row's DataHolder at click
            // time, so the product bought is whatever the row holds when clicked.
            Find<DataScrollPanel>("ItemShop/ScrollView/Data").OnCreateItem = go =>
             {
                 // Both price buttons lead to the same purchase handler; which one shows depends
                 // on the discount.
                 EventDelegate.Add(go.Find<UIButton>("Btn_Price").onClick, () => { OnClick_Buy(go); });
                 EventDelegate.Add(go.Find<UIButton>("Btn_Discount").onClick, () => { OnClick_Buy(go); });
             };
            Find<DataScrollPanel>("ItemShop/ScrollView/Data").RenderItem = OnRender_DefaultShopProduct;

            Find<DataScrollPanel>("EventShop/ScrollView/Data").OnCreateItem = go =>
            {
                EventDelegate.Add(go.Find<UIButton>("Btn_Price").onClick, () => { OnClick_Buy(go); });
                EventDelegate.Add(go.Find<UIButton>("Btn_Discount").onClick, () => { OnClick_Buy(go); });
            };
            Find<DataScrollPanel>("EventShop/ScrollView/Data").RenderItem = OnRender_DefaultShopProduct;

            // Package rows use a table panel instead of a scroll panel and add an info button.
            Find<DataTablePanel>("PackageShop/ScrollView/Data").OnCreateItem = go =>
             {
                 EventDelegate.Add(go.Find<UIButton>("Btn_Price").onClick, () => { OnClick_Buy(go); });
                 EventDelegate.Add(go.Find<UIButton>("Btn_Discount").onClick, () => { OnClick_Buy(go); });
                 EventDelegate.Add(go.Find<UIButton>("InfoBtn").onClick, () => { OnClick_InfoBtn(go); });
             };
            Find<DataTablePanel>("PackageShop/ScrollView/Data").RenderItem = OnRender_PackageShopProduct;
            
            // A press on an item or event row shows item info; package rows get no such listener.
            Find<DataScrollPanel>("ItemShop/ScrollView/Data").AddChildEventListener(new DataEvents
            {
                OnPress = NPBUIManager.Instance.OnPress_ItemInfo
            });
            Find<DataScrollPanel>("EventShop/ScrollView/Data").AddChildEventListener(new DataEvents
            {
                OnPress = NPBUIManager.Instance.OnPress_ItemInfo
            });
            
            // CBT 중에는 첫 번째 탭을 준비중으로 막는다.
            if (SdkManager.isCbt)
            {
                // During CBT, picking tab 0 shows a preparing toast, and the view opens on tab 1
                // instead of tab 0.
                Find<TabButtonController>("TabBtn").onSelected = (index) =>
                {
                    if (index == 0)
                    {
                        NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("common_preparing");
                    }
                };
                
                Find<TabButtonController>("TabBtn").SelectIndex = 1;
            }
            else
            {
                Find<TabButtonController>("TabBtn").SelectIndex = 0;
            }

            EventDelegate.Add(Find<UIButton>("TitleBar/UseRuleBtn").onClick, () =>
            {
                NPBUIManager.Instance.Popup<TermsOfUsePopup>().Open();
            });
        }

        protected override void OnShow()
        {
            // Rebinds all three panels from shopProductData on each show, then refreshes the event
            // coin label and asks PurchaseManager to check for incomplete purchases.
            UpdateProductData();
            Find<UILabel>("TitleBar/EventCoinAmountLabel").text = CommonData.user.eventCoin.ToString("N0");
            SingletonMonoBehaviour<PurchaseManager>.Instance.CheckIncompletePurchase();
        }

        /// <summary>
        /// Once the catalogue arrives, it is passed to Show(data) on the ShopView instance held by
        /// UIManager.
        /// </summary>
        public void Show()
        {
            UIManager.Instance.WaitForResponse(HttpApi.GetShopProduct(), (ShopProductData res) =>
            {
                UIManager.Instance.View<ShopView>().Show(res);
            });
        }

        public void Show(ShopProductData data)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey, false);

            // OnShow binds the panels from this field.
            shopProductData = data;
            this.ShowLayer();
        }

        /// <summary>
        /// The lists are assigned whole to each panel's DataHolder; this is how edits made after a
        /// purchase reach the screen.
        /// </summary>
        private void UpdateProductData()
        {
            Find<DataHolder>("ItemShop/ScrollView/Data").Data = shopProductData.itemProducts;
            Find<DataHolder>("EventShop/ScrollView/Data").Data = shopProductData.eventProducts;
            Find<DataHolder>("PackageShop/ScrollView/Data").Data = shopProductData.packageProducts;
        }

        /// <summary>
        /// Searches the item, then event, then package list by productId and stops at the first
        /// hit. A still-enabled product from the server replaces the entry; otherwise the entry is
        /// removed and that tab's scroll view is reset. A product found in no list changes nothing.
        /// </summary>
        private void UpdateProductData(Product resultProduct)
        {
            // Reads currentProduct, so this must run before SuccessBuyProduct clears it.
            var productId = currentProduct.productId;

            var idx = shopProductData.itemProducts.FindIndex(m => m.productId == productId);
            if (idx >= 0)
            {
                // A null reply counts as unavailable; for example, a product returned with
                // enableProduct false is removed instead of updated.
                if (resultProduct != null && resultProduct.enableProduct)
                {
                    shopProductData.itemProducts[idx] = resultProduct;
                    UpdateProductData();
                }
                else
                {
                    // Removing a row shortens the list, after which the scroll view is returned to
                    // its start.
                    shopProductData.itemProducts.RemoveAt(idx);
                    UpdateProductData();
                    Find<UIScrollView>("ItemShop/ScrollView").ResetPosition();
                }

                return;
            }

            idx = shopProductData.eventProducts.FindIndex(m => m.productId == productId);
            if (idx >= 0)
            {
                if (resultProduct != null && resultProduct.enableProduct)
                {
                    shopProductData.eventProducts[idx] = resultProduct;
                    UpdateProductData();
                }
                else
                {
                    shopProductData.eventProducts.RemoveAt(idx);
                    UpdateProductData();
                    Find<UIScrollView>("EventShop/ScrollView").ResetPosition();
                }

                return;
            }

            idx = shopProductData.packageProducts.FindIndex(m => m.productId == productId);
            if (idx >= 0)
            {
                if (resultProduct != null && resultProduct.enableProduct)
                {
                    shopProductData.packageProducts[idx] = resultProduct;
                    UpdateProductData();
                }
                else
                {
                    shopProductData.packageProducts.RemoveAt(idx);
                    UpdateProductData();
                    Find<UIScrollView>("PackageShop/ScrollView").ResetPosition();
                }

                return;
            }
        }

        /// <summary>
        /// Renders an item or event row; a product with a null or empty itemList is skipped
        /// entirely and the row is left as it was.
        /// </summary>
        private void OnRender_DefaultShopProduct(GameObject go, object value)
        {
            var data = (Product)value;
            if (data.itemList != null && data.itemList.Count > 0)
            {
                // Only the first item's icon is shown, even when the product holds several.
                go.Find<ItemIconUI>("ItemIcon").UpdateUI(data.itemList[0]);

                if (data.purchaseMethod == PurchaseMethod.IAP)
                {
                    // IAP prices use N0 grouping per the current culture, e.g. 1200 shows as
                    // ￥1,200, and the currency sprite is hidden.
                    go.Find<UILabel>("Btn_Price/CenterAlign/Label").text = string.Format("￥{0}", data.price.ToString("N0"));
                    go.Find<UISprite>("Btn_Price/CenterAlign/Sprite").gameObject.SetActive(false);
                }
                else
                {
                    // Non-IAP products show exactly one of the two buttons: the discount button
                    // when priceItemDiscountAmount is positive, otherwise the plain one. The IAP
                    // branch does not change either button's active state.
                    go.Find("Btn_Price").SetActive(data.priceItemDiscountAmount <= 0);
                    go.Find("Btn_Discount").SetActive(data.priceItemDiscountAmount > 0);

                    if (data.priceItemDiscountAmount > 0)
                    {
                        // The discount button shows priceItemAmount as the original price and
                        // salesPrice as the reduced one; the discount amount itself only chooses
                        // the branch.
                        go.Find<UILabel>("Btn_Discount/CenterAlign/OriginPriceLabel").text = data.priceItemAmount.ToString("N0");
                        go.Find<UILabel>("Btn_Discount/CenterAlign/DiscountPriceLabel").text = data.salesPrice.ToString("N0");
                        SpriteStyles.CurrencyItemIcon(go.Find<UISprite>("Btn_Discount/CenterAlign/Sprite"), data.priceItemId);
                    }
                    else
                    {
                        go.Find<UILabel>("Btn_Price/CenterAlign/Label").text = data.priceItemAmount.ToString("N0");
                        SpriteStyles.CurrencyItemIcon(go.Find<UISprite>("Btn_Price/CenterAlign/Sprite"), data.priceItemId);
                        // The sprite is turned back on here because the IAP branch hides this same
                        // sprite.
                        go.Find<UISprite>("Btn_Price/CenterAlign/Sprite").gameObject.SetActive(true);
                    }
                }
                // Both containers are recentered after their text and icons change, including the
                // one that is hidden.
                go.Find<CenterAlign>("Btn_Price/CenterAlign").Recenter();
                go.Find<CenterAlign>("Btn_Discount/CenterAlign").Recenter();

                // A limit of 0 or less means no limit label. The remaining count is clamped at 0,
                // e.g. limit 3 with 5 bought shows 0, not -2.
                if (data.limitBuyCount > 0)
                {
                    go.Find("BuyLimitNumLabel").SetActive(true);
                    go.Find<UILabel>("BuyLimitNumLabel").text = string.Format(Localization.Get("shop_ConditionOfBuy"), data.limitBuyCount);
                    go.Find<UILabel>("BuyLimitNumLabel/BuyNumLabel").text = Mathf.Max(0, data.limitBuyCount - data.userBuyCount).ToString();
                }
                else
                {
                    go.Find("BuyLimitNumLabel").SetActive(false);
                }

                if (!string.IsNullOrEmpty(data.stampType))
                {
                    go.Find("BadgeSprite").SetActive(true);
                    // The stamp type is lowercased into the sprite name, e.g. NEW gives
                    // iconBadge_common_new.
                    go.Find<UISprite>("BadgeSprite").spriteName = $"iconBadge_common_{data.stampType.ToLower()}";
                }
                else
                {
                    go.Find("BadgeSprite").SetActive(false);
                }

                go.Find("ConditionLabel").SetActive(!string.IsNullOrEmpty(data.conditionMessage));
                go.Find<UILabel>("ConditionLabel").text = data.conditionMessage;
            }
        }

        /// <summary>
        /// Package rows add a sale end time, a server-provided image and a rebuy wait to the shared
        /// price, limit and badge handling.
        /// </summary>
        private void OnRender_PackageShopProduct(GameObject go, object value)
        {
            var data = (Product)value;
            var endSaleDate = TimeUtils.JavaTimeStampToDateTime(data.endSaleDate);
            // The end time is shown only while it is still later than the local clock; a past date
            // hides the label.
            if (endSaleDate > System.DateTime.Now)
            {
                go.Find("Time").SetActive(true);
                go.Find<UILabel>("Time").text
                    = string.Format(Localization.Get("purchase_limit_time")
                    , endSaleDate.Year, endSaleDate.Month, endSaleDate.Day
                    , endSaleDate.Hour, endSaleDate.Minute);
            }
            else
            {
                go.Find("Time").SetActive(false);
            }

            // Unlike the time label, everything below is skipped for a package with no items.
            if (data.itemList != null && data.itemList.Count > 0)
            {               
                go.Find<UITexture>("ProductTexture").Load(data.imageUrl, false);
                // The image size comes from the product and is cast to int.
                go.Find<UITexture>("ProductTexture").Size((int)data.imageWidth, (int)data.imageHeight);
                
                if (data.purchaseMethod == PurchaseMethod.IAP)
                {
                    go.Find<UILabel>("Btn_Price/CenterAlign/Label").text = string.Format("￥{0}", data.price.ToString("N0"));
                    go.Find<UISprite>("Btn_Price/CenterAlign/Sprite").gameObject.SetActive(false);
                }
                else
                {
                    go.Find("Btn_Price").SetActive(data.priceItemDiscountAmount <= 0);
                    go.Find("Btn_Discount").SetActive(data.priceItemDiscountAmount > 0);

                    if (data.priceItemDiscountAmount > 0)
                    {
                        go.Find<UILabel>("Btn_Discount/CenterAlign/OriginPriceLabel").text = data.priceItemAmount.ToString("N0");
                        go.Find<UILabel>("Btn_Discount/CenterAlign/DiscountPriceLabel").text = data.salesPrice.ToString("N0");
                        SpriteStyles.CurrencyItemIcon(go.Find<UISprite>("Btn_Discount/CenterAlign/Sprite"), data.priceItemId);
                    }
                    else
                    {
                        go.Find<UILabel>("Btn_Price/CenterAlign/Label").text = data.priceItemAmount.ToString("N0");
                        SpriteStyles.CurrencyItemIcon(go.Find<UISprite>("Btn_Price/CenterAlign/Sprite"), data.priceItemId);
                        go.Find<UISprite>("Btn_Price/CenterAlign/Sprite").gameObject.SetActive(true);
                    }                   
                }
                go.Find<CenterAlign>("Btn_Price/CenterAlign").Recenter();
                go.Find<CenterAlign>("Btn_Discount/CenterAlign").Recenter();

                if (data.limitBuyCount > 0)
                {
                    // The label nesting is the reverse of item rows: here BuyNumLabel holds the
                    // remaining count and its child holds the limit text.
                    go.Find("BuyNumLabel").SetActive(true);
                    go.Find<UILabel>("BuyNumLabel").text = Mathf.Max(0, data.limitBuyCount - data.userBuyCount).ToString();
                    go.Find<UILabel>("BuyNumLabel/BuyLimitNumLabel").text = string.Format(Localization.Get("shop_ConditionOfBuy"), data.limitBuyCount);
                }
                else
                {
                    go.Find("BuyNumLabel").SetActive(false);
                }

                if (data.purchasePossibleRemainSeconds > 0)
                {
                    go.Find("PurchasePossibleRemainTime").SetActive(true);
                    // Remaining seconds are floored to whole days, e.g. 100000 seconds is about
                    // 1.16 days and shows 1; anything under 86400 shows 0 while the label stays
                    // visible.
                    var remainDay = Mathf.FloorToInt(data.purchasePossibleRemainSeconds / (60f * 60f * 24));
                    go.Find<UILabel>("PurchasePossibleRemainTime").text = string.Format(Localization.Get("shop_ConditionOfReBuy"), remainDay);
                }
                else
                {
                    go.Find("PurchasePossibleRemainTime").SetActive(false);
                }

                if (!string.IsNullOrEmpty(data.stampType))
                {
                    go.Find("BadgeSprite").SetActive(true);
                    go.Find<UISprite>("BadgeSprite").spriteName = $"iconBadge_common_{data.stampType.ToLower()}";
                }
                else
                {
                    go.Find("BadgeSprite").SetActive(false);
                }
            }
        }

        /// <summary>
        /// Odds info takes priority: a product with percentage info opens the odds popup, otherwise
        /// a non-empty description opens the package popup, and a product with neither does
        /// nothing.
        /// </summary>
        private void OnClick_InfoBtn(GameObject go)
        {
            var data = (Product)go.GetComponent<DataHolder>().Data;
            if (data.percentageInfo != null && data.percentageInfo.Count > 0)
            {
                UIManager.Instance.Popup<GachaShopInfoPopup>().Open(data);
            }
            else if (!string.IsNullOrEmpty(data.description))
            {
                UIManager.Instance.Popup<ShopPackageInfoPopup>().Open(data.description);
            }
        }

        /// <summary>
        /// Eligibility is checked locally first; only then is the product recorded and passed to
        /// PurchaseManager with success and failure callbacks.
        /// </summary>
        private void OnClick_Buy(GameObject go)
        {
            var product = (Product)go.GetComponent<DataHolder>().Data;
            if (BuyPossible(product))
            {
                currentProduct = product;
                SingletonMonoBehaviour<PurchaseManager>.Instance.BuyProduct(product, (result) => { SuccessBuyProduct(result); }, () => { FailBuyProduct(); }, null);
            }
        }

        /// <summary>
        /// The condition check runs before the count check, so a product failing both shows only
        /// the condition toast.
        /// </summary>
        private bool BuyPossible(Product product)
        {
            if (!product.conditionEnough)
            {
                NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("shop_condition_not_enough");
                return false;
            }

            if (!product.buyCountEnough)
            {
                NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("shop_condition_count_over");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A non-null result bumps the local buy count and updates or removes the product. Gacha
        /// results then show the card reveal followed by the player list; other results show a
        /// confirmation toast. A null result shows only the toast.
        /// </summary>
        private void SuccessBuyProduct(object result)
        {
            if (result != null)
            {
                // The count is bumped on the object the row holds; if UpdateProductData swaps in
                // the server's product, that product's count is what remains.
                currentProduct.userBuyCount++;
                PurchaseResult purchaseResult = (PurchaseResult)result;
                UpdateProductData(purchaseResult.product);
                if (purchaseResult.players != null)
                {
                    // 당첨 연출
                    var cardOpenPopup = UIManager.Instance.Popup<GachaShopCardOpenPopup>().Open(purchaseResult.players);
                    // The player list opens only after the reveal popup closes; the confirmation
                    // toast follows OK on that list, and only when receivedItems is non-null.
                    cardOpenPopup.OnClose = (p) =>
                    {
                        // 받은 선수 리스트 출력
                        var getPlayerPopup = UIManager.Instance.Popup<GachaGetPlayerPopup>().Open(purchaseResult.players, false);
                        if (purchaseResult.receivedItems != null)
                        {
                            getPlayerPopup.OnOK = (p1) => { NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("shop_buy_confirm"); };
                        }
                    };
                }
                else
                {
                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("shop_buy_confirm");
                }
            }
            else
            {
                NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("shop_buy_confirm");
            }

            // The coin label is refreshed on every success path, and currentProduct is cleared
            // last because UpdateProductData above still needed it.
            Find<UILabel>("TitleBar/EventCoinAmountLabel").text = CommonData.user.eventCoin.ToString("N0");
            currentProduct = null;
        }

        private void FailBuyProduct()
        {
            // Failure only drops the pending product; the lists are left as they were.
            currentProduct = null;
        }

    }
}
