/*
 * Holds game-wide static state: the signed-in user, team, owned players, a player-origin lookup
 * and game data. It also holds name constants for preferences and scenes, and audio toggles. The
 * Find helpers search these collections by player id, origin id or lineup. players and
 * playerOrigins must be loaded before the helpers are called, or they throw on null.
 */
using System.Collections.Generic;
using BRIDEREN;
using System;
using UnityEngine;


public static class Constants
{
	public static class PrefKey
	{
		public const string PaycoAccessToken = "PaycoAccessToken";
	}

	public static class Scene
	{
		public const string Intro = "Intro";
		public const string Lobby = "Lobby";
		public const string Lineup = "Lineup";
        public const string Ingame = "Ingame";
        public const string HomerunDerby = "HomerunDerby";
        public const string StarChallenge = "StarChallenge";
        public const string OfficialLeague = "OfficialLeague";
        public const string NationalBattle = "NationalBattle";
    }

	public static bool configBgm = true;
	public static bool configSfx = true;
}

public class CommonData
{
	public static User user;
	public static Team team;
	public static List<Player> players;
	public static Dictionary<long, PlayerOrigin> playerOrigins;
	public static GameData gameData;

	public static bool isEnterToy = false;
	public static bool isFreeGacha = false;

	public static long selectedLevelupPlayerID;

	public static Player FindPlayer(long playerId)
	{
		// Id 0 is treated as an empty slot and returns null without searching; an id not owned
		// also gives null.
		return playerId != 0 ? players.Find(p => p.id == playerId) : null;
	}

	public static Player FindPlayer(LineupPlayer lineupPlayer)
	{
		return lineupPlayer.playerId != 0 ? players.Find(p => p.id == lineupPlayer.playerId) : null;
	}

	public static List<Player> FindPlayers(LineupType lineupType)
	{
		return players.FindAll(p => p.IsInLineup(lineupType));
	}

	public static List<Player> FindPlayers(Lineup lineup)
	{
		// Resolves each lineup slot's playerId and drops the nulls from empty or unowned slots
		// before passing the list to lineup.CollectPlayers.
		List<Player> tempPlayerList = FindPlayers(lineup.lineupPlayers.ConvertAll(lp => lp.playerId));
		tempPlayerList.RemoveAll(p => p == null);
		return lineup.CollectPlayers(tempPlayerList);
	}

	public static List<Player> FindPlayers(List<long> playerIds)
	{
		// Keeps input order and length, with null for zero or unknown ids. For example, [5, 0, 9]
		// with only player 5 owned gives [p5, null, null].
		return playerIds.ConvertAll(FindPlayer);
	}

	public static List<Player> FindPlayers(long[] playerIds)
	{
		return new List<Player>(Array.ConvertAll(playerIds, FindPlayer));
	}

	public static List<Player> FindPlayerByPlayerOriginId(long playerOriginId)
	{
		return players.FindAll(p => p.playerOriginId == playerOriginId);
	}

	public static List<Player> FindPlayersByPlayerOriginId(List<long> playerOriginIds)
	{
		// Returns every owned player whose origin is in the list; each check scans the whole id
		// list.
		return players.FindAll(p => playerOriginIds.Contains(p.playerOriginId));
	}

	public static List<Player> FindPlayersByPlayerOriginId(long[] playerOriginIds)
	{
		return players.FindAll(p => Array.IndexOf(playerOriginIds, p.playerOriginId) >= 0);
	}

	public static List<Player> RefreshPlayerList(List<Player> src)
	{
		List<Player> tempPlayerList = new List<Player>();
		// Keeps src order but replaces each entry with the current object that has the same id,
		// and drops players that are no longer owned.
		foreach ( Player player in src ) {
			Player tempPlayer = FindPlayer(player.id);
			if ( tempPlayer != null ) {
				tempPlayerList.Add(tempPlayer);
			}
		}
		return tempPlayerList;
	}

	public static PlayerOrigin FindPlayerOrigin(long playerOriginId)
	{
		PlayerOrigin playerOrigin;
		// A missing origin logs a warning and returns null instead of throwing.
		if ( !playerOrigins.TryGetValue(playerOriginId, out playerOrigin) ) {
			Debug.LogWarningFormat("PlayerOrigin not found : {0}", playerOriginId);
			return null;
		}
		return playerOrigin;
	}

	public static List<PlayerOrigin> FindPlayerOrigins(List<long> playerOriginIds)
	{
		// The result has one entry per id, with null where an origin is missing.
		return playerOriginIds.ConvertAll(FindPlayerOrigin);
	}

	public static List<PlayerOrigin> FindPlayerOrigins(long[] playerOriginIds)
	{
		return new List<PlayerOrigin>(Array.ConvertAll(playerOriginIds, FindPlayerOrigin));
	}

	public static bool IsLockerPlayer(long playerId)
	{
		// True when the id is among the owned players. Unlike FindPlayer, id 0 is searched too.
		return players.Find(p => p.id == playerId) != null;
	}

	#region season

	public static Season currentSeason = Season.Y2019_S1;

	#endregion
}
