/*
 * Turns game enums and player data into localized display text. Most overloads hand the enum value
 * to LocalizationAttribute.GetLocalizedString. The abbreviated and long variants pass a "{0}_abbr"
 * or "{0}_long" pattern instead. Team origins are looked up in Localization with an
 * "OriginalTeam." prefix. Position text for a player is built from these helpers, joining the main
 * and sub positions when a sub position exists.
 */
using UnityEngine;
using BRIDEREN;

public static class I18nUtils {
    /// <summary>
    /// Shared funnel, so every plain overload below uses one lookup path.
    /// </summary>
    public static string GetLocalizedString<T>(T enumValue) {
        return LocalizationAttribute.GetLocalizedString(enumValue);
    }

    public static string ToLocalizedString(this TeamOrigin originalTeam) {
        // The key is the prefix followed by the enum's name as ToString prints it.
        return Localization.Get("OriginalTeam." + originalTeam);
    }

    public static string ToLocalizedString(this Position position, bool shortName = false) {
        // shortName selects the abbreviated pattern; otherwise the plain lookup is used, the same
        // for the two overloads that follow.
        return shortName ? LocalizationAttribute.GetLocalizedString(position, "{0}_abbr") : GetLocalizedString(position);
    }

    public static string ToLocalizedString(this LineupPosition position, bool shortName = false) {
        return shortName ? LocalizationAttribute.GetLocalizedString(position, "{0}_abbr") : GetLocalizedString(position);
    }

    public static string ToLocalizedString(this IngamePosition position, bool shortName = false) {
        return shortName ? LocalizationAttribute.GetLocalizedString(position, "{0}_abbr") : GetLocalizedString(position);
    }

    /// <summary>
    /// Here the flag picks a longer form, the opposite direction from the position overloads.
    /// </summary>
    public static string ToLocalizedString(this PaResultText text, bool longName = false) {
        return longName ? LocalizationAttribute.GetLocalizedString(text, "{0}_long") : GetLocalizedString(text);
    }

    public static string ToLocalizedString(this PlayerAbilityType ability) {
        return GetLocalizedString(ability);
    }

    public static string ToLocalizedString(this PlayerGrowthType growthType) {
        return GetLocalizedString(growthType);
    }

    public static string ToLocalizedString(this Runners runners) {
        return GetLocalizedString(runners);
    }

    /// <summary>
    /// With a sub position the result is both abbreviations joined by "/", e.g. abbreviations A and
    /// B give "A/B"; without one, the main position's full name is returned.
    /// </summary>
    public static string GetPositionText (PlayerOrigin playerOrigin) {
        if (playerOrigin.subPosition != null)
			return ToLocalizedString(playerOrigin.mainPosition, true) + "/" + ToLocalizedString(playerOrigin.subPosition.Value, true);
			return ToLocalizedString(playerOrigin.mainPosition);
	}

	public static string GetPositionText (Player player) {
		return GetPositionText(player.PlayerOrigin);
	}

	public static string GetAbilityNameFromGrowthType (PlayerGrowthType type) {
		// Maps the growth type to its ability type first, so the text is the ability's name rather
		// than the growth type's own.
		return PlayerGrowthTypeUtils.GetPlayerAbilityType(type).ToLocalizedString ();
	}

	public static string ToLocalizedString(this PitchType pitchType) {
		return GetLocalizedString(pitchType);
	}

    /// <summary>
    /// Same lookup as ToLocalizedString for PitchType.
    /// </summary>
    public static string ToLocalization(this PitchType pitchType)
    {
        return GetLocalizedString(pitchType);
    }

    /// <summary>
    /// Only NORMAL cards return the origin's DisplayName; every other card type returns null, which
    /// callers must handle.
    /// </summary>
    public static string CardTypeDisplayName(this PlayerOrigin origin)
    {
        switch(origin.cardType)
        {
            case (CardType.NORMAL):
                return origin.DisplayName;
            default:
                return null;
        }
    }

	public static string ToLocalizedString(this PitchHand pitchHand) {
		return GetLocalizedString(pitchHand);
	}

	public static string ToLocalizedString(this HitHand hitHand) {
		return GetLocalizedString(hitHand);
	}

	public static string ToLocalizedString(this GameStandingType type) {
		return GetLocalizedString(type);
	}

	public static string ToLocalizedString(this MissionType missionType) {
		return GetLocalizedString(missionType);
	}

	public static string ToLocalizedString(this LineupType lineupType) {
		return GetLocalizedString(lineupType);
	}

	public static string ToLocalizedString(this PlayerStatType playerStatType) {
		return GetLocalizedString(playerStatType);
	}

	public static string ToLocalizedString(this OfficialLeagueType officialLeagueType) {
		return GetLocalizedString(officialLeagueType);
	}

	public static string ToLocalizedString(this LeagueOperationType leagueOperationType) {
		return GetLocalizedString(leagueOperationType);
	}

	public static string ToLocalizedString(this OfficialLeagueSeries officialLeagueSeries) {
		return GetLocalizedString(officialLeagueSeries);
	}

	public static string ToLocalizedString(this OfficialLeagueGroup officialLeagueGroup) {
		return GetLocalizedString(officialLeagueGroup);
	}

	public static string ToLocalizedString(this ModeType modeType) {
		return GetLocalizedString(modeType);
	}

	public static string ToLocalizedString(this FunctionType functionType) {
		return GetLocalizedString(functionType);
	}

	public static string ToLocalizedString(this TutorialModeGuideType type) {
		return GetLocalizedString (type);
	}

	/// <summary>
	/// The localized text is used as a format string, with condition filling its {0} placeholder.
	/// </summary>
	public static string ToLocalizedString(this PlayerMaxLevelDataType type, int condition) {
        return string.Format(GetLocalizedString(type), condition);
    }

    public static string ToLocalizedString(this LineupPrevState type)
    {
        return GetLocalizedString(type);
    }

    public static string ToLocalizedString(this Prefecture type) {
		return GetLocalizedString(type);
	}

	public static string ToLocalizedString(this PrefectureProvince type) {
		return GetLocalizedString(type);
	}
}
