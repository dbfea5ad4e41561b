/*
 * Data classes whose fields are filled from JSON through LitJson JsonProperty attributes that map
 * short keys, plus a few computed text properties. Localized text is kept in Japanese and Korean
 * pairs, and the Name and Desc getters read the "Language" PlayerPrefs key, defaulting to "japan",
 * with any other value selecting the Korean field. Several Desc getters also turn the two
 * characters backslash-n into a real newline. GameData stores these classes in its tables and
 * returns them from its lookups.
 */
using UnityEngine;
using System.Collections.Generic;
using BRIDEREN;
using BRIDERENHelper = BRIDEREN.Helper;


public class PlayerSkillAddAbility
{
    [Valvador.LitJson.JsonProperty("lvl")]
    public int level;
    [Valvador.LitJson.JsonProperty("vlu")]
    public int value;
    [Valvador.LitJson.JsonProperty("typ")]
    public List<PlayerAbilityType> types;

    /// <summary>
    /// Joins the localized text of each type with "/" and appends the value. Example: two types and
    /// value 5 give "&lt;first&gt;/&lt;second&gt; +5", and with no types the result is " +5".
    /// </summary>
    public string DescTypes
    {
        get
        {
            var desc = string.Empty;
            for(int i=0;i<this.types.Count;i++)
            {
                if(i>0)
                {
                    desc += "/";
                }
                desc += I18nUtils.ToLocalizedString(this.types[i]);
            }
            desc = string.Format("{0} +{1}", desc, this.value);

            return desc;
        }
        
    }
}


public class PlayerSkillProperty
{
	[Valvador.LitJson.JsonProperty("cod")]
    public int code;
    [Valvador.LitJson.JsonProperty("ada")]
    public List<PlayerSkillAddAbility> abilitys;
    [Valvador.LitJson.JsonProperty("fea")]
    public int fullEquipAddAbility;

	[Valvador.LitJson.JsonProperty("nmj")]
	public string name_jp;
	[Valvador.LitJson.JsonProperty("dej")]
	public string desc_jp;
	[Valvador.LitJson.JsonProperty("nmk")]
	public string name_ko;
	[Valvador.LitJson.JsonProperty("dek")]
	public string desc_ko;

	/// <summary>
	/// Reads PlayerPrefs on every access, so a language change applies without reloading data; only
	/// the exact string "japan" picks Japanese.
	/// </summary>
	public string Name
	{
		get
		{
			return PlayerPrefs.GetString("Language", "japan") == "japan"
				? name_jp : name_ko;
		}
	}

	/// <summary>
	/// No escape replacement happens here, unlike the Desc getters on LineupSkillData and
	/// CharacteristicProperty.
	/// </summary>
	public string Desc
	{
		get
		{
			return PlayerPrefs.GetString("Language", "japan") == "japan"
				? desc_jp : desc_ko;
		}
	}

    /// <summary>
    /// Example: fullEquipAddAbility 3 formats as "(+3)".
    /// </summary>
    public string FullEquipAbility
    {
        get
        {
            return string.Format("(+{0})", this.fullEquipAddAbility);
        }
    }

    /// <summary>
    /// Takes the first ability entry for the exact level, and an unknown level gives an empty
    /// string.
    /// </summary>
    public string GetDescType(int level)
    {
        var addCdt = this.abilitys.Find(p => p.level == level);
        if (addCdt != null)
        {
            return addCdt.DescTypes;
        }
        return string.Empty;
    }
}


/// <summary>
/// Returned by GameData lookups keyed by id; Name and Desc choose a language each time they are
/// read.
/// </summary>
public class LineupSkillData
{
    [Valvador.LitJson.JsonProperty("id")]
    public int id;
    [Valvador.LitJson.JsonProperty("nmj")]
    public string name_jp;
    [Valvador.LitJson.JsonProperty("dej")]
    public string desc_jp;
    [Valvador.LitJson.JsonProperty("nmk")]
    public string name_ko;
    [Valvador.LitJson.JsonProperty("dek")]
    public string desc_ko;
    [Valvador.LitJson.JsonProperty("cnd")]
    public int condition;
    [Valvador.LitJson.JsonProperty("grd")]
    public LineupSkillGrade grade;
    [Valvador.LitJson.JsonProperty("hid")]
    public bool hidden;

	public string Name
	{
		get
		{
			return PlayerPrefs.GetString("Language", "japan") == "japan"
				? name_jp : name_ko;
		}
	}

	public string Desc
	{
		get
		{
			// Replace turns the literal two-character sequence backslash-n from the data into a
			// newline.
			return (PlayerPrefs.GetString("Language", "japan") == "japan"
				? desc_jp : desc_ko).Replace("\\n", "\n");
		}
    }
}


/// <summary>
/// min and max are nullable so either bound can be left open, and GameData treats both as
/// inclusive; r, g and b are cast to Color32 bytes.
/// </summary>
public class AbilityGradeRange
{
    [Valvador.LitJson.JsonProperty("grd")]
    public string grade;
	[Valvador.LitJson.JsonProperty("min")]
	public int? min;
	[Valvador.LitJson.JsonProperty("max")]
	public int? max;

	[Valvador.LitJson.JsonProperty("r")]
	public int r;
	[Valvador.LitJson.JsonProperty("g")]
	public int g;
	[Valvador.LitJson.JsonProperty("b")]
	public int b;
}


public class TrainingProperty
{
    [Valvador.LitJson.JsonProperty("cnt")]
    public int count;
    [Valvador.LitJson.JsonProperty("mtg")]
    public PlayerGrade materialGrade;
    [Valvador.LitJson.JsonProperty("msc")]
    public int materialSlotCount;
    [Valvador.LitJson.JsonProperty("mft")]
    public int materialSlot_FillTicketCost;
}


/// <summary>
/// GetPositionPenalty returns value from the first entry with the requested grade.
/// </summary>
public class PositionPenaltyProperty
{
    [Valvador.LitJson.JsonProperty("grd")]
    public PositionGrade grade;
    [Valvador.LitJson.JsonProperty("vlu")]
    public float value;
}


/// <summary>
/// GetMaxConditionLineupSkillAddTP takes the largest condition among entries of one grade.
/// </summary>
public class LineupSkillAddTPProperty
{
    [Valvador.LitJson.JsonProperty("grd")]
    public LineupSkillGrade grade;
    [Valvador.LitJson.JsonProperty("cdt")]
    public int condition;
    [Valvador.LitJson.JsonProperty("atp")]
    public int addTP;
}

/// <summary>
/// Used for both the player and team level tables, where GameData matches level exactly.
/// </summary>
public class ExpProperty
{
    [Valvador.LitJson.JsonProperty("lv")]
    public int level;
    [Valvador.LitJson.JsonProperty("exp")]
    public int exp;
}


/// <summary>
/// Its three mission fields are what GameData.GetMissionSuccessScore returns for easy, normal and
/// hard.
/// </summary>
public class AquireStarConditionProperty
{
    // ミッション
    [Valvador.LitJson.JsonProperty("mse")]
    public int misstionEasy;
    [Valvador.LitJson.JsonProperty("msn")]
    public int misstionNormal;
    [Valvador.LitJson.JsonProperty("msh")]
    public int misstionHard;

    // チャレンジ報酬
    [Valvador.LitJson.JsonProperty("aq2")]
    public int aquireStar2;
    [Valvador.LitJson.JsonProperty("aq3")]
    public int aquireStar3;

    // 得点条件
    [Valvador.LitJson.JsonProperty("scd")]
    public List<SC_CalculScoreData> scoreConditionDatas;
}

public class SC_CalculScoreData
{
    [Valvador.LitJson.JsonProperty("scr")]
    public int score;
    [Valvador.LitJson.JsonProperty("cdj")]
    public string condition_jp;
    [Valvador.LitJson.JsonProperty("cdk")]
    public string condition_ko;
}

public class SC_RewardProperty
{
    [Valvador.LitJson.JsonProperty("vlu")]
    public int value;
    /// <summary>
    /// Both lists start empty, so a newly constructed reward never holds null here.
    /// </summary>
    [Valvador.LitJson.JsonProperty("iid")]
    public List<int> itemIds = new List<int>();
    [Valvador.LitJson.JsonProperty("iam")]
    public List<int> itemAmounts = new List<int>();
}

/// <summary>
/// Adds a round number to the inherited value and item lists.
/// </summary>
public class SC_RoundRewardProperty : SC_RewardProperty 
{
    [Valvador.LitJson.JsonProperty("rnd")]
    public int round;
}


public class TeamOriginInfo
{
    [Valvador.LitJson.JsonProperty("toi")]
    public TeamOrigin teamOrigin;
    [Valvador.LitJson.JsonProperty("ht")]
    public string homeTown;
    [Valvador.LitJson.JsonProperty("wct")]
    public int winCount;
}


public class OF_RewardProperty
{
    [Valvador.LitJson.JsonProperty("rsr")]
    public List<OF_LeagueRewardData> regularSeasonRewards;
    [Valvador.LitJson.JsonProperty("psr")]
    public List<OF_LeagueRewardData> postSeasonRewards;
    [Valvador.LitJson.JsonProperty("tpr")]
    public List<OF_RewardData> topPlayerRewards;
    [Valvador.LitJson.JsonProperty("rnr")]
    public List<OF_LeagueRewardData> roundRewards;
}

public class OF_RankRewardData
{
    [Valvador.LitJson.JsonProperty("rnk")]
    public int rank;
    [Valvador.LitJson.JsonProperty("rwd")]
    public List<Item> rewards; 
}

public class OF_LeagueRewardData
{
    [Valvador.LitJson.JsonProperty("olt")]
    public OfficialLeagueType type;
    [Valvador.LitJson.JsonProperty("rrw")]
    public List<OF_RankRewardData> rankRewards;
}

public class OF_RewardData
{
    [Valvador.LitJson.JsonProperty("olt")]
    public OfficialLeagueType type;
    [Valvador.LitJson.JsonProperty("rwd")]
    public List<Item> rewards;
}

public class OF_OperationEffectProperty
{
    [Valvador.LitJson.JsonProperty("typ")]
    public LeagueOperationType type;
    [Valvador.LitJson.JsonProperty("cst")]
    public int costLP;
    [Valvador.LitJson.JsonProperty("efv")]
    public int effectValue;
    [Valvador.LitJson.JsonProperty("itm")]
    public Item item;
}

/// <summary>
/// Unlike its neighbours it carries no JsonProperty attributes.
/// </summary>
public class OF_OperationLevelLP
{
    public int needUpgradeLeaguePoint;
    public int needKeepLeaguePoint;
}


public class PlayerReleaseRefundProperty
{
    [Valvador.LitJson.JsonProperty("grd")]
    public PlayerGrade grade;
    [Valvador.LitJson.JsonProperty("rfg")]
    public int refund_Gold;
    [Valvador.LitJson.JsonProperty("rfx")]
    public int refund_XP;
}


public class Ranking_RewardListProperty
{
    [Valvador.LitJson.JsonProperty("rkr")]
    public string rankRange;
    [Valvador.LitJson.JsonProperty("rwd")]
    public List<Item> rewards;
}

public class CharacteristicProperty
{
	[Valvador.LitJson.JsonProperty("id")]
    public int id;

	[Valvador.LitJson.JsonProperty("nmj")]
	public string name_jp;
	[Valvador.LitJson.JsonProperty("dej")]
	public string desc_jp;
	[Valvador.LitJson.JsonProperty("nmk")]
	public string name_ko;
	[Valvador.LitJson.JsonProperty("dek")]
	public string desc_ko;

	public string Name
	{
		get
		{
			return PlayerPrefs.GetString("Language", "japan") == "japan"
				? name_jp : name_ko;
		}
	}

	public string Desc
	{
		get
		{
			return (PlayerPrefs.GetString("Language", "japan") == "japan"
				? desc_jp : desc_ko).Replace("\\n", "\n");
		}
	}
}

public class TutorialModeGuideProperty
   {
    [Valvador.LitJson.JsonProperty("img")]
    public string imageName;
    [Valvador.LitJson.JsonProperty("dej")]
    public string desc_jp;
    [Valvador.LitJson.JsonProperty("dek")]
    public string desc_ko;
    
    /// <summary>
    /// JsonIgnore keeps this computed text out of JSON mapping; it follows the same language and
    /// newline rules as the other Desc getters.
    /// </summary>
    [Valvador.LitJson.JsonIgnore]
    public string Desc
    {
        get
        {
            return (PlayerPrefs.GetString("Language", "japan") == "japan"
                ? desc_jp : desc_ko).Replace("\\n", "\n");
        }
    }
}

public class OfficialLeageTrainingCostProperty
{
    [Valvador.LitJson.JsonProperty("tct")]
    public int trainingCount;
    [Valvador.LitJson.JsonProperty("cst")]
    public int cost;
}

/// <summary>
/// GameData.GetNextAccrueLineReward searches accrueLineRewards by value and falls back to
/// accrueLineRepeatReward, whose value is the step added past the last fixed threshold.
/// </summary>
public class BingoRewardProperty
{
    // 消化LPビンゴ報酬
    [Valvador.LitJson.JsonProperty("upr")]
    public List<BingoRewardData> usedPointRewards;

    // 累計ラインビンゴ報酬
    [Valvador.LitJson.JsonProperty("alr")]
    public List<BingoRewardData> accrueLineRewards;
    [Valvador.LitJson.JsonProperty("arr")]
    public BingoRewardData accrueLineRepeatReward;

    // ラインビンゴ報酬
    [Valvador.LitJson.JsonProperty("lrw")]
    public List<Item> lineRewards;
}
