// Stand-in for the SendBird chat SDK (namespace SendBird): the client, its handlers and its dispatcher.
// No network: channels and messages live in this process's memory (see Channels.cs), Connect answers
// with a user at once, and every answer goes through the dispatcher coroutine, so it arrives on the
// main thread at the next frame (at once while no dispatcher runs). Written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SendBird
{
	public class SendBirdException : Exception
	{
		public const int ResourceNotFound = 400201;
		public const int ConnectionRequired = 800101;
		public const int NotParticipant = 900100;

		public SendBirdException(int code, string message) : base(message)
		{
			Code = code;
		}

		public int Code { get; private set; }
	}

	public class User
	{
		internal User(string userId)
		{
			UserId = userId;
		}

		public string UserId { get; private set; }
		public string Nickname { get; internal set; }
		public string ProfileUrl { get; internal set; }
	}

	public static class SendBirdClient
	{
		public enum ConnectionState
		{
			CONNECTING,
			OPEN,
			CLOSING,
			CLOSED
		}

		public class ChannelHandler
		{
			public delegate void OnMessageReceivedDelegate(BaseChannel channel, BaseMessage message);
			public delegate void OnMessageDeletedDelegate(BaseChannel channel, long messageId);

			public OnMessageReceivedDelegate OnMessageReceived;
			public OnMessageDeletedDelegate OnMessageDeleted;
		}

		/// <summary>The connection never drops in the stand-in, so these are held and never called.</summary>
		public class ConnectionHandler
		{
			public delegate void OnReconnectStartedDelegate();
			public delegate void OnReconnectSucceededDelegate();
			public delegate void OnReconnectFailedDelegate();

			public OnReconnectStartedDelegate OnReconnectStarted;
			public OnReconnectSucceededDelegate OnReconnectSucceeded;
			public OnReconnectFailedDelegate OnReconnectFailed;
		}

		public delegate void ConnectHandler(User user, SendBirdException e);
		public delegate void DisconnectHandler();
		public delegate void UpdateUserInfoHandler(SendBirdException e);

		static readonly Dictionary<string, ChannelHandler> channelHandlers = new Dictionary<string, ChannelHandler>();
		static readonly Dictionary<string, ConnectionHandler> connectionHandlers = new Dictionary<string, ConnectionHandler>();
		static readonly Queue<Action> pending = new Queue<Action>();
		static GameObject dispatcherObject;
		static bool dispatching;
		static ConnectionState state = ConnectionState.CLOSED;

		internal static string AppId { get; private set; }
		internal static User CurrentUser { get; private set; }

		public static void Init(string appId)
		{
			AppId = appId;
		}

		public static void SetupUnityDispatcher(GameObject gameObject)
		{
			dispatcherObject = gameObject;
		}

		/// <summary>Run as a coroutine on the dispatcher's object: delivers the queued answers each frame.</summary>
		public static IEnumerator StartUnityDispatcher
		{
			get { return Dispatch(); }
		}

		public static ConnectionState GetConnectionState()
		{
			return state;
		}

		public static void Connect(string userId, ConnectHandler handler)
		{
			if (string.IsNullOrEmpty(userId))
			{
				Post(() => handler(null, new SendBirdException(400, "A user id is required.")));
				return;
			}
			if (CurrentUser == null || CurrentUser.UserId != userId)
			{
				OpenChannel.ExitAll();
				CurrentUser = new User(userId);
			}
			state = ConnectionState.OPEN;
			User user = CurrentUser;
			Post(() => handler(user, null));
		}

		public static void UpdateCurrentUserInfo(string nickname, string profileUrl, UpdateUserInfoHandler handler)
		{
			SendBirdException e = CheckConnected();
			if (e == null)
			{
				CurrentUser.Nickname = nickname;
				CurrentUser.ProfileUrl = profileUrl;
			}
			Post(() => handler(e));
		}

		/// <summary>Leaves every open channel entered, as a closed connection does.</summary>
		public static void Disconnect(DisconnectHandler handler)
		{
			OpenChannel.ExitAll();
			CurrentUser = null;
			state = ConnectionState.CLOSED;
			Post(() => handler());
		}

		public static void AddConnectionHandler(string id, ConnectionHandler handler)
		{
			connectionHandlers[id] = handler;
		}

		public static void AddChannelHandler(string id, ChannelHandler handler)
		{
			channelHandlers[id] = handler;
		}

		public static void RemoveChannelHandler(string id)
		{
			channelHandlers.Remove(id);
		}

		internal static SendBirdException CheckConnected()
		{
			return state == ConnectionState.OPEN ? null
				: new SendBirdException(SendBirdException.ConnectionRequired, "Connection must be made first.");
		}

		internal static void Post(Action answer)
		{
			if (dispatching && dispatcherObject != null)
				pending.Enqueue(answer);
			else
				answer();
		}

		static IEnumerator Dispatch()
		{
			dispatching = true;
			while (true)
			{
				for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
				{
					Action answer = pending.Dequeue();
					try
					{
						answer();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				yield return null;
			}
		}
	}
}
