using System;

namespace Valvador.LitJson
{
	/// <summary>
	/// Names the JSON key of a field or property; the key replaces the member name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class JsonPropertyAttribute : Attribute
	{
		public string Name { get; private set; }

		public JsonPropertyAttribute(string name)
		{
			Name = name;
		}
	}

	/// <summary>
	/// The short code written and read for an enum member under JsonEnumOptions.UseAlias.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class JsonEnumAliasAttribute : Attribute
	{
		public string Alias { get; private set; }

		public JsonEnumAliasAttribute(string alias)
		{
			Alias = alias;
		}
	}

	/// <summary>
	/// How an enum member (or the enum keys of a dictionary member) is written.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class JsonEnumAttribute : Attribute
	{
		public JsonEnumOptions Option { get; set; }
	}

	/// <summary>
	/// The member is neither written nor read.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class JsonIgnoreAttribute : Attribute
	{
	}

	/// <summary>
	/// Which members without JsonProperty a class writes: properties and statics by default.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
	public sealed class JsonAutoDetectAttribute : Attribute
	{
		public bool Property { get; set; } = true;
		public bool Static { get; set; } = true;
	}

	/// <summary>
	/// The value's type is given by the named (possibly private) Type property of the owner,
	/// read once the members before it are set.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class JsonDynamicAttribute : Attribute
	{
		public string PropertyName { get; private set; }

		public JsonDynamicAttribute(string propertyName)
		{
			PropertyName = propertyName;
		}
	}
}
