/*
 * Notification flags for one user id: a player skill flag and a new mail flag.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public class UserNotification
	{
		[Valvador.LitJson.JsonProperty("uid")]
		public int userId;

		[Valvador.LitJson.JsonProperty("psk")]
		public bool playerSkill;

		[Valvador.LitJson.JsonProperty("nmi")]
		public bool newMail;
	}
}
