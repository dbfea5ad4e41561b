using System;
using System.IO;
using System.Text;

namespace Valvador.LitJson
{
	/// <summary>
	/// The writer of the LitJson package, under the project's namespace.
	/// </summary>
	public class JsonWriter : global::LitJson.JsonWriter
	{
		public JsonWriter() { }

		public JsonWriter(StringBuilder sb) : base(sb) { }

		public JsonWriter(TextWriter writer) : base(writer) { }
	}

	/// <summary>
	/// The wrapper interface of the LitJson package, under the project's namespace.
	/// </summary>
	public interface IJsonWrapper : global::LitJson.IJsonWrapper
	{
	}

	/// <summary>
	/// Thrown for malformed text and for values that don't fit the target type (an unknown enum
	/// name or alias, for one). It is also the package's JsonException.
	/// </summary>
	public class JsonException : global::LitJson.JsonException
	{
		public JsonException(string message) : base(message) { }

		public JsonException(string message, Exception inner) : base(message, inner) { }
	}
}
