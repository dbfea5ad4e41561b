/*
 * Holds item data. Item is an owned stack: ID, type and amount. Its Copy is a shallow member-wise
 * clone. ItemData is the item's master record with Japanese and Korean text, and its properties
 * pick one of the two based on the "Language" player preference.
 */
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN
{
	public class Item
	{
		[JsonProperty("id")]
		public int      id;         // アイテムのID
		[JsonProperty("typ")]
		public ItemType type;       // アイテムの種類
		[JsonProperty("amt")]
		public int      amount;     // 所持数

		/// <summary>
		/// A shallow copy, so changing amount on the copy leaves the original untouched.
		/// </summary>
		public Item Copy()
		{
			return (Item)MemberwiseClone();
		}
	}

	public class ItemData
	{
		[JsonProperty("id")]
		public int id;
		[JsonProperty("typ")]
		public int type;
		[JsonProperty("nmj")]
		public string name_jp;
		[JsonProperty("dsj")]
		public string description_jp;
		[JsonProperty("nmk")]
		public string name_ko;
		[JsonProperty("dsk")]
		public string description_ko;
		[JsonProperty("ifn")]
		public string imageFileName;

		public string Name
		{
			get
			{
				// A missing key counts as "japan". Any other stored value gives the Korean text.
				return PlayerPrefs.GetString("Language", "japan") == "japan" ? name_jp : name_ko;
			}
		}
		public string Description
		{
			get
			{
				return PlayerPrefs.GetString("Language", "japan") == "japan" ? description_jp : description_ko;
			}
		}
	}
}
