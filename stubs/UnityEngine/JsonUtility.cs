// Stand-in for UnityEngine.JsonUtility: reads and writes Unity's serialized fields (public or [SerializeField]) by reflection over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		private static readonly JsonDocumentOptions s_Options = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip,
		};

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (type == null) throw new ArgumentNullException(nameof(type));
			using (var doc = Parse(json))
			{
				object obj = Serialization.NewInstance(type);
				Populate(obj, doc.RootElement);
				return obj;
			}
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
			if (objectToOverwrite.GetType().IsValueType)
				throw new ArgumentException("FromJsonOverwrite cannot overwrite a value type.");
			using (var doc = Parse(json))
				Populate(objectToOverwrite, doc.RootElement);
		}

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
					WriteObject(writer, obj, 0);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static JsonDocument Parse(string json)
		{
			try
			{
				return JsonDocument.Parse(json, s_Options);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		// ---------------------------------------------------------------- reading
		private static void Populate(object obj, JsonElement el)
		{
			if (el.ValueKind != JsonValueKind.Object)
				throw new ArgumentException("JSON must be an object to populate " + obj.GetType().Name);
			foreach (var f in Serialization.SerializedFields(obj.GetType()))
			{
				if (!el.TryGetProperty(f.Name, out var v)) continue;
				f.SetValue(obj, Read(v, f.FieldType, f.GetValue(obj)));
			}
		}

		private static object Read(JsonElement el, Type type, object existing)
		{
			if (el.ValueKind == JsonValueKind.Null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string))
				return el.ValueKind == JsonValueKind.String ? el.GetString() : el.GetRawText();
			if (type == typeof(bool))
				return el.ValueKind == JsonValueKind.True || (el.ValueKind == JsonValueKind.Number && el.GetDouble() != 0)
					|| (el.ValueKind == JsonValueKind.String && bool.TryParse(el.GetString(), out bool b) && b);
			if (type.IsEnum)
			{
				if (el.ValueKind == JsonValueKind.String)
				{
					string s = el.GetString();
					if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long n)) return Enum.ToObject(type, n);
					return Enum.Parse(type, s, true);
				}
				return Enum.ToObject(type, el.GetInt64());
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				double d = el.ValueKind == JsonValueKind.String
					? double.Parse(el.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture)
					: el.GetDouble();
				if (type == typeof(float)) return (float)d;
				if (type == typeof(double)) return d;
				if (type == typeof(decimal)) return (decimal)d;
				if (type == typeof(char)) return (char)(int)d;
				if (type == typeof(long) && el.ValueKind == JsonValueKind.Number && el.TryGetInt64(out long l)) return l;
				return Convert.ChangeType(Math.Round(d), type, CultureInfo.InvariantCulture);
			}
			if (type.IsArray)
			{
				var et = type.GetElementType();
				if (el.ValueKind != JsonValueKind.Array) return Array.CreateInstance(et, 0);
				var arr = Array.CreateInstance(et, el.GetArrayLength());
				int i = 0;
				foreach (var item in el.EnumerateArray())
					arr.SetValue(Read(item, et, null), i++);
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(type);
				if (el.ValueKind == JsonValueKind.Array)
					foreach (var item in el.EnumerateArray())
						list.Add(Read(item, et, null));
				return list;
			}
			if (typeof(Object).IsAssignableFrom(type))
				return ReadObjectReference(el, type, existing);
			// [Serializable] class or struct (Vector3, Color, ...)
			if (el.ValueKind != JsonValueKind.Object) return existing;
			object target = existing != null && !type.IsValueType ? existing : Serialization.NewInstance(type);
			if (type.IsValueType && existing != null) target = existing;
			foreach (var f in FieldsFor(type))
			{
				if (!el.TryGetProperty(f.Name, out var v)) continue;
				f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
			}
			return target;
		}

		// Unity types inside the stand-in (Vector3, Color, Rect...) have their data in public or [SerializeField] fields.
		private static FieldInfo[] FieldsFor(Type type)
		{
			return Serialization.SerializedFields(type);
		}

		// Unity writes object references as instance ids, which mean nothing outside the editor. Here a string names a
		// Resources path the host registered (a GameObject gives its component of the field's type).
		private static object ReadObjectReference(JsonElement el, Type type, object existing)
		{
			if (el.ValueKind == JsonValueKind.String)
			{
				var o = Resources.Load(el.GetString(), type);
				if (o == null) Debug.LogWarning("JsonUtility: no asset registered at '" + el.GetString() + "' for " + type.Name);
				return o;
			}
			return existing;
		}

		// ---------------------------------------------------------------- writing
		private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			foreach (var f in Serialization.SerializedFields(obj.GetType()))
			{
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
			}
			w.WriteEndObject();
		}

		private static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
		{
			if (value is Object uo)
			{
				w.WriteStartObject();
				w.WriteNumber("instanceID", uo ? uo.GetInstanceID() : 0);
				w.WriteEndObject();
				return;
			}
			if (value == null)
			{
				if (typeof(Object).IsAssignableFrom(type)) { w.WriteStartObject(); w.WriteNumber("instanceID", 0); w.WriteEndObject(); }
				else if (type == typeof(string)) w.WriteStringValue("");
				else if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))) { w.WriteStartArray(); w.WriteEndArray(); }
				else if (depth < 10) WriteObject(w, Serialization.NewInstance(type), depth);
				else w.WriteNullValue();
				return;
			}
			switch (value)
			{
				case string s: w.WriteStringValue(s); return;
				case bool b: w.WriteBooleanValue(b); return;
				case float f: w.WriteNumberValue(f); return;
				case double d: w.WriteNumberValue(d); return;
				case decimal m: w.WriteNumberValue(m); return;
				case char c: w.WriteNumberValue(c); return;
			}
			var t = value.GetType();
			if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture)); return; }
			if (t.IsPrimitive)
			{
				if (t == typeof(ulong)) w.WriteNumberValue((ulong)value);
				else w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
				return;
			}
			if (value is IList list)
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				foreach (var item in list)
					WriteValue(w, item, et, depth + 1);
				w.WriteEndArray();
				return;
			}
			if (depth > 10) { w.WriteNullValue(); return; }
			WriteObject(w, value, depth);
		}
	}
}
