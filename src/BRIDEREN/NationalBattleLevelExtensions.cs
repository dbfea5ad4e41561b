/*
 * Extension methods that read per-value data off NationalBattleLevel enum members through
 * reflection. Each getter looks up the member's NationalBattleLevelAttribute and returns one field
 * of it.
 */
using System;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
public static class NationalBattleLevelExtensions 
{
	/// <summary>
	/// Finds the enum field by its name, so the value must be a named member that carries the
	/// attribute. Otherwise GetField or the attribute lookup yields null, and the getters would
	/// throw.
	/// </summary>
	private static NationalBattleLevelAttribute GetAttribute (NationalBattleLevel nationalBattleLevel)
	{
		return Attribute.GetCustomAttribute (typeof(NationalBattleLevel).GetField (nationalBattleLevel.ToString ()), typeof(NationalBattleLevelAttribute)) as NationalBattleLevelAttribute;
	}

	public static string GetTextureName(this NationalBattleLevel nationalBattleLevel) 
	{
		var attribute = GetAttribute (nationalBattleLevel);
		return attribute.textureName;
	}
	
    public static int GetDepartment(this NationalBattleLevel nationalBattleLevel)
    {
        var attribute = GetAttribute(nationalBattleLevel);
        return attribute.department;
    }

    public static int GetBoundaryNum(this NationalBattleLevel nationalBattleLevel)
    {
        var attribute = GetAttribute(nationalBattleLevel);
        return attribute.boundaryNum;
    }
}
}
