/*
 * Support types for LitJson: per-member metadata, writer-context conditions, enum serialisation
 * options, and exporter and importer delegates. The delegates come in two forms, public generic
 * and internal object-typed.
 */
using System;
using System.Reflection;

namespace Valvador.LitJson
{
    internal struct PropertyMetadata 
    {
	    public string         Name;
        public MemberInfo     Info;
        public bool           IsField;
        public Type           Type;

        public PropertyInfo   DynamicType;
        /// <summary>
        /// Nullable, so a member can leave the option unset instead of falling back to the zero
        /// value, UseUnderlyingType.
        /// </summary>
        public JsonEnumOptions? EnumOption;
    }

	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}

	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
	internal delegate void ExporterFunc(object obj, JsonWriter writer);

	public interface IVariantTypeDictionary
	{
		Type GetElementType(object key);
	}

	public enum JsonEnumOptions
	{
		UseUnderlyingType,
		UseToString,
		UseAlias
	}

	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
	internal delegate object ImporterFunc(object input);
}
