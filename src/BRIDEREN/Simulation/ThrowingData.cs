/*
 * Loads throwing tables keyed by distance. A time table holds one value per whole-number index and
 * is read through MathUtils.Lerp. Each throwing row holds a distance, then angle and time pairs
 * indexed by height difference. Every pair in a row gets the same speed, which the supplied
 * function computes from the row's distance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN.Simulation
{
    public class ThrowingParameters
    {
        public float speed;
        public float angle;
        public float time;
    }

    class ThrowingTable
    {
        const float MaxDY = 0.0f;

        List<ThrowingParameters> parameters = new List<ThrowingParameters>();
        public int distance;

        public ThrowingTable(TableReader reader, Func<float, float> funcSpeed)
        {
            // Pairs are read until the line ends, so the row length sets how many height steps it
            // covers. A zero time is stored as float.MaxValue.
            distance = reader.NextInt();

            do {
                var p = new ThrowingParameters();
                p.speed = funcSpeed(distance);
                p.angle = reader.NextFloat();
                p.time = reader.NextFloat();
                if (p.time == 0) {
                    p.time = float.MaxValue;
                }
                parameters.Add(p);
            } while (!reader.IsEndOfLine);
        }

        public ThrowingParameters Get(float dy)
        {
            // The index is the negated height difference in tenths, rounded. For example, dy =
            // -0.34 selects entry 3.
            var index = Mathf.RoundToInt(-dy * 10.0f); // varies per 0.1
            return parameters[index];
        }

        public float GetAngle(float dy)
        {
            return Get(dy).angle;
        }

        public float GetTime(float dy)
        {
            return Get(dy).time;
        }

        public static void LoadAll(TextAsset asset, List<ThrowingTable> tables, Func<float, float> funcSpeed)
        {
            TableReader.ReadAll(asset, (reader) => {
                tables.Add(new ThrowingTable(reader, funcSpeed));
            });
        }
    }

    public class ThrowingData
    {
        float[] times;
        List<ThrowingTable> tables = new List<ThrowingTable>();

        public int MaxThrowingSpeed { get; private set; }

        public void Load(int maxThrowingSpeed, TextAsset timeTable, TextAsset throwingTable, Func<float, float> funcSpeed)
        {
            MaxThrowingSpeed = maxThrowingSpeed;

            times = LoadTable(timeTable);
            ThrowingTable.LoadAll(throwingTable, tables, funcSpeed);
        }

        public float GetTime(float distance)
        {
            return MathUtils.Lerp(times, distance);
        }

        public ThrowingParameters GetParameters(float distance, float dy)
        {
            // The distance is rounded to the nearest whole number, and only a table with exactly
            // that distance is used; otherwise null.
            int intDistance = Mathf.RoundToInt(distance);
            var table = tables.Find((t) => t.distance == intDistance);
            if (table != null) {
                return table.Get(dy);
            }
            return null;
        }

        static float[] LoadTable(TextAsset asset)
        {
            var values = new List<float>();
            TableReader.ReadAll(asset, (reader) => {
                SetListValue(values, reader.NextInt(), reader.NextFloat());
            });
            return values.ToArray();
        }

        static void SetListValue(List<float> values, int index, float value)
        {
            // Pads with zeros up to the index, so indices missing from the file read as 0 and rows
            // may come in any order. A repeated index keeps the last value.
            while (values.Count <= index) {
                values.Add(0.0f);
            }
            values[index] = value;
        }
    }
}
