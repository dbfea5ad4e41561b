namespace Valvador
{
    using System.Collections.Generic;

    using BRIDEREN;
    using UnityEngine;

    using HttpUtils = HttpApiUtils;

    public static class HttpApi
    {
        /// <summary>
        /// Runs once, before the first member of HttpApi is used. Calls made through other classes
        /// before that touch HttpApi would not see these settings.
        /// </summary>
        static HttpApi()
        {
            // DataHttp shares ApiRoot, so the paths given below are relative to "/api".
            DataHttp.ApiRoot = HttpApi.ApiRoot;

            // All three sync paths map to CommonData. A response from user, team or players is
            // expected to update the same shared data.
            DataHttp.AddSyncPath(typeof(CommonData), "user");
            DataHttp.AddSyncPath(typeof(CommonData), "team");
            DataHttp.AddSyncPath(typeof(CommonData), "players");

            // Init httprequest factory
            HttpRequestFactory.Timeout = 10000;
        }

        public const string ApiRoot = "/api";

        public const string UserApiPath = "/user";

        public const string TeamApiPath = "/team";

        public const string PlayersApiPath = "/players";

        public const string PlayerOriginsApiPath = "/playerOrigins";

        public const string ShopApiPath = "/shop";

        public const string SessionHeaderName = "X-Mpro-Session";

        public const string SignatureHeaderName = "X-Kbm-Envelope";

        /// <summary>
        /// Starts an unauthenticated session header. The OS type is fixed to ANDROID here, and
        /// asset hash defaults to empty when none is known yet.
        /// </summary>
        public static void InitSessionHeader(string assetHash = "")
        {
            InitSessionHeader(new Session
            {
                osType = OsType.ANDROID,
                clientVersion = BuildPhaseSetting.Instance.appVersion,
                assetHash = assetHash
            });
        }

        public static void InitSessionHeader(Session session)
        {
            // The session is serialized to JSON and stored as a header for every request to
            // ApiHost. The trailing true is passed through to HttpApiUtils.
            HttpUtils.SetRequestHeaderJson(BuildPhaseSetting.ApiHost, SessionHeaderName, session, true);
        }

        /// <summary>
        /// Takes the session the server issued, from a finished login response, and uses it from
        /// then on in place of the client-built one.
        /// </summary>
        public static void InitSessionHeader(HttpRequest req)
        {
            var session = req.GetResponseHeader(SessionHeaderName);
            // The session header is set even when the response lacks it. In that case it is set to
            // whatever GetResponseHeader returned.
            HttpRequestFactory.SetHeader(BuildPhaseSetting.ApiHost, SessionHeaderName, session);
            var setCookie = req.GetResponseHeader("Set-Cookie");
            // Cookie is only replaced when Set-Cookie is present, so an existing cookie survives a
            // response that doesn't set one. Only the raw header is copied, so with several
            // cookies or attributes the whole string is sent back as is.
            if (!string.IsNullOrEmpty(setCookie))
            {
                HttpRequestFactory.SetHeader(BuildPhaseSetting.ApiHost, "Cookie", setCookie);
            }
        }

        /// <summary>
        /// Attached to login requests. It may run on every state change, but acts only while
        /// ResultState is OK.
        /// </summary>
        private static void CommonLoginStateChangeHandler(HttpRequest req)
        {
            // Headers are updated before OnLogin so UI code reacting to login already sends the
            // new session. Swapping the order would let its first requests go out with the old
            // header.
            if (req.ResultState.IsOK())
            {
                InitSessionHeader(req);
                NPBUIManager.OnLogin();
            }
        }

        #region HttpApi

        #region 업적

        /// <summary>
        /// 업적 정보 조회
        /// </summary>
        public static HttpRequest GetAchievementTop()
        {
            return HttpUtils.Get<AchievementTop>("/achievement");
        }

        /// <summary>
        /// 업적 보상 수령
        /// </summary>
        public static HttpRequest PostReceiveAchievementReward(int achievementId)
        {
            return HttpUtils.Post<AchievementRewardResult>(
                string.Format("/achievement/{0}", achievementId),
                "reward");
        }

        /// <summary>
        /// 업적 보상 일괄 수령
        /// </summary>
        public static HttpRequest PostReceiveAchievementRewardAll(List<int> achievementIds)
        {
            return HttpUtils.Post<AchievementRewardResult>("/achievement", "rewardAll",
                achievementIds);
        }

        /// <summary>
        /// 업적 의 SNS 공유.
        /// </summary>
        public static HttpRequest PostAchievementSNS(AchievementSns snsType)
        {
            return HttpUtils.Post<AchievementRewardResult>(
                string.Format("/achievement/sns/{0}", snsType), "sns");
        }

        /// <summary>
        /// 업적 직접 업데이트.
        /// </summary>
        public static HttpRequest PostTestUpdateAchievement(int achievementDetailId)
        {
            return HttpUtils.Post<AchievementRewardResult>(
                string.Format("/achievement/dev/{0}", achievementDetailId), "updateDev");
        }
        #endregion

        #region 클랜

        /// <summary>
        /// 검색 대상 클랜 리스트 (자기 팀, 나의 클랜도 제외된 리스트)
        /// </summary>
        public static HttpRequest GetClanList()
        {
            return HttpUtils.Get<ClanListModel>("/clan/list");
        }

        /// <summary>
        /// 전체 클랜의 리스트
        /// </summary>
        public static HttpRequest GetClanListAll()
        {
            return HttpUtils.Get<ClanListModel>("/clan/list/all");
        }

        /// <summary>
        /// 내가 소속된 클랜의 정보 가져오기
        /// </summary>
        public static HttpRequest GetMyClanTop()
        {
            // Reads the clan through a POST with the "read" action rather than a GET, as the lobby
            // and shop reads also do.
            return HttpUtils.Post<ClanTop>("/clan/my", "read");
        }

        /// <summary>
        /// 클랜생성
        /// </summary>
        public static HttpRequest PostCreateClan(ClanCreationParam param)
        {
            return HttpUtils.Post<ClanTop>("/clan", "create", param);
        }

        /// <summary>
        /// 클랜 조회 - Id 검색
        /// </summary>
        public static HttpRequest GetSearchClan_Id(long clanId)
        {
            return HttpUtils.Get<Clan>(string.Format("/clan/{0}", clanId));
        }

        /// <summary>
        /// 클랜 조회 - 이름 검색
        /// </summary>
        public static HttpRequest GetSearchClan_Name(string clanName)
        {
            return HttpUtils.Post<List<Clan>>("/clan", "clanSearchByName", clanName);
        }

        /// <summary>
        /// 클랜 멤버 조회
        /// </summary>
        public static HttpRequest GetSearchClanMembers(long clanId)
        {
            return HttpUtils.Get<List<ClanMember>>(string.Format("/clan/{0}/members", clanId));
        }

        /// <summary>
        /// 클랜 가입신청
        /// </summary>
        public static HttpRequest PostJoinClan(long clanId)
        {
            return HttpUtils.Post<ClanTop>(string.Format("/clan/{0}", clanId), "join");
        }

        /// <summary>
        /// 클랜 가입신청 취소
        /// </summary>
        public static HttpRequest PostJoinClanCancel(long clanId)
        {
            return HttpUtils.Post<Clan>(string.Format("/clan/{0}", clanId), "joinCancel");
        }

        /// <summary>
        /// 클랜 공지사항 수정
        /// </summary>
        public static HttpRequest PostModifyClanNotice(string notice)
        {
            return HttpUtils.Post<Clan>("/clan/notice", "modify",
                notice);
        }

        /// <summary>
        /// 클랜 설정 변경
        /// </summary>
        public static HttpRequest PostManagementClan(ClanManagementParam param)
        {
            return HttpUtils.Post<Clan>("/clan/management", "modify",
                param);
        }

        /// <summary>
        /// 클랜장 위임
        /// </summary>
        public static HttpRequest PostDelegateClanMember(long userId)
        {
            return HttpUtils.Post("/clan", "delegate", userId);
        }

        /// <summary>
        /// 클랜 부장 해제
        /// </summary>
        public static HttpRequest PostDemoteClanMember(long userId)
        {
            return HttpUtils.Post("/clan", "demote", userId);
        }

        /// <summary>
        /// 클랜 부장 임명
        /// </summary>
        public static HttpRequest PostPromoteClanMember(long userId)
        {
            return HttpUtils.Post("/clan", "promote", userId);
        }

        /// <summary>
        /// 강제 탈퇴
        /// </summary>
        public static HttpRequest PostKickClanMember(long userId)
        {
            return HttpUtils.Post("/clan", "kick", userId);
        }

        /// <summary>
        /// 클랜 탈퇴
        /// </summary>
        public static HttpRequest PostLeaveClan()
        {
            return HttpUtils.Post("/clan", "leave");
        }

        /// <summary>
        /// 현재 가입 신청한 멤버들 리스트
        /// </summary>
        public static HttpRequest GetRequestClanMembers()
        {
            return HttpUtils.Get<List<ClanMember>>("/clan/request");
        }

        /// <summary>
        /// 클랜 가입신청 수락
        /// </summary>
        public static HttpRequest PostRequestAcceptClanMember(long userId)
        {
            return HttpUtils.Post("/clan/request", "accept", userId);
        }

        /// <summary>
        /// 클랜 가입신청 거절
        /// </summary>
        public static HttpRequest PostRequestRejectClanMember(long userId)
        {
            return HttpUtils.Post("/clan/request", "reject", userId);
        }

        /// <summary>
        /// 인증 Id 기반 팀명 검색
        /// </summary>
        public static HttpRequest PostSearchClan_AuthId(string authId)
        {
            return HttpUtils.Post<ClanMember>("/clan", "authIdSearch", authId);
        }

        /// <summary>
        /// 팀명 기반 검색
        /// </summary>
        public static HttpRequest PostSearchClan_TeamName(string teamName)
        {
            return HttpUtils.Post<List<ClanMember>>("/clan", "nameSearch", teamName);
        }

        /// <summary>
        /// 클랜원 초대
        /// </summary>
        public static HttpRequest PostInviteClanMember(long teamId)
        {
            return HttpUtils.Post("/clan", "invite", teamId);
        }

        /// <summary>
        /// 클랜원 초대 취소
        /// </summary>
        public static HttpRequest PostInviteCancelClanMember(long teamId)
        {
            return HttpUtils.Post("/clan", "inviteCancel", teamId);
        }

        /// <summary>
        /// 클랜 초대 수락
        /// </summary>
        public static HttpRequest PostInviteAcceptClanMember()
        {
            return HttpUtils.Post("/clan", "inviteAccept");
        }

        /// <summary>
        /// 클랜 초대 거절
        /// </summary>
        public static HttpRequest PostInviteRejectClanMember()
        {
            return HttpUtils.Post("/clan", "inviteReject");
        }

        /// <summary>
        /// 클랜 상점 불러오기
        /// </summary>
        public static HttpRequest PostClanShopList()
        {
            return HttpUtils.Post<ClanShopTop>("/clan/shop/item", "read");
        }

        /// <summary>
        /// 클랜 미션 정보 조회
        /// </summary>
        public static HttpRequest GetClanMissions()
        {
            return HttpUtils.Get<List<ClanMissionState>>("/clan/missions");
        }

        /// <summary>
        /// 클랜 미션 보상 수령
        /// </summary>
        public static HttpRequest PostClanMissionRewardReceive(int missionId)
        {
            return HttpUtils.Post<ClanMissionRewardReceivedResult>(
                string.Format("/clan/missions/{0}/reward", missionId), "receive");
        }

        /// <summary>
        /// 클랜 단톡방 URL 수정
        /// </summary>
        public static HttpRequest PostModifyClanChatUrl(string chatUrl)
        {
            return HttpUtils.Post("/clan/chatUrl", "modify", chatUrl);
        }

        #endregion


        public static HttpRequest PostAssetInfo()
        {
            return HttpUtils.Post<AssetInfo>("/asset", "check");
        }

        public static HttpRequest PostInit(System.Action<HttpRequest> errorHandler)
        {
            var req = HttpUtils.Post<AppPackageInfo>("/init", "read");
            req.SetCustomErrorHandler(errorHandler);
            return req;
        }

        public static HttpRequest RegisterPvPLineup()
        {
            return HttpUtils.Post<string>("/pvp/lineup", "register");
        }


        #region 이벤트 브릿지 API
        /// <summary>
        /// 이벤트모드 배너 목록
        /// </summary>
        public static HttpRequest GetEventModeBridge()
        {
            return HttpUtils.Get<List<EventModeBridge>>("/event/bridges");
        }
        /// <summary>
        /// 빙고 정보 요청
        /// </summary>
        public static HttpRequest GetEventBingo()
        {
            return HttpUtils.Get<UserBingo>("/event/bingo");
        }
        /// <summary>
        /// 빙고 점수 획득
        /// </summary>
        public static HttpRequest PostBingo(int number, BingoPointType type)
        {
            return HttpUtils.Post<BingoResult>(string.Format("/event/bingo/{0}/{1}", type, number), "insert");
        }
        /// <summary>
        /// 빙고 포인트 획득 - 개발용
        /// </summary>
        public static HttpRequest PostDevBingoPoint()
        {
            return HttpUtils.Post<UserBingo>("/event/bingo/point", "updateDev");
        }
        #endregion


        #region 친구

        /// <summary>
        /// 친구 데이터 가져오기
        /// </summary>
        public static HttpRequest GetFriendViewData(FriendTab tab)
        {
            // The enum is placed in the path by its name via ToString, so renaming a FriendTab
            // member changes the URL. The same holds for the other enums interpolated into paths
            // below.
            return HttpUtils.Get<FriendViewResponse>($"/friends/{tab}");
        }

        /// <summary>
        /// 친구 신청 보내기
        /// </summary>
        public static HttpRequest SendFriendRequest(string friendId)
        {
            return HttpUtils.Post<List<FriendData>>("/friends", "request", friendId);
        }

        /// <summary>
        /// 보낸 친구 신청 취소하기
        /// </summary>
        public static HttpRequest CancelSentFriendRequest(string friendId)
        {
            return HttpUtils.Post("/friends", "requestCancel", friendId);
        }

        /// <summary>
        /// 친구 삭제
        /// </summary>
        public static HttpRequest DeleteFriend(string friendId)
        {
            return HttpUtils.Post("/friends", "remove", friendId);
        }

        /// <summary>
        /// 친구 검색
        /// </summary>
        public static HttpRequest SearchFriend(FriendSearchParam friendSearchParam)
        {
            return HttpUtils.Post<List<FriendData>>("/friends", "search", friendSearchParam);
        }

        /// <summary>
        /// 친구 신청 수락
        /// </summary>
        public static HttpRequest AcceptFriendRequest(string friendId)
        {
            return HttpUtils.Post<List<FriendData>>("/friends", "accept", friendId);
        }

        /// <summary>
        /// 친구 신청 거절
        /// ( 신청받은 목록에서 본인)
        /// </summary>
        public static HttpRequest RejectFriendRequest(string friendId)
        {
            return HttpUtils.Post("/friends", "reject", friendId);
        }

        /// <summary>
        /// 친구 신청 전체 거절
        /// </summary>
        public static HttpRequest RejectAllFriendRequest()
        {
            return HttpUtils.Post("/friends", "rejectAll");
        }

        /// <summary>
        /// friend 에게 공 보내기
        /// </summary>
        public static HttpRequest SendFriendBall(string friendId)
        {
            return HttpUtils.Post("/friends", "presentBall", friendId);
        }

        /// <summary>
        /// 친구가 보낸 공 받기
        /// </summary>
        public static HttpRequest ReceiveFriendBall(string friendId)
        {
            return HttpUtils.Post("/friends", "receiveBall", friendId);
        }

        /// <summary>
        /// 친구가 보낸 공 전체 받기
        /// </summary>
        public static HttpRequest ReceiveAllFriendsBall()
        {
            return HttpUtils.Post<List<FriendData>>("/friends", "receiveBallAll");
        }

        /// <summary>
        /// friend 목록에 있는 모든 친구에게 공 보내기
        /// </summary>
        public static HttpRequest SendAllFriendBall()
        {
            return HttpUtils.Post<List<FriendData>>("/friends", "presentBallAll");
        }

        /// <summary>
        /// 보낸 친구신청도 모두 취소
        /// </summary>
        public static HttpRequest CancelAllSentRequest()
        {
            return HttpUtils.Post("/friends", "requestCancelAll");
        }

        #endregion

        #region 뽑기

        /// <summary>
        /// 개발용 DEV 뽑기
        /// </summary>
        public static HttpRequest PostDevGacha(int count)
        {
            return HttpUtils.Post<List<Player>>("/gacha", "devGacha", count);
        }

        /// <summary>
        /// 뽑기 정보
        /// </summary>
        public static HttpRequest PostGachaInfos()
        {
            return HttpUtils.Post<GachaProductRespone>("/gacha", "read");
        }

        /// <summary>
        /// 뽑기 구매
        /// </summary>
        public static HttpRequest PostGachaBuy(GachaObtainParams obtainParams)
        {
            return HttpUtils.Post<List<Player>>("/gacha", "buy", obtainParams);
        }

        /// <summary>
        /// 튜토리얼 뽑기 정보 요청
        /// </summary>
        public static HttpRequest PostTutorialGachaInfos()
        {
            return HttpUtils.Post<GachaProductRespone>("/gacha", "readTutorial");
        }

        /// <summary>
        /// 연습경기용 뽑기
        /// </summary>
        public static HttpRequest PostPracticeGacha()
        {
            return HttpUtils.Post<PlayerOrigin>("/gacha", "practice");
        }

        /// <summary>
        /// 튜토뽑기구매
        /// </summary>
        public static HttpRequest PostTutorialGachaBuy()
        {
            return HttpUtils.Post<GachaProductRespone_Tutorial>("/gacha", "tutorial");
        }

        #endregion

        #region 명예의 전당

        /// <summary>
        /// 명예의 전당 리스트
        /// </summary>
        public static HttpRequest GetHallOfFameList(Season season)
        {
            return HttpUtils.Get<List<long>>($"/hallOfFame/{season}/list");
        }

        /// <summary>
        /// 명예의 전당 보상
        /// </summary>
        public static HttpRequest GetHallOfFameRewardInfo(long playerId)
        {
            return HttpUtils.Get<List<Item>>($"/hallOfFame/reward/{playerId}");
        }

        /// <summary>
        /// 명예의 전당으로 이동
        /// </summary>
        public static HttpRequest PostRegisterHallOfFame(long playerId)
        {
            return HttpUtils.Post($"/hallOfFame/{playerId}", "register");
        }

        /// <summary>
        /// 명예의 전당 보상정보
        /// </summary>
        public static HttpRequest GetHallOfFameRewardList()
        {
            return HttpUtils.Get<List<HallOfFameReward>>($"/hallOfFame/rewards");
        }
        #endregion

        /// <summary>
        /// Lineup 정보
        /// </summary>
        public static HttpRequest PostTeamLineupInfo(long teamId, LineupInfoParam param, LineupType lineupType)
        {
            return HttpUtils.Post<TeamLineupResponse>(string.Format("/info/teams/{0}/lineup/{1}", teamId, lineupType), "read", param);
        }

        #region Lineup

        /// <summary>
        /// 정보 조회
        /// </summary>
        public static HttpRequest GetLineup(LineupType lineupType)
        {
            return HttpUtils.Get<LineupRespone>(string.Format("/lineup/{0}", lineupType));
        }

        /// <summary>
        /// 로비에서 라인업 조회
        /// </summary>
        public static HttpRequest PostLineup(LineupType lineupType)
        {
            return HttpUtils.Post<LineupRespone>(string.Format("/lineup/{0}", lineupType), "read");
        }

        /// <summary>
        /// 라인업 수정
        /// </summary>
        public static HttpRequest PostModifyLineup(LineupType lineupType, List<LineupPlayer> lineupPlayers)
        {
            return HttpUtils.Post<Lineup>(string.Format("/lineup/{0}", lineupType), "modify", lineupPlayers);
        }

        /// <summary>
        /// 이벤트 모드 라인업 삭제
        /// </summary>
        public static HttpRequest PostRemoveEventLineup(LineupType lineupType)
        {
            return HttpUtils.Post<Lineup>(string.Format("/lineup/{0}", lineupType), "remove");
        }

        public static HttpRequest PostCheckAutoLineup(LineupType lineupType, AutoLineupType autoLineupType)
        {
            return HttpUtils.Post<Lineup>(string.Format("/lineup/{0}/{1}", lineupType, autoLineupType), "autoLineupCheck");
        }

        #endregion

        #region Lobby

        /// <summary>
        /// 로비 정보 받아오기
        /// </summary>
        public static HttpRequest PostLobby()
        {
            return HttpUtils.Post<Lobby>("/lobby", "read");
        }
        #endregion

        #region 모드 브릿지
        /// <summary>
        /// 모드브릿지
        /// </summary>
        public static HttpRequest GetModeBridge()
        {
            return HttpUtils.Get<ModeBridge>("/mode/bridge");
        }
        #endregion

        #region 튜토리얼

        /// <summary>
        /// 다음 튜토 단계로
        /// </summary>
        public static HttpRequest PostNextTutorialStep()
        {
            return HttpUtils.Post("/user/tutorial", "pass");
        }

        public static HttpRequest PostIngameTutorial()
        {
            return HttpUtils.Post<SimpleIngame>("/user/tutorial/ingame", "start");
        }

        #endregion

        #region 승급전
        /// <summary>
        /// 승급전 클리어
        /// </summary>
        public static HttpRequest PostPromoteGuide(PromoteGuideType type)
        {
            return HttpUtils.Post<PromoteGuide>($"/promoteGuide/{type}", "clear");
        }
        /// <summary>
        /// 승급전 보상 받기
        /// </summary>
        public static HttpRequest PostPromoteGuideReward()
        {
            return HttpUtils.Post<Item>($"/promoteGuide", "reward");
        }
        #endregion
        #region 임시 승급전
        /// 승급전 보상 받기
        public static HttpRequest PostPromoteGuideTempReward(PromoteGuideType type)
        {
            return HttpUtils.Post<PromoteGuideReward>($"/promoteGuide/{type}", "reward");
        }
        /// 승급전 초기화
        public static HttpRequest PostPromoteGuideApplyReward(PromoteGuideType type, List<PlayerSkillBlockSlot> blocks = null)
        {
            // A null list is replaced with an empty one so the body is always a JSON array and
            // never null.
            if (blocks == null)
                blocks = new List<PlayerSkillBlockSlot>();
            return HttpUtils.Post<PromoteGuideApplyRespone>($"/promoteGuide/{type}", "execute", blocks);
        }
        #endregion

        #region 알림

        /// <summary>
        /// 알림 설정 조회
        /// </summary>
        public static HttpRequest GetUserNotification()
        {
            return HttpUtils.Get<UserNotification>("/notification");
        }

        /// <summary>
        /// 알림 설정 변경
        /// </summary>
        public static HttpRequest PostSetUserNotification(NotificationType type)
        {
            return HttpUtils.Post($"/notification/{type}", "set");
        }

        #endregion

        #region 로비

        public static HttpRequest PostLobbyDev(int day)
        {
            return HttpUtils.Post<Lobby>($"/lobby/{day}", "read");
        }

        #endregion


        #region 보상

        /// <summary>
        /// 일일출석부
        /// </summary>
        public static HttpRequest GetDailyAttendance()
        {
            return HttpUtils.Get<DailyAttendanceRewards>($"/attendance/daily");
        }
        /// <summary>
        /// 로그인 이벤트
        /// </summary>
        public static HttpRequest GetLoginEventInfo()
        {
            return HttpUtils.Get<LoginEventRewards>($"/attendance/loginEvent");
        }

        #endregion

        #region 팀

        /// <summary>
        /// 팀의 엠블럼 리스트
        /// </summary>
        public static HttpRequest GetEmblemList()
        {
            return HttpUtils.Get<List<EmblemItem>>($"/team/emblems");
        }
        /// <summary>
        /// 팀 엠블럼 바꾸기
        /// </summary>
        public static HttpRequest ChangeEmblem(long id)
        {
            return HttpUtils.Put("/team/emblem", id);
        }

        /// <summary>
        /// 팀 바꾸기
        /// </summary>
        public static HttpRequest ChangeTeam(TeamOrigin team)
        {
            return HttpUtils.Put("/team/preferedTeam", team);
        }

        /// <summary>
        /// 팀 이름 바꾸기 - 원래 있던 닉네임 라우터를 흡수함
        /// </summary>
        public static HttpRequest ChangeTeamName(string name)
        {
            return HttpUtils.Put("/team/name", name);
        }
        #endregion

        #region 쿠폰

        /// <summary>
        /// 쿠폰 코드 입력
        /// </summary>
        public static HttpRequest PostCouponCode(string code)
        {
            return HttpUtils.Post<CouponRedeemResult>("/coupon", "redeem", code);
        }

        #endregion

        #region 우편

        /// <summary>
        /// 우편 리스트 받아옴
        /// </summary>
        public static HttpRequest GetMailList()
        {
            return HttpUtils.Get<MailRespone>("/mails");
        }

        /// <summary>
        /// 우편 하나 수령 받음
        /// </summary>
        public static HttpRequest PostReceiveOne(long mailId)
        {
            return HttpUtils.Post<MailReciveOneContainer>($"/mails/{mailId}", "receiveOne");
        }
        /// 우편 타입으로 수령 
        public static HttpRequest PostReceiveAll(MailType mailType)
        {
            return HttpUtils.Post<MailReciveAllContainer>($"/mails/{mailType}", "receiveAll");
        }
        /// <summary>
        /// 선수카드 타입
        /// </summary>
        public static HttpRequest PostReceivePlayerCard(long mailId)
        {
            return HttpUtils.Post<MailReciveOneContainer>($"/mails/{mailId}", "receivePlayerCard");
        }
        /// <summary>
        /// 로커 확장 우편 수령
        /// </summary>
        public static HttpRequest PostReceiveLockerExpansion(long mailId)
        {
            return HttpUtils.Post<List<Mail>>($"/mails/{mailId}", "receiveLockerExpansion");
        }

        /// <summary>
        /// 보상 타입에 따른 우편 즉시 수령
        /// </summary>
        public static HttpRequest PostReceiveRandomItemAll(int itemId)
        {
            return HttpUtils.Post<MailReciveOneContainer>($"/mails/{itemId}", "receiveRandomItemAll");
        }
        /// <summary>
        /// 우편 테스트 - 개발용
        /// </summary>
        public static HttpRequest PostDevSendMail()
        {
            return HttpUtils.Post<List<Mail>>("/mails", "sendAll");
        }
        /// <summary>
        /// 보상으로 소속 변경
        /// </summary>
        public static HttpRequest ChangePrefecture(long mailId, Prefecture prefecture)
        {
            return HttpUtils.Post<MailReciveOneContainer>($"/mails/{mailId}", "receiveChangeBase", prefecture);
        }
        #endregion

        #region 일일 미션

        /// <summary>
        /// 미션 정보조회
        /// </summary>
        public static HttpRequest GetMissionInfo()
        {
            return HttpUtils.Get<List<MissionState>>("/mission/daily");
        }

        /// <summary>
        /// 미션 보상 수령
        /// </summary>
        public static HttpRequest PostReceiveMissionReward(int missionId)
        {
            return HttpUtils.Post<Item>($"/mission/daily/{missionId}/reward", "receive");
        }
        /// <summary>
        /// 우편으로 미션보상 일괄 수령
        /// </summary>
        public static HttpRequest PostReceiveAllMissionReward()
        {
            return HttpUtils.Post<List<Item>>("/mission/daily/reward", "receiveAll");
        }

        /// <summary>
        /// 미션 목표 직접 달성 - 개발용
        /// </summary>
        public static HttpRequest PostDevMissionProgress(int missionId)
        {
            return HttpUtils.Post($"/mission/daily/{missionId}", "updateDev");
        }

        #endregion


        #region 전국 대회

        /// <summary>
        /// 자신의 소속 선수 리스트를 받아오기
        /// </summary>
        public static HttpRequest GetNationalTeamOriginPlayers(Prefecture prefecture)
        {
            return HttpUtils.Get<List<long>>($"/nationalBattle/{prefecture}/players");
        }

        /// <summary>
        ///  전국 대회 참가
        /// </summary>
        public static HttpRequest PostJoinNationalBattle(Prefecture prefecture)
        {
            return HttpUtils.Post<NationalBattleTop>("/nationalBattle", "join", prefecture);
        }

        /// <summary>
        /// 전국대회 TOP 화면 조회
        /// </summary>
        public static HttpRequest PostNationalBattleTop()
        {
            return HttpUtils.Post<NationalBattleTop>("/nationalBattle/top", "read");
        }

        /// <summary>
        /// 전국대회 TOP 화면 종합 랭킹
        /// </summary>
        public static HttpRequest GetNationalBattleRanking()
        {
            return HttpUtils.Get<NationalBattleRankingResult>("/nationalBattle/rank/total");
        }

        /// <summary>
        /// 전국대회 TOP 화면 도도부현 랭킹
        /// </summary>
        public static HttpRequest GetNationalBattleRankingProvince(PrefectureProvince province)
        {
            // Explicit ToString. This gives the same path as plain interpolation would, which is
            // the member name.
            return HttpUtils.Get<NationalBattleRankingResult>($"/nationalBattle/rank/{province.ToString()}");
        }

        /// <summary>
        /// 전국대회 TOP 화면 내 순위
        /// </summary>
        public static HttpRequest GetNationalBattleRankingMine()
        {
            return HttpUtils.Get<NationalBattleRankingResult>("/nationalBattle/rank/environs");
        }

        /// <summary>
        /// 전국대회 게임 상대 선정
        /// </summary>
        public static HttpRequest PostNationalBattleGameMatch()
        {
            return HttpUtils.Post<NationalBattleOverview>("/nationalBattle/game", "match");
        }


        /// <summary>
        /// 전국대회 게임정보 및 남은 게임횟수 조회 (waiting 없음)
        /// </summary>
        public static HttpRequest GetNationalBattleOverview()
        {
            return HttpUtils.Get<NationalBattleOverview>("/nationalBattle/game/overview");
        }

        /// <summary>
        /// 전국대회 경기 시작
        /// </summary>
        public static HttpRequest PostNationalBattleGameStart(bool buff)
        {
            return HttpUtils.Post<SimpleIngame>("/nationalBattle/game", "start", buff);
        }

        /// <summary>
        /// (Cheat) 전국대회 경기 시작(선공/후공 결정전)
        /// </summary>
        public static HttpRequest PostNationalBattleGameStartDecision(bool buff, GameDecision decision)
        {
            return HttpUtils.Post<SimpleIngame>($"/nationalBattle/game/cheat/decision/{decision}", "start", buff);
        }

        /// <summary>
        /// 전국대회 전략 선택
        /// </summary>
        public static HttpRequest Post_NB_Tactics(int paNum, PaTactics tactics)
        {
            // This tactics call uses PostWithSignature, which signs the request. Nearby tactics
            // calls differ on this: the exhibition one uses plain Post, and the star challenge one
            // signs.
            return HttpUtils.PostWithSignature<List<PlateAppearance>>($"/nationalBattle/game/ingame/pas/{paNum}", "tactics", tactics);
        }

        /// <summary>
        /// 전국대회 경기 종료
        /// </summary>
        public static HttpRequest Post_NB_GameEnd()
        {
            return HttpUtils.Post<NationalBattleGameResultRespone>("/nationalBattle/game", "end");
        }
        /// <summary>
        /// 전국대회 보유 보상 정보 조회
        /// </summary>
        public static HttpRequest GetNationalBattleRewardInfo()
        {
            return HttpUtils.Get<NationalBattleRewardInfo>("/nationalBattle/rewards/info");
        }

        /// <summary>
        ///  전국대회 레벨 상세 정보 조회
        /// </summary>
        public static HttpRequest GetNationalBattleLevelDetailInfo()
        {
            return HttpUtils.Get<List<NationalBattleLevelInfo>>("/nationalBattle/level/info");
        }

        /// <summary>
        /// 팀 랭킹 프로세스 체크
        /// </summary>
        public static HttpRequest GetRankProcessWarning()
        {
            return HttpUtils.Get<Dictionary<string, object>>("/nationalBattle/rankProcessWarning");
        }

        /// <summary>
        /// 게임 점수 댓가 보상 받기
        /// </summary>
        public static HttpRequest Post_NB_GetGPReward(int seq)
        {
            return HttpUtils.Post<List<Item>>($"/nationalBattle/rewards/gamePointReward/{seq}", "receive");
        }
        #endregion


        #region 공식리그
        /// <summary>
        /// 공식 리그 참가
        /// </summary>
        public static HttpRequest PostOF_Join()
        {
            return HttpUtils.Post<OfficialLeagueSummary>($"/officialLeague", "join");
        }

        /// <summary>
        /// 공식리그 브릿지 조회
        /// </summary>
        public static HttpRequest PostOF_BridgePageInfo()
        {
            return HttpUtils.Post<OfficialLeagueSummary>($"/officialLeague/summary", "read");
        }

        /// <summary>
        /// 공식리그 순위 정보 조회
        /// </summary>
        public static HttpRequest PostOF_ScheduleTop()
        {
            return HttpUtils.Post<OfficialLeagueTopRespone>($"/officialLeague/top", "read");
        }

        /// <summary>
        /// 공식리그 선수 리포트 조회
        /// </summary>
        public static HttpRequest GetOF_PlayerStats()
        {
            return HttpUtils.Get<List<LeaguePlayerStats>>($"/officialLeague/leaguePlayerStats");
        }

        /// <summary>
        /// 공식리그 팀 스탯 조회
        /// </summary>
        public static HttpRequest GetOF_Standings()
        {
            return HttpUtils.Get<Dictionary<OfficialLeagueGroup, StandingData>>($"/officialLeague/standings");
        }

        /// <summary>
        /// 구단운영 조회
        /// </summary>
        public static HttpRequest GetOF_Operation()
        {
            return HttpUtils.Get<OfficialLeagueOperation>($"/officialLeague/operation");
        }
        /// <summary>
        /// 구단운영 다음주 레벨 적용 
        /// </summary>
        public static HttpRequest PostOF_OperationChangeLevel(LeagueOperationApplyType operationApplyType)
        {
            return HttpUtils.Post<OfficialLeagueOperation>($"/officialLeague/operation/{operationApplyType}", "modify");
        }

        /// <summary>
        /// 구단운영 적용
        /// </summary>
        public static HttpRequest PostOF_OperationApply(LeagueOperationType operationType)
        {
            return HttpUtils.Post<OfficialLeagueOperation>($"/officialLeague/operation/{operationType}", "apply");
        }


        /// <summary>
        /// 팀 강화(공식리그 팀 트레이닝) 조회
        /// </summary>
        public static HttpRequest GetOF_TeamTraining()
        {
            return HttpUtils.Get<OfficialLeagueTeamTraining>($"/officialLeague/teamTraining");
        }

        /// <summary>
        /// 팀 강화(공식리그 팀 트레이닝) 신청
        /// </summary>
        public static HttpRequest PostOF_TeamTrainingApply(PlayerAbility trainingAbility)
        {
            return HttpUtils.Post<OfficialLeagueTeamTraining>($"/officialLeague/teamTraining", "training", trainingAbility);
        }

        /// <summary>
        /// 팀 강화(공식리그 팀 트레이닝) 일괄 리셋
        /// </summary>
        public static HttpRequest PostOF_TeamTrainingReset()
        {
            return HttpUtils.Post<OfficialLeagueTeamTraining>($"/officialLeague/teamTraining", "reset");
        }

        /// <summary>
        /// 게임 결과 조회
        /// </summary>
        public static HttpRequest PostOF_GameOverview(OfficialLeagueGameOverviewParam param)
        {
            return HttpUtils.Post<List<OfficialLeagueGameOverview>>($"/officialLeague/games/overview", "read", param);
        }

        /// <summary>
        /// 공식 리그 게임 경기 기록 조회
        /// </summary>
        public static HttpRequest GetOF_GameRecord(long gameId)
        {
            return HttpUtils.Get<OfficialLeagueGameRecord>($"/officialLeague/games/{gameId}/record");
        }

        /// <summary>
        /// 공식 리그의 리포트 
        /// </summary>
        public static HttpRequest GetOF_LeagueReport()
        {
            return HttpUtils.Get<OfficialLeagueReport>($"/officialLeague/report");
        }

        /// <summary>
        /// 공식 리그 연습 경기 입장정보
        /// </summary>
        public static HttpRequest GetOF_ExhibitionGameTop()
        {
            return HttpUtils.Get<ExhibitionTop>($"/officialLeague/exhibition/top");
        }

        /// <summary>
        /// 공식 리그 연습 경기 시작
        /// </summary>
        public static HttpRequest PostOF_ExhibitionGameStart(long enemyId, long leagueId)
        {
            return HttpUtils.Post<SimpleIngame>($"/officialLeague/exhibition/game/{enemyId}/{leagueId}", "start");
        }

        /// <summary>
        /// (공식 리그) 연습 게임의 전략 선택
        /// </summary>
        public static HttpRequest PostOF_Exhibition_Tactics(int paNum, PaTactics paTactics)
        {
            return HttpUtils.Post<List<PlateAppearance>>($"/officialLeague/exhibition/game/ingame/pas/{paNum}", "tactics", paTactics);
        }

        /// <summary>
        /// 공식 리그 연습 경기 종료
        /// </summary>
        public static HttpRequest PostOF_Exhibition_GameEnd()
        {
            return HttpUtils.Post<ExhibitionGameResult>($"/officialLeague/exhibition/game", "end");
        }

        /// <summary>
        /// 공식리그 작전/채점 정보 조회
        /// </summary>
        public static HttpRequest GetOF_Tactics()
        {
            return HttpUtils.Get<List<OfficialLeagueGameData>>("/officialLeague/tactics");
        }

        /// <summary>
        /// 공식리그 작전/채점 정보 조회(게임 개별)
        /// </summary>
        public static HttpRequest PostOF_TacticsOverview(List<long> gameIds)
        {
            return HttpUtils.Post<OfficialLeagueTacticsOverview>("/officialLeague/tactics/overview", "read", gameIds);
        }

        /// <summary>
        /// 공식리그 작전/채점 적용
        /// </summary>
        public static HttpRequest PostOF_ApplyTactics(OfficialLeagueTacticsParam param)
        {
            return HttpUtils.Post<List<int>>("/officialLeague/tactics", "apply", param);
        }

        #endregion


        #region 선수카드

        /// <summary>
        /// 웜업(보관대) 리스트
        /// </summary>
        public static HttpRequest GetLockerPlayers()
        {
            // This is the bare "/players" root. Lock, unlock, release, training and mix below
            // differ only by their action on this same path.
            return HttpUtils.Get<List<Player>>(PlayersApiPath);
        }


        /// <summary>
        /// storebox open
        /// </summary>
        public static HttpRequest PostStoreboxSummary()
        {
            return HttpUtils.Post<StoreboxSummaryRespone>("/players/storebox/summary", "read");
        }

        /// <summary>
        /// storebox 선수들을 불러옴
        /// </summary>
        public static HttpRequest GetStoreboxPlayers()
        {
            return HttpUtils.Get<List<Player>>("/players/storebox");
        }

        /// <summary>
        /// storebox 선수들을 정해진 숫자만큼 불러옴
        /// </summary>
        public static HttpRequest PostStoreboxPlayerPull(long[] playerIds)
        {
            return HttpUtils.Post("/players/storebox", "pull", playerIds);
        }

        /// <summary>
        /// 선수카드 잠금
        /// </summary>
        public static HttpRequest PostPlayerLock(long[] playerIds)
        {
            return HttpUtils.Post(PlayersApiPath, "lock", playerIds);
        }

        /// <summary>
        /// 선수카드 잠금 해제
        /// </summary>
        public static HttpRequest PostPlayerUnLock(long[] playerIds)
        {
            return HttpUtils.Post(PlayersApiPath, "unlock", playerIds);
        }

        /// <summary>
        /// 선수카드 방출
        /// </summary>
        public static HttpRequest PostPlayerRelease(long[] playerIds)
        {
            return HttpUtils.Post(PlayersApiPath, "release", playerIds);
        }

        /// <summary>
        /// 선수 상세 정보 보기
        /// </summary>
        public static HttpRequest GetPlayerOriginRecord(long playerOriginId)
        {
            return HttpUtils.Get<PlayerRecord>($"{PlayerOriginsApiPath}/record/{playerOriginId}");
        }

        /// <summary>
        /// 선수 트레이닝
        /// </summary>
        public static HttpRequest PostPlayerTraining(TrainingParam param)
        {
            return HttpUtils.Post<TrainingResult>(PlayersApiPath, "training", param);
        }
        /// <summary>
        /// 트레이닝 초기화 아이템
        /// </summary>
        public static HttpRequest GetRetrainingTickets()
        {
            // Note the singular "/player" here, next to the "/players" used elsewhere. The server
            // routes each one separately.
            return HttpUtils.Get<Item>("/player/retrainingTickets");
        }
        /// <summary>
        /// 트레이닝 초기화 아이템 추가
        /// </summary>
        public static HttpRequest PostAddRetrainingTickets()
        {
            return HttpUtils.Post<Item>("/player/retrainingTickets", "cheat");
        }
        /// <summary>
        /// 트레이닝 티켓(숙성)
        /// </summary>
        public static HttpRequest GetTrainingTickets()
        {
            return HttpUtils.Get<TrainingTicketRespone>("/player/trainingTickets");
        }
        /// <summary>
        /// 트레이닝 티켓 추가(치트)
        /// </summary>
        public static HttpRequest PostAddTrainingTickets()
        {
            return HttpUtils.Post<TrainingTicketRespone>("/player/trainingTickets", "cheat");
        }

        /// <summary>
        /// 보관함의 경험치 사용
        /// </summary>
        public static HttpRequest PostSavedExpUse(long playerId, int exp)
        {
            return HttpUtils.Post($"/players/{playerId}/savedExp", "use", exp);
        }

        public static HttpRequest PostLimitPass(long playerId, PlayerLimitPassParam limitPassParm)
        {
            // This also uses the singular "/player" path.
            return HttpUtils.Post($"/player/{playerId}", "limitPass", limitPassParm);
        }

        /// <summary>
        /// 혹사티켓 내역
        /// </summary>
        public static HttpRequest GetLimitPassTickets()
        {
            return HttpUtils.Get<LimitPassTicketResult>("/player/limitPassTickets");
        }
        /// <summary>
        /// 혹사티켓 추가(치트)
        /// </summary>
        public static HttpRequest PostDevAddLimitPassTickets()
        {
            return HttpUtils.Post<LimitPassTicketResult>("/player/limitPassTickets", "cheat");
        }

        /// <summary>
        /// 스킬 교체 비용 정보
        /// </summary>
        public static HttpRequest GetPlayerSkillReEquipCost()
        {
            return HttpUtils.Get<Item>("/players/skills/equipCost");
        }
        /// <summary>
        /// 스킬 교체
        /// </summary>
        public static HttpRequest PostPlayerSkillEquip(long playerId, long skillId, int slotNum)
        {
            return HttpUtils.Post<PlayerSkill>($"/players/{playerId}/skills/{skillId}/slots/{slotNum}", "equip");
        }

        /// <summary>
        /// 선수 스킬 레벨업 비용 조회
        /// </summary>
        public static HttpRequest GetPlayerSkillUpgradeCost(long playerId, long skillId)
        {
            return HttpUtils.Get<PlayerSkillCostContainer>($"/players/{playerId}/skills/{skillId}/upgradeCost");
        }

        /// <summary>
        /// 믹스 관련정보
        /// </summary>
        public static HttpRequest GetPlayerPlayerMixInfo()
        {
            return HttpUtils.Get<PlayerMixInfos>($"/players/mixInfo");
        }
        /// <summary>
        /// 선수카드 믹스
        /// </summary>
        public static HttpRequest PostPlayerMix(long[] playerIds)
        {
            return HttpUtils.Post<Player>(PlayersApiPath, "mix", playerIds);
        }

        // 선수도감 정보.
        public static HttpRequest GetAcuirePlayerOrigins()
        {
            return HttpUtils.Get<List<long>>($"{PlayersApiPath}/origin/history");
        }

        /// <summary>
        /// 스킬 블럭 저장
        /// </summary>
        public static HttpRequest PostPlayerSkillBlockSave(long playerId, long skillId, List<PlayerSkillBlockSlot> items)
        {
            return HttpUtils.Post<List<PlayerSkillBlockStatus>>($"/players/{playerId}/skills/{skillId}/slot", "save", items);
        }

        /// <summary>
        /// 스킬 블럭 믹스 화면
        /// </summary>
        public static HttpRequest GetPlayerSkillBlockCount()
        {
            return HttpUtils.Get<List<PlayerSkillBlockStatus>>("/players/skills/blocks");
        }

        /// <summary>
        /// 스킬 블럭 믹스 정보
        /// </summary>
        public static HttpRequest GetPlayerSkillBlockMixInfos()
        {
            return HttpUtils.Get<PlayerSkillBlockMixInfos>("/players/skills/blocks/mixInfo");
        }

        public static HttpRequest PostPlayerSkillBlockMix(List<PlayerSkillBlock> blocks)
        {
            return HttpUtils.Post<PlayerSkillBlockMixRespone>("/players/skills/blocks", "mix", blocks);
        }

        /// <summary>
        /// 스킬 블럭 개발명령
        /// </summary>
        public static HttpRequest PostDevAddPlayerSkillBlockCount()
        {
            return HttpUtils.Post<List<PlayerSkillBlockStatus>>("/players/skills/blocks", "updateDev");
        }

        /// <summary>
        /// 선수카드 트랜스퍼
        /// </summary>
        public static HttpRequest PostPlayerTransferInfo(long targetPlayerId, long materialPlayerId)
        {
            return HttpUtils.Post<PlayerTransferInfo>($"/players/{targetPlayerId}", "transferCheck", materialPlayerId);
        }
        public static HttpRequest PostExcutePlayerTransfer(long targetPlayerId, long materialPlayerId)
        {
            return HttpUtils.Post<PlayerTransferInfo>($"/players/{targetPlayerId}", "transfer", materialPlayerId);
        }

        /// <summary>
        /// 선수카드 그레이드업
        /// </summary>
        public static HttpRequest PostExcuteGradeUp(long playerId, long[] materialPlayerIds)
        {
            return HttpUtils.Post<Player>($"/players/{playerId}", "gradeup", materialPlayerIds);
        }


        /// <summary>
        /// 모드별 선수 스탯 - 전략 표밑으로 나올 스탯
        /// </summary>
        public static HttpRequest GetModePlayerStats(LineupType lineupType)
        {
            // Maps lineup to mode for the stats route. Any lineup type not listed, such as event
            // lineups, falls back to STAR_CHALLENGE rather than failing.
            var modeType = ModeType.STAR_CHALLENGE;
            switch (lineupType)
            {
                case LineupType.STAR_CHALLENGE:
                    modeType = ModeType.STAR_CHALLENGE;
                    break;
                case LineupType.NATIONAL_BATTLE:
                    modeType = ModeType.NATIONAL_BATTLE;
                    break;
                case LineupType.OFFICIAL_LEAGUE:
                    modeType = ModeType.OFFICIAL_LEAGUE;
                    break;
                // This lineup name differs from its mode name: COMPETITION_RANKING maps to
                // COMPETITION.
                case LineupType.COMPETITION_RANKING:
                    modeType = ModeType.COMPETITION;
                    break;
            }
            return HttpUtils.Get<Dictionary<long, PlayerStats>>($"/playerStats/{modeType}");
        }

        /// <summary>
        /// Uses the same lineup-to-mode mapping as GetModePlayerStats, so a change to one switch
        /// must also be made in the other. bAiTeam is sent as the request body.
        /// </summary>
        public static HttpRequest PostModePlayerStats(long userId, bool bAiTeam, LineupType lineupType)
        {
            var modeType = ModeType.STAR_CHALLENGE;
            switch (lineupType)
            {
                case LineupType.STAR_CHALLENGE:
                    modeType = ModeType.STAR_CHALLENGE;
                    break;
                case LineupType.NATIONAL_BATTLE:
                    modeType = ModeType.NATIONAL_BATTLE;
                    break;
                case LineupType.OFFICIAL_LEAGUE:
                    modeType = ModeType.OFFICIAL_LEAGUE;
                    break;
                case LineupType.COMPETITION_RANKING:
                    modeType = ModeType.COMPETITION;
                    break;
            }
            return HttpUtils.Post<Dictionary<long, PlayerStats>>($"/playerStats/{userId}/{modeType}", "read", bAiTeam);
        }

        #endregion

        #region 실시간 대전

        /// <summary>
        /// 실시간 대전 입장 정보 조회
        /// </summary>
        public static HttpRequest GetRealtimeCommandBattleTop()
        {
            return HttpUtils.Get<RealtimeCommandBattleTop>("/realtimebattle/top");
        }

        /// <summary>
        /// RCB 방 만들기
        /// </summary>
        public static HttpRequest Post_RCB_CreateRoom(long opponentUserId)
        {
            return HttpUtils.Post<MatchRoomInfo>("/realtimebattle/room", "create", opponentUserId);
        }

        /// <summary>
        /// RCB 방 들어가기
        /// </summary>
        public static HttpRequest Post_RCB_JoinRoom(long roomId)
        {
            return HttpUtils.Post<MatchRoomInfo>("/realtimebattle/room", "join", roomId);
        }

        /// <summary>
        /// 실시간 대전 경기 종료
        /// </summary>
        public static HttpRequest Post_RCB_GameEnd(long gameId)
        {
            return HttpUtils.Post<List<Item>>("/realtimebattle/game", "end", gameId);
        }

        /// <summary>
        /// Shared sender for match-server calls. These go to room.serverUrl, not the API host, so
        /// they skip HttpUtils and build the request directly.
        /// </summary>
        private static HttpRequest RequestPvP<T>(string method, string url, bool fireError, int timeout,
            object content = null)
        {
            // Opens with the full URL supplied by the caller. ApiRoot is not prefixed, because the
            // match server lives at its own address.
            var req = HttpRequestFactory.Open<UnityHttpRequest>(method, url, null);
            // Headers are copied from the API host's stored set. That is how the session and
            // cookie saved at login reach the match server, which has no header state of its own.
            HttpRequestFactory.InitHeaders(req, BuildPhaseSetting.ApiHost, // Only Needed cookies for session 
                true);

            // When fireError is false, failures are left to the caller. Cancel, leave and the
            // long-poll watchers pass false, because a timeout or refusal there is an expected
            // outcome and not an error to show.
            if (fireError)
            {
                req.OnStateChange += delegate (HttpRequest httpRequest) 
                { 
                    // The error fires once, on the final state, and only for non-OK results.
                    // Intermediate state changes and successes are ignored.
                    if (httpRequest.State.IsFinal() && 
                    !httpRequest.ResultState.IsOK()) 
                        { 
                            DataHttp.FireHttpError(httpRequest); 
                        } 
                }; 
            }

            // Tells the request which type to deserialize the body into. PostPvP wraps T in
            // IngameApiResult, so T here is the full envelope type.
            req.ExpectedResponseJsonType = typeof(T);

            // A positive timeout marks a long-poll request. Zero keeps the factory defaults,
            // including the 10000 ms timeout set in the static constructor.
            if (timeout > 0)
            {
                // Retries are turned off because a long poll that timed out means nothing changed.
                // A retry would just wait again and delay the caller's own handling.
                req.MaxRetry = 0;
                req.KeepAlive = true;
                // Caching is turned off so every poll reaches the server and never returns an
                // earlier sync or challenge state.
                req.UseCaches = false;
                req.Timeout = timeout;
            }

            // The request is sent before it is returned. Handlers attached by the caller after
            // this point can miss state changes that happen synchronously.
            req.SendObject(content);
            return req;
        }

        /// <summary>
        /// Builds a match-server URL as serverUrl/rooms/roomId + path + ?action=. For example, path
        /// "/challengers" with action "challenge" gives .../rooms/42/challengers?action=challenge.
        /// A non-empty path must start with "/".
        /// </summary>
        private static HttpRequest PostPvP<T>(MatchRoomInfo room, string path, string action, object content = null)
        {
            // roomId is inserted raw. serverUrl is used as given, so it must not end with "/" or
            // the path gets a double slash.
            var url = $"{room.serverUrl}/rooms/{room.roomId}{path}?action={action}";
            // Errors always fire and the factory timeout applies (0). The reply is parsed as
            // IngameApiResult<T>.
            return RequestPvP<IngameApiResult<T>>("POST", url, true, 0, content);
        }

        /// <summary>
        /// The untyped variant, which lets the caller choose whether failures fire the global
        /// error.
        /// </summary>
        private static HttpRequest PostPvP(MatchRoomInfo room, string path, string action, bool fireError,
            object content = null)
        {
            var url = $"{room.serverUrl}/rooms/{room.roomId}{path}?action={action}";
            return RequestPvP<IngameApiResult>("POST", url, fireError, 0, content);
        }

        /// <summary>
        /// A GET needs no action query. The response is parsed as T directly, without the
        /// IngameApiResult envelope.
        /// </summary>
        private static HttpRequest GetPvP<T>(MatchRoomInfo room, string path)
        {
            var url = $"{room.serverUrl}/rooms/{room.roomId}{path}";
            return RequestPvP<T>("GET", url, true, 0);
        }

        /// <summary>
        /// Long-polls for the room's state after the given version. It does not fire errors, since
        /// a timeout just means no newer version yet. The caller picks the wait in timeout.
        /// </summary>
        public static HttpRequest GetIngameSync(MatchRoomInfo room, string version, int timeout)
        {
            var url = $"{room.serverUrl}/rooms/{room.roomId}/versions/{version}/sync";
            return RequestPvP<SimpleIngameSync>("GET", url, false, timeout);
        }

        /// <summary>
        /// Sends an in-game action tied to a version, so the server can place it against the state
        /// the client last synced.
        /// </summary>
        public static HttpRequest PostPvPIngame<T>(MatchRoomInfo room, string version, string action, object content = null)
        {
            var url = $"{room.serverUrl}/rooms/{room.roomId}/versions/{version}?action={action}";
            return RequestPvP<IngameApiResult<T>>("POST", url, true, 0, content);
        }

        /// <summary>
        /// 게임룸 열기
        /// </summary>
        public static HttpRequest OpenPvPRoom(MatchRoomInfo room, PvPGameOptions options)
        {
            // An empty path targets the room itself.
            return PostPvP(room, "", "open", true, options);
        }

        /// <summary>
        /// 경기 취소
        /// </summary>
        public static HttpRequest CancelPvPRoom(MatchRoomInfo room)
        {
            // Cancel and leave do not raise the global error. The room may already be closed by
            // the other side, so a failure there is expected.
            return PostPvP(room, "", "cancel", false);
        }

        /// <summary>
        /// 경기 들어가기
        /// </summary>
        public static HttpRequest JoinPvPRoom(MatchRoomInfo room)
        {
            return PostPvP(room, "", "join", true);
        }

        /// <summary>
        /// 경기 나가기
        /// </summary>
        public static HttpRequest LeavePvPRoom(MatchRoomInfo room)
        {
            return PostPvP(room, "", "leave", false);
        }

        /// <summary>
        /// View용 호스트 팀 데이터 조회
        /// </summary>
        public static HttpRequest GetPvPHostTeam(MatchRoomInfo room)
        {
            return GetPvP<SimpleIngameTeam>(room, "/host");
        }
        #region Challenge

        /// <summary>
        /// 도전자 없는지 감시 (Timeout)
        /// 결과가 오면 Timeout Cancel된다.
        /// </summary>
        public static HttpRequest WatchPvPChallenge(MatchRoomInfo room, long seq, int timeout)
        {
            // Long-polls the challenge state from sequence seq onward with the caller's timeout.
            // Failures, including the timeout, are not fired, so the caller must check ResultState
            // itself.
            var url = $"{room.serverUrl}/rooms/{room.roomId}/challenge/{seq}";
            return RequestPvP<MatchChallengeState>("GET", url, false, timeout);
        }

        /// <summary>
        /// 도전자 받아들이기
        /// </summary>
        public static HttpRequest AcceptPvPChallenger(MatchRoomInfo room, long challengerId)
        {
            return PostPvP<MatchChallengeState>(room, $"/challengers/{challengerId}", "accept");
        }

        /// <summary>
        /// 도전자 거절하기
        /// </summary>
        public static HttpRequest DenyPvPChallenger(MatchRoomInfo room, long challengerId)
        {
            return PostPvP<MatchChallengeState>(room, $"/challengers/{challengerId}", "deny");
        }

        /// <summary>
        /// 도전하기
        /// </summary>
        public static HttpRequest PvPChallenge(MatchRoomInfo room)
        {
            return PostPvP<MatchChallengeState>(room, "/challengers", "challenge");
        }

        /// <summary>
        /// 도전 취소
        /// </summary>
        public static HttpRequest CancelPvPChallenge(MatchRoomInfo room)
        {
            return PostPvP<MatchChallengeState>(room, "/challengers", "cancel");
        }

        #endregion

        #endregion


        #region 랭킹전

        /// <summary>
        /// 랭킹전 참가
        /// </summary>
        public static HttpRequest PostJoinRanking()
        {
            return HttpUtils.Post<CompetitionTop>("/competition", "apply");
        }

        /// <summary>
        /// 랭킹 TOP 입수
        /// </summary>
        public static HttpRequest PostGetRankingTop(CompetitionReadType readType)
        {
            return HttpUtils.Post<CompetitionTop>($"/competition/top/{readType}", "read");
        }

        /// <summary>
        /// 랭킹 게임 시작 및 결과 확인
        /// </summary>
        public static HttpRequest PostRankingGameStart(CompetitionMatchParams startParam)
        {
            return HttpUtils.Post<CompetitionStartResult>("/competition", "start", startParam);
        }

        /// <summary>
        /// 랭킹 게임 복수 대상자 리스트
        /// </summary>
        public static HttpRequest PostGetRankingRevengeList(CompetitionOrderType orderType)
        {
            // Despite the Post name, this sends a GET.
            return HttpUtils.Get<List<CompetitionRevengeHistory>>($"/competition/revenges/{orderType}");
        }

        /// <summary>
        /// 랭킹 게임 TOP 랭킹
        /// </summary>
        public static HttpRequest GetRankingList()
        {
            return HttpUtils.Get<CompetitionRankingResult>("/competition/ranks");
        }

        /// <summary>
        /// 랭킹 게임 기록
        /// </summary>
        public static HttpRequest GetRankingRecordList(GameHistoryParams recordParam)
        {
            // Despite the Get name, this is a POST, because the filter is sent as a body.
            return HttpUtils.Post<List<CompetitionGameOverview>>("/competition/games", "read", recordParam);
        }

        /// <summary>
        /// 랭킹 게임 기록 상세
        /// </summary>
        public static HttpRequest GetRankingDetailRecordList(long gameGroupId)
        {
            return HttpUtils.Get<List<CompetitionGame>>($"/competition/game/{gameGroupId}");
        }

        /// <summary>
        /// 랭킹 게임 맞대결 기록
        /// </summary>
        public static HttpRequest PostRankingPitcherCompare(long gameId)
        {
            return HttpUtils.Post<CompetitionStartPitchers>($"/competition/pitchers/{gameId}", "read");
        }

        /// <summary>
        /// 랭킹 게임 오더 조회
        /// </summary>
        public static HttpRequest GetRankingOrder(long userId)
        {
            return HttpUtils.Get<Lineup>($"/competition/order/{userId}");
        }

        /// <summary>
        /// 랭킹 게임 달성 보상 받기
        /// </summary>
        public static HttpRequest PostRankingGetReward()
        {
            return HttpUtils.Post<CompetitionRewardResult>("/competition/reward", "obtain");
        }

        /// <summary>
        /// 랭킹 게임 주간 순위 보상 받기
        /// </summary>
        public static HttpRequest PostRankingGetTopRankReward()
        {
            return HttpUtils.Post<List<Item>>("/competition/ranking/reward", "obtain");
        }

        /// <summary>
        /// 랭킹 게임 달성 보상 정보 조회
        /// </summary>
        public static HttpRequest GetRankingCompleteRewardInfo()
        {
            return HttpUtils.Get<CompetitionRankingReward>("/competition/reward");
        }
        #endregion

        #region 플러그API
        /// <summary>
        /// 게시글 작성
        /// </summary>
        public static HttpRequest PostPlugArticleWrite(int menuId)
        {
            return HttpUtils.Post($"/sdk/article", "write", menuId);
        }

        /// <summary>
        /// 코멘트
        /// </summary>
        public static HttpRequest PostPlugCommentWrite(int articleId)
        {
            return HttpUtils.Post($"/sdk/comment", "write", articleId);
        }

        #endregion

        #region 상점

        /// <summary>
        /// 머니 상품 목록
        /// </summary>
        public static HttpRequest GetMoneyProduct()
        {
            // Despite the Get name, this is a POST read.
            return HttpUtils.Post<MoneyProductData>("/shop/charge", "read");
        }
        /// <summary>
        /// 상점 상품 목록
        /// </summary>
        public static HttpRequest GetShopProduct()
        {
            // Also a POST read, despite the Get name.
            return HttpUtils.Post<ShopProductData>("/shop/item", "read");

        }

        /// <summary>
        /// 상품 구매
        /// </summary>
        public static HttpRequest PurchaseProduct(string productId)
        {
            return HttpUtils.Post<PurchaseResult>($"/shop/{productId}", "buy");
        }

        /// <summary>
        /// IAP Validate 요청
        /// </summary>
        public static HttpRequest CheckValidateIAPPurchase(string productId)
        {
            return HttpUtils.Post<PurchaseValidate>("/shop/iap/token", "generate", productId);
        }

        /// <summary>
        /// SendIAPReceipt
        /// </summary>
        public static HttpRequest SendIAPReceipt(PurchaseManager.IAPReceipt receipt)
        {
            return HttpUtils.Post<PurchaseResult>("/shop/iap/receipt", "purchase", receipt);
        }

        /// <summary>
        /// Get IAP Ids
        /// </summary>
        public static HttpRequest GetIAPIds()
        {
            return HttpUtils.Get<List<string>>("/shop/iap/apple");
        }

        #endregion

        #region 스타챌린지

        /// <summary>
        /// 스타챌린지 진입 - 이걸로 리그 가져와서 라인업까
        /// </summary>
        public static HttpRequest PostStarChallengeTop(int level)
        {
            return HttpUtils.Post<StarChallengeTopRespone>($"/starchallenge/top/{level}", "read");
        }

        /// <summary>
        /// 각 난이도 별 진행 스탯
        /// </summary>
        public static HttpRequest GetStarChallengeDifficulties()
        {
            return HttpUtils.Get<List<StarChallengeUserDifficulty>>($"/starchallenge/difficulties");
        }


        /// <summary>
        /// 게임 시작 전 GameOverview GET
        /// </summary>
        public static HttpRequest GetStarChallengeGameOverView(long gameId)
        {
            return HttpUtils.Get<GameOverview>($"/starchallenge/gameoverview/{gameId}");
        }

        /// <summary>
        /// 스타챌린지 게임 시작
        /// </summary>
        public static HttpRequest PostGameStart(long gameId, GameStartParam param)
        {
            return HttpUtils.Post<SimpleIngame>($"/starchallenge/games/{gameId}", "start", param);
        }

        /// <summary>
        /// (Cheat) 스타챌린지 게임 시작 (선공/후공 결정전) 로
        /// </summary>
        public static HttpRequest PostGameStartDecision(long gameId, GameStartParam param, GameDecision decision)
        {
            return HttpUtils.Post<SimpleIngame>($"/starchallenge/games/{gameId}/cheat/decision/{decision}", "start", param);
        }

        /// <summary>
        /// 스타챌린지 작전 받아오기
        /// </summary>
        public static HttpRequest GetTactics(long gameId, int paNum)
        {
            return HttpUtils.Get<PaInterruption>($"/starchallenge/games/{gameId}/ingame/pas/{paNum}/tactics");
        }

        /// <summary>
        /// (스타챌린지) 연습 게임의 전략 선택
        /// </summary>
        public static HttpRequest Post_SC_Tactics(long gameId, int paNum, PaTactics tactics)
        {
            // This call is signed, like the national battle tactics call.
            return HttpUtils.PostWithSignature<List<PlateAppearance>>($"/starchallenge/games/{gameId}/ingame/pas/{paNum}", "tactics", tactics);
        }

        /// <summary>
        /// 스타챌린지 경기 종료
        /// </summary>
        public static HttpRequest Post_SC_GameEnd(long gameId)
        {
            return HttpUtils.Post<StarChallengeGameResult>($"/starchallenge/games/{gameId}", "end");
        }

        /// <summary>
        /// 스타챌린지 보유 보상 정보 조회
        /// </summary>
        public static HttpRequest GetStarChallengeRewardInfo(int level)
        {
            return HttpUtils.Get<StarChallengeRewardInfo>($"/starchallenge/reward/{level}");
        }

        /// <summary>
        /// 리그 포기
        /// </summary>
        public static HttpRequest PostAbandonLeague(int level)
        {
            return HttpUtils.Post($"/starchallenge/difficulties/{level}", "abandon");
        }

        /// <summary>
        /// 라운드 보상 다받기
        /// </summary>
        public static HttpRequest PostReceiveRoundReward(ChallengeRewardParams param)
        {
            return HttpUtils.Post<StarChallengeRoundRewardInfo>($"/starchallenge/reward/round", "obtain", param);
        }

        /// <summary>
        /// 로테이션 선발 조회
        /// </summary>
        public static HttpRequest GetSC_StartPitcherRotation()
        {
            return HttpUtils.Get<List<StartPitcherRotation>>("/starchallenge/startPitcherRotation");
        }

        /// <summary>
        /// 리그 레벨업 - 개발용
        /// </summary>
        public static HttpRequest PostLeagueLevelUp(int level)
        {
            return HttpUtils.Post($"/test/starchallenge/difficulties/{level}", "open");
        }
        #endregion
        #region 팀

        /// <summary>
        /// 팀 생성
        /// </summary>
        public static HttpRequest PostCreateTeam(TeamCreationParam param)
        {
            return HttpUtils.Post(TeamApiPath, "create", param);
        }

        /// <summary>
        /// 팀 생성 DEV
        /// </summary>
        public static HttpRequest PostCreateTeamDev()
        {
            return HttpUtils.Post(TeamApiPath, "createForDev");
        }

        /// <summary>
        /// 팀 전략 조회
        /// </summary>
        public static HttpRequest GetTeamTactic(LineupType lineupType)
        {
            return HttpUtils.Get<Tactic>($"/team/tactic/{lineupType}");
        }

        /// <summary>
        /// 팀 전략 변경
        /// </summary>
        public static HttpRequest PutTeamTactic(Tactic tactic, LineupType lineupType)
        {
            return HttpUtils.Put($"/team/tactic/{lineupType}", tactic);
        }

        /// <summary>
        /// 팀 초기 가입 라인업 리스트
        /// </summary>
        public static HttpRequest GetTeamCreationInitPlayers()
        {
            return HttpUtils.Get<InitPlayerResult>("/team/init/players");
        }

        /// <summary>
        /// 팀 전투력 모드별 조회
        /// </summary>
        public static HttpRequest GetTeamPowers()
        {
            return HttpUtils.Get<Dictionary<LineupType, int>>("/team/powers");
        }
        #endregion

        #region 티커

        /// <summary>
        /// 게임 내 공지사항 티커 가져오기
        /// </summary>
        public static HttpRequest GetTickerNotice()
        {
            return HttpUtils.Get<List<Ticker>>("/tickers/notice");
        }

        #endregion

        #region 일반 로그인 / 신규 계정 생성

        /// <summary>
        /// 로그인 요청
        /// </summary>
        public static HttpRequest PostLogin(LoginParam loginPram)
        {
            // The response is parsed as a Team, and the session it returns is stored by
            // CommonLoginStateChangeHandler.
            var req = HttpUtils.Post<Team>(UserApiPath, "login", loginPram);
            // The handler is added after HttpUtils.Post has already sent the request. If the
            // request completes during the send, this handler would not see it.
            req.OnStateChange += CommonLoginStateChangeHandler;

            return req;
        }
        #endregion

        #region 유저
        /// <summary>
        /// 유저 정보 취득
        /// </summary>
        public static HttpRequest GetUser(long userId)
        {
            return HttpUtils.Get<User>($"/user/{userId}");
        }
        #endregion

        #region 로커 확장 상품

        /// <summary>
        /// 로커 확장 상품 목록
        /// </summary>
        public static HttpRequest PostLockerExpansionInfo(bool useLockerExpansion)
        {
            return HttpUtils.Post<LockerExpansion>($"{UserApiPath}/lockerExpansion", "read", useLockerExpansion);
        }
        /// <summary>
        /// 로커 확장 상품 구매
        /// </summary>
        public static HttpRequest PostLockerExpansion()
        {
            return HttpUtils.Post($"{UserApiPath}/lockerExpansion", "expansion");
        }

        #endregion

        #region 개발 서버 전용

        /// <summary>
        /// 유저 금액 조작 - 개발용
        /// </summary>
        public static HttpRequest PostDevAddMoney()
        {
            return HttpUtils.Post($"{UserApiPath}/money", "obtain");
        }

        #endregion
        #region 연결
        /// <summary>
        /// 연결
        /// </summary>
        public static HttpRequest PostLinkAccount(List<AuthProvider> authProviders)
        {
            return HttpUtils.Post<bool>(UserApiPath, "link", authProviders);
        }
        #endregion

        #endregion
    }
}
