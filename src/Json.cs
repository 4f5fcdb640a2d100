/*
 * Converts between JSON text and plain objects. Decode parses with System.Text.Json and copies the
 * tree into lists, dictionaries and scalars. Deserialize maps such a dictionary onto a typed
 * object by reflection, recursing through fields, lists, arrays, enums and colours. Encode
 * serializes with System.Text.Json, fields included.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// JSON for the definition files and saved data. Decode gives List&lt;object&gt;,
/// Dictionary&lt;string, object&gt;, string, int for whole numbers that fit (else long or double),
/// bool or null, and null for text that is not JSON.
/// </summary>
public static class Json
{
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public static object Decode(string json)
	{
		try
		{
			// The document is disposed on leaving the block, so ToObject copies every value out
			// before it returns.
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

	public static string Encode(object value)
	{
		JsonSerializerOptions options = new JsonSerializerOptions();
		// System.Text.Json skips fields unless asked, and types such as GameBoard hold their data
		// in public fields.
		options.IncludeFields = true;
		return JsonSerializer.Serialize(value, options);
	}

	/// <summary>
	/// Fills a new T's fields and settable properties by name; an entry that does not fit gives
	/// default(T).
	/// </summary>
	public static T Deserialize<T>(Dictionary<string, object> data)
	{
		try
		{
			return (T)ToType(typeof(T), data);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Json.Deserialize<" + typeof(T).Name + ">: " + e.Message);
			return default(T);
		}
	}

	static object ToObject(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Dictionary<string, object> map = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					map[property.Name] = ToObject(property.Value);
				}
				return map;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				int whole;
				long wide;
				// Whole numbers become int when they fit and long otherwise: 5 gives int,
				// 3000000000 gives long, and 1.5 gives double.
				if (element.TryGetInt32(out whole))
				{
					return whole;
				}
				if (element.TryGetInt64(out wide))
				{
					return wide;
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

	static object ToType(Type type, object value)
	{
		if (value == null)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		// A value already of the target type, such as a decoded string for a string field, is used
		// as it is.
		if (type == typeof(object) || type.IsInstanceOfType(value))
		{
			return value;
		}
		if (type.IsEnum)
		{
			string name = value as string;
			return name != null ? Enum.Parse(type, name) : Enum.ToObject(type, Convert.ToInt64(value));
		}
		if (type == typeof(Color))
		{
			string hex = ((string)value).TrimStart('#');
			// Six hex digits get opaque alpha appended: "#FF8000" becomes FF8000FF, which is red
			// 255, green 128, blue 0 and alpha 255.
			uint rgba = uint.Parse(hex.Length == 6 ? hex + "FF" : hex, NumberStyles.HexNumber);
			return (Color)new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
		}
		if (type.IsArray)
		{
			IList items = (IList)value;
			Array array = Array.CreateInstance(type.GetElementType(), items.Count);
			for (int i = 0; i < items.Count; i++)
			{
				array.SetValue(ToType(type.GetElementType(), items[i]), i);
			}
			return array;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			IList list = (IList)Activator.CreateInstance(type);
			foreach (object item in (IList)value)
			{
				list.Add(ToType(type.GetGenericArguments()[0], item));
			}
			return list;
		}
		Dictionary<string, object> map = value as Dictionary<string, object>;
		if (map == null)
		{
			// Scalars are converted with the invariant culture, so a decoded int 3 fills a float
			// field as 3f.
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
		// The true argument lets a type with a non-public parameterless constructor be created.
		object target = Activator.CreateInstance(type, true);
		foreach (KeyValuePair<string, object> pair in map)
		{
			// Names match case-sensitively and only on instance members. A field wins over a
			// property of the same name, and keys with no match or with a read-only property are
			// skipped.
			FieldInfo field = type.GetField(pair.Key, Members);
			PropertyInfo property = type.GetProperty(pair.Key, Members);
			if (field != null)
			{
				field.SetValue(target, ToType(field.FieldType, pair.Value));
			}
			else if (property != null && property.CanWrite)
			{
				property.SetValue(target, ToType(property.PropertyType, pair.Value));
			}
		}
		return target;
	}
}
