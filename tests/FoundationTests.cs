using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRIDEREN;
using UnityEngine;
using Valvador;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The foundation and platform rules that the jobs rest on: Java times, the retry backoff of
	/// the ticker and syncs, the hosts of the init reply, the sound table, and the deep copy the
	/// skill screen keeps as its "before".
	/// </summary>
	public class FoundationTests : JobTest
	{
		private class Host : MonoBehaviour
		{
		}

		// Shop sale ends, restriction ends and chat times are the server's Java milliseconds shown
		// in local time; the local push goes back the other way.
		[Fact]
		public void TimeUtils_JavaMillisecondsAreLocalTimeBothWays()
		{
			string tz = Environment.GetEnvironmentVariable("TZ");
			Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
			TimeZoneInfo.ClearCachedData();
			try
			{
				Assert.Equal(new DateTime(2023, 11, 15, 7, 13, 20), TimeUtils.JavaTimeStampToDateTime(1700000000000));
				Assert.Equal(1700000000000, TimeUtils.DateTimeToJavaTimestamp(new DateTime(2023, 11, 15, 7, 13, 20)));
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", tz);
				TimeZoneInfo.ClearCachedData();
			}
		}

		// The ticker, the user/team/player syncs and the PvP poll retry through one backoff: each
		// wait is within ±50% of an interval that starts at 0.5 s, grows 1.5 times up to 20 s, and
		// Reset (after a success) starts it over.
		[Fact]
		public void Backoff_WaitsGrowOneAndAHalfTimesUpToTwentySecondsAndResetStartsOver()
		{
			var host = new GameObject("host").AddComponent<Host>();
			var backoff = new ExponentialBackoff();
			Func<float> wait = () =>
			{
				bool done = false;
				float start = Time.time;
				host.StartCoroutine(BackoffOnce(host, backoff, () => done = true));
				Assert.True(EngineLoop.RunUntil(() => done, 3000));
				return Time.time - start;
			};

			float interval = 0.5f;
			for (int i = 0; i < 13; i++, interval = Math.Min(interval * 1.5f, 20f))
			{
				float waited = wait();
				Assert.InRange(waited, interval * 0.5f - 0.02f, interval * 1.5f + 0.05f);
			}
			backoff.Reset();
			Assert.InRange(wait(), 0.23f, 0.8f);
		}

		private static IEnumerator BackoffOnce(MonoBehaviour host, ExponentialBackoff backoff, Action done)
		{
			yield return host.StartCoroutine(backoff.Backoff());
			done();
		}

		// LOGIN's init reply: an https API with an http port gives both hosts, API calls take https,
		// and a later plain-http setting leaves no https host behind.
		[Fact]
		public void BuildPhaseSetting_HttpsWinsAndHttpPortGivesThePlainHosts()
		{
			BuildPhaseSetting.Instance.Apply(new ServerSetting { apiUrl = "https://127.0.0.1:1/api", tickerUrl = "https://127.0.0.1:2", httpPort = 3 });

			Assert.Equal("127.0.0.1", BuildPhaseSetting.ApiHost);
			Assert.Equal("127.0.0.1:1", DataHttp.ApiHttpsHostAndPort);
			Assert.Equal("127.0.0.1:3", DataHttp.ApiHttpHostAndPort);
			Assert.Equal("127.0.0.1:2", BuildPhaseSetting.TickerHttpsHostAndPort);
			Assert.Equal("127.0.0.1:3", BuildPhaseSetting.TickerHttpHostAndPort);
			using (var req = DataHttp.Get("/user", typeof(User)))
			{
				HttpApiUtils.DisableErrorHandler(req);
				Assert.Equal("https://127.0.0.1:1/api/user", req.Url);
			}

			BuildPhaseSetting.Instance.Apply(new ServerSetting { apiUrl = server.BaseUrl + "/api" });
			Assert.Null(DataHttp.ApiHttpsHostAndPort);
			Assert.Null(BuildPhaseSetting.TickerHttpHostAndPort);
			Assert.Equal(server.BaseUrl + "/api/user", Finish(DataHttp.Get("/user", typeof(User))).Url);
		}

		// Every screen plays by key: the loaded table names the file, looked for among the effects
		// then the music; keys may share a file; an unknown key plays nothing.
		[Fact]
		public void SoundManager_KeysResolveThroughTheTableToEffectOrMusicClips()
		{
			var se = new AudioClip();
			var bgm = new AudioClip();
			Resources.RegisterAsset("Sound/Se/touch_05", se);
			Resources.RegisterAsset("Sound/Bgm/main_bgm", bgm);
			var sound = SingletonMonoBehaviour<SoundManager>.Instance;

			sound.LoadSoundTable();

			Assert.Same(se, sound.GetClipByKey("COMMON_CANCEL_BTN"));
			Assert.Same(se, sound.GetClipByKey("COMMON_CLOSE_BTN"));
			Assert.Same(bgm, sound.GetClipByKey("BGM_MAIN"));
			Assert.Null(sound.GetClipByKey("NO_SUCH_KEY"));
		}

		// SKILLS_BLOCKS: the skill save keeps a deep copy of the player as "before"; a buff that
		// the save turns on shows the max-level popup only if the copy kept the old state.
		[Fact]
		public void DeepClone_KeepsTheBeforePlayerSoTheSkillSaveSeesTheNewMaxLevelBuff()
		{
			var site = new PlayerSkillBlockSite { x = 1, y = 2 };
			var player = new Player
			{
				id = 1,
				skills = new List<PlayerSkill> { new PlayerSkill { level = 5, blocks = new List<PlayerSkillBlockSlot> { new PlayerSkillBlockSlot { site = new List<PlayerSkillBlockSite> { site, site } } } } },
				maxLevelBuffs = new List<PlayerMaxLevelBuffInfo> { new PlayerMaxLevelBuffInfo { buffType = PlayerMaxLevelDataType.PLAYER_SKILL_LEVEL, condition = 5 } },
			};

			var before = ObjectCopy.DeepClone(player);
			player.maxLevelBuffs[0].apply = true;
			site.x = 9;

			Assert.True(player.IsExtendMaxLevel_FromSkill(before.maxLevelBuffs));
			Assert.False(before.IsExtendMaxLevel_FromSkill(before.maxLevelBuffs));
			var sites = before.skills[0].blocks[0].site;
			Assert.Equal(1, sites[0].x);
			Assert.Same(sites[0], sites[1]);
		}
	}
}
