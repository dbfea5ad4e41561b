/*
 * ToJson walks a value recursively, choosing a scalar, dictionary, sequence or member form for
 * each node. ToObject wraps the text in an array, pulls tokens through TokenReader, and lets
 * ReadValue dispatch on each token to an array, object, dictionary or scalar conversion. Member
 * lists and enum name tables are built once per type by reflection and cached in static
 * dictionaries under lock, so reads and writes share them. JsonDynamic members are recorded as
 * tokens and replayed after the rest of their object, once their type can be read from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using JsonToken = global::LitJson.JsonToken;

namespace Valvador.LitJson
{
	/// <summary>
	/// Maps objects to JSON text and back, over the reader and writer of the LitJson package.
	/// Members are the public fields and properties (statics too) and any member with JsonProperty,
	/// less those with JsonIgnore; JsonAutoDetect turns off properties or statics without
	/// JsonProperty. Enums are written as numbers unless the member's JsonEnum option says
	/// otherwise, and are read from a number, a name or an alias. DateTime travels as Java
	/// milliseconds and is read back as local time.
	/// </summary>
	public static class JsonMapper
	{
		/// <summary>
		/// Bounds recursion both ways. An object graph that refers back to itself ends in a
		/// JsonException once it passes 100 levels.
		/// </summary>
		private const int MaxDepth = 100;

		private static readonly DateTime JavaEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private static readonly Dictionary<Type, ObjectMetadata> objectMetadata = new Dictionary<Type, ObjectMetadata>();
		private static readonly Dictionary<Type, EnumMetadata> enumMetadata = new Dictionary<Type, EnumMetadata>();

		private class ObjectMetadata
		{
			public readonly List<PropertyMetadata> Members = new List<PropertyMetadata>();
			/// <summary>
			/// The first member found for each JSON name. Members keeps the same entries in
			/// discovery order for writing.
			/// </summary>
			public readonly Dictionary<string, PropertyMetadata> Named = new Dictionary<string, PropertyMetadata>();
		}

		private class EnumMetadata
		{
			public readonly Dictionary<string, object> Names = new Dictionary<string, object>();
			public readonly Dictionary<string, object> Aliases = new Dictionary<string, object>();
			/// <summary>
			/// The first alias of each enum value, used when writing. Aliases keeps every alias,
			/// used when reading.
			/// </summary>
			public readonly Dictionary<object, string> AliasOf = new Dictionary<object, string>();
		}

		/// <summary>
		/// The package's reader, or a replay of tokens recorded from it (for JsonDynamic values,
		/// which are parsed once their owner's other members are set).
		/// </summary>
		private sealed class TokenReader
		{
			private readonly global::LitJson.JsonReader reader;
			private readonly List<KeyValuePair<JsonToken, object>> tokens;
			private int position;

			public JsonToken Token;
			public object Value;
			/// <summary>
			/// While set, every token read is appended, including tokens replayed from another
			/// recording.
			/// </summary>
			public List<KeyValuePair<JsonToken, object>> Recording;

			public TokenReader(string json)
			{
				reader = new global::LitJson.JsonReader(json);
			}

			public TokenReader(List<KeyValuePair<JsonToken, object>> tokens)
			{
				this.tokens = tokens;
			}

			public bool Read()
			{
				if (reader != null)
				{
					try
					{
						if (!reader.Read()) return false;
					}
					catch (global::LitJson.JsonException e)
					{
						// Parse errors of the package surface as this namespace's JsonException.
						throw new JsonException(e.Message, e);
					}
					Token = reader.Token;
					Value = reader.Value;
				}
				else
				{
					if (position >= tokens.Count) return false;
					Token = tokens[position].Key;
					Value = tokens[position].Value;
					position++;
				}
				if (Recording != null)
				{
					// A token is recorded only after it is read, so the token that is current when
					// recording starts has to be added by the caller.
					Recording.Add(new KeyValuePair<JsonToken, object>(Token, Value));
				}
				return true;
			}

			public void Next()
			{
				if (!Read())
				{
					throw new JsonException("Unexpected end of JSON text");
				}
			}
		}

		public static string ToJson(object obj)
		{
			var writer = new JsonWriter();
			writer.Validate = false;
			WriteValue(obj, writer, null, 0);
			return writer.ToString();
		}

		public static T ToObject<T>(string json)
		{
			return (T)ToObject(json, typeof(T));
		}

		/// <summary>
		/// An empty text gives the type's default; a null type reads plain .NET values
		/// (Dictionary&lt;string, object&gt;, List&lt;object&gt;, int, long, double, string, bool).
		/// </summary>
		public static object ToObject(string json, Type type)
		{
			if (type == null) type = typeof(object);
			// The package's reader takes only an object or an array at the top, so the text is
			// read as the one element of an array.
			var reader = new TokenReader("[" + json + "]");
			// The first read gives the wrapping ArrayStart, the second the value's first token. An
			// empty or blank text becomes "[]", so for int the result is 0.
			reader.Next();
			reader.Next();
			if (reader.Token == JsonToken.ArrayEnd)
			{
				return DefaultOf(type);
			}
			object result = ReadValue(reader, type, null, 0);
			// After the value only the closing bracket may follow. "1,2" becomes "[1,2]" and fails
			// here at the 2.
			reader.Next();
			if (reader.Token != JsonToken.ArrayEnd || reader.Read())
			{
				throw new JsonException("Unexpected text after the JSON value");
			}
			return result;
		}

		private static object DefaultOf(Type type)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		#region Reading

		private static object ReadValue(TokenReader reader, Type type, JsonEnumOptions? option, int depth)
		{
			if (depth > MaxDepth)
			{
				throw new JsonException("JSON text nested too deep for " + type);
			}
			Type underlying = Nullable.GetUnderlyingType(type);
			switch (reader.Token)
			{
			case JsonToken.Null:
				// JSON null gives 0 for int, null for int?, and null for reference types.
				return underlying == null ? DefaultOf(type) : null;
			case JsonToken.ArrayStart:
				// Nullable targets are read as their underlying type, so int? reads as int.
				return ReadArray(reader, underlying ?? type, option, depth);
			case JsonToken.ObjectStart:
				return ReadObject(reader, underlying ?? type, option, depth);
			case JsonToken.Int:
			case JsonToken.Long:
			case JsonToken.Double:
			case JsonToken.String:
			case JsonToken.Boolean:
				return ConvertValue(reader.Value, underlying ?? type, option);
			default:
				throw new JsonException("Unexpected JSON token " + reader.Token);
			}
		}

		private static object ReadArray(TokenReader reader, Type type, JsonEnumOptions? option, int depth)
		{
			IList list;
			Type elementType;
			if (type.IsArray)
			{
				// The length is unknown until ArrayEnd, so items are collected first and copied
				// into a typed array at the end.
				list = new ArrayList();
				elementType = type.GetElementType();
			}
			else if (type == typeof(object))
			{
				list = new List<object>();
				elementType = typeof(object);
			}
			else if (typeof(IList).IsAssignableFrom(type))
			{
				list = (IList)CreateInstance(type);
				// The element type comes from IList<T>. A non-generic IList gets object elements.
				elementType = GetGenericArgument(type, typeof(IList<>), 0) ?? typeof(object);
			}
			else
			{
				throw new JsonException("Can't read a JSON array into " + type);
			}

			while (true)
			{
				reader.Next();
				if (reader.Token == JsonToken.ArrayEnd) break;
				list.Add(ReadValue(reader, elementType, option, depth + 1));
			}

			if (type.IsArray)
			{
				Array array = Array.CreateInstance(elementType, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			return list;
		}

		private static object ReadObject(TokenReader reader, Type type, JsonEnumOptions? option, int depth)
		{
			// An untyped object becomes Dictionary<string, object>.
			if (type == typeof(object))
			{
				type = typeof(Dictionary<string, object>);
			}
			if (typeof(IDictionary).IsAssignableFrom(type))
			{
				return ReadDictionary(reader, type, option, depth);
			}

			ObjectMetadata metadata = GetObjectMetadata(type);
			object instance = CreateInstance(type);
			List<KeyValuePair<PropertyMetadata, List<KeyValuePair<JsonToken, object>>>> dynamics = null;

			while (true)
			{
				reader.Next();
				if (reader.Token == JsonToken.ObjectEnd) break;
				string name = (string)reader.Value;
				reader.Next();

				PropertyMetadata member;
				// Unknown names, const fields, static readonly fields and properties without a
				// setter are skipped along with their nested contents.
				if (!metadata.Named.TryGetValue(name, out member) || !CanSet(member))
				{
					SkipValue(reader);
				}
				else if (member.DynamicType != null)
				{
					if (dynamics == null)
					{
						dynamics = new List<KeyValuePair<PropertyMetadata, List<KeyValuePair<JsonToken, object>>>>();
					}
					var tokens = new List<KeyValuePair<JsonToken, object>>();
					// The member's first token is current already, so it is added by hand.
					// SkipValue then records the rest of the value.
					tokens.Add(new KeyValuePair<JsonToken, object>(reader.Token, reader.Value));
					reader.Recording = tokens;
					SkipValue(reader);
					reader.Recording = null;
					dynamics.Add(new KeyValuePair<PropertyMetadata, List<KeyValuePair<JsonToken, object>>>(member, tokens));
				}
				else
				{
					SetValue(instance, member, ReadValue(reader, member.Type, member.EnumOption, depth + 1));
				}
			}

			if (dynamics != null)
			{
				foreach (var dynamic in dynamics)
				{
					PropertyMetadata member = dynamic.Key;
					// Runs after every other member is set. The named property on the instance may
					// return a Type, and anything else falls back to the declared type.
					Type valueType = member.DynamicType.GetValue(instance, null) as Type ?? member.Type;
					var replay = new TokenReader(dynamic.Value);
					// Loads the first recorded token, as ReadValue expects.
					replay.Next();
					SetValue(instance, member, ReadValue(replay, valueType, member.EnumOption, depth + 1));
				}
			}
			return instance;
		}

		private static object ReadDictionary(TokenReader reader, Type type, JsonEnumOptions? option, int depth)
		{
			var dictionary = (IDictionary)CreateInstance(type);
			Type keyType = GetGenericArgument(type, typeof(IDictionary<,>), 0) ?? typeof(object);
			Type valueType = GetGenericArgument(type, typeof(IDictionary<,>), 1) ?? typeof(object);
			var variant = dictionary as IVariantTypeDictionary;

			while (true)
			{
				reader.Next();
				if (reader.Token == JsonToken.ObjectEnd) break;
				string name = (string)reader.Value;
				// Keys arrive as text and are converted, so "3" gives int 3 for a Dictionary<int,
				// T>, and an enum key goes through names and aliases.
				object key = keyType == typeof(object) ? name : ConvertValue(name, Nullable.GetUnderlyingType(keyType) ?? keyType, option);
				// A dictionary implementing IVariantTypeDictionary picks the value type per key,
				// and null falls back to the declared value type.
				Type elementType = (variant != null ? variant.GetElementType(key) : null) ?? valueType;
				reader.Next();
				dictionary[key] = ReadValue(reader, elementType, option, depth + 1);
			}
			return dictionary;
		}

		/// <summary>
		/// Consumes the value that starts at the current token.
		/// </summary>
		private static void SkipValue(TokenReader reader)
		{
			// A scalar leaves level at 0 and returns without reading. For {"a":[1]} the level goes
			// 1, 1, 2, 2, 1, 0, so the reader stops on the value's last token, as after ReadValue.
			int level = 0;
			while (true)
			{
				switch (reader.Token)
				{
				case JsonToken.ObjectStart:
				case JsonToken.ArrayStart:
					level++;
					break;
				case JsonToken.ObjectEnd:
				case JsonToken.ArrayEnd:
					level--;
					break;
				}
				if (level == 0) return;
				reader.Next();
			}
		}

		private static object ConvertValue(object value, Type type, JsonEnumOptions? option)
		{
			if (type.IsEnum)
			{
				return ToEnum(value, type, option);
			}
			// Values already of the target type pass through unchanged, for example a string read
			// as a string.
			if (type == typeof(object) || type.IsInstanceOfType(value))
			{
				return value;
			}
			try
			{
				if (type == typeof(DateTime))
				{
					string text = value as string;
					if (text != null)
					{
						return DateTime.Parse(text, CultureInfo.InvariantCulture);
					}
					// Numbers count milliseconds after the epoch in UTC. For example 0 gives
					// 1970-01-01 00:00 UTC, converted to local time.
					return JavaEpoch.AddMilliseconds(Convert.ToDouble(value, CultureInfo.InvariantCulture)).ToLocalTime();
				}
				if (type == typeof(string))
				{
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				}
				// Numbers are converted between kinds. 5 read as float gives 5f, and 1.5 read as
				// int rounds to 2.
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
			{
				// Only the four listed exception kinds are rewrapped here; anything else escapes
				// as it is.
				throw new JsonException(string.Format("Can't read {0} as {1}", value, type), e);
			}
		}

		private static object ToEnum(object value, Type type, JsonEnumOptions? option)
		{
			string text = value as string;
			if (text == null)
			{
				// Booleans and doubles are refused as enum values.
				if (value is bool || value is double)
				{
					throw new JsonException(string.Format("Can't read {0} as {1}", value, type));
				}
				// Integers are not checked against the defined members, so 99 gives the enum value
				// 99 even when no member has it.
				return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}

			long number;
			// Numeric text such as "2" counts as a number before any name lookup.
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
			{
				return Enum.ToObject(type, number);
			}
			EnumMetadata metadata = GetEnumMetadata(type);
			// Both tables are always tried. UseAlias only changes which one is looked at first,
			// and both lookups are case-sensitive.
			Dictionary<string, object> first = option == JsonEnumOptions.UseAlias ? metadata.Aliases : metadata.Names;
			Dictionary<string, object> second = option == JsonEnumOptions.UseAlias ? metadata.Names : metadata.Aliases;
			object result;
			if (first.TryGetValue(text, out result) || second.TryGetValue(text, out result))
			{
				return result;
			}
			throw new JsonException(string.Format("'{0}' is neither a name nor an alias of {1}", text, type));
		}

		private static object CreateInstance(Type type)
		{
			try
			{
				// true admits non-public parameterless constructors. Value types need no
				// constructor at all.
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException e)
			{
				throw new JsonException("Can't create an instance of " + type, e);
			}
		}

		private static bool CanSet(PropertyMetadata member)
		{
			if (member.IsField)
			{
				var field = (FieldInfo)member.Info;
				// Instance readonly fields stay settable through reflection; const fields and
				// static readonly fields do not.
				return !field.IsLiteral && !(field.IsStatic && field.IsInitOnly);
			}
			// A private setter is enough.
			return ((PropertyInfo)member.Info).GetSetMethod(true) != null;
		}

		private static void SetValue(object instance, PropertyMetadata member, object value)
		{
			if (member.IsField)
			{
				((FieldInfo)member.Info).SetValue(instance, value);
			}
			else
			{
				((PropertyInfo)member.Info).SetValue(instance, value, null);
			}
		}

		#endregion

		#region Writing

		private static void WriteValue(object obj, JsonWriter writer, JsonEnumOptions? option, int depth)
		{
			if (depth > MaxDepth)
			{
				throw new JsonException("Object nested too deep to write: " + obj.GetType());
			}
			if (obj == null)
			{
				writer.Write((string)null);
				return;
			}
			if (obj is Enum)
			{
				// Without either option an enum is written as its number, so a member with value 3
				// writes 3.
				if (option == JsonEnumOptions.UseToString || option == JsonEnumOptions.UseAlias)
				{
					writer.Write(EnumText(obj, option));
				}
				else
				{
					writer.Write(Convert.ToInt64(obj, CultureInfo.InvariantCulture));
				}
				return;
			}

			switch (Type.GetTypeCode(obj.GetType()))
			{
			case TypeCode.String:
			// A char is written as a one-character string.
			case TypeCode.Char:
				writer.Write(obj.ToString());
				return;
			case TypeCode.Boolean:
				writer.Write((bool)obj);
				return;
			case TypeCode.SByte:
			case TypeCode.Byte:
			case TypeCode.Int16:
			case TypeCode.UInt16:
			case TypeCode.Int32:
			case TypeCode.UInt32:
			case TypeCode.Int64:
				writer.Write(Convert.ToInt64(obj, CultureInfo.InvariantCulture));
				return;
			// Written apart from the other integers because it may exceed the range of long.
			case TypeCode.UInt64:
				writer.Write((ulong)obj);
				return;
			case TypeCode.Single:
				writer.Write((float)obj);
				return;
			case TypeCode.Double:
				writer.Write((double)obj);
				return;
			case TypeCode.Decimal:
				writer.Write((decimal)obj);
				return;
			case TypeCode.DateTime:
				// Local times are converted to UTC first, and times of Unspecified kind are
				// treated as local. The cast drops fractions of a millisecond.
				writer.Write((long)(((DateTime)obj).ToUniversalTime() - JavaEpoch).TotalMilliseconds);
				return;
			}

			// Tested before IEnumerable because dictionaries are enumerable too. Strings never
			// reach this point, since the type-code switch handles them above.
			var dictionary = obj as IDictionary;
			if (dictionary != null)
			{
				writer.WriteObjectStart();
				foreach (DictionaryEntry entry in dictionary)
				{
					// The owning member's enum option applies to both keys and values.
					writer.WritePropertyName(KeyText(entry.Key, option));
					WriteValue(entry.Value, writer, option, depth + 1);
				}
				writer.WriteObjectEnd();
				return;
			}

			var enumerable = obj as IEnumerable;
			if (enumerable != null)
			{
				writer.WriteArrayStart();
				foreach (object element in enumerable)
				{
					WriteValue(element, writer, option, depth + 1);
				}
				writer.WriteArrayEnd();
				return;
			}

			writer.WriteObjectStart();
			foreach (PropertyMetadata member in GetObjectMetadata(obj.GetType()).Members)
			{
				object value;
				if (member.IsField)
				{
					value = ((FieldInfo)member.Info).GetValue(obj);
				}
				else
				{
					var property = (PropertyInfo)member.Info;
					// Write-only properties are left out. A private getter is still used.
					if (property.GetGetMethod(true) == null) continue;
					value = property.GetValue(obj, null);
				}
				writer.WritePropertyName(member.Name);
				WriteValue(value, writer, member.EnumOption, depth + 1);
			}
			writer.WriteObjectEnd();
		}

		private static string KeyText(object key, JsonEnumOptions? option)
		{
			if (key is Enum)
			{
				return EnumText(key, option);
			}
			var formattable = key as IFormattable;
			// Formattable keys use the invariant culture, so 1.5 becomes "1.5" in any locale.
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : key.ToString();
		}

		private static string EnumText(object value, JsonEnumOptions? option)
		{
			string alias;
			// Without an alias, UseAlias falls back to the member name.
			if (option == JsonEnumOptions.UseAlias && GetEnumMetadata(value.GetType()).AliasOf.TryGetValue(value, out alias))
			{
				return alias;
			}
			if (option == JsonEnumOptions.UseToString || option == JsonEnumOptions.UseAlias)
			{
				return value.ToString();
			}
			// Reached from KeyText when a key has no option, so an enum key with value 3 is
			// written as "3".
			return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}

		#endregion

		#region Metadata

		private static ObjectMetadata GetObjectMetadata(Type type)
		{
			lock (objectMetadata)
			{
				ObjectMetadata metadata;
				if (objectMetadata.TryGetValue(type, out metadata)) return metadata;

				metadata = new ObjectMetadata();
				// true means an attribute on a base class also applies here.
				var autoDetect = (JsonAutoDetectAttribute)Attribute.GetCustomAttribute(type, typeof(JsonAutoDetectAttribute), true);
				bool properties = autoDetect == null || autoDetect.Property;
				// NonPublic is scanned so that a JsonProperty on a private member is found;
				// AddMember applies the visibility rule. DeclaredOnly together with the base-class
				// loop visits every level exactly once.
				BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				if (autoDetect == null || autoDetect.Static)
				{
					// Statics are included unless JsonAutoDetect turns them off.
					flags |= BindingFlags.Static;
				}

				// The type's own members first, then those of its base classes; a member hidden by
				// one of the same JSON name is left out.
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(flags))
					{
						AddMember(metadata, type, field, field.FieldType, true, field.IsPublic);
					}
					foreach (PropertyInfo property in t.GetProperties(flags))
					{
						if (property.GetIndexParameters().Length > 0) continue;
						// These overloads return public accessors only, so one public accessor
						// makes the property count as public.
						MethodInfo getter = property.GetGetMethod();
						MethodInfo setter = property.GetSetMethod();
						// Turning properties off hides them unless they carry JsonProperty.
						bool isPublic = properties && (getter != null || setter != null);
						AddMember(metadata, type, property, property.PropertyType, false, isPublic);
					}
				}
				objectMetadata[type] = metadata;
				return metadata;
			}
		}

		private static void AddMember(ObjectMetadata metadata, Type owner, MemberInfo info, Type memberType, bool isField, bool isPublic)
		{
			// Delegate-typed members, and members marked JsonIgnore, are never serialized, even
			// with JsonProperty.
			if (Attribute.IsDefined(info, typeof(JsonIgnoreAttribute)) || typeof(Delegate).IsAssignableFrom(memberType))
			{
				return;
			}
			var property = (JsonPropertyAttribute)Attribute.GetCustomAttribute(info, typeof(JsonPropertyAttribute));
			if (property == null && !isPublic)
			{
				return;
			}

			var member = new PropertyMetadata();
			// JsonProperty renames the member in the text.
			member.Name = property != null ? property.Name : info.Name;
			member.Info = info;
			member.IsField = isField;
			member.Type = memberType;

			var option = (JsonEnumAttribute)Attribute.GetCustomAttribute(info, typeof(JsonEnumAttribute));
			if (option != null)
			{
				member.EnumOption = option.Option;
			}

			var dynamic = (JsonDynamicAttribute)Attribute.GetCustomAttribute(info, typeof(JsonDynamicAttribute));
			if (dynamic != null)
			{
				// The property is searched from the serialized type toward its bases, each level
				// on its own declared members only.
				for (Type t = owner; t != null && member.DynamicType == null; t = t.BaseType)
				{
					member.DynamicType = t.GetProperty(dynamic.PropertyName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				}
				// A missing property fails when the metadata is built, before any value is read or
				// written.
				if (member.DynamicType == null)
				{
					throw new JsonException(string.Format("{0} has no property {1} for JsonDynamic", owner, dynamic.PropertyName));
				}
			}

			// The derived type is scanned first, so its member shadows a base member with the same
			// JSON name.
			if (!metadata.Named.ContainsKey(member.Name))
			{
				metadata.Named.Add(member.Name, member);
				metadata.Members.Add(member);
			}
		}

		private static EnumMetadata GetEnumMetadata(Type type)
		{
			lock (enumMetadata)
			{
				EnumMetadata metadata;
				if (enumMetadata.TryGetValue(type, out metadata)) return metadata;

				metadata = new EnumMetadata();
				foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
				{
					object value = field.GetValue(null);
					metadata.Names[field.Name] = value;
					var alias = (JsonEnumAliasAttribute)Attribute.GetCustomAttribute(field, typeof(JsonEnumAliasAttribute));
					if (alias != null)
					{
						// A repeated alias is taken by the later constant when reading.
						metadata.Aliases[alias.Alias] = value;
						// The first alias of a value is the one written.
						if (!metadata.AliasOf.ContainsKey(value))
						{
							metadata.AliasOf.Add(value, alias.Alias);
						}
					}
				}
				enumMetadata[type] = metadata;
				return metadata;
			}
		}

		private static Type GetGenericArgument(Type type, Type genericInterface, int index)
		{
			// List<int> yields int through IList<int>. For a Dictionary<string, int>, index 1 of
			// IDictionary<,> yields int.
			foreach (Type candidate in type.GetInterfaces())
			{
				if (candidate.IsGenericType && candidate.GetGenericTypeDefinition() == genericInterface)
				{
					return candidate.GetGenericArguments()[index];
				}
			}
			return null;
		}

		#endregion
	}
}
