// Stand-in for MiniJSON (MiniJSON.Json): JSON text to and from dictionaries/lists, through System.Text.Json.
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
        /// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers long, other numbers double; text that is not JSON gives null.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try { using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement); }
            catch (JsonException) { return null; }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Read(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
                    return list;
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        /// <summary>Dictionaries, lists/arrays, strings, chars, bools, numbers and null; any other value is written as the string of its ToString().</summary>
        public static string Serialize(object obj)
        {
            MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, obj);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        static void Write(Utf8JsonWriter w, object v)
        {
            switch (v)
            {
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case char c: w.WriteStringValue(c.ToString()); break;
                case IDictionary d:
                    w.WriteStartObject();
                    foreach (DictionaryEntry de in d) { w.WritePropertyName(de.Key.ToString()); Write(w, de.Value); }
                    w.WriteEndObject();
                    break;
                case IList list:
                    w.WriteStartArray();
                    foreach (object item in list) Write(w, item);
                    w.WriteEndArray();
                    break;
                case float f: w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case int or uint or long or sbyte or byte or short or ushort or ulong:
                    w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture)); break;
                case double or decimal: w.WriteNumberValue(Convert.ToDouble(v)); break;
                default: w.WriteStringValue(v.ToString()); break;
            }
        }
    }
}
