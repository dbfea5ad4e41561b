namespace BRIDEREN {

	/// <summary>
	/// Ids of the items that the shop code names (itemDataTable ids). GOLD, DIA and BALL are the ids
	/// that PurchaseManager's comments give, the limit and plunder names carry theirs; SKILLPOINT is
	/// CurrencyType.SP.
	/// </summary>
	public static class ItemId {
		public const int GOLD = 10001;
		public const int DIA = 10002;
		public const int BALL = 10003;
		public const int SKILLPOINT = 10006;
		public const int _limit_100001 = 100001;
		public const int _limit_100002 = 100002;
		public const int _limit_100003 = 100003;
		public const int _Plunder_10401 = 10401;
		public const int _Plunder_10402 = 10402;
		public const int _Plunder_10403 = 10403;
	}
}
