using Valvador;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// 클랜 상점.
    /// </summary>
    public class Clan_ShopPopup : NGUIPopup
    {
        /// <summary>
        /// 아이템 뿌려질 영역.
        /// </summary>
        private DataHolder itemHolder;

        /// <summary>
        /// 아이템 스크롤뷰.
        /// </summary>
        private DataScrollPanel itemDataScrollView;

        /// <summary>
        /// 클랜 상점 정보.
        /// </summary>
        private ClanShopTop shopTop;

        #region Public 메소드

        /// <summary>
        /// 클랜 상점 상품 목록 조회 후 팝업에 데이터 넘겨줌.
        /// </summary>
        public static void Open()
        {
            // The popup is only built and opened once the shop list response arrives, so
            // Open(ClanShopTop) always receives server data.
            UIManager.Instance.WaitForResponse(HttpApi.PostClanShopList(), (ClanShopTop res) =>
            {
                UIManager.Instance.Popup<Clan_ShopPopup>().Open(res);
            });
        }

        /// <summary>
        /// 클랜 상점 오픈.
        /// </summary>
        /// <param name="shopTop">클랜 상점 데이터</param>
        /// <returns>팝업 상태</returns>
        public PopupState Open(ClanShopTop shopTop)
        {
            // Stored before ShowPopup because OnShow reads shopTop to fill the list and the ball
            // label.
            this.shopTop = shopTop;
            return ShowPopup();
        }
        #endregion

        #region Protected 메소드

        /// <summary>
        /// 최초로 보여줄 때 아이템 스크롤뷰에 핸들러 연결.
        /// </summary>
        protected override void OnFirstShow()
        {
            this.itemHolder = this.Find<DataHolder>("Info/ItemList/ScrollView/Data");
            this.itemDataScrollView = this.Find<DataScrollPanel>("Info/ItemList/ScrollView/Data");

            // Handlers are wired once, on first show, so reopening the popup does not attach them
            // twice.
            this.itemDataScrollView.OnCreateItem = this.OnCreate_Item;
            this.itemDataScrollView.RenderItem = this.OnRender_Item;
        }

        /// <summary>
        /// 상점 오픈하면 리스트 상단으로 초기화.
        /// </summary>
        protected override void OnShow()
        {
            RenderTopUI();
            // The list is scrolled back to the top before new data is bound, so a reopened shop
            // never keeps the previous scroll offset.
            this.ResetListOffset();

            this.itemHolder.Data = this.shopTop.clanProducts;
        }
        #endregion

        #region Private 메소드

        /// <summary>
        /// 보유 금액 갱신.
        /// </summary>
        private void RenderTopUI()
        {
            Find<UILabel>("Info/Ball").text = CommonData.user.clanBall.ToString();
        }

        /// <summary>
        /// 클랜 상점 목록 비동기 조회.
        /// </summary>
        /// <returns>IEnumerator</returns>
        private IEnumerator GetShopList()
        {
            try
            {
                Loading = true;
                using (HttpRequest req = HttpApi.GetClanList())
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    // On a failed request the method exits early and both shopTop and the list
                    // keep their previous data.
                    shopTop = HttpApiUtils.GetResponse<ClanShopTop>(req);
                    this.itemHolder.Data = this.shopTop.clanProducts;
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// 아이템 스크롤뷰 생성 시 이벤트 처리 등록.
        /// </summary>
        /// <param name="go">UICenteredItem을 상속받은 클래스 객체</param>
        private void OnCreate_Item(GameObject go)
        {
            // The lambda captures the row object, not a product, so a click reads whatever product
            // the row holds at that moment.
            EventDelegate.Add(UIUtils.Find<UIButton>(go, "BuyBtn").onClick, () => this.OnClick_BuyBtn(go));
        }

        /// <summary>
        /// 갱신.
        /// </summary>
        /// <param name="go">UICenteredItem을 상속받은 클래스 객체</param>
        /// <param name="value">제품 목록 데이터</param>
        private void OnRender_Item(GameObject go, object value)
        {
            Product product = value as Product;

            // Only the first item in itemList is shown as the row icon; a product with an empty
            // itemList throws here.
            UIUtils.Find<ItemIconUI>(go, "ItemIcon").UpdateUI(product.itemList[0]);
            if (product.limitBuyCount > 0)
            {
                UIUtils.Find<UILabel>(go, "BuyBtn/Cost").text = product.priceItemAmount.ToString();
                // Clamped at zero so a user count above the limit shows 0 rather than a negative
                // number, e.g. limit 3 and bought 5 shows 0.
                UIUtils.Find<UILabel>(go, "LimitUI/BuyMyCount").text = Mathf.Max(0, product.limitBuyCount - product.userBuyCount).ToString();
                // The localized text is a format string that receives the limit; a limit of 0 or
                // less means unlimited and hides the whole limit block instead.
                UIUtils.Find<UILabel>(go, "LimitUI/LimitCount").Text(Localization.Get("shop_ConditionOfBuy"), product.limitBuyCount);

                UIUtils.Find(go, "LimitUI").SetActive(true);
            }
            else
            {
                UIUtils.Find(go, "LimitUI").SetActive(false);
            }
        }

        /// <summary>
        /// 아이템 구입.
        /// </summary>
        /// <param name="go">UICenteredItem을 상속받은 클래스 객체</param>
        private void OnClick_BuyBtn(GameObject go)
        {
            Product product = go.GetComponent<DataHolder>().Data as Product;

            if (IsBuyPossible(product))
            {
                SingletonMonoBehaviour<PurchaseManager>.Instance.BuyProduct(product, (r) => SuccessBuyProduct(r), FailBuyProduct, null);
            }
            else
            {
                NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_shop_condition_not_enough");
            }
        }

        /// <summary>
        /// 구입 제한 횟수 체크.
        /// </summary>
        /// <param name="product">구입하는 제품</param>
        /// <returns>구입 횟수가 남은 경우 True, 그렇지 않은 경우 False</returns>
        private bool IsBuyPossible(Product product)
        {
            // A limit of 0 or less means no cap, so only a positive limit that has been reached
            // blocks the purchase.
            if (product.limitBuyCount > 0 && product.userBuyCount >= product.limitBuyCount) return false;
            // Any positive remaining wait time blocks the purchase, even when the count limit
            // still allows it.
            if (product.purchasePossibleRemainSeconds > 0) return false;

            return true;
        }

        /// <summary>
        /// 제품 정보 및 클랜 코인 갱신.
        /// </summary>
        /// <param name="product">상점에서 갱신하는 제품</param>
        private void UpdateProductData(Product product)
        {
            // If the product is no longer in the list, FindIndex returns -1 and the assignment
            // below throws.
            int index = this.shopTop.clanProducts.FindIndex(p => p.productId == product.productId);
            this.shopTop.clanProducts[index] = product;
            // The list is assigned again so the scroll view redraws the row with the server's
            // updated buy count.
            this.itemHolder.Data = this.shopTop.clanProducts;
            // The price is subtracted from shopTop.clanBall, but RenderTopUI reads
            // CommonData.user.clanBall, so the label shows whatever that value holds.
            this.shopTop.clanBall = this.shopTop.clanBall - product.priceItemAmount;
            RenderTopUI();
        }

        /// <summary>
        /// 구매 성공 시 실행 메소드.
        /// </summary>
        /// <param name="result">구매 성공한 상품 정보</param>
        private void SuccessBuyProduct(object result)
        {
            if (result != null)
            {
                PurchaseResult res = (PurchaseResult)result;
                if (res.product != null)
                {
                    UpdateProductData(res.product);
                }

                if (res.players != null)
                {
                    // When players are received, the card reveal plays first and the player list
                    // popup opens only after it closes.
                    PopupState p = UIManager.Instance.Popup<GachaShopCardOpenPopup>().Open(res.players);
                    p.OnClose = delegate
                    {
                        PopupState pop = UIManager.Instance.Popup<GachaGetPlayerPopup>().Open(res.players, false);
                        if (res.receivedItems != null)
                        {
                            // The purchase toast is shown only when the player list is confirmed
                            // and the result also holds received items.
                            pop.OnOK = delegate
                            {
                                NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("shop_buy_confirm");
                            };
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
        }

        /// <summary>
        /// 구매 실패 시 빈 메소드.
        /// </summary>
        private void FailBuyProduct()
        {
        }

        /// <summary>
        /// 아이템 출력 핸들러.
        /// </summary>
        /// <param name="go">UICenteredItem을 상속받은 클래스 객체</param>
        /// <param name="value">제품 목록 데이터</param>
        private void OnReDraw_Item(GameObject go, object value)
        {
            // Takes an Item, not a Product; this handler is never attached to itemDataScrollView.
            Item item = value as Item;

            UIUtils.Find<ItemIconUI>(go, "ItemIcon").UpdateUI(item);
        }

        /// <summary>
        /// 아이템 스크롤 리스트 뷰를 top으로 초기화.
        /// </summary>
        private void ResetListOffset()
        {
            // Both the transform and the panel clip offset must be reset together, or the content
            // and its clipping region fall out of step.
            Find<Transform>("Info/ItemList/ScrollView").localPosition = Vector3.zero;
            Find<UIPanel>("Info/ItemList/ScrollView").clipOffset = Vector2.zero;
        }
        #endregion
    }
}
