/*
 * Resolves slash paths against one root member by reflection. Each step builds an
 * IDataMemberAccessor: a field or property, a keyed list item, or a dictionary entry. GetDataType
 * walks only the types. Apply walks the live values, holding the object that owns the current
 * step, and then hands the last accessor and its owner to Put or Delete. Split must accept the
 * first name before anything else runs, because every path has to start with the memberName given
 * to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Valvador
{
	/// <summary>
	/// Applies sync paths to one member (static, or of one object). A path is split on '/' (a
	/// leading slash is optional): the first part names the member, each later part a field or
	/// property by its C# name, the key of an item in a list of IKeyedItem, or a dictionary key.
	/// A path it does not know answers null or false and never throws.
	/// </summary>
	public class DataSyncProcessor
	{
		/// <summary>
		/// Null in the static form. It is passed as the owner of the root member, which reflection
		/// accepts for statics.
		/// </summary>
		private readonly object target;
		private readonly string memberName;
		/// <summary>
		/// Null when the root name is not a public, non-indexed field or property. Split then
		/// refuses every path, so every call answers null or false.
		/// </summary>
		private readonly IDataMemberAccessor accessor;

		public DataSyncProcessor(Type type, string memberName)
		{
			this.memberName = memberName;
			// Only public static members of type are looked up here; deeper steps always use
			// instance members.
			accessor = MemberAccessor.Create(type, memberName, BindingFlags.Static);
		}

		public DataSyncProcessor(object obj, string memberName)
		{
			target = obj;
			this.memberName = memberName;
			accessor = MemberAccessor.Create(obj.GetType(), memberName, BindingFlags.Instance);
		}

		public Type GetDataType(string path)
		{
			try
			{
				string[] names = Split(path);
				if (names == null)
				{
					return null;
				}
				IDataMemberAccessor current = accessor;
				// Index 0 is the root name, which Split has already matched. For
				// "/Player/Stats/Hp" with memberName "Player", the loop resolves Stats on Player's
				// type and then Hp on that type, and returns Hp's type. No value is read.
				for (int i = 1; i < names.Length && current != null; i++)
				{
					current = CreateAccessor(current.Type, names[i]);
				}
				return current == null ? null : current.Type;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public bool Put(string path, object value)
		{
			return Apply(path, (member, owner) =>
			{
				member.SetValue(owner, value);
				return true;
			});
		}

		public bool Delete(string path)
		{
			// The return value comes from the accessor: a field or property always reports true,
			// while a list or dictionary reports whether the key was there.
			return Apply(path, (member, owner) => member.Remove(owner));
		}

		/// <summary>
		/// Walks the path over the current values; a missing value on the way answers false.
		/// </summary>
		private bool Apply(string path, Func<IDataMemberAccessor, object, bool> action)
		{
			try
			{
				string[] names = Split(path);
				if (names == null || accessor == null)
				{
					return false;
				}
				IDataMemberAccessor current = accessor;
				object owner = target;
				// A path of just the root name skips the loop, so Put and Delete act on the root
				// member itself, with target as the owner.
				for (int i = 1; i < names.Length; i++)
				{
					var next = CreateAccessor(current.Type, names[i]);
					// Reads the value of the current step, which becomes the owner of the next
					// one. An unresolvable name or a null value on the way ends the walk with
					// false.
					owner = next == null ? null : current.GetValue(owner);
					if (owner == null)
					{
						return false;
					}
					current = next;
				}
				return action(current, owner);
			}
			catch (Exception e)
			{
				// Reflection and cast errors, such as a value of the wrong type given to Put, are
				// logged and reported as false instead of being thrown.
				Debug.LogWarningFormat("DataSync {0} failed: {1}", path, e.Message);
				return false;
			}
		}

		private string[] Split(string path)
		{
			if (accessor == null || string.IsNullOrEmpty(path))
			{
				return null;
			}
			// "/a/b" and "a/b" give the same parts, ["a", "b"].
			string[] names = path.TrimStart('/').Split('/');
			// The root name is compared ordinally and is case-sensitive.
			return names[0] == memberName ? names : null;
		}

		private static IDataMemberAccessor CreateAccessor(Type type, string name)
		{
			// Dictionaries are tested before lists, so a type that implements both is addressed by
			// dictionary key.
			Type dictionary = FindGeneric(type, typeof(IDictionary<,>));
			if (dictionary != null)
			{
				Type[] args = dictionary.GetGenericArguments();
				object key = ParseKey(name, args[0]);
				return key == null ? null : new DictionaryAccessor(key, args[1]);
			}
			Type list = FindGeneric(type, typeof(IList<>));
			if (list != null)
			{
				Type itemType = list.GetGenericArguments()[0];
				// Items of a list can be reached only through an IKeyedItem key, never by
				// position. A list of any other item type ends the path.
				Type keyed = FindGeneric(itemType, typeof(IKeyedItem<>));
				if (keyed == null)
				{
					return null;
				}
				object key = ParseKey(name, keyed.GetGenericArguments()[0]);
				// The ItemKey property is taken from the interface type, so it reads the key of
				// every implementing item.
				return key == null ? null : new KeyedListAccessor(key, itemType, keyed.GetProperty("ItemKey"));
			}
			// Anything that is neither a dictionary nor a list is stepped into by a public
			// instance member name.
			return MemberAccessor.Create(type, name, BindingFlags.Instance);
		}

		private static Type FindGeneric(Type type, Type definition)
		{
			// The type itself is checked first, so a member declared as an interface type such as
			// IDictionary<K,V> also matches.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
			{
				return type;
			}
			foreach (Type i in type.GetInterfaces())
			{
				if (i.IsGenericType && i.GetGenericTypeDefinition() == definition)
				{
					return i;
				}
			}
			return null;
		}

		private static object ParseKey(string text, Type keyType)
		{
			try
			{
				if (keyType.IsEnum)
				{
					object value;
					// Enum keys match names case-insensitively and also accept numeric text. For
					// example "2" gives the member whose value is 2.
					return Enum.TryParse(keyType, text, true, out value) ? value : null;
				}
				// For an int key, "12" gives 12. "x" throws, the throw is caught below, and the
				// null result makes CreateAccessor treat the step as unknown.
				return Convert.ChangeType(text, keyType, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>A public field or property; removing it sets its default.</summary>
		private class MemberAccessor : IDataMemberAccessor
		{
			private FieldInfo fieldInfo;
			private PropertyInfo propertyInfo;

			public static MemberAccessor Create(Type type, string name, BindingFlags flags)
			{
				// Public is always added; the caller chooses between Static and Instance.
				flags |= BindingFlags.Public;
				var fieldInfo = type.GetField(name, flags);
				// A field wins over a property of the same name.
				var propertyInfo = fieldInfo == null ? type.GetProperty(name, flags) : null;
				// Indexers are refused because GetValue and SetValue pass no index arguments.
				if (fieldInfo == null && (propertyInfo == null || propertyInfo.GetIndexParameters().Length > 0))
				{
					return null;
				}
				return new MemberAccessor { fieldInfo = fieldInfo, propertyInfo = propertyInfo };
			}

			public Type Type
			{
				get { return fieldInfo != null ? fieldInfo.FieldType : propertyInfo.PropertyType; }
			}

			public object GetValue(object obj)
			{
				return fieldInfo != null ? fieldInfo.GetValue(obj) : propertyInfo.GetValue(obj, null);
			}

			public void SetValue(object obj, object value)
			{
				if (fieldInfo != null)
				{
					fieldInfo.SetValue(obj, value);
				}
				else
				{
					propertyInfo.SetValue(obj, value, null);
				}
			}

			public bool Remove(object obj)
			{
				// Never fails: an int member becomes 0 and a reference member becomes null.
				SetValue(obj, Type.IsValueType ? Activator.CreateInstance(Type) : null);
				return true;
			}

			public bool Exists(object obj)
			{
				return GetValue(obj) != null;
			}
		}

		/// <summary>The item of a list whose IKeyedItem key equals the key.</summary>
		private class KeyedListAccessor : IDataMemberAccessor
		{
			private readonly object key;
			private readonly Type itemType;
			private readonly PropertyInfo itemKey;

			public KeyedListAccessor(object key, Type itemType, PropertyInfo itemKey)
			{
				this.key = key;
				this.itemType = itemType;
				this.itemKey = itemKey;
			}

			public Type Type
			{
				get { return itemType; }
			}

			private int IndexOf(IList list)
			{
				// A linear scan where the first match wins. Null items are skipped, and later
				// items with the same key are never reached.
				for (int i = 0; i < list.Count; i++)
				{
					// key has the IKeyedItem type argument, the same type ItemKey returns, so
					// boxed Equals compares like with like.
					if (list[i] != null && key.Equals(itemKey.GetValue(list[i], null)))
					{
						return i;
					}
				}
				return -1;
			}

			public object GetValue(object obj)
			{
				int index = IndexOf((IList)obj);
				return index < 0 ? null : ((IList)obj)[index];
			}

			/// <summary>Replaces the item with the key, or adds it at the end.</summary>
			public void SetValue(object obj, object value)
			{
				var list = (IList)obj;
				int index = IndexOf(list);
				if (index < 0)
				{
					// The new item goes in as given. A later lookup finds it only if its own
					// ItemKey equals key.
					list.Add(value);
				}
				else
				{
					list[index] = value;
				}
			}

			public bool Remove(object obj)
			{
				int index = IndexOf((IList)obj);
				if (index >= 0)
				{
					((IList)obj).RemoveAt(index);
				}
				return index >= 0;
			}

			public bool Exists(object obj)
			{
				return IndexOf((IList)obj) >= 0;
			}
		}

		private class DictionaryAccessor : IDataMemberAccessor
		{
			private readonly object key;
			private readonly Type valueType;

			public DictionaryAccessor(object key, Type valueType)
			{
				this.key = key;
				this.valueType = valueType;
			}

			public Type Type
			{
				get { return valueType; }
			}

			public object GetValue(object obj)
			{
				var dictionary = (IDictionary)obj;
				// A missing key yields null, which Apply treats as a dead end.
				return dictionary.Contains(key) ? dictionary[key] : null;
			}

			/// <summary>
			/// The indexer adds a missing key or replaces the existing value.
			/// </summary>
			public void SetValue(object obj, object value)
			{
				((IDictionary)obj)[key] = value;
			}

			public bool Remove(object obj)
			{
				var dictionary = (IDictionary)obj;
				// Captured before removing, so the result says whether anything was actually
				// deleted.
				bool found = dictionary.Contains(key);
				dictionary.Remove(key);
				return found;
			}

			public bool Exists(object obj)
			{
				return ((IDictionary)obj).Contains(key);
			}
		}
	}
}
