/*
 * Holds one titled table of localized stat labels and formatted values, filled pair by pair with
 * Add and rendered as two tab-separated rows.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
	public class StatPage
	{
		public string title;
		public List<string> names = new List<string>();
		public List<string> values = new List<string>();

		public StatPage() {
		}

		/// <summary>
		/// Only the title and names go through Localization.Get; values are formatted as given.
		/// </summary>
		public StatPage(string title) {
			this.title = Localization.Get(title);
		}

		/// <summary>
		/// Uses the shorter list, so a reader looping to Count stays inside both lists.
		/// </summary>
		public int Count { get { return Mathf.Min(names.Count, values.Count); } }

		public void Add(string name, string format, params object[] args) {
			names.Add(Localization.Get(name));
			values.Add(string.Format(format, args));
		}

		/// <summary>
		/// The title comes first in brackets, then every name on one line and every value on the
		/// next, each followed by a tab.
		/// </summary>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("[{0}]\n", title);

			foreach(string name in names) {
				sb.AppendFormat("{0}\t", name);
			}

			sb.Append("\n");

			foreach(string value in values) {
				sb.AppendFormat("{0}\t", value);
			}

			return sb.ToString();
		}
	}
}
