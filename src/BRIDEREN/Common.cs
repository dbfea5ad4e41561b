/*
 * Reflection helpers that read attributes placed on enum fields. CodeAttribute pairs each member
 * with a string code and can map a code back to a member; LocalizationAttribute holds a
 * localization key, optional format arguments and an optional image. Every lookup finds the field
 * by the value's ToString name, so it works only for values that are single named members.
 */
using System;
using Valvador;

namespace BRIDEREN
{
	[AttributeUsage(AttributeTargets.Field)]
	public class CodeAttribute : Attribute
	{
		public CodeAttribute(string code)
		{
			Code = code;
		}

		public string Code { get; private set; }

		public static string GetCode<T>(T enumValue)
		{
			var field = typeof(T).GetField(enumValue.ToString());
			return (Attribute.GetCustomAttribute(field, typeof(CodeAttribute)) is CodeAttribute attribute) ? attribute.Code : null;
		}

		/// <summary>
		/// Scans the members in declared order and returns the first whose code equals the
		/// argument, or null if none match; because GetCode gives null for members without the
		/// attribute, a null code returns the first such member.
		/// </summary>
		public static T? Parse<T>(string code) where T : struct
		{
			foreach (T item in Enum.GetValues(typeof(T)))
			{
				if (GetCode(item) == code)
				{
					return item;
				}
			}

			return default(T?);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class LocalizationAttribute : Attribute
	{
		public LocalizationAttribute(string key, params object[] param)
		{
			Key = key;
			Params = param;
		}

		public string Key { get; private set; }
		public object[] Params { get; private set; }
		public string Image { get; set; }

		public static string GetLocalizedString<T>(T enumValue)
		{
			var field = typeof(T).GetField(enumValue.ToString());
			var localizationAttribute = Attribute.GetCustomAttribute(field, typeof(LocalizationAttribute)) as LocalizationAttribute;

			if (localizationAttribute == null)
			{
				return null;
			}

			if (localizationAttribute.Params == null || localizationAttribute.Params.Length == 0)
			{
				return Localization.Get(localizationAttribute.Key);
			}

			return string.Format(Localization.Get(localizationAttribute.Key), localizationAttribute.Params);
		}

		/// <summary>
		/// The format builds the key before lookup, e.g. format "{0}_title" with key "Shop" looks
		/// up "Shop_title"; the stored Params are not applied here.
		/// </summary>
		public static string GetLocalizedString<T>(T enumValue, string format)
		{
			var field = typeof(T).GetField(enumValue.ToString());
			var localizationAttribute = Attribute.GetCustomAttribute(field, typeof(LocalizationAttribute)) as LocalizationAttribute;
			return (localizationAttribute == null) ? null : Localization.Get(string.Format(format, localizationAttribute.Key));
		}

		public static string GetLocalizedImage<T>(T enumValue)
		{
			var field = typeof(T).GetField(enumValue.ToString());
			var localizationAttribute = Attribute.GetCustomAttribute(field, typeof(LocalizationAttribute)) as LocalizationAttribute;

			if (localizationAttribute == null)
			{
				return null;
			}

			return localizationAttribute.Image;
		}
	}
}
