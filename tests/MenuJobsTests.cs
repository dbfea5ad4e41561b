using System;
using System.Collections.Generic;
using System.Linq;
using BRIDEREN;
using TapjoyUnity;
using UnityEngine;
using Valvador;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The lobby's menu jobs (mailbox, daily missions, achievements, daily login, profile,
	/// settings and support, coupon), each opened from the lobby or its header menu as a user does,
	/// against replies registered on the game server stand-in.
	/// </summary>
	public class MenuJobsTests : JobTest
	{
		private const string Lobby = "UI Root/View/LobbyView/MenuPanel/MenuListGrid/";

		/// <summary>The lobby with the header's menu open.</summary>
		private static NPBUIManager OpenMenu()
		{
			var ui = OpenLobby();
			Tap("UI Root/Header/CommonHeader/Widget/UserInfo/MenuBtn");
			Active("UI Root/Popup/MenuPopup/Info/Grid");
			return ui;
		}

		private static T Data<T>(string path)
		{
			T data = default(T);
			Assert.True(EngineLoop.RunUntil(() => (data = Active(path).GetData<T>()) != null, 600), "no data at " + path);
			return data;
		}

		// MAILBOX: the list from the lobby's mailbox button splits items from player cards; receive
		// all takes the item mails and shows what came.
		[Fact]
		public void Mailbox_ListSplitsItemsFromCardsAndReceiveAllTakesTheItems()
		{
			server.Register("GET", "/api/mails", 200, "{\"mailLimitCount\":100,\"mails\":[{\"id\":1,\"itp\":\"COMMON_ITEM\",\"itc\":3}," +
				"{\"id\":2,\"itp\":\"CURRENCY\",\"mrt\":\"BALL\"},{\"id\":3,\"itp\":\"PLAYER_CARD\"},{\"id\":4,\"itp\":8}]}");
			server.Register("POST", "/api/mails/ITEM?action=receiveAll", 200,
				"{\"rst\":{\"receivedItems\":[{\"id\":10001,\"typ\":1,\"amt\":3}],\"mails\":[{\"id\":3,\"itp\":\"PLAYER_CARD\"}]},\"snc\":[]}");
			OpenLobby();

			Tap(Lobby + "MailBoxBtn");
			const string view = "UI Root/View/MailBoxView/";
			Assert.Equal(new[] { 4, 2, 1 }, Data<List<Mail>>(view + "Item/Scroll/Data").Select(m => m.id));
			Assert.Equal("1", Active(view + "TabBtn/Tab_Card/Notice/Label").GetComponent<UILabel>().text);
			Tap(view + "Button/ReciveAllBtn");

			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.Popup<MailBoxAllRecivePopup>().gameObject.activeSelf));
			Assert.Empty(Data<List<Mail>>(view + "Item/Scroll/Data"));
			Assert.False(Active(view + "TabBtn/Tab_Item").transform.Find("Notice").gameObject.activeSelf);
		}

		// DAILY_MISSIONS: the lobby's mission button lists claimable first, then in progress, then
		// claimed; tapping a claimable one claims its reward.
		[Fact]
		public void DailyMissions_ListSortsClaimableFirstAndATapClaimsIt()
		{
			server.Register("GET", "/api/mission/daily", 200, "[{\"mid\":3,\"prg\":1,\"cpv\":5},{\"mid\":2,\"prg\":5,\"cpv\":5,\"rwd\":true}," +
				"{\"mid\":5,\"prg\":6,\"cpv\":5},{\"mid\":1,\"prg\":0,\"cpv\":2},{\"mid\":4,\"prg\":5,\"cpv\":5}]");
			OpenLobby();

			Tap(Lobby + "DailyMissionBtn");
			const string list = "UI Root/Popup/DailyMissionPopup/Info/Data";
			Assert.Equal(new[] { 4, 5, 1, 3, 2 }, Data<List<MissionState>>(list).Select(m => m.missionId));
			Tap(list + "/ItemPrefab-0");

			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction == "/api/mission/daily/4/reward?action=receive")));
		}

		// DAILY_MISSIONS: when the list fails to load, the popup's close button still closes it.
		[Fact]
		public void DailyMissions_CloseButtonClosesThePopupWhenTheListFailedToLoad()
		{
			server.Register("GET", "/api/mission/daily", 500, "");
			OpenLobby();

			Tap(Lobby + "DailyMissionBtn");
			var popup = UIManager.Instance.Popup<DailyMissionPopup>();
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction == "/api/mission/daily") && !popup.Loading));
			Tap("UI Root/Popup/DailyMissionPopup/Info/Frame/CloseBtn");

			Assert.True(EngineLoop.RunUntil(() => !popup.gameObject.activeSelf), "the mission popup stays open");
		}

		// ACHIEVEMENTS: the lobby's achievement button opens the list of the top, claimable first,
		// then in progress, then new, then claimed.
		[Fact]
		public void Achievements_TopListsClaimableThenProceedingThenNewThenClaimed()
		{
			Func<string, int, string> row = (state, id) => "{" + state + "\"ach\":{\"id\":" + id + ",\"amc\":{},\"rit\":{\"id\":10001,\"amt\":30}}}";
			server.Register("GET", "/api/achievement", 200, "{\"achievementSns\":[],\"achievementCategory\":[{\"id\":1},{\"id\":2},{\"id\":3,\"nac\":true}]," +
				"\"achievement\":[" + string.Join(",", row("\"acd\":true,\"rdt\":1500000000000,", 1), row("", 3), row("\"vlu\":2,", 5), row("", 2), row("\"acd\":true,", 4)) + "]}");
			OpenLobby();

			Tap(Lobby + "AchievementBtn");

			var list = Data<List<UserAchievement>>("UI Root/Popup/AchievementPopup/Info/Normal/Scroll/Data");
			Assert.Equal(new[] { 4, 5, 2, 3, 1 }, list.Select(a => a.achievement.id));
			Assert.True(Active("UI Root/Popup/AchievementPopup/Info/ReceiveAllBtn").GetComponent<UIButton>().isEnabled);
		}

		// DAILY_LOGIN: the menu's stamp button opens the attendance with its days' rewards; while
		// today's stamp is being received the popup can't be closed.
		[Fact]
		public void DailyLogin_MenuStampShowsTheAttendanceRewards()
		{
			server.Register("GET", "/api/attendance/daily", 200,
				"{\"rcv\":true,\"tdr\":2,\"rwd\":[{\"day\":1,\"typ\":\"CURRENCY\",\"id\":10001,\"amt\":100},{\"day\":2,\"typ\":1,\"id\":10003,\"amt\":3}]}");
			OpenMenu();

			Tap("UI Root/Popup/MenuPopup/Info/Grid/DailyStamp");
			// The lobby's own attendance may be showing first; the stamp's reply replaces its days.
			Assert.True(EngineLoop.RunUntil(() => Data<List<DailyAttendanceReward>>("UI Root/Popup/DailyLoginPopup/Info/Grid").Count == 2, 600));

			var days = Data<List<DailyAttendanceReward>>("UI Root/Popup/DailyLoginPopup/Info/Grid");
			Assert.Equal(ItemType.CURRENCY, days[1].type);
			Assert.Equal("3", Active("UI Root/Popup/DailyLoginPopup/Info/Grid/ItemPrefab-1/Amount").GetComponent<UILabel>().text);
			Assert.False(Active("UI Root/Popup/DailyLoginPopup/Info/Frame/Close").GetComponent<UIButton>().isEnabled);
		}

		/// <summary>The menu's profile, its team name button, and the name typed (NGUI's UIInput shows it in its
		/// label, which the popup reads).</summary>
		private static TeamNameChangePopup TypeTeamName(string name)
		{
			OpenMenu();
			Tap("UI Root/Popup/MenuPopup/Info/Grid/UserInfo");
			Tap("UI Root/Popup/UserInfoPopup/Info/TeamInfo/TeamName/ChangeBtn");
			var popup = UIManager.Instance.Popup<TeamNameChangePopup>();
			popup.transform.Find("Info/Input/NameLabel").GetComponent<UILabel>().text = name;
			Type("UI Root/Popup/TeamNameChangePopup/Info/Input", name);
			Tap("UI Root/Popup/TeamNameChangePopup/Info/ConfirmBtn");
			return popup;
		}

		// PROFILE: a team name accepted by the server is the team's name.
		[Fact]
		public void Profile_AcceptedTeamNameIsTheTeamsName()
		{
			server.Register("PUT", "/api/team/name", 200, GameServer.Server.EmptyEnvelope);

			var popup = TypeTeamName("Bears");

			Assert.True(EngineLoop.RunUntil(() => !popup.gameObject.activeSelf));
			Assert.Equal("\"Bears\"", server.Requests.Single(r => r.PathAndAction == "/api/team/name").Body);
			Assert.Equal("Bears", CommonData.team.name);
		}

		// PROFILE: a refused name keeps the old one; the popup shows the server's message itself
		// and the shared error popup stays shut.
		[Fact]
		public void Profile_RefusedTeamNameShowsTheMessageInThePopupOnly()
		{
			server.Register("PUT", "/api/team/name", 400, "{\"cod\":20001,\"msg\":\"taken\",\"eac\":0}");

			var popup = TypeTeamName("Bears");

			var label = popup.transform.Find("Info/ErrorNoticeLabel").GetComponent<UILabel>();
			Assert.True(EngineLoop.RunUntil(() => label.text == "taken"));
			EngineLoop.Run(10);
			Assert.True(popup.gameObject.activeSelf);
			Assert.False(UIManager.Instance.Popup<MessagePopup>().gameObject.activeSelf);
			Assert.Equal("Stub Team", CommonData.team.name);
		}

		// SETTINGS_SUPPORT: the settings popup's push switches; the master switch is on while either
		// child is, and the server push reaches the push SDK.
		[Fact]
		public void SettingsSupport_PushMasterFollowsItsChildSwitches()
		{
			OpenMenu();
			Tap("UI Root/Popup/MenuPopup/Info/Grid/GameSetting");
			const string push = "UI Root/Popup/GameSettingPopup/Info/PUSH/";

			Tap(push + "CheckboxLocalPush");
			Assert.True(Active(push + "CheckboxPush").GetComponent<UIToggle>().value);
			Tap(push + "CheckboxServerPush");

			Assert.False(Active(push + "CheckboxPush").GetComponent<UIToggle>().value);
			Assert.False(new GameSetting().pushEnable);
			Assert.Equal("SetPushNotificationDisabled True", Tapjoy.Calls.Last());
		}

		// COUPON: the typed code is redeemed; the reward's sync reaches the user and its text is shown.
		[Fact]
		public void Coupon_RedeemedCodeSyncsTheRewardAndShowsItsText()
		{
			server.Register("POST", "/api/coupon?action=redeem", 200,
				"{\"rst\":{\"txt\":\"100 gold\",\"itm\":[{\"id\":1,\"typ\":1,\"amt\":100}]},\"snc\":[{\"pth\":\"user/gold\",\"mtd\":0,\"val\":1100}]}");
			OpenMenu();

			Tap("UI Root/Popup/MenuPopup/Info/Grid/Coupon");
			Type("UI Root/Popup/CouponPopup/Info/Input", "SPRING");
			Tap("UI Root/Popup/CouponPopup/Info/ConfirmBtn");

			var toast = UIManager.Instance.Popup<ToastMessagePopup>();
			Assert.True(EngineLoop.RunUntil(() => toast.gameObject.activeSelf));
			Assert.Equal("\"SPRING\"", server.Requests.Single(r => r.PathAndAction == "/api/coupon?action=redeem").Body);
			Assert.Equal(1100, CommonData.user.gold);
			Assert.Contains(toast.GetComponentsInChildren<UILabel>(), l => l.text == "100 gold");
		}
	}
}
