/*
 * Picks random elements from arrays, lists, argument lists and enum values with
 * UnityEngine.Random.Range, whose integer upper bound is exclusive, and splits an integer total
 * into random parts. The no-repeat and enum helpers build a candidate list and pass it to the list
 * picker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class RandomUtils {
    public static object Random(Array array) {
        return array.GetValue(UnityEngine.Random.Range(0, array.Length));
    }

    public static T Random<T>(List<T> list) {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    //중복 없는 랜덤
    public static List<T> RandomList<T>(List<T> list, int maxCount) {
        var tempList = new List<T>(list);
        var retList = new List<T>();

        // Ends after maxCount picks or when candidates run out, so the result holds at most
        // maxCount items.
        while( tempList.Count > 0 && retList.Count < maxCount ) {
            var pick = Random(tempList);
            // Remove drops only one equal element, so a repeated input value can be picked once
            // per copy.
            tempList.Remove(pick);
            retList.Add(pick);
        }

        return retList;
    }

    public static T RandomEnum<T>() where T : struct {
        return (T)RandomUtils.Random(Enum.GetValues(typeof(T)));
    }

    public static List<T> RandomEnumList<T>(int maxCount) where T : struct {
        var list = new List<T>((T[])Enum.GetValues(typeof(T)));
        return RandomList(list, maxCount);
    }

    /// <param name="exceptions">제외 항목</param>
    public static List<T> RandomEnumList<T>(int maxCount, params T[] exceptions) where T : struct {
        var list = new List<T>((T[])Enum.GetValues(typeof(T)));
        // Drops every enum value found in exceptions before picking.
        list.RemoveAll( t => Array.IndexOf(exceptions, t) >= 0 );
        return RandomList(list, maxCount);
    }

    /// <param name="exceptions">제외 항목</param>
    public static T RandomEnum<T>(params T[] exceptions) where T : struct {
        var list = new List<T>((T[])Enum.GetValues(typeof(T)));
        list.RemoveAll( t => Array.IndexOf(exceptions, t) >= 0 );
        
        return Random(list);
    }

    public static T Random<T> (params T[] values) {
        return values[UnityEngine.Random.Range(0, values.Length)];
    }

    //랜덤으로 분배 (인원 대신 랜덤 분배 가능)
    public static int[] RandomSplit(int total, int split) {
        var ret = new int[split];

        for (int i = 0; i < split - 1 && total > 0; i++) {
            // Each part takes 0 through the remaining total inclusive; with total 10 and split 3,
            // a pick of 4 leaves 0 to 6 for the next.
            ret[i] = UnityEngine.Random.Range(0, total+1);
            total -= ret[i];
        }

        // The last part takes the remainder, so the parts sum to the original total.
        ret[ret.Length-1] = total;

        return ret;
    }
}
