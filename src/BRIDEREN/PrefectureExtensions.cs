/*
 * Extension methods that read per-prefecture data off enum members through reflection. Each getter
 * finds the member's PrefectureAttribute and returns one of its fields, so adding a prefecture
 * means adding the attribute to its enum member.
 */
using System;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
public static class PrefectureExtensions
{
	/// <summary>
	/// Looks up the enum field by name, so the value must be a named member. An undefined value or
	/// a member without the attribute gives a null field or attribute, and the getters then throw.
	/// </summary>
	private static PrefectureAttribute GetAttribute (Prefecture prefecture)
	{
		return Attribute.GetCustomAttribute (typeof(Prefecture).GetField (prefecture.ToString ()), typeof(PrefectureAttribute)) as PrefectureAttribute;
	}

    public static EastNWest GetEastNWest(this Prefecture prefecture)
    {
        var attribute = GetAttribute(prefecture);
        return attribute.eastNWest;
    }

	public static PrefectureProvince GetProvince (this Prefecture prefecture)
	{
		var attribute = GetAttribute (prefecture);
		return attribute.province;
	}

	public static PrefectureProvince GetNeighborhood (this Prefecture prefecture)
	{
		var attribute = GetAttribute (prefecture);
		return attribute.neighborhood;
	}

    public static string GetNeighborLeague(this Prefecture prefecture)
    {
        var attribute = GetAttribute(prefecture);
        return attribute.neighborLeague;
    }

    public static int GetNeighborLeagueIndex(this Prefecture prefecture)
    {
        var attribute = GetAttribute(prefecture);
        return attribute.neighborLeagueIndex;
    }

	/// <summary>
	/// Returns the sortNum stored in the attribute. The code does not enforce that these numbers
	/// are unique.
	/// </summary>
	public static int GetSortNum (this Prefecture prefecture)
	{
		var attribute = GetAttribute (prefecture);
		return attribute.sortNum;
	}
}
}
