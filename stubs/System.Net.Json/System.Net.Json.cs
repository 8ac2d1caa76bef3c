// Stand-in for the System.Net.Json library: a JSON tree of named values, read and written through System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace System.Net.Json
{
    /// <summary>Base of every value. ToString gives the value's JSON text (its name is written only as a member key of its parent).</summary>
    public abstract class JsonObject
    {
        public string Name { get; set; }
        public string GetName() { return Name; }
        public abstract object GetValue();
        internal abstract void Write(Utf8JsonWriter w);

        public override string ToString()
        {
            MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w);
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }

    /// <summary>A JSON string; a JSON null is read as a string value whose GetValue() is null.</summary>
    public class JsonStringValue : JsonObject
    {
        public string Value;
        public JsonStringValue(string name, string value) { Name = name; Value = value; }
        public override object GetValue() { return Value; }
        internal override void Write(Utf8JsonWriter w) { if (Value == null) w.WriteNullValue(); else w.WriteStringValue(Value); }
    }

    /// <summary>A JSON number, kept as a double; GetValue() returns the double (boxed).</summary>
    public class JsonNumericValue : JsonObject
    {
        public double Value;
        public JsonNumericValue(double value) { Value = value; }
        public JsonNumericValue(string name, double value) { Name = name; Value = value; }
        public override object GetValue() { return Value; }
        internal override void Write(Utf8JsonWriter w) { w.WriteNumberValue(Value); }
    }

    public class JsonBooleanValue : JsonObject
    {
        public bool Value;
        public JsonBooleanValue(string name, bool value) { Name = name; Value = value; }
        public override object GetValue() { return Value; }
        internal override void Write(Utf8JsonWriter w) { w.WriteBooleanValue(Value); }
    }

    /// <summary>Ordered list of values, shared by objects and arrays; GetValue() returns that list.</summary>
    public abstract class JsonCollection : JsonObject, IEnumerable<JsonObject>
    {
        protected readonly List<JsonObject> m_lItems = new List<JsonObject>();
        public int Count { get { return m_lItems.Count; } }
        public JsonObject this[int index] { get { return m_lItems[index]; } }
        public void Add(JsonObject item) { m_lItems.Add(item); }
        public void RemoveAt(int index) { m_lItems.RemoveAt(index); }
        public override object GetValue() { return m_lItems; }
        public IEnumerator<JsonObject> GetEnumerator() { return m_lItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_lItems.GetEnumerator(); }
    }

    /// <summary>A JSON object: members found by name; a missing name answers null.</summary>
    public class JsonObjectCollection : JsonCollection
    {
        public JsonObjectCollection() { }
        public JsonObjectCollection(string name) { Name = name; }

        public JsonObject this[string name]
        {
            get { foreach (JsonObject o in m_lItems) if (o.Name == name) return o; return null; }
        }


        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteStartObject();
            foreach (JsonObject o in m_lItems) { w.WritePropertyName(o.Name ?? string.Empty); o.Write(w); }
            w.WriteEndObject();
        }
    }

    public class JsonArrayCollection : JsonCollection
    {
        public JsonArrayCollection() { }
        public JsonArrayCollection(string name) { Name = name; }

        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteStartArray();
            foreach (JsonObject o in m_lItems) o.Write(w);
            w.WriteEndArray();
        }
    }

    /// <summary>Parses JSON text into the tree (object: JsonObjectCollection, array: JsonArrayCollection); text that is not JSON answers null.</summary>
    public class JsonTextParser
    {
        public JsonObject Parse(string text)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text ?? string.Empty)) return Convert(null, doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static JsonObject Convert(string name, JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObjectCollection obj = new JsonObjectCollection(name);
                    foreach (JsonProperty p in e.EnumerateObject()) obj.Add(Convert(p.Name, p.Value));
                    return obj;
                case JsonValueKind.Array:
                    JsonArrayCollection arr = new JsonArrayCollection(name);
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(Convert(null, item));
                    return arr;
                case JsonValueKind.Number: return new JsonNumericValue(name, e.GetDouble());
                case JsonValueKind.True: return new JsonBooleanValue(name, true);
                case JsonValueKind.False: return new JsonBooleanValue(name, false);
                case JsonValueKind.String: return new JsonStringValue(name, e.GetString());
                default: return new JsonStringValue(name, null);
            }
        }
    }
}
