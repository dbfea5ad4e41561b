/*
 * Runs a clan's open-channel chat panel. Awake wires the send button, input submit and row
 * renderer, then hides the list behind the loading indicator. EnableController clears scroll and
 * input, registers OnReceivedMessage with ChatManager and loads up to 50 stored messages once
 * connected. Every loaded, received or sent message is parsed from JSON into a ChatModel and kept
 * in clanMessages, a list capped at 50 that is bound to chatHolder for the table to draw.
 * Initialize should run before EnableController so received system messages reach the owner's
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
	public class ClanChatController : MonoBehaviour
	{
		[SerializeField] Valvador.DataHolder chatHolder;
		[SerializeField] Valvador.DataTablePanel chatTablePanel;
		[SerializeField] UIInput messageInput;
		[SerializeField] UIButton sendButton;
		[SerializeField] GameObject loadingObj;

		OnSystemMessageAction onSystemMessageAction;
		Clan myClan;
		string maxInputText = string.Empty;
		string inputMessage = string.Empty;
		List<ClanMessageRenderModel> clanMessages = new List<ClanMessageRenderModel>();

		/// <summary>
		/// False means the table still needs one reposition once data is present. FixedUpdate sets
		/// it to true after asking once, and loading or binding sets it back to false.
		/// </summary>
		bool bTableReposition = false;

		/// <summary>
		/// Falls back to GetComponent while the scroll view's panel reference is still unset, as
		/// can happen when DisableController runs from Awake.
		/// </summary>
		UIPanel ChatPanel
		{
			get
			{
				if (chatTablePanel.ScrollView.panel == null)
					return chatTablePanel.ScrollView.GetComponent<UIPanel>();

				return chatTablePanel.ScrollView.panel;
			}
		}
		void Awake()
		{
			EventDelegate.Add(sendButton.onClick, OnClick_SendButton);
			EventDelegate.Add(messageInput.onSubmit, OnSubmit_ChatInput);

			chatTablePanel.RenderItem = OnRender_Chat;

			// The list stays invisible (alpha 0) with the loading object shown until
			// LoadLatestOpenChatMessages fades it in.
			DisableController();
		}

		public void Initialize(Clan clan, OnSystemMessageAction onSystemMessageAction)
		{
			myClan = clan;
			this.onSystemMessageAction = onSystemMessageAction;
		}

		void ResetScrollView()
		{
			ChatPanel.clipOffset = Vector2.zero;
			chatTablePanel.ScrollView.transform.localPosition = Vector3.zero;
		}

		void ResetInput()
		{
			messageInput.value = string.Empty;
		}

		public void EnableController()
		{
			ResetScrollView();
			ResetInput();

			ChatManager.Instance.SetMessageReceiveHandler(OnReceivedMessage);
			// The live handler is registered before the history load finishes, so a message
			// received in that gap is added and then dropped when CreateClanMessages clears the
			// list.
			UIManager.Instance.StartCoroutine(LoadOpenChannelMessage());
		}

		public void DisableController()
		{
			ChatPanel.alpha = 0.0f;
			loadingObj.SetActive(true);
		}

		/// <summary>
		/// Polls once per frame with no timeout, so the load waits as long as ChatManager stays
		/// disconnected. It asks for 50 messages, the same cap AddClanMessage keeps.
		/// </summary>
		IEnumerator LoadOpenChannelMessage()
		{
			while (ChatManager.Instance.IsConnect == false)
			{
				yield return null;
			}

			ChatManager.Instance.LoadOpenChannelMessages(50, LoadLatestOpenChatMessages, null);
		}

		/// <summary>
		/// A model without chatModel becomes an empty user row on the other-sender background. For
		/// USER messages the background is chosen by comparing the sender's UserId with the current
		/// user's authId as a string. Message text is stored Base64 and decoded through
		/// ChatManager. The last two calls leave exactly one of UserMsg or SystemMsg active.
		/// </summary>
		void OnRender_Chat(GameObject go, object value)
		{
			ClanMessageRenderModel renderData = (ClanMessageRenderModel)value;

			if (renderData.chatModel == null)
			{
				UIUtils.Find<UILabel>(go, "UserMsg/Date").text = string.Empty;
				UIUtils.Find<UILabel>(go, "UserMsg/TeamName").text = string.Empty;
				UIUtils.Find<UILabel>(go, "UserMsg/Message").text = string.Empty;
				UIUtils.Find(go, "UserMsg/MyChatBG").SetActive(false);
				UIUtils.Find(go, "UserMsg/OtherChatBG").SetActive(true);
				UIUtils.Find(go, "UserMsg").SetActive(true);
			}
			else
			{
				if (renderData.chatModel.messageType == ChatMessageType.USER)
				{
					UIUtils.Find<UILabel>(go, "UserMsg/Date").text = UpdateMessageCreateAtTime(renderData.userMessage.CreatedAt);
					UIUtils.Find<UILabel>(go, "UserMsg/TeamName").text = renderData.chatModel.teamName;
					UIUtils.Find<UILabel>(go, "UserMsg/Message").text = ChatManager.Instance.MessageBase64Decoding(renderData.chatModel.message);
					UIUtils.Find(go, "UserMsg/MyChatBG").SetActive(renderData.userMessage.Sender.UserId.Equals(CommonData.user.authId.ToString()));
					UIUtils.Find(go, "UserMsg/OtherChatBG").SetActive(renderData.userMessage.Sender.UserId.Equals(CommonData.user.authId.ToString()) == false);
				}
				else
				{
					UIUtils.Find<UILabel>(go, "SystemMsg/Message").text = ChatManager.Instance.MessageBase64Decoding(renderData.chatModel.message);
				}

				UIUtils.Find(go, "UserMsg").SetActive(renderData.chatModel.messageType == ChatMessageType.USER);
				UIUtils.Find(go, "SystemMsg").SetActive(renderData.chatModel.messageType == ChatMessageType.SYSTEM);
			}
		}

		/// <summary>
		/// Reads chatHolder.Data rather than clanMessages and sets repositionNow only once per
		/// reset of the flag.
		/// </summary>
		void FixedUpdate()
		{
			if (bTableReposition == false)
			{
				List<ClanMessageRenderModel> renderDatas = chatHolder.Data as List<ClanMessageRenderModel>;

				if (renderDatas != null && renderDatas.Count > 0)
				{
					chatTablePanel.Table.repositionNow = true;
					bTableReposition = true;
				}
			}
		}

		/// <summary>
		/// Elapsed time is local Now minus the converted timestamp. Over 30 days gives the fixed
		/// time04 text. Under one day: over 60 minutes gives floored hours, so 150 minutes becomes
		/// 2 in time02. Otherwise it gives floored minutes, with a negative span (a future
		/// timestamp) clamped to 0. From 1 to 30 days gives floored days, so 2.7 days becomes 2 in
		/// time03.
		/// </summary>
		string UpdateMessageCreateAtTime(long messageCreateAt)
		{
			string elapsedTime = null;
			DateTime dt = TimeUtils.JavaTimeStampToDateTime(messageCreateAt);

			TimeSpan ts = System.DateTime.Now - dt;

			if (ts.TotalDays > 30)
			{
				elapsedTime = Localization.Get("friends_connect_time04");
			}
			else if (ts.TotalDays < 1)
			{
				if (ts.TotalMinutes > 60)
					elapsedTime = string.Format(Localization.Get("friends_connect_time02"), Mathf.FloorToInt((float)ts.TotalHours));
				else
					elapsedTime = string.Format(Localization.Get("friends_connect_time01"), ts.TotalMinutes >= 0 ? Mathf.FloorToInt((float)ts.TotalMinutes) : 0);
			}
			else
			{
				elapsedTime = string.Format(Localization.Get("friends_connect_time03"), Mathf.FloorToInt((float)ts.TotalDays));
			}

			return elapsedTime;
		}

		/// <summary>
		/// Rebuilds the list from scratch and reverses it before binding. Clearing bTableReposition
		/// lets FixedUpdate reposition the table. The list then fades to alpha 1 over 0.5 seconds.
		/// </summary>
		void LoadLatestOpenChatMessages(List<SendBird.BaseMessage> messages)
		{
			CreateClanMessages(messages);

			clanMessages.Reverse();

			chatHolder.Data = clanMessages;

			bTableReposition = false;

			loadingObj.SetActive(false);

			TweenAlpha.Begin(chatTablePanel.ScrollView.gameObject, 0.5f, 1.0f, 0);
		}

		/// <summary>
		/// This is the only path that passes isReceivedMessage as true, so loaded history and the
		/// user's own sends never fire the system-message callback.
		/// </summary>
		void OnReceivedMessage(SendBird.BaseChannel baseChannel, SendBird.BaseMessage baseMessage)
		{
			AddClanMessage(baseMessage, true);
			BindingClanMessages();
		}

		void CreateClanMessages(List<SendBird.BaseMessage> messages)
		{
			clanMessages.Clear();

			for (int i = 0; i < messages.Count; i++)
			{
				AddClanMessage(messages[i], false);
			}
		}

		void AddClanMessage(SendBird.BaseMessage baseMessage, bool isReceivedMessage)
		{
			// Every message is assumed to be a SendBird.UserMessage; the cast throws for any other
			// subtype.
			SendBird.UserMessage userMessage = (SendBird.UserMessage)baseMessage;

			ChatModel chatModel = GetChatModelFromJson(userMessage.Message);

			// A body that does not parse gives null and is skipped without notice.
			if (chatModel != null)
			{
				// A user message with an empty teamName is dropped entirely.
				if (chatModel.teamName == string.Empty && chatModel.messageType == ChatMessageType.USER)
				{
					return;
				}

				if (chatModel.messageType == ChatMessageType.SYSTEM && onSystemMessageAction != null && isReceivedMessage)
				{
					onSystemMessageAction.Invoke(chatModel.systemType, this);
				}

				// When 50 entries are held, index 0 is removed before appending, so the count
				// never exceeds 50. For example, 50 loaded entries plus one received message drops
				// the first entry and appends the new one.
				if (clanMessages.Count == 50)
				{
					clanMessages.RemoveAt(0);
				}

				ClanMessageRenderModel renderModel = new ClanMessageRenderModel
				{
					userMessage = userMessage,
					chatModel = chatModel
				};

				clanMessages.Add(renderModel);
			}
		}

		ChatModel GetChatModelFromJson(string jsonString)
		{
			jsonString = jsonString.Trim();

			// Only text wrapped in braces or brackets is parsed; anything else returns null. Any
			// exception thrown by JsonUtility is written to Console and also gives null.
			if ((jsonString.StartsWith("{") && jsonString.EndsWith("}")) || //For object
				(jsonString.StartsWith("[") && jsonString.EndsWith("]")))   //For array
			{
				try
				{
					ChatModel chatMessage = JsonUtility.FromJson<ChatModel>(jsonString);

					return chatMessage;
				}
				catch (FormatException fmtEx)
				{
					Console.WriteLine(fmtEx.Message);
					return null;
				}
				catch (Exception ex) //some other exception
				{
					Console.WriteLine(ex.ToString());

					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Requests an immediate reposition and also clears the flag, so FixedUpdate asks once more
		/// on its next step.
		/// </summary>
		void BindingClanMessages()
		{
			chatHolder.Data = clanMessages;

			chatTablePanel.Table.repositionNow = true;
			bTableReposition = false;
		}

		/// <summary>
		/// Empty input is ignored. While disconnected a toast is shown and the typed text is kept.
		/// The input is cleared only in OnSuccessSendMessage.
		/// </summary>
		void OnClick_SendButton()
		{
			string message = messageInput.value;

			if (!string.IsNullOrEmpty(message))
			{
				if (ChatManager.Instance.IsConnect == false)
				{
					NPBUIManager.Instance.Popup<ToastMessagePopup>().Open(Localization.Get("Clan_Chat_Toast01"));
				}
				else
				{
					SendClanChatMessage(message);
				}
			}
		}

		void OnSubmit_ChatInput()
		{
			OnClick_SendButton();
		}

		public delegate void OnSystemMessageAction(ChatSystemType systemType, ClanChatController chatController);

		void SendClanChatMessage(string message)
		{
			ChatManager.Instance.SendUserOpenChannelMessage(CommonData.team.name, message, OnSuccessSendMessage, null);
		}

		/// <summary>
		/// The user's own message is added without firing the system callback. Input and scroll are
		/// reset only after the send succeeds.
		/// </summary>
		void OnSuccessSendMessage(SendBird.BaseMessage baseMessage)
		{
			AddClanMessage(baseMessage, false);
			BindingClanMessages();

			ResetInput();
			ResetScrollView();
		}

		/// <summary>
		/// Pairs the raw SendBird message, used for time and sender, with its parsed ChatModel,
		/// used for text, type and team.
		/// </summary>
		class ClanMessageRenderModel
		{
			public SendBird.UserMessage userMessage;
			public ChatModel chatModel;
		}
	}
}
