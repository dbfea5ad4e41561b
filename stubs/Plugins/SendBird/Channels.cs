// Stand-in for the SendBird chat SDK (namespace SendBird): channels, messages and their queries, kept in
// this process's memory. A message sent is stored in its channel and answered to the sender's send
// callback only, as the SDK hands a user's own message to no channel handler. Written from the project's callers.
using System;
using System.Collections.Generic;

namespace SendBird
{
	public class BaseMessage
	{
		public long MessageId { get; internal set; }
		public string ChannelUrl { get; internal set; }
		/// <summary>Milliseconds since 1970-01-01 UTC.</summary>
		public long CreatedAt { get; internal set; }
	}

	public class UserMessage : BaseMessage
	{
		public string Message { get; internal set; }
		public string Data { get; internal set; }
		public User Sender { get; internal set; }
	}

	public abstract class BaseChannel
	{
		internal readonly List<BaseMessage> messages = new List<BaseMessage>();
		static long lastMessageId;

		protected BaseChannel(string url, string name)
		{
			Url = url;
			Name = name;
		}

		public string Url { get; private set; }
		public string Name { get; private set; }

		/// <summary>Whether the connected user is in the channel (entered, or a member).</summary>
		internal abstract bool IsJoined { get; }

		public delegate void SendUserMessageHandler(UserMessage message, SendBirdException e);

		public void SendUserMessage(string message, string data, SendUserMessageHandler handler)
		{
			SendBirdException e = SendBirdClient.CheckConnected();
			if (e == null && !IsJoined)
				e = new SendBirdException(SendBirdException.NotParticipant, "The user is not in this channel.");
			if (e != null)
			{
				SendBirdClient.Post(() => handler(null, e));
				return;
			}
			var sent = new UserMessage
			{
				MessageId = ++lastMessageId,
				ChannelUrl = Url,
				CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				Message = message,
				Data = data,
				Sender = SendBirdClient.CurrentUser
			};
			messages.Add(sent);
			SendBirdClient.Post(() => handler(sent, null));
		}

		public PreviousMessageListQuery CreatePreviousMessageListQuery()
		{
			return new PreviousMessageListQuery(this);
		}
	}

	/// <summary>Pages back through a channel's messages, from the newest to the oldest.</summary>
	public class PreviousMessageListQuery
	{
		readonly BaseChannel channel;
		long before = long.MaxValue;

		internal PreviousMessageListQuery(BaseChannel channel)
		{
			this.channel = channel;
		}

		public delegate void MessageListQueryResult(List<BaseMessage> messages, SendBirdException e);

		/// <summary>The next at most <paramref name="limit"/> older messages; reverse puts the newest first.</summary>
		public void Load(int limit, bool reverse, MessageListQueryResult handler)
		{
			SendBirdException e = SendBirdClient.CheckConnected();
			if (e != null)
			{
				SendBirdClient.Post(() => handler(null, e));
				return;
			}
			List<BaseMessage> older = channel.messages.FindAll(m => m.MessageId < before);
			List<BaseMessage> page = older.GetRange(Math.Max(0, older.Count - limit), Math.Min(limit, older.Count));
			if (page.Count > 0)
				before = page[0].MessageId;
			if (reverse)
				page.Reverse();
			SendBirdClient.Post(() => handler(page, null));
		}
	}

	public class OpenChannel : BaseChannel
	{
		static readonly Dictionary<string, OpenChannel> channels = new Dictionary<string, OpenChannel>();
		static int lastChannel;
		bool entered;

		OpenChannel(string url, string name) : base(url, name)
		{
		}

		internal override bool IsJoined { get { return entered; } }

		public delegate void OpenChannelCreateHandler(OpenChannel channel, SendBirdException e);
		public delegate void OpenChannelGetHandler(OpenChannel channel, SendBirdException e);
		public delegate void OpenChannelEnterHandler(SendBirdException e);
		public delegate void OpenChannelExitHandler(SendBirdException e);

		/// <summary>Makes a channel with a new URL; the cover URL and data are not kept.</summary>
		public static void CreateChannel(string name, string coverUrl, string data, OpenChannelCreateHandler handler)
		{
			SendBirdException e = SendBirdClient.CheckConnected();
			OpenChannel channel = null;
			if (e == null)
			{
				string url = string.Format("sendbird_open_channel_{0}_{1}", ++lastChannel, Guid.NewGuid().ToString("N"));
				channel = new OpenChannel(url, name);
				channels.Add(url, channel);
			}
			SendBirdClient.Post(() => handler(channel, e));
		}

		/// <summary>An unknown URL answers a SendBirdException with code 400201.</summary>
		public static void GetChannel(string channelUrl, OpenChannelGetHandler handler)
		{
			SendBirdException e = SendBirdClient.CheckConnected();
			OpenChannel channel = null;
			if (e == null && (channelUrl == null || !channels.TryGetValue(channelUrl, out channel)))
				e = new SendBirdException(SendBirdException.ResourceNotFound, "Channel not found: " + channelUrl);
			SendBirdClient.Post(() => handler(channel, e));
		}

		public static OpenChannelListQuery CreateOpenChannelListQuery()
		{
			// The query holds a copy of the channel list taken when it is made, so channels
			// created later never appear in its pages, whereas the SendBird SDK fetches each page
			// from the server.
			return new OpenChannelListQuery(new List<OpenChannel>(channels.Values));
		}

		internal static void ExitAll()
		{
			foreach (OpenChannel channel in channels.Values)
				channel.entered = false;
		}

		public void Enter(OpenChannelEnterHandler handler)
		{
			SendBirdException e = SendBirdClient.CheckConnected();
			if (e == null)
				entered = true;
			SendBirdClient.Post(() => handler(e));
		}

		public void Exit(OpenChannelExitHandler handler)
		{
			SendBirdException e = SendBirdClient.CheckConnected();
			if (e == null)
				entered = false;
			SendBirdClient.Post(() => handler(e));
		}
	}

	public class OpenChannelListQuery
	{
		readonly List<OpenChannel> channels;
		int next;

		internal OpenChannelListQuery(List<OpenChannel> channels)
		{
			this.channels = channels;
		}

		public int Limit { get; set; } = 20;

		public delegate void OpenChannelListQueryResultHandler(List<OpenChannel> channels, SendBirdException e);

		public void Next(OpenChannelListQueryResultHandler handler)
		{
			SendBirdException e = SendBirdClient.CheckConnected();
			List<OpenChannel> page = null;
			if (e == null)
			{
				page = channels.GetRange(next, Math.Min(Limit, channels.Count - next));
				next += page.Count;
			}
			SendBirdClient.Post(() => handler(page, e));
		}
	}

	public class GroupChannel : BaseChannel
	{
		static readonly List<GroupChannel> channels = new List<GroupChannel>();
		static int lastChannel;
		readonly HashSet<string> memberIds;

		GroupChannel(string url, HashSet<string> memberIds) : base(url, string.Empty)
		{
			this.memberIds = memberIds;
		}

		internal override bool IsJoined
		{
			get { return SendBirdClient.CurrentUser != null && memberIds.Contains(SendBirdClient.CurrentUser.UserId); }
		}

		public delegate void GroupChannelCreateHandler(GroupChannel channel, SendBirdException e);

		/// <summary>The connected user joins as a member; a distinct channel is reused for the same members.</summary>
		public static void CreateChannelWithUserIds(List<string> userIds, bool isDistinct, GroupChannelCreateHandler handler)
		{
			SendBirdException e = SendBirdClient.CheckConnected();
			GroupChannel channel = null;
			if (e == null)
			{
				var members = new HashSet<string>(userIds);
				members.Add(SendBirdClient.CurrentUser.UserId);
				if (isDistinct)
					channel = channels.Find(c => c.memberIds.SetEquals(members));
				if (channel == null)
				{
					string url = string.Format("sendbird_group_channel_{0}_{1}", ++lastChannel, Guid.NewGuid().ToString("N"));
					channel = new GroupChannel(url, members);
					channels.Add(channel);
				}
			}
			SendBirdClient.Post(() => handler(channel, e));
		}
	}
}
