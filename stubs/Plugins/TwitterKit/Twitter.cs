// Stand-in for Twitter Kit for Unity (namespace TwitterKit.Unity; the ITwitter interface is in
// src/TwitterKit/Internal): nobody is ever signed in. LogIn answers its failure callback at once.
// Written from the project's callers.
using System;
using TwitterKit.Internal;

namespace TwitterKit.Unity
{
	public class AuthToken
	{
		public string token;
		public string secret;
	}

	public class TwitterSession
	{
		public AuthToken authToken;
	}

	public class ApiError
	{
		public string message;
	}

	public static class Twitter
	{
		static readonly NotSignedInTwitter twitter = new NotSignedInTwitter();

		public static void AwakeInit()
		{
		}

		public static void Init()
		{
			twitter.Init(null, null);
		}

		public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
		{
			twitter.LogIn();
			if (failureCallback != null)
				failureCallback(twitter.LastError);
		}
	}
}

namespace TwitterKit.Internal
{
	using TwitterKit.Unity;

	/// <summary>The ITwitter behind the static Twitter class: every log-in fails.</summary>
	internal class NotSignedInTwitter : ITwitter
	{
		public ApiError LastError { get; private set; }

		public void Init(string consumerKey, string consumerSecret)
		{
		}

		public void LogIn()
		{
			LastError = new ApiError { message = "Twitter log-in is not available in this build." };
		}

		public void LogOut()
		{
		}

		public TwitterSession Session()
		{
			return null;
		}

		public void RequestEmail(TwitterSession session)
		{
		}

		public void Compose(TwitterSession session, string imageUri, string text, string[] hashtags)
		{
		}
	}
}
