// Replacement for LitJson (no registry serves it): JsonData / JsonType as the game's files call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace LitJson
{
    /// <summary>
    /// A JSON value that becomes an array or object the first time it is used as one, keeps object
    /// keys in the order they were added, writes itself out as JSON text, and converts a held
    /// single value through IConvertible.
    /// </summary>
    public enum JsonType { None, Object, Array, String, Int, Long, Double, Boolean }

    /// <summary>One JSON value: an object (keys kept in order), an array, or a string, number or boolean.</summary>
    public class JsonData : IDictionary, IConvertible
    {
        JsonType type;
        object value; // string, int, long, double or bool for the scalar types
        List<JsonData> list;
        List<string> keys;
        Dictionary<string, JsonData> map;

        public JsonData() { }
        internal JsonData(bool v) { type = JsonType.Boolean; value = v; }
        internal JsonData(int v) { type = JsonType.Int; value = v; }
        internal JsonData(long v) { type = JsonType.Long; value = v; }
        internal JsonData(double v) { type = JsonType.Double; value = v; }
        internal JsonData(string v) { type = JsonType.String; value = v; }

        public bool IsArray => type == JsonType.Array;
        public bool IsObject => type == JsonType.Object;

        public JsonType GetJsonType() => type;

        internal void SetJsonType(JsonType t)
        {
            if (t == type) return;
            type = t; list = null; keys = null; map = null;
            switch (t)
            {
                case JsonType.Array: list = new List<JsonData>(); value = null; break;
                case JsonType.Object: keys = new List<string>(); map = new Dictionary<string, JsonData>(); value = null; break;
                case JsonType.String: value = ""; break;
                case JsonType.Int: value = 0; break;
                case JsonType.Long: value = 0L; break;
                case JsonType.Double: value = 0.0; break;
                case JsonType.Boolean: value = false; break;
                default: value = null; break;
            }
        }

        /// <summary>Number of elements of an array or entries of an object; 0 for anything else.</summary>
        public int Count => type == JsonType.Array ? list.Count : type == JsonType.Object ? keys.Count : 0;

        /// <summary>Object member; a missing key reads as null, and a set adds or replaces (a fresh value becomes an object).</summary>
        public JsonData this[string key]
        {
            // Here a missing key reads as null and an unset value stays unset, while LitJson's
            // getter turns an unset value into an object and throws KeyNotFoundException for a
            // missing key.
            get { if (type == JsonType.None) return null; AsObject(); return map.TryGetValue(key, out var v) ? v : null; }
            set { AsObject(); if (!map.ContainsKey(key)) keys.Add(key); map[key] = value; }
        }

        /// <summary>Array element, or the n-th member of an object.</summary>
        public JsonData this[int index]
        {
            get
            {
                if (type == JsonType.Object) return map[keys[index]];
                AsArray(); return list[index];
            }
        }

        /// <summary>Appends to an array (a fresh value becomes an array); returns the new element's index.</summary>
        public int Add(object item)
        {
            AsArray();
            list.Add(Wrap(item));
            return list.Count - 1;
        }

        void IDictionary.Clear()
        {
            if (type == JsonType.Array) list.Clear();
            else if (type == JsonType.Object) { keys.Clear(); map.Clear(); }
        }

        void AsArray()
        {
            if (type == JsonType.None) SetJsonType(JsonType.Array);
            if (type != JsonType.Array) throw new InvalidOperationException("JsonData instance is a " + type + ", not an array");
        }

        void AsObject()
        {
            if (type == JsonType.None) SetJsonType(JsonType.Object);
            if (type != JsonType.Object) throw new InvalidOperationException("JsonData instance is a " + type + ", not an object");
        }

        /// <summary>The JsonData of a value the game hands on: a JsonData, string, int or long.</summary>
        internal static JsonData Wrap(object o)
        {
            // Only JsonData, int, long and string are wrapped here, and a bool or double throws
            // ArgumentException, while LitJson wraps those as well.
            switch (o)
            {
                case null: return null;
                case JsonData j: return j;
                case int i: return new JsonData(i);
                case long l: return new JsonData(l);
                case string s: return new JsonData(s);
                default: throw new ArgumentException("Unable to wrap a " + o.GetType().Name + " with JsonData");
            }
        }

        IEnumerable<KeyValuePair<string, JsonData>> Members() => keys.Select(k => new KeyValuePair<string, JsonData>(k, map[k]));

        // ---- text ----

        /// <summary>A string gives its raw text, a number its invariant text, an object or array its JSON.</summary>
        public override string ToString()
        {
            // An object or array gives its JSON text and an unset value an empty string here,
            // while LitJson gives "JsonData object", "JsonData array" and "Uninitialized
            // JsonData".
            switch (type)
            {
                case JsonType.String: return (string)value;
                case JsonType.Int:
                case JsonType.Long: return Convert.ToString(value, CultureInfo.InvariantCulture);
                case JsonType.Double: return ((double)value).ToString("R", CultureInfo.InvariantCulture);
                case JsonType.Boolean: return (bool)value ? "True" : "False";
                case JsonType.None: return string.Empty;
                default: return ToJson();
            }
        }

        public string ToJson()
        {
            var sb = new StringBuilder();
            Write(sb, this);
            return sb.ToString();
        }

        internal static void Write(StringBuilder sb, JsonData d)
        {
            if (d == null) { sb.Append("null"); return; }
            switch (d.type)
            {
                case JsonType.None: sb.Append("null"); break;
                case JsonType.String: WriteString(sb, (string)d.value); break;
                case JsonType.Boolean: sb.Append((bool)d.value ? "true" : "false"); break;
                case JsonType.Int:
                case JsonType.Long: sb.Append(Convert.ToString(d.value, CultureInfo.InvariantCulture)); break;
                case JsonType.Double:
                    string n = ((double)d.value).ToString("R", CultureInfo.InvariantCulture);
                    sb.Append(n);
                    if (n.IndexOfAny(new[] { '.', 'E', 'e', 'N', 'I' }) < 0) sb.Append(".0");
                    break;
                case JsonType.Array:
                    sb.Append('[');
                    for (int i = 0; i < d.list.Count; i++) { if (i > 0) sb.Append(','); Write(sb, d.list[i]); }
                    sb.Append(']');
                    break;
                case JsonType.Object:
                    sb.Append('{');
                    for (int i = 0; i < d.keys.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        WriteString(sb, d.keys[i]);
                        sb.Append(':');
                        Write(sb, d.map[d.keys[i]]);
                    }
                    sb.Append('}');
                    break;
            }
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- conversions ----

        public static implicit operator JsonData(int v) => new JsonData(v);
        /// <summary>
        /// Only int, long and string convert implicitly here, while LitJson also converts bool and
        /// double.
        /// </summary>
        public static implicit operator JsonData(long v) => new JsonData(v);
        public static implicit operator JsonData(string v) => new JsonData(v);

        object Scalar()
        {
            if (type == JsonType.Array || type == JsonType.Object)
                throw new InvalidCastException("JsonData instance is a " + type + ", not a single value");
            return value;
        }

        // IConvertible: Convert.ToInt32(data) and the like convert the held value (digits in a string too).
        TypeCode IConvertible.GetTypeCode()
        {
            switch (type)
            {
                case JsonType.String: return TypeCode.String;
                case JsonType.Int: return TypeCode.Int32;
                case JsonType.Long: return TypeCode.Int64;
                case JsonType.Double: return TypeCode.Double;
                case JsonType.Boolean: return TypeCode.Boolean;
                case JsonType.None: return TypeCode.Empty;
                default: return TypeCode.Object;
            }
        }
        bool IConvertible.ToBoolean(IFormatProvider p) => Convert.ToBoolean(Scalar(), p ?? CultureInfo.InvariantCulture);
        byte IConvertible.ToByte(IFormatProvider p) => Convert.ToByte(Scalar(), p ?? CultureInfo.InvariantCulture);
        char IConvertible.ToChar(IFormatProvider p) => Convert.ToChar(Scalar(), p ?? CultureInfo.InvariantCulture);
        DateTime IConvertible.ToDateTime(IFormatProvider p) => Convert.ToDateTime(Scalar(), p ?? CultureInfo.InvariantCulture);
        decimal IConvertible.ToDecimal(IFormatProvider p) => Convert.ToDecimal(Scalar(), p ?? CultureInfo.InvariantCulture);
        double IConvertible.ToDouble(IFormatProvider p) => Convert.ToDouble(Scalar(), p ?? CultureInfo.InvariantCulture);
        short IConvertible.ToInt16(IFormatProvider p) => Convert.ToInt16(Scalar(), p ?? CultureInfo.InvariantCulture);
        int IConvertible.ToInt32(IFormatProvider p) => Convert.ToInt32(Scalar(), p ?? CultureInfo.InvariantCulture);
        long IConvertible.ToInt64(IFormatProvider p) => Convert.ToInt64(Scalar(), p ?? CultureInfo.InvariantCulture);
        sbyte IConvertible.ToSByte(IFormatProvider p) => Convert.ToSByte(Scalar(), p ?? CultureInfo.InvariantCulture);
        float IConvertible.ToSingle(IFormatProvider p) => Convert.ToSingle(Scalar(), p ?? CultureInfo.InvariantCulture);
        string IConvertible.ToString(IFormatProvider p) => ToString();
        ushort IConvertible.ToUInt16(IFormatProvider p) => Convert.ToUInt16(Scalar(), p ?? CultureInfo.InvariantCulture);
        uint IConvertible.ToUInt32(IFormatProvider p) => Convert.ToUInt32(Scalar(), p ?? CultureInfo.InvariantCulture);
        ulong IConvertible.ToUInt64(IFormatProvider p) => Convert.ToUInt64(Scalar(), p ?? CultureInfo.InvariantCulture);
        object IConvertible.ToType(Type t, IFormatProvider p)
        {
            if (t.IsInstanceOfType(this)) return this;
            if (t == typeof(string)) return ToString();
            return Convert.ChangeType(Scalar(), t, p ?? CultureInfo.InvariantCulture);
        }

        // ---- IDictionary, as LitJson's JsonData is one: its enumerator is the first commit's OrderedDictionaryEnumerator.
        // foreach gives an array's elements, or an object's KeyValuePair<string, JsonData> ----

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (type == JsonType.Object) return Members().GetEnumerator();
            if (type == JsonType.Array) return list.GetEnumerator();
            // A single or unset value enumerates as empty here, while LitJson throws
            // InvalidOperationException.
            return Enumerable.Empty<JsonData>().GetEnumerator();
        }

        IDictionaryEnumerator IDictionary.GetEnumerator() { AsObject(); return new OrderedDictionaryEnumerator(Members().GetEnumerator()); }
        object IDictionary.this[object key] { get => this[(string)key]; set => this[(string)key] = Wrap(value); }
        ICollection IDictionary.Keys { get { AsObject(); return keys.ToArray(); } }
        ICollection IDictionary.Values { get { AsObject(); return keys.Select(k => map[k]).ToArray(); } }
        void IDictionary.Add(object key, object v) { this[(string)key] = Wrap(v); }
        bool IDictionary.Contains(object key) => key is string k && type == JsonType.Object && map.ContainsKey(k);
        void IDictionary.Remove(object key) { AsObject(); if (map.Remove((string)key)) keys.Remove((string)key); }
        bool IDictionary.IsFixedSize => false;
        bool IDictionary.IsReadOnly => false;

        void ICollection.CopyTo(Array array, int index)
        {
            if (type == JsonType.Object) ((ICollection)Members().Select(m => new DictionaryEntry(m.Key, m.Value)).ToArray()).CopyTo(array, index);
            else if (type == JsonType.Array) ((ICollection)list).CopyTo(array, index);
        }
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
    }
}
