/*
 * Ticker entry read from JSON. time and expireTime are local-only and ignored by the serializer,
 * and ExpireAfter sets the deadline that ExpireTimeRemain counts down in seconds.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public class Ticker
	{
		[Valvador.LitJson.JsonProperty("typ")]
		public TickerType type;

		[Valvador.LitJson.JsonProperty("msg")]
		public string message;

		[Valvador.LitJson.JsonProperty("eed")]
		public bool eventEnd;

		[Valvador.LitJson.JsonIgnore]
		public DateTime time = DateTime.Now;

		[Valvador.LitJson.JsonIgnore]
		public DateTime? expireTime;

		[Valvador.LitJson.JsonIgnore]
		public float ExpireTimeRemain {
			get
			{
				DateTime now = DateTime.Now;
				if (!expireTime.HasValue)
				{
					// With no expiry set, this returns float.MaxValue, so the entry reads as not
					// expiring.
					return 3.40282347E+38f;
				}
				DateTime? dateTime = expireTime;
				if (dateTime.HasValue && now > dateTime.GetValueOrDefault())
				{
					// A past deadline clamps to 0 instead of going negative.
					return 0f;
				}
				// Converts the remaining milliseconds to seconds; e.g. 2500 ms left gives 2.5.
				return 0.001f * (float)(expireTime.Value - now).TotalMilliseconds;
			}
		}

		public void ExpireAfter(float seconds)
		{
			expireTime = DateTime.Now.AddSeconds((double)seconds);
		}
	}
}
