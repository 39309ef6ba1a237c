/*
 * Stand-in for the MiniJSON plug-in (namespace MiniJSON, class Json) and for the copies of it that the
 * Facebook and Amplitude SDKs carry (Facebook.MiniJSON, AmplitudeNS.MiniJSON), which hand on to this one.
 * Deserialize turns JSON text into Dictionary<string, object>, List<object>, long (integers), double,
 * bool, string and null, and gives null for text that is not JSON; Serialize writes such values back.
 * The parsing and writing are done by System.Text.Json.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return ToObject(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream())
			{
				var options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
				using (var writer = new Utf8JsonWriter(stream, options))
				{
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						dict[property.Name] = ToObject(property.Value);
					}
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long integer;
					if (element.TryGetInt64(out integer))
					{
						return integer;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		static void Write(Utf8JsonWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNullValue();
			}
			else if (value is string)
			{
				writer.WriteStringValue((string)value);
			}
			else if (value is bool)
			{
				writer.WriteBooleanValue((bool)value);
			}
			else if (value is char)
			{
				writer.WriteStringValue(value.ToString());
			}
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				// Any IEnumerable that is not a dictionary is written as an array in this stub,
				// while MiniJSON makes arrays only of an IList and writes any other object as the
				// string from its ToString.
				writer.WriteStartArray();
				foreach (object item in (IEnumerable)value)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (value is Enum)
			{
				writer.WriteStringValue(value.ToString());
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int
				|| value is uint || value is long)
			{
				writer.WriteNumberValue(Convert.ToInt64(value));
			}
			else if (value is ulong)
			{
				writer.WriteNumberValue((ulong)value);
			}
			else if (value is float)
			{
				writer.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				writer.WriteNumberValue((double)value);
			}
			else if (value is decimal)
			{
				writer.WriteNumberValue((decimal)value);
			}
			else
			{
				writer.WriteStringValue(value.ToString());
			}
		}
	}
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return global::MiniJSON.Json.Deserialize(json);
		}

		public static string Serialize(object obj)
		{
			return global::MiniJSON.Json.Serialize(obj);
		}
	}
}

namespace AmplitudeNS.MiniJSON
{
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return global::MiniJSON.Json.Serialize(obj);
		}
	}
}
