// Stand-in for Google Play Games (namespaces GooglePlayGames and GooglePlayGames.BasicApi): nobody is
// ever signed in. Activate only records that it ran; ReportProgress answers false. Written from the
// project's callers.
using System;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		PlayGamesClientConfiguration(bool requestIdToken)
		{
			IsRequestingIdToken = requestIdToken;
		}

		public bool IsRequestingIdToken { get; private set; }

		public class Builder
		{
			bool requestIdToken;

			public Builder RequestIdToken()
			{
				requestIdToken = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(requestIdToken);
			}
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;

		PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			Configuration = configuration;
		}

		public static bool DebugLogEnabled { get; set; }

		/// <summary>True once Activate has run.</summary>
		public static bool Activated { get; private set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
					instance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
				return instance;
			}
		}

		public PlayGamesClientConfiguration Configuration { get; private set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform(configuration);
		}

		public static PlayGamesPlatform Activate()
		{
			Activated = true;
			return Instance;
		}

		public void SignOut()
		{
		}

		/// <summary>Not signed in, so the progress is never reported: answers false.</summary>
		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}
	}
}
