// Stand-in for the System.Net.Json library that the code imports and that no package registry
// serves. It holds only the members the code calls; parsing is handed to Newtonsoft.Json, and
// ToString() writes JSON text that parses back to the same tree.
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Net.Json
{
    /// <summary>A named JSON value; the name is null inside an array or at the root.</summary>
    public abstract class JsonObject
    {
        public string Name { get; set; }

        public abstract object GetValue();

        internal abstract JToken ToToken();

        public override string ToString()
        {
            return ToToken().ToString(Formatting.None);
        }

        internal static JsonObject FromToken(string name, JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new JsonObjectCollection(name);
                    foreach (var property in ((JObject)token).Properties())
                        obj.Add(FromToken(property.Name, property.Value));
                    return obj;
                case JTokenType.Array:
                    var arr = new JsonArrayCollection(name);
                    foreach (var item in (JArray)token)
                        arr.Add(FromToken(null, item));
                    return arr;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return new JsonNumericValue(name, token.Value<double>());
                case JTokenType.Boolean:
                    return new JsonBooleanValue(name, token.Value<bool>());
                case JTokenType.Null:
                    return new JsonStringValue(name, null);
                default:
                    return new JsonStringValue(name, token.ToString());
            }
        }
    }

    public class JsonStringValue : JsonObject
    {
        public string Value { get; set; }

        public JsonStringValue(string name, string value) { Name = name; Value = value; }

        public JsonStringValue(string value) : this(null, value) { }

        public override object GetValue() { return Value; }

        internal override JToken ToToken() { return Value == null ? JValue.CreateNull() : new JValue(Value); }
    }

    public class JsonNumericValue : JsonObject
    {
        public double Value { get; set; }

        public JsonNumericValue(string name, double value) { Name = name; Value = value; }

        public JsonNumericValue(double value) : this(null, value) { }

        public override object GetValue() { return Value; }

        internal override JToken ToToken()
        {
            if (Value == Math.Floor(Value) && Math.Abs(Value) < 1e15)
                return new JValue((long)Value);
            return new JValue(Value);
        }
    }

    public class JsonBooleanValue : JsonObject
    {
        public bool Value { get; set; }

        public JsonBooleanValue(string name, bool value) { Name = name; Value = value; }

        public JsonBooleanValue(bool value) : this(null, value) { }

        public override object GetValue() { return Value; }

        internal override JToken ToToken() { return new JValue(Value); }
    }

    /// <summary>An ordered list of JSON values: the base of objects and arrays.</summary>
    public abstract class JsonCollection : JsonObject, IEnumerable<JsonObject>
    {
        protected readonly List<JsonObject> items = new List<JsonObject>();

        public int Count { get { return items.Count; } }

        public JsonObject this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public void Add(JsonObject item) { items.Add(item); }

        public override object GetValue() { return items; }

        public IEnumerator<JsonObject> GetEnumerator() { return items.GetEnumerator(); }

        Collections.IEnumerator Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>A JSON object: named members in their order.</summary>
    public class JsonObjectCollection : JsonCollection
    {
        public JsonObjectCollection() { }

        public JsonObjectCollection(string name) { Name = name; }

        /// <summary>The first member with that name, or null.</summary>
        public JsonObject this[string name]
        {
            get { return items.Find(item => item.Name == name); }
        }

        internal override JToken ToToken()
        {
            var obj = new JObject();
            foreach (var item in items)
                obj[item.Name] = item.ToToken();
            return obj;
        }
    }

    /// <summary>A JSON array.</summary>
    public class JsonArrayCollection : JsonCollection
    {
        public JsonArrayCollection() { }

        public JsonArrayCollection(string name) { Name = name; }

        internal override JToken ToToken()
        {
            var arr = new JArray();
            foreach (var item in items)
                arr.Add(item.ToToken());
            return arr;
        }
    }

    public class JsonTextParser
    {
        /// <summary>Parses JSON text into a tree; malformed text throws.</summary>
        public JsonObject Parse(string text)
        {
            var reader = new JsonTextReader(new IO.StringReader(text)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double, Culture = CultureInfo.InvariantCulture };
            return JsonObject.FromToken(null, JToken.ReadFrom(reader));
        }
    }
}
