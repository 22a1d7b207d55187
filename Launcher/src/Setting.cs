/*
 * Per-game settings are read by name through MHFileManager, held as one JSON object, and written
 * back under Output/ with the same name. Every getter and setter hands m_json to the shared
 * MHJsonParser. The indexed overloads first fetch the array stored under the key and then read or
 * write one element of it. Changes stay in memory until Save writes the whole object to the file.
 */
using System;
using System.Net.Json;
using UnityEngine;
/// <summary>
/// Per-game settings. Call Load first: m_json is null until then.
/// </summary>
public class Setting : SingletonA<Setting>
{
    /// <summary>
    /// Remembered by Load so that Save writes back to the file that was read, and null until Load
    /// runs.
    /// </summary>
    string settingName;
    JsonObject m_json;
    Setting()
    {
    }

    public void Release()
    {
        // After Release, m_json is null again, as before the first Load, until Load is called once
        // more.
        m_json = null;
    }
    public void Load(string setting)
    {
        settingName = setting;
        // A later Load replaces the held object without saving it, so unsaved changes from the
        // previous setting are lost.
        m_json = MHFileManager.ReadGameConfig(setting);
    }
    public void Save()
    {
        // The name given to Load is reused here, e.g. Load("gameA") saves to "Output/gameA".
        MHFileManager.Write(string.Format("Output/{0}", settingName), m_json);
    }



    #region GetValue_System.Net
    public bool GetValueBool(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetBoolValue(m_json, key);
    }
    /// <summary>
    /// Only the exact text "True" gives true. "true", "1", or a missing element all give false.
    /// </summary>
    public bool GetValueBool(string key, int nIdx)
    {
        var json = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);
        string result = SingletonA<MHJsonParser>.Instance.GetArrayValue(json, nIdx);
        if (result == null)
            return false;

        bool rt = false;
        if (result.Equals("False"))
        {
            rt = false;
        }
        else if (result.Equals("True"))
        {
            rt = true;
        }
        return rt;
    }
    public int GetValueInt(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetIntegerValue(m_json, key);
    }
    public int GetValueInt(string key, int nIdx)
    {
        var json = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);
        string result = SingletonA<MHJsonParser>.Instance.GetArrayValue(json, nIdx);
        // A missing element gives 0, the same as a stored 0. Convert.ToInt32 throws on text such
        // as "1.5" or "abc".
        if (result == null)
            return 0;
        return Convert.ToInt32(result);
    }

    public double GetValueDouble(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetDoubleValue(m_json, key);
    }
    public double GetValueDouble(string key, int nIdx)
    {
        var json = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);
        string result = SingletonA<MHJsonParser>.Instance.GetArrayValue(json, nIdx);
        if (result == null)
            return 0;
        return Convert.ToDouble(result);
    }

    public float GetValueFloat(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetfloatValue(m_json, key);
    }
    public float GetValueFloat(string key, int nIdx)
    {
        var json = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);
        string result = SingletonA<MHJsonParser>.Instance.GetArrayValue(json, nIdx);
        if (result == null)
            return 0f;
        // Parsed as double and then narrowed, e.g. "0.1" becomes 0.1f with float precision.
        return (float)Convert.ToDouble(result);
    }

    #endregion

    #region SetValue_System.Net
    public void SetObjectValue(string key, string value)
    {
        // Only the in-memory object changes here, and the file is updated only when Save is
        // called.
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }
    public void SetObjectValue(string key, int value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }
    public void SetObjectValue(string key, float value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }
    internal void SetObjectValue(string key, bool value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }

    public void SetArrayValue(string key, int nIdx, string value)
    {
        var json = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);
        // When GetJsonObject finds nothing under the key, the write is skipped without error, so
        // the indexed setters never create a missing array.
        if (json == null)
            return;

        SingletonA<MHJsonParser>.Instance.SetArrayValue(json, nIdx, value);
    }
    public void SetArrayValue(string key, int nIdx, bool value)
    {
        var json = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);
        if (json == null)
            return;

        SingletonA<MHJsonParser>.Instance.SetArrayValue(json, nIdx, value);
    }
    public void SetArrayValue(string key, int nIdx, int value)
    {
        var json = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);
        if (json == null)
            return;

        SingletonA<MHJsonParser>.Instance.SetArrayValue(json, nIdx, value);
    }
    public void SetArrayValue(string key, int nIdx, float value)
    {
        var json = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);
        if (json == null)
            return;

        SingletonA<MHJsonParser>.Instance.SetArrayValue(json, nIdx, value);
    }
    #endregion
}
