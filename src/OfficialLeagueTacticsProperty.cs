/*
 * Maps one JSON record for a league tactic, pairing short keys with Korean and Japanese text, an
 * LP cost and the series it applies to; the properties return text in the language saved in
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valvador.LitJson;
using BRIDEREN;
using UnityEngine;
public class OfficialLeagueTacticsProperty
{
	[JsonProperty("id")]
	public int id;
	[JsonProperty("nmk")]
	public string name_ko;
	[JsonProperty("nmj")]
	public string name_jp;
	[JsonProperty("cdk")]
	public string condition_ko;
	[JsonProperty("cdj")]
	public string condition_jp;
	[JsonProperty("cst")]
	public int costLP;
	[JsonProperty("dek")]
	public string effectDesc_ko;
	[JsonProperty("dej")]
	public string effectDesc_jp;
	[JsonProperty("aps")]
	public List<OfficialLeagueSeries> applySeries;
	public string Name
	{
		get
		{
			// An unset Language key counts as japan, and any other stored value returns the Korean
			// name.
			return (PlayerPrefs.GetString("Language", "japan") != "japan") ? name_ko : name_jp;
		}
	}
	public string Condition
	{
		get
		{
			// Stored text has a literal backslash-n pair, which is turned into a real line break
			// here.
			return (PlayerPrefs.GetString("Language", "japan") == "japan") ? condition_jp.Replace("\\n", "\n") : condition_ko.Replace("\\n", "\n");
		}
	}
	public string EffectDesc
	{
		get
		{
			return (PlayerPrefs.GetString("Language", "japan") == "japan") ? effectDesc_jp.Replace("\\n", "\n") : effectDesc_ko.Replace("\\n", "\n");
		}
	}
	public bool FindOfficialLeagueSeries(OfficialLeagueSeries series)
	{
		return this.applySeries.Contains(series);
	}
}
