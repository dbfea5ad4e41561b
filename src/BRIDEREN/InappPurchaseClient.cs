/*
 * Shop and purchase data: products with prices, item lists and sale limits, grouped product
 * listings, and the result of a completed purchase. Product derives its sale price, bonus total
 * and payment method from its own fields alone, with no outside state. ShopProductItem converts a
 * product entry into the general Item type.
 */
using Valvador.LitJson;
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
    /// <summary>
    /// Pairs a store token string with a validity flag.
    /// </summary>
    public class PurchaseValidate
	{
		public string iapTokenString;
		public bool validProduct;
    }

	[Serializable]
	public class ShopProductItem
	{
		[JsonProperty("rt")] public ShopRewardType rewardType;
		[JsonProperty("iid")] public int id;
		[JsonProperty("ite")] public ItemType type;
		[JsonProperty("ic")] public int amount;

		/// <summary>
		/// Builds a new Item from id, type and amount only; rewardType is dropped, so bonus and
		/// normal entries look the same afterwards.
		/// </summary>
		public Item GetConvertedItem()
		{
			return new Item
			{
				id = this.id,
				type = type,
				amount = this.amount
			};
		}
	}

	[Serializable]
	public class Product
	{
		[JsonProperty("pid")] public string productId;
		[JsonProperty("pnm")] public string productName;
		[JsonProperty("prt")] public ProductType productType; // 패키지, 재화, 이벤트 중 하나의 카테고리
		[JsonProperty("st")] public ShopType shopType; // 패키지 타입 BALL, MONEY, ITEM
		[JsonProperty("sty")] public string stampType; //심볼
		[JsonProperty("inm")] public string imageName;
		[JsonProperty("imu")] public string imageUrl;
		[JsonProperty("iwt")] public long imageWidth;
		[JsonProperty("iht")] public long imageHeight;
		[JsonProperty("nii")] public int priceItemId;
		[JsonProperty("nic")] public int priceItemAmount; // 진짜 가격(정가)
		[JsonProperty("nid")] public int priceItemDiscountAmount; // 할인가격(함게 빼줌)
		[JsonProperty("ubc")] public int userBuyCount;
		[JsonProperty("lbc")] public int limitBuyCount;
		[JsonProperty("prc")] public float price; // IAP 상품이면 대상, 원화 실구매가격
		[JsonProperty("ssd")] public long startSaleDate;
		[JsonProperty("esd")] public long endSaleDate;
		[JsonProperty("ipi")] public string iapProductId;
		[JsonProperty("oid")] public int orderId;
		[JsonProperty("ris")] public List<ShopProductItem> itemList;
		/// <summary>
		/// Both start as true, so a response that leaves out these keys keeps both flags true.
		/// </summary>
		[JsonProperty("cde")] public bool conditionEnough = true;
		[JsonProperty("bce")] public bool buyCountEnough = true;
		[JsonProperty("ppd")] public int paymentPeriod; //사는기간
		[JsonProperty("cdm")] public string conditionMessage;
		[JsonProperty("pti")] public List<PackageProductPercentageInfo> percentageInfo;
		[JsonProperty("prs")] public int purchasePossibleRemainSeconds; //재구매 잔여시간
		[JsonProperty("dsc")] public string description; // 기간제, 횟수 제한 패키지 설명문구
		[JsonProperty("epd")] public bool enableProduct; // 패키지 접속 권한 

		/// <summary>
		/// Price actually charged, list price minus discount: 500 - 100 = 400.
		/// </summary>
		public int salesPrice => priceItemAmount - priceItemDiscountAmount;

		/// <summary>
		/// Sums amount over the entries whose rewardType is BONUS; a null itemList or no bonus
		/// entries gives 0. Example: bonus entries of 50 and 20 plus a normal entry of 300 give 70.
		/// </summary>
		public int bonusAmount
		{
			get
			{
				var total = 0;
				if (itemList != null)
				{
					var list = itemList.FindAll(m => m.rewardType == ShopRewardType.BONUS);
					if (list != null)
					{
						for (var i = 0; i < list.Count; i++)
						{
							total += list[i].amount;
						}
					}
				}
				return total;
			}
		}

		public PurchaseMethod purchaseMethod
		{
			get
			{
				// A non-empty store product id makes this an IAP purchase whatever priceItemId
				// holds; only otherwise does the price item id choose the method.
				if (!string.IsNullOrEmpty(iapProductId))
				{
					return PurchaseMethod.IAP;
				}
				// Each listed price item id maps to one method; any unlisted id, including 0,
				// gives NONE.
				switch (priceItemId)
				{
					case 10001:
						return PurchaseMethod.GOLD;
					case 10002:
						return PurchaseMethod.DIAMOND;
					case 10003:
						return PurchaseMethod.BALL;
					case 10004:
						return PurchaseMethod.BALL_CHARGE_TICKET;
					case 10005:
						return PurchaseMethod.EVENT_COIN;
					case 10006:
						return PurchaseMethod.SP;
					case 10007:
						return PurchaseMethod.LP;
					case 10008:
						return PurchaseMethod.MIXER_COIN;
					case 10009:
						return PurchaseMethod.CLAN_POINT;
					case 10401:
						return PurchaseMethod.CLAN_GOLD;
					case 10402:
						return PurchaseMethod.CLAN_DIA;
					case 10403:
						return PurchaseMethod.CLAN_BALL;
					default:
						return PurchaseMethod.NONE;
				}
			}
		}
	}

	[Serializable]
	public class AgeConfirmInfo
	{
		public AgeConfirmType ageConfirmType;
		public float cumulativeAmount;
		public DateTime confirmDate;
	}

	[Serializable]
	public class ShopProductData
    {
		public List<Product> packageProducts;
		public List<Product> itemProducts;
		public List<Product> eventProducts;
    }

	[Serializable]
	public class MoneyProductData
    {
		public List<Product> goldProducts;
		public List<Product> ballProducts;
		public List<Product> diamondProducts;
    }

	//결제후 결과
	[Serializable]
	public class PurchaseResult
	{
		public Product product;
		public List<Item> receivedItems;
		public List<Player> players;
		public Currency useCurrency;
		public bool firstPay;
	}

	/// <summary>
	/// Splits an amount of one currency into free and paid parts.
	/// </summary>
	[Serializable]
	public class Currency
	{
		[JsonProperty("tye")] public CurrencyType currencyType;
		[JsonProperty("fra")] public int freeAmount;
		[JsonProperty("pda")] public int paidAmount;
	}
}
