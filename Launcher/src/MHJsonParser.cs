/*
 * Turns JSON text into a tree and reads or changes members of that tree. Every typed getter looks
 * the member up through GetJsonObject and converts its value with Convert, or returns false, 0 or
 * null when the lookup gives null. Each object setter wraps the value as a named member and hands
 * it to SetMember, which replaces the member in place or appends it. The array setters replace an
 * element at an index. Nothing is parsed again after a change, so callers keep working on the same
 * tree they passed in.
 */
using System;
using System.Net.Json;

/// <summary>
/// Reads and changes the launcher's JSON settings trees (System.Net.Json): typed getters by key
/// that give false, 0 or null for a missing key, array element texts, and setters that set or add.
/// </summary>
public class MHJsonParser : SingletonA<MHJsonParser>
{
    /// <summary>
    /// One parser instance serves every parse call.
    /// </summary>
    private JsonTextParser m_parser = new JsonTextParser();

    MHJsonParser()
    {
    }

    public JsonObject parse(string text)
    {
        return m_parser.Parse(text);
    }

    /// <summary>The member named key, or null.</summary>
    public JsonObject GetJsonObject(JsonObject json, string key)
    {
        // A node that is not an object collection, such as an array or a plain value, gives null
        // here rather than an exception.
        JsonObjectCollection cols = json as JsonObjectCollection;
        if (cols == null)
            return null;
        return cols[key];
    }

    public bool GetBoolValue(JsonObject json, string key)
    {
        JsonObject value = GetJsonObject(json, key);
        if (value == null)
            return false;
        // A string value must read as true or false; a number is true when it is nonzero.
        return Convert.ToBoolean(value.GetValue());
    }

    public int GetIntegerValue(JsonObject json, string key)
    {
        JsonObject value = GetJsonObject(json, key);
        if (value == null)
            return 0;
        // A fractional number is rounded to the nearest integer, with ties going to the even one:
        // 2.5 gives 2 and 3.5 gives 4.
        return Convert.ToInt32(value.GetValue());
    }

    public double GetDoubleValue(JsonObject json, string key)
    {
        JsonObject value = GetJsonObject(json, key);
        if (value == null)
            return 0;
        return Convert.ToDouble(value.GetValue());
    }

    public float GetfloatValue(JsonObject json, string key)
    {
        JsonObject value = GetJsonObject(json, key);
        if (value == null)
            return 0f;
        return Convert.ToSingle(value.GetValue());
    }

    public string GetStringValue(JsonObject json, string key)
    {
        JsonObject value = GetJsonObject(json, key);
        // A member that is present but holds null also gives null, never an empty string.
        if (value == null || value.GetValue() == null)
            return null;
        return value.GetValue().ToString();
    }

    /// <summary>The text of element index of the array, or null when there is no such element.</summary>
    public string GetArrayValue(JsonObject array, int index)
    {
        JsonArrayCollection arr = array as JsonArrayCollection;
        // A non-array or an out-of-range index gives null instead of throwing.
        if (arr == null || index < 0 || index >= arr.Count)
            return null;
        object value = arr[index].GetValue();
        if (value == null)
            return null;
        return value.ToString();
    }

    public void SetObjectValue(JsonObject json, string key, string value)
    {
        SetMember(json, new JsonStringValue(key, value));
    }

    public void SetObjectValue(JsonObject json, string key, int value)
    {
        SetMember(json, new JsonNumericValue(key, value));
    }

    public void SetObjectValue(JsonObject json, string key, float value)
    {
        SetMember(json, new JsonNumericValue(key, value));
    }

    public void SetObjectValue(JsonObject json, string key, bool value)
    {
        SetMember(json, new JsonBooleanValue(key, value));
    }

    /// <summary>
    /// Unlike the getters, this cast throws InvalidCastException when array is not an array
    /// collection.
    /// </summary>
    public void SetArrayValue(JsonObject array, int index, string value)
    {
        ((JsonArrayCollection)array)[index] = new JsonStringValue(value);
    }

    public void SetArrayValue(JsonObject array, int index, bool value)
    {
        ((JsonArrayCollection)array)[index] = new JsonBooleanValue(value);
    }

    public void SetArrayValue(JsonObject array, int index, int value)
    {
        ((JsonArrayCollection)array)[index] = new JsonNumericValue(value);
    }

    public void SetArrayValue(JsonObject array, int index, float value)
    {
        ((JsonArrayCollection)array)[index] = new JsonNumericValue(value);
    }

    /// <summary>Replaces the member with the same name in its place, or adds it at the end.</summary>
    private void SetMember(JsonObject json, JsonObject member)
    {
        JsonObjectCollection cols = (JsonObjectCollection)json;
        // The search goes by name in order, so only the first member with that name is replaced,
        // and its position is kept.
        for (int i = 0; i < cols.Count; i++)
        {
            if (cols[i].Name == member.Name)
            {
                cols[i] = member;
                return;
            }
        }
        // No member had that name, so the new one goes last.
        cols.Add(member);
    }
}
