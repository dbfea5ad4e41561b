/*
 * Marker and value attributes placed on enum fields and read back through reflection by the enum
 * member's name. Batter, Pitcher and Starter each offer a test for a single value, plus a Select
 * that walks every value of the enum, keeps the marked ones and can filter them further. Order and
 * Text return a number or a string stored on the field.
 */
using System;
using System.Collections.Generic;

namespace BRIDEREN
{

    [AttributeUsage(AttributeTargets.Field)]
    public class BatterAttribute : Attribute
    {
        /// <summary>
        /// Looks up the field whose name equals enumValue.ToString(). A value with no declared
        /// member makes GetField return null, and GetCustomAttribute then throws, so T must be an
        /// enum and the value must be a declared member.
        /// </summary>
        public static bool IsBatter<T>(T enumValue)
        {
            return Attribute.GetCustomAttribute(typeof(T).GetField(enumValue.ToString()), typeof(BatterAttribute)) != null;
        }

        /// <summary>
        /// Returns marked values in the order Enum.GetValues yields them, which is sorted by
        /// underlying value. The predicate is only consulted for marked values, and a null
        /// predicate keeps them all. An enum with no marked fields gives an empty array.
        /// </summary>
        public static T[] Select<T>(Predicate<T> predicate = null)
        {
            var list = new List<T>();
            foreach (T item in Enum.GetValues(typeof(T)))
            {
                if (IsBatter(item))
                {
                    if (predicate == null || (predicate != null && predicate(item)))
                    {
                        list.Add(item);
                    }
                }
            }

            return list.ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class PitcherAttribute : Attribute
    {
        public static bool IsPitcher<T>(T enumValue)
        {
            return Attribute.GetCustomAttribute(typeof(T).GetField(enumValue.ToString()), typeof(PitcherAttribute)) != null;
        }

        public static T[] Select<T>(Predicate<T> predicate = null)
        {
            var list = new List<T>();
            foreach (T item in Enum.GetValues(typeof(T)))
            {
                if (IsPitcher(item))
                {
                    if (predicate == null || (predicate != null && predicate(item)))
                    {
                        list.Add(item);
                    }
                }
            }

            return list.ToArray();
        }
    }


    [AttributeUsage(AttributeTargets.Field)]
    public class StarterAttribute : Attribute
    {
        public static bool IsStarter<T>(T enumValue)
        {
            return Attribute.GetCustomAttribute(typeof(T).GetField(enumValue.ToString()), typeof(StarterAttribute)) != null;
        }

        public static T[] Select<T>(Predicate<T> predicate = null)
        {
            var list = new List<T>();
            foreach (T item in Enum.GetValues(typeof(T)))
            {
                if (IsStarter(item))
                {
                    if (predicate == null || (predicate != null && predicate(item)))
                    {
                        list.Add(item);
                    }
                }
            }

            return list.ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class OrderAttribute : Attribute
    {
        public int Order;

        public OrderAttribute(int order)
        {
            Order = order;
        }

        /// <summary>
        /// A field without OrderAttribute yields 0, so it sorts alongside any field explicitly
        /// marked Order(0).
        /// </summary>
        public static int GetOrder<T>(T enumValue)
        {
            var attribute = Attribute.GetCustomAttribute(typeof(T).GetField(enumValue.ToString()), typeof(OrderAttribute)) as OrderAttribute;
            return attribute == null ? 0 : attribute.Order;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAttribute : Attribute
    {
        public string Text { get; private set; }

        public TextAttribute(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Returns null rather than the member name when the field has no TextAttribute, so callers
        /// must supply their own fallback.
        /// </summary>
        public static string GetText<T>(T enumValue)
        {
            var attribute = Attribute.GetCustomAttribute(typeof(T).GetField(enumValue.ToString()), typeof(TextAttribute)) as TextAttribute;
            return attribute == null ? null : attribute.Text;
        }
    }

}
