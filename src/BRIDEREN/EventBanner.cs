/*
 * Banner data read from JSON, holding two image URLs, a link target, a conditional package type
 * and an article id.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public class EventBanner
	{
		[Valvador.LitJson.JsonProperty("ebi")]
		public int eventBannerId;

		[Valvador.LitJson.JsonProperty("iur")]
		public string imageUrl;

		[Valvador.LitJson.JsonProperty("cpt")]
		public ConditionalPackageType conditionalPackageType;

		[Valvador.LitJson.JsonProperty("ltg")]
		public string linkTarget;

		/// <summary>
		/// startDtm and endDtm are read as long values, not as DateTime like the times in
		/// LoginEventRewards.
		/// </summary>
		[Valvador.LitJson.JsonProperty("std")]
		public long startDtm;

		[Valvador.LitJson.JsonProperty("end")]
		public long endDtm;

		[Valvador.LitJson.JsonProperty("biu")]
		public string bigImageUrl;

		[Valvador.LitJson.JsonProperty("aid")]
		public int articleId;
	}
}
