/*
 * Attribute that ties an enum field to a LineupPosition and reads that tie back by reflection on
 * the field named by the value.
 */
using System;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LineupPositionAttribute : Attribute
    {
        public LineupPosition Position { get; private set; }

        public LineupPositionAttribute(LineupPosition position)
        {
            Position = position;
        }

        public static LineupPosition? GetLineupPosition<T>(T enumValue)
        {
            LineupPositionAttribute attribute =
                Attribute.GetCustomAttribute(
                    typeof(T).GetField(enumValue.ToString()),
                    typeof(LineupPositionAttribute)) as LineupPositionAttribute;

            // Null when the field has no LineupPositionAttribute.
            return attribute == null ? null : (LineupPosition?)attribute.Position;
        }
    }
}
