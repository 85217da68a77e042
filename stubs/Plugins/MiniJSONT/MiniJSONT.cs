// Stand-in for the MiniJSONT JSON helper: JSON text to Hashtable/ArrayList/string/double/bool/null and back, through System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class MiniJSONT
{
	/// <summary>Objects become Hashtables, arrays ArrayLists, numbers doubles; null on bad JSON.</summary>
	public static object jsonDecode(string json)
	{
		if (json == null) return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				return ToObject(doc.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>Writes dictionaries, lists, strings, numbers, bools and null as compact JSON; null if it meets anything else.</summary>
	public static string jsonEncode(object json)
	{
		MemoryStream stream = new MemoryStream();
		JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		try
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
			{
				if (!Write(writer, json)) return null;
			}
		}
		catch (InvalidOperationException)
		{
			// Nested too deep, for instance a table that holds itself.
			return null;
		}
		return Encoding.UTF8.GetString(stream.ToArray());
	}

	static object ToObject(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = ToObject(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				double d;
				return e.TryGetDouble(out d) ? d : double.Parse(e.GetRawText(), CultureInfo.InvariantCulture);
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	static bool Write(Utf8JsonWriter writer, object value)
	{
		if (value == null)
		{
			writer.WriteNullValue();
			return true;
		}
		if (value is string || value is char)
		{
			writer.WriteStringValue(value.ToString());
			return true;
		}
		if (value is bool)
		{
			writer.WriteBooleanValue((bool)value);
			return true;
		}
		IDictionary dict = value as IDictionary;
		if (dict != null)
		{
			writer.WriteStartObject();
			foreach (DictionaryEntry entry in dict)
			{
				writer.WritePropertyName(System.Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
				if (!Write(writer, entry.Value)) return false;
			}
			writer.WriteEndObject();
			return true;
		}
		IEnumerable list = value as IEnumerable;
		if (list != null)
		{
			writer.WriteStartArray();
			foreach (object item in list)
				if (!Write(writer, item)) return false;
			writer.WriteEndArray();
			return true;
		}
		if (value is Enum) return false;
		switch (Type.GetTypeCode(value.GetType()))
		{
			case TypeCode.SByte:
			case TypeCode.Int16:
			case TypeCode.Int32:
			case TypeCode.Int64:
				writer.WriteNumberValue(System.Convert.ToInt64(value));
				return true;
			case TypeCode.Byte:
			case TypeCode.UInt16:
			case TypeCode.UInt32:
			case TypeCode.UInt64:
				writer.WriteNumberValue(System.Convert.ToUInt64(value));
				return true;
			case TypeCode.Single:
				if (!float.IsFinite((float)value)) return false;
				writer.WriteNumberValue((float)value);
				return true;
			case TypeCode.Double:
				if (!double.IsFinite((double)value)) return false;
				writer.WriteNumberValue((double)value);
				return true;
			case TypeCode.Decimal:
				writer.WriteNumberValue((decimal)value);
				return true;
			default:
				return false;
		}
	}
}
