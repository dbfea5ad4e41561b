/*
 * Compact team summary for a game: the team, its raw and skill-boosted power, the codes of the
 * skills that apply, and a simplified lineup.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
	public class SimpleIngameTeam
	{
		[JsonProperty("tem")]
		public Team			team;

		// 個々の選手の総合パワー
		[JsonProperty("tp")]
		public int			teamPower;

		// スキル込みのパワー
		[JsonProperty("lsp")]
		public int			lineupSkillPower;

		// 該当するスキルのコードのリスト
		[JsonProperty("lsc")]
		public List<int>	lineupSkillCodes;

		[JsonProperty("sil")]
		public SimpleIngameLineup simpleIngameLineup;

	}
}
