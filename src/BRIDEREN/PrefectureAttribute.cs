/*
 * An attribute placed on Prefecture enum fields. It stores east or west, province, neighborhood,
 * neighbor league name and index, and a sort number, and PrefectureExtensions reads it.
 */
using System;

namespace BRIDEREN
{
[AttributeUsage(AttributeTargets.Field)]
public class PrefectureAttribute : Attribute
{
    public EastNWest eastNWest;
    public PrefectureProvince province;
    public PrefectureProvince neighborhood;
    public string neighborLeague;
    public int neighborLeagueIndex;
    public int sortNum;
}
}
