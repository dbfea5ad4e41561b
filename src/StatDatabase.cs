/*
 * Stores plate-appearance and per-game player records in a SQLite file and turns their summed
 * totals into StatPage lists for the in-game record display. Open must run before any query; it
 * creates the Log, BatterLog and PitcherLog tables only when the file is new. The constructor
 * prebuilds SELECT lists of sum() expressions, so every query returns one row of totals that maps
 * back onto Stat, BatterStat or PitcherStat. The page builders add the caller's in-memory Log
 * list, or the current game's line from Create, on top of those stored totals. They then choose
 * which pages to show from the current IngameState.
 */
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using UnityEngine;
using SQLite4Unity3d;

public class StatDatabase
{
	/// <summary>
	/// Set by Open; every other member that touches the database uses it.
	/// </summary>
	private SQLiteConnection connection;

	/// <summary>
	/// Comma-joined sum() column lists, built once in the constructor, one for each stat type.
	/// </summary>
	private string statSelect, batterStatSelect, pitcherStatSelect;

	public StatDatabase() {
		statSelect = GetSelect<Stat>();
		batterStatSelect = GetSelect<BatterStat>();
		pitcherStatSelect = GetSelect<PitcherStat>();
	}

	/// <summary>
	/// Collects the public writable properties of T that lack the Ignore attribute and wraps each
	/// one as sum(name) as name. Read-only derived properties such as h or avg are therefore left
	/// out. The alias lets the single result row map back onto T by property name.
	/// </summary>
	private static string GetSelect<T>() {
		List<string> columns = new List<string>();

		foreach(PropertyInfo property in typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty)) {
			bool ignore = property.GetCustomAttributes(typeof(IgnoreAttribute), true).Length > 0;
			if (property.CanWrite && !ignore) {
				columns.Add(property.Name);
			}
		}

		return string.Join(",", columns.ConvertAll(c => string.Format("sum({0}) as {0}", c)).ToArray());
	}

	/// <summary>
	/// The file lives under Application.persistentDataPath. An existing file is opened as it is, so
	/// tables are created only on the run that creates the file.
	/// </summary>
	public void Open(string databaseName) {
		string path = string.Format("{0}/{1}", Application.persistentDataPath, databaseName);

		if (File.Exists(path)) {
			this.connection = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite);
		} else {
			this.connection = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
			this.connection.CreateTable<Log>();
			this.connection.CreateTable<BatterLog>();
			this.connection.CreateTable<PitcherLog>();
		}
	}

	/// <summary>
	/// Inserts each item as a row of the table mapped to T, such as Log, BatterLog or PitcherLog.
	/// </summary>
	public void InsertAll<T>(List<T> logs) {
		connection.InsertAll(logs);
	}

	/// <summary>
	/// Sums every stored Log row for the batter. The where text is appended after the id test, so
	/// it must be empty or start with and, as in and lhb=1. An aggregate query with no group by
	/// returns exactly one row even when no rows match, which is why index 0 is read.
	/// </summary>
	private Stat GetBatterStat(long batterId, string where = "") {
		string query = string.Format("select {0} from {1} where batterId=? {2}", statSelect, connection.GetMapping<Log>().TableName, where);
		return connection.Query<Stat>(query, batterId)[0];
	}

	/// <summary>
	/// Same as the batter version but filters Log rows on pitcherId, giving the totals of batters
	/// facing this pitcher.
	/// </summary>
	private Stat GetPitcherStat(long pitcherId, string where = "") {
		string query = string.Format("select {0} from {1} where pitcherId=? {2}", statSelect, connection.GetMapping<Log>().TableName, where);
		return connection.Query<Stat>(query, pitcherId)[0];
	}

	/// <summary>
	/// Season figures are stored PitcherLog sums plus the current game's line from
	/// PitcherLog.Create. Opponent average, strikeouts and walks are stored Log sums plus this
	/// pitcher's entries in logs. Any entry in logs that is also stored is counted twice.
	/// </summary>
	private BRIDEREN.StatPage GetPitcherOverall(BRIDEREN.IngamePlayer player, List<Log> logs) {
		long playerId = player.playerId;

		string query = string.Format("select {0} from {1} where playerId=?", pitcherStatSelect, connection.GetMapping<PitcherLog>().TableName);
		PitcherStat season = PitcherLog.Create(player).Add(connection.Query<PitcherStat>(query, playerId)[0]);

		Stat recent = GetPitcherStat(playerId, string.Empty).Add<Log>(logs.FindAll(l => l.pitcherId == playerId));

		BRIDEREN.StatPage page = new BRIDEREN.StatPage("ingame_record_title01");

		// A NaN era is shown as a dash, and float.MaxValue or any other large value is capped at
		// 99.99 by Mathf.Min.
		if (float.IsNaN(season.era)) {
			page.Add("ingame_record_pitcher_era", "-");
		} else {
			page.Add("ingame_record_pitcher_era", "{0:0.00}", Mathf.Min(season.era, 99.99f));
		}
		page.Add("ingame_record_pitcher_avg", "{0:0.000}", recent.avg);
		
		// Outs are shown as whole innings plus a third. For example, 20 outs gives 20 / 3 = 6 with
		// remainder 2, shown as 6 ⅔.
		switch(season.outs % 3) {
			case 0: page.Add("ingame_record_pitcher_ip", "{0}", season.outs / 3); break;
			case 1: page.Add("ingame_record_pitcher_ip", "{0} ⅓", season.outs / 3); break;
			case 2: page.Add("ingame_record_pitcher_ip", "{0} ⅔", season.outs / 3); break;
		}
		
		page.Add("ingame_record_pitcher_so", "{0}", recent.so);
		page.Add("ingame_record_pitcher_bb", "{0}", recent.bb);
		
		return page;
	}

	/// <summary>
	/// Stored BatterLog sums plus the current game's line from BatterLog.Create. Create fills
	/// games, starts, runs and runner steal counts, so the csb and ccs catcher counts come from
	/// stored rows alone.
	/// </summary>
	private BatterStat GetBatterStat(BRIDEREN.IngamePlayer player) {
		string query = string.Format("select {0} from {1} where playerId=?", batterStatSelect, connection.GetMapping<BatterLog>().TableName);
		return BatterLog.Create(player).Add(connection.Query<BatterStat>(query, player.playerId)[0]);
	}

	/// <summary>
	/// Mixes sources: stolen bases come from the season BatterStat, while average, hits, runs
	/// batted in and home runs come from Log totals plus this batter's entries in logs.
	/// </summary>
	private BRIDEREN.StatPage GetBatterOverall(BRIDEREN.IngamePlayer player, List<Log> logs) {
		long playerId = player.playerId;

		BatterStat season = GetBatterStat(player);
		Stat recent = GetBatterStat(playerId, string.Empty).Add<Log>(logs.FindAll(l => l.batterId == playerId));

		BRIDEREN.StatPage page = new BRIDEREN.StatPage("ingame_record_title02");

		page.Add("ingame_record_batter_avg", "{0:0.000}", recent.avg);
		page.Add("ingame_record_batter_h", "{0}", recent.h);
		page.Add("ingame_record_batter_rbi", "{0}", recent.rbi);
		page.Add("ingame_record_batter_sb", "{0}", season.sb);
		page.Add("ingame_record_batter_hr", "{0}", recent.hr);

		return page;
	}

	/// <summary>
	/// The where text filters stored rows in SQL and predicate filters the in-memory logs. Both
	/// must select the same situation, or the two halves of the total disagree. Returns null when
	/// the combined plate appearances are zero, so the caller can drop the page.
	/// </summary>
	private BRIDEREN.StatPage GetPitcherStatPage(string title, BRIDEREN.IngamePlayer player, List<Log> logs, string where, System.Predicate<Log> predicate, bool all = true) {
		long playerId = player.playerId;

		Stat stat = GetPitcherStat(playerId, where).Add<Log>(logs.FindAll(l => l.pitcherId == playerId && predicate(l)));
		if (stat.pa > 0) {
			BRIDEREN.StatPage page = new BRIDEREN.StatPage(title);
			page.Add("ingame_record_pitcher_pa", "{0}", stat.pa);
			page.Add("ingame_record_pitcher_avg", "{0:0.000}", stat.avg);
			page.Add("ingame_record_pitcher_obp", "{0:0.000}", stat.obp);
			page.Add("ingame_record_pitcher_h", "{0}", stat.h);
			page.Add("ingame_record_pitcher_hr", "{0}", stat.hr);
			return page;
		}

		return null;
	}

	/// <summary>
	/// Batter counterpart of GetPitcherStatPage, with the same pairing of where and predicate and
	/// the same null result on zero plate appearances.
	/// </summary>
	private BRIDEREN.StatPage GetBatterStatPage(string title, BRIDEREN.IngamePlayer player, List<Log> logs, string where, System.Predicate<Log> predicate, bool all = true) {
		long playerId = player.playerId;

		Stat stat = GetBatterStat(playerId, where).Add<Log>(logs.FindAll(l => l.batterId == playerId && predicate(l)));
		if (stat.pa > 0) {
			BRIDEREN.StatPage page = new BRIDEREN.StatPage(title);
			page.Add("ingame_record_batter_ab", "{0}", stat.pa);
			page.Add("ingame_record_batter_avg", "{0:0.000}", stat.avg);
			page.Add("ingame_record_batter_obp", "{0:0.000}", stat.obp);
			page.Add("ingame_record_batter_h", "{0}", stat.h);
			page.Add("ingame_record_batter_rbi", "{0}", stat.rbi);
			page.Add("ingame_record_batter_hr", "{0}", stat.hr);

			return page;
		}

		return null;
	}

	/// <summary>
	/// Returns a page only when at least one bunt was attempted. Successes count bunt hits plus
	/// sacrifice bunts, so 5 attempts with 1 bunt hit and 2 sacrifices show 3 and 0.600.
	/// </summary>
	private BRIDEREN.StatPage GetBatterBuntPage(BRIDEREN.IngamePlayer player, List<Log> logs) {
		long playerId = player.playerId;

		Stat recent = GetBatterStat(playerId, string.Empty).Add<Log>(logs.FindAll(l => l.batterId == playerId));
		if (recent.bunt > 0) {
			BRIDEREN.StatPage page = new BRIDEREN.StatPage("ingame_record_title14");
			page.Add("ingame_record_batter_bu", "{0}", recent.bunt);
			page.Add("ingame_record_batter_buh", "{0}", recent.bunth + recent.sh);
			page.Add("ingame_record_batter_buhp", "{0:0.000}", recent.buntp);
			return page;
		}

		return null;
	}

	/// <summary>
	/// Attempts against the catcher are the csb counts plus the ccs counts, and the rate is the ccs
	/// total over attempts. For example, csb totals of 3 and ccs totals of 1 give 4 attempts, 1 and
	/// 0.250. The positive-sum check keeps the division from seeing zero.
	/// </summary>
	private BRIDEREN.StatPage GetCatcherSbPage(BRIDEREN.IngamePlayer player) {
		BatterStat stat = GetBatterStat(player);

		int sbaCount = stat.csb2 + stat.csb3 + stat.csbh; 
		int csCount = stat.ccs2 + stat.ccs3 + stat.ccsh; 
		if (sbaCount + csCount > 0) {
			BRIDEREN.StatPage page = new BRIDEREN.StatPage("ingame_record_title09");
			page.Add("ingame_record_pitcher_sba", "{0}", sbaCount + csCount);
			page.Add("ingame_record_pitcher_cs", "{0}", csCount);
			page.Add("ingame_record_pitcher_sbp", "{0:0.000}", (float)csCount / (sbaCount + csCount));

			return page;
		}

		return null;
	}

	/// <summary>
	/// Reads the runner on base b and that runner's record for the next base: B1 uses sb2 and cs2,
	/// B2 uses sb3 and cs3, and B3 uses sbh and csh. For example, 3 steals and 1 caught give 4, 3
	/// and 0.750.
	/// </summary>
	private BRIDEREN.StatPage GetRunnerSbPage(BRIDEREN.Base b, BRIDEREN.IngameState ingame) {
		BRIDEREN.IngamePlayer player = ingame.GetRunner(b);
		BatterStat stat = GetBatterStat(player);
		int sbCount = 0, csCount = 0;
		string title = string.Empty;

		switch(b) {
			case BRIDEREN.Base.B1: title = "ingame_record_title12"; sbCount = stat.sb2; csCount = stat.cs2; break;
			case BRIDEREN.Base.B2: title = "ingame_record_title13"; sbCount = stat.sb3; csCount = stat.cs3; break;
			case BRIDEREN.Base.B3:	title = string.Empty;	sbCount = stat.sbh; csCount = stat.csh; break;
		}

		if (sbCount + csCount > 0) {
			BRIDEREN.StatPage page = new BRIDEREN.StatPage(title);
			// The first row carries the runner's display name under an empty label key.
			page.Add(string.Empty, "{0}", player.DisplayName);
			page.Add("ingame_record_batter_sba", "{0}", sbCount + csCount);
			page.Add("ingame_record_batter_sbr", "{0}", sbCount);
			page.Add("ingame_record_batter_sbp", "{0:0.000}", (float)sbCount / (sbCount + csCount));

			return page;
		}

		return null;
	}

	/// <summary>
	/// Always starts with the overall page, then adds situational pages in a fixed order when the
	/// current state matches. Builders that find no data return null, and the final RemoveAll
	/// clears those entries.
	/// </summary>
	public List<BRIDEREN.StatPage> GetPitcherStatPages(BRIDEREN.IngameState ingame, List<Log> logs) {
		List<BRIDEREN.StatPage> pages = new List<BRIDEREN.StatPage>();

		BRIDEREN.IngamePlayer pitcher = ingame.Pitcher;
		BRIDEREN.IngamePlayer catcher = ingame.DefenseLineup.Catcher;
		List<BRIDEREN.PaTactics> tactics = ingame.AvailableTactics;

		pages.Add(GetPitcherOverall(pitcher, logs));

		// The split uses the batter's hitting side against this pitcher's throwing hand, which is
		// the same test Log.Create stores as lhb.
		if (ingame.Batter.GetHitHand(pitcher.pitchHand) == BRIDEREN.HitHand.LEFT) { 
			pages.Add(GetPitcherStatPage("ingame_record_title03", pitcher, logs, "and lhb=1", l => l.lhb == 1));
		} else {
			pages.Add(GetPitcherStatPage("ingame_record_title04", pitcher, logs, "and lhb=0", l => l.lhb == 0));
		}

		if (ingame.Runners == BRIDEREN.Runners.B_123) {
			// The SQL text and the predicate compare runners with the same integer, so stored rows
			// and in-memory rows stay in step; the same holds for runners>1 below.
			pages.Add(GetPitcherStatPage("ingame_record_title07", pitcher, logs, "and runners=" + (int)BRIDEREN.Runners.B_123,l => l.runners == (int)BRIDEREN.Runners.B_123));
		}

		if (BRIDEREN.RunnersUtils.IsRisp(ingame.Runners)) {
			pages.Add(GetPitcherStatPage("ingame_record_title08", pitcher, logs, "and runners>1", l => l.runners > 1));
		}

		// The catcher page is added when any of the four steal tactics is available.
		if (BRIDEREN.PaTactics.Contains(tactics, BRIDEREN.OffensiveTactics.B2_SB) ||
				BRIDEREN.PaTactics.Contains(tactics, BRIDEREN.OffensiveTactics.B3_SB) ||
				BRIDEREN.PaTactics.Contains(tactics, BRIDEREN.OffensiveTactics.HOME_SB) ||
				BRIDEREN.PaTactics.Contains(tactics, BRIDEREN.OffensiveTactics.DOUBLE_SB)) {
			pages.Add(GetCatcherSbPage(catcher));
		}

		if (ingame.Batter.Position == BRIDEREN.IngamePosition.PH) {
			pages.Add(GetPitcherStatPage("ingame_record_title10", pitcher, logs, "and ph=1", l => l.ph == 1));
		}

		if (ingame.Outs == 2) {
			pages.Add(GetPitcherStatPage("ingame_record_title11", pitcher, logs, "and outs=2", l => l.outs == 2));
		}

		pages.RemoveAll(p => p == null);

		return pages;
	}

	/// <summary>
	/// Follows the same pattern as the pitcher list, keyed on the batter and on the pitcher's hand
	/// as stored in lhp.
	/// </summary>
	public List<BRIDEREN.StatPage> GetBatterStatPages(BRIDEREN.IngameState ingame, List<Log> logs) {
		List<BRIDEREN.StatPage> pages = new List<BRIDEREN.StatPage>();

		BRIDEREN.IngamePlayer batter = ingame.Batter;
		List<BRIDEREN.PaTactics> tactics = ingame.AvailableTactics;

		pages.Add(GetBatterOverall(batter, logs));

		if (ingame.Pitcher.pitchHand == BRIDEREN.PitchHand.LEFT) {
			pages.Add(GetBatterStatPage("ingame_record_title05", batter, logs, "and lhp=1", l => l.lhp == 1));
		} else {
			pages.Add(GetBatterStatPage("ingame_record_title06", batter, logs, "and lhp=0", l => l.lhp == 0));
		}

		if (ingame.Runners == BRIDEREN.Runners.B_123) {
			pages.Add(GetBatterStatPage("ingame_record_title07", batter, logs, "and runners=" + (int)BRIDEREN.Runners.B_123,l => l.runners == (int)BRIDEREN.Runners.B_123));
		}

		if (BRIDEREN.RunnersUtils.IsRisp(ingame.Runners)) {
			pages.Add(GetBatterStatPage("ingame_record_title08", batter, logs, "and runners>1", l => l.runners > 1));
		}

		if (BRIDEREN.PaTactics.Contains(tactics, BRIDEREN.OffensiveTactics.B2_SB)) {
			pages.Add(GetRunnerSbPage(BRIDEREN.Base.B1, ingame));
		}

		// The runner on second is shown for a steal of third, or for a double steal when Runners
		// equals B_12.
		if (BRIDEREN.PaTactics.Contains(tactics, BRIDEREN.OffensiveTactics.B3_SB) || 
				(BRIDEREN.PaTactics.Contains(tactics, BRIDEREN.OffensiveTactics.DOUBLE_SB) && ingame.Runners == BRIDEREN.Runners.B_12)) {
			pages.Add(GetRunnerSbPage(BRIDEREN.Base.B2, ingame));
		}

		if (BRIDEREN.PaTactics.Contains(tactics, BRIDEREN.OffensiveTactics.BUNT)) {
			pages.Add(GetBatterBuntPage(batter, logs));
		}

		// This matches the way Log.Create sets rp, so the page shows the batter's record against
		// pitchers who had not yet faced a batter.
		if (ingame.Pitcher.PitcherStat.PA == 0) {
			pages.Add(GetBatterStatPage("ingame_record_title15", batter, logs, "and rp=1", l => l.rp == 1));
		}

		if (ingame.Outs == 2) {
			pages.Add(GetBatterStatPage("ingame_record_title11", batter, logs, "and outs=2", l => l.outs == 2));
		}

		pages.RemoveAll(p => p == null);

		return pages;
	}

	/// <summary>
	/// Holds counting fields for plate appearances. Each Log row holds 0 or 1 in every field except
	/// pit and rbi, so their sums are totals. Derived rates return 0 instead of dividing by zero.
	/// For example, h1 2, hr 1 and ab 10 give h 3, tb 6, avg 0.300 and slg 0.600.
	/// </summary>
	public class Stat
	{
		public int pit { get; set; }
		public int pa { get; set; }
		public int ab { get; set;	}
		public int h1 { get; set;	} //1루타
		public int h2 { get; set;	} //2루타
		public int h3 { get; set;	} //3루타
		public int hr { get; set;	} //홈런
		public int so { get; set;	} //삼진
		public int bb { get; set;	} //볼넷
		public int hbp { get; set;	}
		public int rbi { get; set;	} //타점
		public int bunt { get; set;	}
		public int bunth { get; set;	}
		public int sh { get; set;	}
		public int sf { get; set;	}
		public int dp { get; set;	}
		public int h  { get { return h1 + h2 + h3 + hr; } } //안타
		public int tb { get { return h1 + h2*2 + h3*3 + hr*4; } } //루타
		public float avg { get { return ab == 0 ? 0:(float)h/ab; } } //타율
		public float slg { get { return ab == 0 ? 0:(float)tb/ab; } } //장타율
		public float obp { get { return ((ab + bb + hbp + sf) == 0) ? 0:(float)(h+bb+hbp)/(ab+bb+hbp+sf); } } //출루율
		public float buntp { get { return bunt == 0 ? 0:(float)(sh+bunth)/bunt; } } //번트 성공율

		/// <summary>
		/// Adds every counting field in place and returns this, so calls can be chained; derived
		/// properties need no update.
		/// </summary>
		public Stat Add(Stat stat) {
			this.pit += stat.pit;
			this.pa += stat.pa;
			this.ab += stat.ab;
			this.h1 += stat.h1;
			this.h2 += stat.h2;
			this.h3 += stat.h3;
			this.hr += stat.hr;
			this.so += stat.so;
			this.bb += stat.bb;
			this.hbp += stat.hbp;
			this.rbi += stat.rbi;
			this.bunt += stat.bunt;
			this.bunth += stat.bunth;
			this.sh += stat.sh;
			this.sf += stat.sf;
			this.dp += stat.dp;
			return this;
		}

		/// <summary>
		/// Folds a list of Stat subclasses, such as Log entries, into this; an empty list leaves it
		/// unchanged.
		/// </summary>
		public Stat Add<T>(List<T> stats) where T : Stat {
			foreach(T stat in stats)
				this.Add(stat);
			return this;
		}
	}

	/// <summary>
	/// Holds one row per plate appearance with a result. The 0/1 situation columns lhb, lhp, ph and
	/// rp and the runners value are what the page filters test.
	/// </summary>
	public class Log : Stat
	{
		[PrimaryKey, AutoIncrement]
		public int id { get; set; }

		public long gameId { get; set; }

		[Indexed]
		public long batterId { get; set; }

		[Indexed]
		public long pitcherId { get; set; }

		public int lhb { get; set; }
		public int lhp { get; set; }
		public int ph { get; set; }
		public int rp { get; set; }
		public int outs { get; set; }
		public int runners { get; set; }

		public string resultCode { get; set; }

		/// <summary>
		/// Returns null when the result code is NONE, so callers must drop nulls before storing.
		/// Batter, pitcher and runners are read from state as it stands at the call.
		/// </summary>
		public static Log Create(BRIDEREN.IngameState state, BRIDEREN.PlateAppearance pa) {
			BRIDEREN.PaResult r = pa.result;
			BRIDEREN.PaResultCode code = r.code;

			if (code != BRIDEREN.PaResultCode.NONE) {
				Log l = new Log();
				l.gameId = 0;

				//배타/투타 ID
				l.batterId = state.Batter.playerId;
				l.pitcherId = state.Pitcher.playerId;

				//좌우 상대전적
				l.lhb = state.Batter.GetHitHand(state.Pitcher.pitchHand) == BRIDEREN.HitHand.LEFT ? 1 : 0;
				l.lhp = state.Pitcher.pitchHand == BRIDEREN.PitchHand.LEFT ? 1 : 0;
				
				//대타
				l.ph = state.Batter.Position == BRIDEREN.IngamePosition.PH ? 1 : 0;

				//구원
				l.rp = state.Pitcher.PitcherStat.PA == 0 ? 1 : 0;

				l.runners = (int)state.Runners;

				l.resultCode = code.ToString();
				l.pit = r.pitching.pitches;

				//PA
				l.pa = 1;

				//1루타~홈런
				l.ab = BRIDEREN.PaResultCodeUtils.IsAB(code) ? 1 : 0;
				// At most one of h1 to hr becomes 1, chosen by GetHitBase; a result of base 2 sets
				// only h2.
				l.h1 = BRIDEREN.PaResultCodeUtils.GetHitBase(code) == 1 ? 1 : 0;
				l.h2 = BRIDEREN.PaResultCodeUtils.GetHitBase(code) == 2 ? 1 : 0;
				l.h3 = BRIDEREN.PaResultCodeUtils.GetHitBase(code) == 3 ? 1 : 0;
				l.hr = BRIDEREN.PaResultCodeUtils.GetHitBase(code) == 4 ? 1 : 0;
				l.so = BRIDEREN.PaResultCodeUtils.IsSO (code) ? 1 : 0;
				l.bb = BRIDEREN.PaResultCodeUtils.IsBB (code) ? 1 : 0;
				l.hbp = code == BRIDEREN.PaResultCode.HBP ? 1 : 0;
				l.rbi = BRIDEREN.Running.CountRbi (r.runnings);

				//번트시도, 번트성공, 희생번트, 희생플라이
				l.bunt = r.batting.swing == BRIDEREN.Swing.BUNT ? 1 : 0;
				// Every bunt swing counts as an attempt, but a bunt hit needs both a bunt swing
				// and a hit result.
				l.bunth = r.batting.swing == BRIDEREN.Swing.BUNT && BRIDEREN.PaResultCodeUtils.IsH(code) ? 1 : 0;
				l.sh = BRIDEREN.PaResultCodeUtils.IsSH(code) ? 1 : 0;
				l.sf = code == BRIDEREN.PaResultCode.SF ? 1 : 0;
				l.dp = BRIDEREN.PaResultCodeUtils.IsDP(code) ? 1 : 0;

				return l;
			}
			return null;
		}
	}
	
	/// <summary>
	/// Holds per-game batter counts. sb, cs and sbp have no setter, so they stay out of the sum
	/// query and are recomputed from the summed parts.
	/// </summary>
	public class BatterStat {
		public int g { get; set; }
		public int gs { get; set; }
		public int r { get; set; }

		public int sb2 { get; set; }
		public int sb3 { get; set; }
		public int sbh { get; set; }
		public int cs2 { get; set; }
		public int cs3 { get; set; }
		public int csh { get; set; }
		public int csb2 { get; set; }
		public int csb3 { get; set; }
		public int csbh { get; set; }
		public int ccs2 { get; set; }
		public int ccs3 { get; set; }
		public int ccsh { get; set; }

		public int sb { get { return sb2 + sb3 + sbh; } }
		public int cs { get { return cs2 + cs3 + csh; } }
		public float sbp { get { return sb + cs == 0 ? 0 : (float)sb / (sb + cs); } }

		/// <summary>
		/// Adds each stored field in place and returns this.
		/// </summary>
		public BatterStat Add(BatterStat stat) {
			this.g += stat.g;
			this.gs += stat.gs;
			this.r += stat.r;
			this.sb2 += stat.sb2;
			this.sb3 += stat.sb3;
			this.sbh += stat.sbh;
			this.cs2 += stat.cs2;
			this.cs3 += stat.cs3;
			this.csh += stat.csh;
			this.csb2 += stat.csb2;
			this.csb3 += stat.csb3;
			this.csbh += stat.csbh;
			this.ccs2 += stat.ccs2;
			this.ccs3 += stat.ccs3;
			this.ccsh += stat.ccsh;
			return this;
		}
	}

	/// <summary>
	/// Season queries filter this table on playerId.
	/// </summary>
	public class BatterLog : BatterStat {
		public long gameId { get; set; }

		[Indexed]
		public long playerId { get; set; }

		/// <summary>
		/// Builds the current game's line from the player's in-game stats. g is 1 only if the
		/// player played, and gs also needs the player to be a starter.
		/// </summary>
		public static BatterLog Create(BRIDEREN.IngamePlayer player) {
			BRIDEREN.IngameBatterStat s = player.BatterStat;
			BatterLog l = new BatterLog();

			l.playerId = player.playerId;

			l.g = player.Played ? 1 : 0;
			l.gs = player.Played && player.IsStarter ? 1 : 0;

			l.r = s.R;
			l.sb2 = s.SB2;
			l.sb3 = s.SB3;
			l.sbh = s.SBH;
			l.cs2 = s.CS2;
			l.cs3 = s.CS3;
			l.csh = s.CSH;

			return l;
		}
	}
	
	/// <summary>
	/// Outs are stored as a whole count, and innings are derived from them on display.
	/// </summary>
	public class PitcherStat {
		public int g { get; set; }
		public int gs { get; set; }

		public int pit { get; set; }
		public int outs { get; set; }
		public int ra { get; set; }
		public int er { get; set; }

		public int w { get; set; }
		public int l { get; set; }
		public int sv { get; set; }
		public int hld { get; set; }
		public int bs { get; set; }

		public int sho { get; set; }
		public int cg { get; set; }
		public int qs { get; set; }
		public int qsp { get; set; }
		/// <summary>
		/// Gives earned runs per 27 outs; er 3 over outs 27 gives 3 / 27 * 27 = 3.00. With no outs
		/// the result is NaN when er is also zero, and float.MaxValue otherwise.
		/// </summary>
		public float era { get { return outs == 0 ? (er == 0 ? float.NaN : float.MaxValue) : (float)er / outs * 27; } }
		
		public PitcherStat Add(PitcherStat stat) {
			this.g += stat.g;
			this.gs += stat.gs;
			this.pit += stat.pit;
			this.outs += stat.outs;
			this.ra += stat.ra;
			this.er += stat.er;
			this.w += stat.w;
			this.l += stat.l;
			this.sv += stat.sv;
			this.hld += stat.hld;
			this.bs += stat.bs;
			this.sho += stat.sho;
			this.cg += stat.cg;
			this.qs += stat.qs;
			this.qsp += stat.qsp;
			return this;
		}
	}

	public class PitcherLog : PitcherStat {
		public long gameId { get; set; }

		[Indexed]
		public long playerId { get; set; }

		/// <summary>
		/// A missing decision counts as ND, which leaves w, l, sv and hld all 0. The outs field is
		/// filled from IP3.
		/// </summary>
		public static PitcherLog Create(BRIDEREN.IngamePlayer player) {
			BRIDEREN.IngamePitcherStat s = player.PitcherStat;
			BRIDEREN.PitcherDecision decision = s.Decision.HasValue ? s.Decision.Value : BRIDEREN.PitcherDecision.ND;

			PitcherLog l = new PitcherLog();

			l.playerId = player.playerId;

			l.g = player.Played ? 1 : 0;
			l.gs = player.Played && player.IsStarter ? 1 : 0;

			l.pit = s.PIT;
			l.outs = s.IP3;
			l.ra = s.RA;
			l.er = s.ER;

			l.w = decision == BRIDEREN.PitcherDecision.W ? 1 : 0;
			l.l = decision == BRIDEREN.PitcherDecision.L ? 1 : 0;
			l.sv = decision == BRIDEREN.PitcherDecision.SV ? 1 : 0;
			l.hld = decision == BRIDEREN.PitcherDecision.HLD ? 1 : 0;
			l.bs = s.BS ? 1 : 0;

			l.sho = s.SHO ? 1 : 0;
			l.cg = s.CG ? 1 : 0;
			l.qs = s.QS ? 1 : 0;
			l.qsp = s.QSP ? 1 : 0;

			return l;
		}
	}
}
