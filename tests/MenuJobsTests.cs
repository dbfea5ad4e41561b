using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BRIDEREN;
using TapjoyUnity;
using UnityEngine;
using Valvador;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The lobby's menu jobs (mailbox, daily missions, achievements, daily login, profile,
	/// settings and support, coupon): the call each screen makes against the game server
	/// stand-in, and the rule the screen computes from the reply.
	/// </summary>
	public class MenuJobsTests : JobTest
	{
		/// <summary>Runs the screen's own UIManager.WaitForResponse and hands back what reached the handler.</summary>
		private static T Response<T>(HttpRequest req) where T : class
		{
			var ui = UIManager.Instance ?? new GameObject("UI").AddComponent<UIManager>();
			T got = null;
			ui.WaitForResponse<T>(req, res => got = res);
			Assert.True(EngineLoop.RunUntil(() => got != null, 600));
			return got;
		}

		// MAILBOX ------------------------------------------------------------

		[Fact]
		public void Mailbox_MailListReachesTheHandlerAndOnlyPlainMailsJoinReceiveAll()
		{
			server.Register("GET", "/api/mails", 200, "{\"mailLimitCount\":100,\"mails\":[{\"id\":1,\"itp\":\"COMMON_ITEM\",\"itc\":3}," +
				"{\"id\":2,\"itp\":\"CURRENCY\",\"mrt\":\"BALL\"},{\"id\":3,\"itp\":\"PLAYER_CARD\"},{\"id\":4,\"itp\":8}]}");

			var res = Response<MailRespone>(HttpApi.GetMailList());

			Assert.Equal(100, res.mailLimitCount);
			Assert.Equal(3, res.mails[0].itemCount);
			Assert.Equal(new[] { true, false, false, false }, res.mails.Select(m => m.ReceiveAllPossible()));
		}

		// DAILY_MISSIONS -----------------------------------------------------

		[Fact]
		public void DailyMissions_ListSortsClaimableFirstThenInProgressThenClaimed()
		{
			server.Register("GET", "/api/mission/daily", 200, "[{\"mid\":3,\"prg\":1,\"cpv\":5},{\"mid\":2,\"prg\":5,\"cpv\":5,\"rwd\":true}," +
				"{\"mid\":5,\"prg\":6,\"cpv\":5},{\"mid\":1,\"prg\":0,\"cpv\":2},{\"mid\":4,\"prg\":5,\"cpv\":5}]");

			var list = Response<List<MissionState>>(HttpApi.GetMissionInfo());
			list.Sort(new CompareMissionState());

			Assert.Equal(new[] { 4, 5, 1, 3, 2 }, list.Select(m => m.missionId));
			Assert.Equal(new[] { "Complete", "Complete", "Ing", "Ing", "Clear" },
				list.Select(m => m.State_Complete ? "Complete" : m.State_Ing ? "Ing" : m.State_Clear ? "Clear" : "?"));
		}

		// ACHIEVEMENTS -------------------------------------------------------

		[Fact]
		public void Achievements_TopReachesTheHandlerAndSortsClaimableThenProceedingThenNewThenClaimed()
		{
			server.Register("GET", "/api/achievement", 200, "{\"achievementSns\":[],\"achievementCategory\":[{\"id\":1,\"nme\":\"GAME_MODE\",\"nac\":true}]," +
				"\"achievement\":[{\"acd\":true,\"rdt\":1500000000000,\"ach\":{\"id\":1,\"amc\":{\"nme\":\"GAME_MODE\"}}},{\"ach\":{\"id\":3}}," +
				"{\"vlu\":2,\"ach\":{\"id\":5,\"rit\":{\"id\":9,\"amt\":30}}},{\"ach\":{\"id\":2}},{\"acd\":true,\"ach\":{\"id\":4}}]}");

			var top = Response<AchievementTop>(HttpApi.GetAchievementTop());

			Assert.True(top.achievementCategory[0].newAchieved);
			Assert.Equal("GAME_MODE", top.achievement[0].achievement.category.name);
			Assert.Equal(30, top.achievement[2].achievement.rewardItem.amount);
			// The popup's own sort (private; it runs in Open before the prefab's widgets are needed).
			var list = top.achievement.ToList();
			typeof(AchievementPopup).GetMethod("SortAchievementList", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(new GameObject("AchievementPopup").AddComponent<AchievementPopup>(), new object[] { list });
			Assert.Equal(new[] { 4, 5, 2, 3, 1 }, list.Select(a => a.achievement.id));
		}

		// DAILY_LOGIN --------------------------------------------------------

		[Fact]
		public void DailyLogin_AttendanceReachesTheHandler()
		{
			server.Register("GET", "/api/attendance/daily", 200,
				"{\"rcv\":true,\"tdr\":2,\"rwd\":[{\"day\":1,\"typ\":\"CURRENCY\",\"id\":1,\"amt\":100},{\"day\":2,\"typ\":2,\"id\":20,\"amt\":3}]}");

			var res = Response<DailyAttendanceRewards>(HttpApi.GetDailyAttendance());

			Assert.True(res.receiving);
			Assert.Equal(2, res.todayReward);
			Assert.Equal(ItemType.COMMON_ITEM, res.rewards[1].type);
			Assert.Equal(3, res.rewards[1].amount);
		}

		// PROFILE ------------------------------------------------------------

		[Fact]
		public void Profile_AcceptedTeamNameAndFavouriteTeamAreStoredOnTheTeam()
		{
			CommonData.team = new Team { name = "Old" };
			server.Register("PUT", "/api/team/name", 200, GameServer.Server.EmptyEnvelope);
			server.Register("PUT", "/api/team/preferedTeam", 200, GameServer.Server.EmptyEnvelope);

			Finish(HttpApi.ChangeTeamName("Bears"));
			Finish(HttpApi.ChangeTeam(TeamOrigin.HANSHIN_TIGERS));

			Assert.Equal("Bears", CommonData.team.name);
			Assert.Equal(TeamOrigin.HANSHIN_TIGERS, CommonData.team.preferedTeam);
			Assert.Equal("\"Bears\"", server.Requests.First(r => r.PathAndAction == "/api/team/name").Body);
		}

		[Fact]
		public void Profile_RefusedTeamNameKeepsTheOldNameAndSkipsTheSharedErrorHandler()
		{
			CommonData.team = new Team { name = "Old" };
			server.Register("PUT", "/api/team/name", 400, "{\"cod\":20001,\"msg\":\"taken\",\"eac\":0}");
			HttpRequest shared = null;
			DataHttp.HttpErrorHandler handler = r => { if (!r.IsErrorHandlerDisabled()) shared = r; };
			DataHttp.OnHttpError += handler;
			try
			{
				// As TeamNameChangePopup.CallChangeTeamName does: the handler is disabled after the send.
				var req = HttpApi.ChangeTeamName("Bears");
				HttpApiUtils.DisableErrorHandler(req);
				Finish(req);
				Assert.Equal("taken", HttpApiUtils.GetErrorResult(req).message);
			}
			finally
			{
				DataHttp.OnHttpError -= handler;
			}

			Assert.Null(shared);
			Assert.Equal("Old", CommonData.team.name);
		}

		// SETTINGS_SUPPORT ---------------------------------------------------

		[Fact]
		public void SettingsSupport_PlugArticleEventReachesTheServerAndPushFlagsFollowTheirChildren()
		{
			try
			{
				new GameObject("UI").AddComponent<UIManager>();
				SdkManager.Instance.SendPlugArticleWriteEvent(7);
				Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction == "/api/sdk/article?action=write"), 600));
				Assert.Equal("7", server.Requests.Single(r => r.PathAndAction == "/api/sdk/article?action=write").Body);

				// What GameSettingPopup reads and writes: the master push flag is on while either child is.
				new GameSetting().localPushEnable = false;
				Assert.True(new GameSetting().pushEnable);
				new GameSetting().serverPushEnable = false;
				Assert.False(new GameSetting().pushEnable);
				Assert.Equal("SetPushNotificationDisabled True", Tapjoy.Calls.Last());
			}
			finally
			{
				PlayerPrefs.DeleteKey("localPushEnable");
				PlayerPrefs.DeleteKey("serverPushEnable");
			}
		}

		// COUPON -------------------------------------------------------------

		[Fact]
		public void Coupon_RedeemedCodeSyncsTheRewardAndGivesTheTextToShow()
		{
			CommonData.user = new User { gold = 500 };
			server.Register("POST", "/api/coupon?action=redeem", 200,
				"{\"rst\":{\"txt\":\"100 gold\",\"itm\":[{\"id\":1,\"typ\":1,\"amt\":100}]},\"snc\":[{\"pth\":\"user/gold\",\"mtd\":0,\"val\":600}]}");

			var result = Response<CouponRedeemResult>(HttpApi.PostCouponCode("SPRING"));

			Assert.Equal("\"SPRING\"", server.Requests.Single().Body);
			Assert.Equal(600, CommonData.user.gold);
			Assert.Equal("100 gold", result.text);
			Assert.Equal(100, result.items.Single().amount);
		}
	}
}
