// Stand-in for the editor's prefab and asset files: Resources/<path>.prefab (a GameObject) and <path>.asset (a ScriptableObject), plain JSON with the field values the editor set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnAfterDeserialize();
    }

    // { "name", "tag", "layer", "active", "pos", "scale", "components": [ { "type", <field>: <value>… } ], "children": [ … ] }
    internal sealed class PrefabFile
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        readonly string m_File;
        readonly List<KeyValuePair<Component, JsonElement>> m_Values = new List<KeyValuePair<Component, JsonElement>>();
        GameObject m_Root;

        PrefabFile(string file) { m_File = file; }

        internal static GameObject Prefab(string file, string name)
        {
            var p = new PrefabFile(file);
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            p.m_Root = p.Build(doc.RootElement, null);
            p.m_Root.name = name;
            // what the file doesn't list comes as placeholders, as for a blank prefab; the game's scripts only as listed
            foreach (GameObject g in GameObject.Walk(p.m_Root)) g.m_Placeholder = g.m_FromFile = true;
            foreach (KeyValuePair<Component, JsonElement> kv in p.m_Values) p.Set(kv.Key, kv.Value, true);
            foreach (KeyValuePair<Component, JsonElement> kv in p.m_Values) Placeholders.Fill(kv.Key, kv.Key.gameObject);
            return p.m_Root;
        }

        // { "type" (optional, else the type asked for), <field>: <value>… }
        internal static Object Asset(string file, Type t, string name)
        {
            var p = new PrefabFile(file);
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            if (doc.RootElement.TryGetProperty("type", out JsonElement ty)) t = p.FindType(ty.GetString(), typeof(ScriptableObject));
            ScriptableObject so = ScriptableObject.CreateInstance(t);
            so.name = name;
            p.Set(so, doc.RootElement, true);
            return so;
        }

        GameObject Build(JsonElement e, Transform parent)
        {
            var g = new GameObject(e.TryGetProperty("name", out JsonElement v) ? v.GetString() : "", false) { m_Asset = parent == null };
            if (e.TryGetProperty("tag", out v)) g.tag = v.GetString();
            if (e.TryGetProperty("layer", out v)) g.layer = v.GetInt32();
            if (e.TryGetProperty("active", out v)) g.m_Active = v.GetBoolean();
            if (e.TryGetProperty("pos", out v)) g.m_Transform.localPosition = (Vector3)Value(v, typeof(Vector3));
            if (e.TryGetProperty("scale", out v)) g.m_Transform.localScale = (Vector3)Value(v, typeof(Vector3));
            if (parent != null) { g.m_Transform.m_Parent = parent; parent.m_Children.Add(g.m_Transform); }
            if (e.TryGetProperty("components", out v))
                foreach (JsonElement c in v.EnumerateArray())
                    m_Values.Add(new KeyValuePair<Component, JsonElement>(g.AddComponent(FindType(c.GetProperty("type").GetString(), typeof(Component))), c));
            if (e.TryGetProperty("children", out v))
                foreach (JsonElement c in v.EnumerateArray()) Build(c, g.m_Transform);
            return g;
        }

        void Set(object o, JsonElement e, bool typed)
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (typed && p.Name == "type") continue;
                FieldInfo f = null;
                PropertyInfo pi = null;
                for (Type t = o.GetType(); t != null && f == null && pi == null; t = t.BaseType)
                {
                    f = t.GetField(p.Name, Members);
                    pi = f == null ? t.GetProperty(p.Name, Members) : null;
                }
                // This sets any field, public or private, or any writable property found up the
                // type chain, and an unknown name throws. Unity's deserializer fills only
                // serialized fields (public or marked [SerializeField]) and ignores data whose
                // name matches none.
                if (f != null) f.SetValue(o, Value(p.Value, f.FieldType));
                else if (pi != null && pi.CanWrite) pi.SetValue(o, Value(p.Value, pi.PropertyType));
                else throw Error(o.GetType().Name + " has no field " + p.Name);
            }
            (o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        object Value(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return v.GetString();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color))
            {
                float[] n = { 0, 0, 0, 1 };
                int i = 0;
                foreach (JsonElement x in v.EnumerateArray()) n[i++] = x.GetSingle();
                return t == typeof(Vector2) ? new Vector2(n[0], n[1]) : t == typeof(Vector3) ? new Vector3(n[0], n[1], n[2]) : (object)new Color(n[0], n[1], n[2], n[3]);
            }
            if (v.ValueKind == JsonValueKind.String && typeof(Object).IsAssignableFrom(t)) return Ref(v.GetString(), t);
            if (v.ValueKind == JsonValueKind.Array)
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (JsonElement x in v.EnumerateArray()) list.Add(Value(x, et));
                if (!t.IsArray) return list;
                Array a = Array.CreateInstance(et, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            if (v.ValueKind != JsonValueKind.Object) throw Error("cannot read " + v + " as " + t.Name);
            object o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : Activator.CreateInstance(t, true);
            if (o is IDictionary d)
                foreach (JsonProperty p in v.EnumerateObject()) d[p.Name] = Value(p.Value, t.GetInterface("IDictionary`2").GetGenericArguments()[1]);
            else Set(o, v, false);
            return o;
        }

        // "#path": an object of this prefab from its root; "@path": another resource
        object Ref(string s, Type t)
        {
            if (s.StartsWith("@")) return Resources.Load(s.Substring(1), t);
            if (!s.StartsWith("#") || m_Root == null) throw Error("cannot read \"" + s + "\" as " + t.Name);
            Transform tr = m_Root.m_Transform;
            foreach (string part in s.Substring(1).Split('/', StringSplitOptions.RemoveEmptyEntries))
                tr = tr.m_Children.Find(c => c.name == part) ?? throw Error("no object " + s);
            return t.IsAssignableFrom(typeof(GameObject)) ? tr.m_GameObject : t == typeof(Transform) ? tr : tr.m_GameObject.GetComponent(t);
        }

        // by simple or full name, the game's types first, then the engine's and the plug-ins' that it uses
        Type FindType(string name, Type baseType)
        {
            if (s_Types.TryGetValue(name, out Type t) && baseType.IsAssignableFrom(t)) return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if (a.GetName().Name == "Assembly-CSharp")
                {
                    var all = new List<Assembly> { a };
                    foreach (AssemblyName r in a.GetReferencedAssemblies()) all.Add(Assembly.Load(r));
                    foreach (Assembly x in all)
                        foreach (Type y in x.GetTypes())
                            if ((y.Name == name || y.FullName == name) && baseType.IsAssignableFrom(y)) return s_Types[name] = y;
                }
            throw Error("unknown type " + name);
        }

        Exception Error(string msg) => new InvalidDataException(m_File + ": " + msg);
    }
}
