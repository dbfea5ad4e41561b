/*
 * Mail entries read from JSON, plus containers that pair mail lists with received items, players
 * or a mail limit. ReceiveAllPossible filters out entries whose received type is BALL or whose
 * item type is one of four kinds.
 */
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
	[Serializable]
	public class Mail
	{
		[Valvador.LitJson.JsonProperty("id")]
		public int id;

		[Valvador.LitJson.JsonProperty("tye")]
		public MailType type;

		[Valvador.LitJson.JsonProperty("msg")]
		public string message;

		[Valvador.LitJson.JsonProperty("iid")]
		public int itemId;

		[Valvador.LitJson.JsonProperty("itp")]
		public ItemType itemType;

		[Valvador.LitJson.JsonProperty("itc")]
		public int itemCount;

		[Valvador.LitJson.JsonProperty("cdt")]
		public DateTime createDtm;

		[Valvador.LitJson.JsonProperty("rt")]
		public long remainTime;

		[Valvador.LitJson.JsonProperty("mrt")]
		public MailReceivedType mailReceivedType;

		/// <summary>
		/// mailReceivedType is checked first, so a BALL mail returns false whatever its item type,
		/// even one that falls to the default branch.
		/// </summary>
		public bool ReceiveAllPossible()
		{
			if (mailReceivedType == MailReceivedType.BALL)
			{
				return false;
			}
			switch (itemType)
			{
			// These four item types return false, and every other ItemType returns true.
			case ItemType.CHANGE_BASE:
			case ItemType.PLAYER_CARD:
			case ItemType.LOCKER_EXPANSION:
			case ItemType.PLAYER_SKILL_BLOCK_PACK:
				return false;
			default:
				return true;
			}
		}
	}

	public class MailRespone
	{
		public List<Mail> mails;

		public int mailLimitCount;
	}

	/// <summary>
	/// Unlike MailReciveAllContainer, this container also carries received Player objects.
	/// </summary>
	public class MailReciveOneContainer
	{
		public List<Item> receivedItems;

		public List<Player> receivedPlayers;

		public List<Mail> mails;
	}

	public class MailReciveAllContainer
	{
		public List<Item> receivedItems;

		public List<Mail> mails;
	}

	public class MailResponeLockerExpansion
	{
		public List<Mail> mails;

		public Item receivedItem;
	}
}
