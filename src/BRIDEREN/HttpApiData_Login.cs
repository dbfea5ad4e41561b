/*
 * Request and response shapes for login, account linking and team creation, each field bound to a
 * short JSON key. InitPlayerResult and InitTeamInfo carry player origin ids. TeamCreationParam
 * holds the chosen team name, the preferred origin and a recommender id.
 */
using System.Collections.Generic;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN {

	public class InitPlayerResult {

		[JsonProperty("bps")]
		public List<long> batterPlayerOriginIds;

		[JsonProperty("pps")]
		public List<long> pitcherPlayerOriginIds;
	}

	public class InitTeamInfo {

		[JsonProperty("tmn")]
		public TeamOrigin teamOrigin;

		[JsonProperty("bmp")]
		public long batterMainPlayerOriginId;

		[JsonProperty("pmp")]
		public long pitcherMainPlayerOriginId;
	}

	public class TeamCreationParam {

		[JsonProperty("tnm")]
		public string teamName;

		[JsonProperty("pft")]
		public TeamOrigin preferedTeam;

		[JsonProperty("rai")]
		public string recommenderAuthId;
	}

	public class AuthLinkResponse {

		public Team team;

		public AuthStatus authStatus;
	}

	/// <summary>
	/// Declares no JsonProperty keys, unlike the other classes here.
	/// </summary>
	public class EmailData {
		public string emailAddress;
		public string password;
	}

	public class FirebaseTokenVerifyResult {

		[JsonProperty("as")]
		public FriebaseAuthStatus authStatus;

		[JsonProperty("pid")]
		public AuthProvider authProvider;
	}
}
