using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Valvador
{
	/// <summary>
	/// Ordered name/value pairs for a request body, a form or a query string.
	/// </summary>
	public class KeyValueList : List<KeyValuePair<string, object>>
	{
		public KeyValueList()
		{
		}

		/// <summary>
		/// Takes keys and values in turn; a lone value (the one-parameter post) or a last key
		/// without its value adds nothing.
		/// </summary>
		public KeyValueList(params object[] keyValues)
		{
			if (keyValues != null)
			{
				for (int i = 0; i + 1 < keyValues.Length; i += 2)
				{
					Add(Convert.ToString(keyValues[i]), keyValues[i + 1]);
				}
			}
		}

		public void Add(string key, object value)
		{
			Add(new KeyValuePair<string, object>(key, value));
		}

		public void Insert(int index, string key, object value)
		{
			Insert(index, new KeyValuePair<string, object>(key, value));
		}

		public Hashtable ToHashtable()
		{
			var table = new Hashtable();
			foreach (var kv in this)
			{
				table[kv.Key] = kv.Value;
			}
			return table;
		}

		/// <summary>The pairs URL-encoded as "a=1&amp;b=2".</summary>
		public string ToQuery()
		{
			var builder = new StringBuilder();
			foreach (var kv in this)
			{
				if (builder.Length > 0)
				{
					builder.Append('&');
				}
				builder.Append(Uri.EscapeDataString(kv.Key)).Append('=')
					.Append(Uri.EscapeDataString(Convert.ToString(kv.Value) ?? string.Empty));
			}
			return builder.ToString();
		}

		/// <summary>The body of an application/x-www-form-urlencoded post.</summary>
		public byte[] ToForm()
		{
			return Encoding.UTF8.GetBytes(ToQuery());
		}
	}
}
