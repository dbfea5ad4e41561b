using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Valvador
{
	/// <summary>
	/// Listener sets for the NGUI events that a DataEventSource forwards.
	/// </summary>
	public class DataEvents
	{
		public Action<DataEventSource> OnClick;
		public Action<DataEventSource, bool> OnPress;
		public Action<DataEventSource> OnLongPress;
	}

	/// <summary>
	/// Forwards the click and press events that NGUI sends to its object to every listener in
	/// OnEvent. A press held for LongPressTime fires OnLongPress, and the click that follows its
	/// release is then not forwarded.
	/// </summary>
	public class DataEventSource : MonoBehaviour
	{
		private const float LongPressTime = 0.5f;

		public List<DataEvents> OnEvent = new List<DataEvents>();

		private bool longPressed;

		private void OnClick()
		{
			if (longPressed)
			{
				longPressed = false;
				return;
			}
			foreach (var e in OnEvent.ToArray())
			{
				if (e.OnClick != null)
				{
					e.OnClick(this);
				}
			}
		}

		private void OnPress(bool pressed)
		{
			foreach (var e in OnEvent.ToArray())
			{
				if (e.OnPress != null)
				{
					e.OnPress(this, pressed);
				}
			}
			StopCoroutine("WaitLongPress");
			if (pressed)
			{
				longPressed = false;
				if (OnEvent.Exists(e => e.OnLongPress != null))
				{
					StartCoroutine("WaitLongPress");
				}
			}
		}

		private IEnumerator WaitLongPress()
		{
			yield return new WaitForSeconds(LongPressTime);
			longPressed = true;
			foreach (var e in OnEvent.ToArray())
			{
				if (e.OnLongPress != null)
				{
					e.OnLongPress(this);
				}
			}
		}
	}

	/// <summary>
	/// Holds the data of one object. Setting Data hands it to every DataRenderer on the same
	/// GameObject (a DataPanel there builds its items from it).
	/// </summary>
	public class DataHolder : DataEventSource
	{
		private object data;

		public int Index { get; set; }

		public string Key { get; set; }

		public object Data
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
				foreach (var renderer in GetComponents<DataRenderer>())
				{
					renderer.OnDataChange(value);
				}
			}
		}
	}

	public static class DataHolderExtensions
	{
		/// <summary>
		/// The Data of the object's DataHolder, or the default when it has none.
		/// </summary>
		public static T GetData<T>(this GameObject go)
		{
			var holder = go.GetComponent<DataHolder>();
			return holder == null || holder.Data == null ? default(T) : (T)holder.Data;
		}
	}

	/// <summary>
	/// Reads one field or property, by name, of objects of one type.
	/// </summary>
	public class FieldAccessor
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private readonly FieldInfo field;
		private readonly PropertyInfo property;

		private FieldAccessor(FieldInfo field, PropertyInfo property)
		{
			this.field = field;
			this.property = property;
		}

		/// <summary>
		/// Null when the type has no such field or readable property.
		/// </summary>
		public static FieldAccessor Create(Type type, string name)
		{
			var field = type.GetField(name, Flags);
			if (field != null)
			{
				return new FieldAccessor(field, null);
			}
			var property = type.GetProperty(name, Flags);
			if (property != null && property.CanRead)
			{
				return new FieldAccessor(null, property);
			}
			return null;
		}

		public object GetValue(object obj)
		{
			return field != null ? field.GetValue(obj) : property.GetValue(obj, null);
		}
	}

	/// <summary>
	/// Describes how data of one type is reached; DataAccessors hands out one per type.
	/// </summary>
	public class DataAccessor
	{
		public Type Type { get; private set; }

		internal DataAccessor(Type type)
		{
			Type = type;
		}
	}

	/// <summary>
	/// A list type. It is keyed when its items carry their own key (IKeyedItem&lt;K&gt;).
	/// </summary>
	public class ListDataAccessor : DataAccessor
	{
		private readonly PropertyInfo itemKey;

		internal ListDataAccessor(Type type, Type itemType) : base(type)
		{
			if (itemType != null)
			{
				foreach (var i in itemType.GetInterfaces())
				{
					if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IKeyedItem<>))
					{
						itemKey = i.GetProperty("ItemKey");
						break;
					}
				}
			}
		}

		public bool IsKeyedList
		{
			get { return itemKey != null; }
		}

		public object GetKeyedListItemKey(object item)
		{
			return itemKey.GetValue(item, null);
		}
	}

	public static class DataAccessors
	{
		private static readonly Dictionary<Type, DataAccessor> accessors = new Dictionary<Type, DataAccessor>();

		public static DataAccessor Get(Type type)
		{
			DataAccessor accessor;
			if (!accessors.TryGetValue(type, out accessor))
			{
				if (typeof(IList).IsAssignableFrom(type))
				{
					var itemType = type.IsArray ? type.GetElementType() : (type.IsGenericType ? type.GetGenericArguments()[0] : null);
					accessor = new ListDataAccessor(type, itemType);
				}
				else
				{
					accessor = new DataAccessor(type);
				}
				accessors[type] = accessor;
			}
			return accessor;
		}
	}
}
