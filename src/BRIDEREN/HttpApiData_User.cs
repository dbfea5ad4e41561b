/*
 * User state received from the server under short JSON keys, with derived helpers for the ball
 * refill timer and player locker capacity.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN {

	public class LockerExpansion {

		[JsonProperty("frm")]
		public int from;

		[JsonProperty("to")]
		public int to;

		[JsonProperty("cst")]
		public int cost;
	}

	public class LoginParam {
		[JsonProperty("sn")] public string sn;
		[JsonProperty("tk")] public string token;
		[JsonProperty("eml")] public string email;
		[JsonProperty("aps")] public List<AuthProvider> authProviders;
		[JsonProperty("mod")] public string model;
		[JsonProperty("osv")] public string osVersion;
		[JsonProperty("ptk")] public string pushToken;
	}

	public class User {

		[JsonProperty("uid")]
		public long id;

		[JsonProperty("mcd")]
		public string memberCode;

		[JsonProperty("aid")]
		public string authId;

		[JsonProperty("aps")]
		public List<AuthProvider> authProviders;

		[JsonProperty("gld")]
		public int gold;

		[JsonProperty("fgd")]
		public int freeGold;

		[JsonProperty("pgd")]
		public int paidGold;

		[JsonProperty("dmd")]
		public int diamond;

		[JsonProperty("fdm")]
		public int freeDiamond;

		[JsonProperty("pdm")]
		public int paidDiamond;

		[JsonProperty("bal")]
		public int ball;

		/// <summary>
		/// Setting the value stores an absolute refill time of now plus the given seconds, and a
		/// negative value clears it. Reading counts down to that time, rounded up and clamped at 0.
		/// It returns -1 when no time is stored or the ball count has reached maxBallCount. For
		/// example, set 90 and read 30.4 seconds later to get ceil(59.6), which is 60.
		/// </summary>
		[JsonProperty("brs")]
		public int ballGenerateRemainSeconds {
			get { return ballGenerateTime.HasValue && ball < maxBallCount
					? Mathf.Max(Mathf.CeilToInt((float)(ballGenerateTime.Value - DateTime.Now).TotalSeconds), 0)
					: -1; }
			set { ballGenerateTime = value >= 0 ? (DateTime?)DateTime.Now.AddSeconds(value) : null; }
		}

		[JsonProperty("ec")]
		public int eventCoin;

		[JsonProperty("clb")]
		public int clanBall;

		[JsonProperty("lpt")]
		public int leaguePoint;

		[JsonProperty("mbc")]
		public int maxBallCount;

		[JsonProperty("frs")]
		public int ballFullGenerateRemainSeconds;

		[JsonProperty("pls")]
		public int playerLockerSize;

		[JsonProperty("mpl")]
		public int maxPlayerLockerSize;

		[JsonProperty("gfl")]
		public bool gachaFlag;

		[JsonProperty("tts")]
		public TutorialStep tutorialStep;

		[JsonProperty("pmg")]
		public PromoteGuide promoteGuideData;

		[JsonProperty("mef")]
		public bool mixerEventFlag;

		[JsonProperty("det")]
		public bool diamondEvent;

		[JsonProperty("get")]
		public bool goldEvent;

		[JsonProperty("bet")]
		public bool ballEvent;

		[JsonProperty("mob")]
		public int maxObtainBallCount;

		/// <summary>
		/// Backing store for the refill countdown. Only the ballGenerateRemainSeconds setter
		/// assigns it.
		/// </summary>
		private DateTime? ballGenerateTime;

		public bool IsPossibleAddLockerSize => playerLockerSize < maxPlayerLockerSize;

		/// <summary>
		/// Locker size minus the number of players currently held in CommonData. It goes negative
		/// when the players outnumber the size.
		/// </summary>
		public int RemainLockerSize => playerLockerSize - CommonData.players.Count;

		/// <summary>
		/// With a locker of 100 holding 97 players, a count of 3 passes and a count of 4 fails.
		/// </summary>
		public bool IsPossibleAquirePlayer(int count) => RemainLockerSize >= count;
	}

	public class UserContentAuthConfig {

		[JsonProperty("ctp")]
		public string contentType;

		[JsonProperty("opd")]
		public bool opened;

		[JsonProperty("cac")]
		public string openCondition;
	}
}
