/*
 * Deep-copies object graphs in two ways. DeepClone walks the graph by reflection through Process,
 * keeping a map from each visited array or class instance to its copy, so shared references stay
 * shared and cycles end. SerializableDeepClone instead round-trips the object through
 * DataContractSerializer in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace BRIDEREN
{
    public class ObjectCopy
    {
        public static T DeepClone<T>(T obj)
        {
            if (obj == null)
                throw new ArgumentException("Object cannot be null.");

            return (T)Process(obj, new Dictionary<object, object>(new ReferenceComparer()));
        }

        /// <summary>
        /// Keys the map by identity, so distinct objects that compare equal through an overridden
        /// Equals still get separate copies.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }

        static object Process(object obj, Dictionary<object, object> circular)
        {
            if (obj == null)
                return null;

            var type = obj.GetType();
            // Value types and strings are returned as they are rather than copied.
            if (type.IsValueType || type == typeof(string))
            {
                return obj;
            }
            else if (type.IsArray)
            {
                if (circular.ContainsKey(obj))
                    return circular[obj];

                // The element type is taken from the array type itself.
                var elementType = type.GetElementType();
                var array = obj as Array;
                var arrayCopy = Array.CreateInstance(elementType, array.Length);
                // The copy is recorded before its elements are processed, so an element that
                // refers back to the array gets the copy.
                circular[obj] = arrayCopy;
                for (var i = 0; i < array.Length; i++)
                {
                    object val = array.GetValue(i);
                    object copy = null;
                    if (val != null && circular.ContainsKey(val))
                        copy = circular[val];
                    else
                        copy = Process(val, circular);

                    arrayCopy.SetValue(copy, i);
                }
                return Convert.ChangeType(arrayCopy, obj.GetType());
            }
            else if (type.IsClass)
            {
                if (circular.ContainsKey(obj))
                    return circular[obj];

                // Needs a public parameterless constructor. The new instance is recorded before
                // its fields are filled, so with A.b pointing to B and B.a back to A, cloning A
                // makes A', then B', and B'.a resolves to A' from the map.
                object toret = Activator.CreateInstance(obj.GetType());
                circular[obj] = toret;

                var fields = type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                foreach (var field in fields)
                {
                    object fieldValue = field.GetValue(obj);
                    // Null fields are skipped, so the clone keeps whatever its constructor
                    // assigned.
                    if (fieldValue == null)
                        continue;

                    object clonedFieldValue = circular.ContainsKey(fieldValue) ? circular[fieldValue] : Process(fieldValue, circular);
                    field.SetValue(toret, clonedFieldValue);
                }
                return toret;
            }
            else
                throw new ArgumentException("Unknown type");
        }

        // Serializable 속성 가지고 있을때
        public static T SerializableDeepClone<T>(T obj)
        {
            using (var ms = new MemoryStream())
            {
                // Uses the runtime type so a derived object is serialized with its own members; a
                // null argument throws here.
                var serializer = new DataContractSerializer(obj.GetType());
                serializer.WriteObject(ms, obj);
                // Rewinds the stream so ReadObject reads from the start of what was just written.
                ms.Position = 0;

                return (T)serializer.ReadObject(ms);
            }
        }
    }
}
