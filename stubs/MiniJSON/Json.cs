// Stands in for the MiniJSON plug-in: Json.Serialize/Deserialize with its result types (Dictionary<string, object>, List<object>, long, double, bool, string, null), handing on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Null for null or malformed text.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				// Trailing text after the value makes JsonDocument.Parse throw, giving null, where
				// MiniJSON returns the value it read first.
				using (var doc = JsonDocument.Parse(json))
					return ToObject(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in e.EnumerateArray()) list.Add(ToObject(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		/// <summary>Dictionaries, lists, strings, numbers, bools and null; any other object as its ToString().</summary>
		public static string Serialize(object obj)
		{
			var stream = new MemoryStream();
			using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(writer, obj);
			return System.Text.Encoding.UTF8.GetString(stream.ToArray());
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			switch (value)
			{
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case char c: w.WriteStringValue(c.ToString()); break;
				case float f: w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture), true); break;
				case double d: w.WriteRawValue(d.ToString("R", CultureInfo.InvariantCulture), true); break;
				case decimal m: w.WriteNumberValue(m); break;
				case ulong u: w.WriteNumberValue(u); break;
				case sbyte or byte or short or ushort or int or uint or long: w.WriteNumberValue(System.Convert.ToInt64(value)); break;
				case IDictionary dict:
					w.WriteStartObject();
					foreach (DictionaryEntry e in dict)
					{
						w.WritePropertyName(e.Key.ToString());
						Write(w, e.Value);
					}
					w.WriteEndObject();
					break;
				case IEnumerable list:
					w.WriteStartArray();
					foreach (var item in list) Write(w, item);
					w.WriteEndArray();
					break;
				default: w.WriteStringValue(value.ToString()); break;
			}
		}
	}
}
