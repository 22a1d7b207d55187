/*
 * Keeps the game settings as a JSON tree read from the "setting" config and written to
 * "Output/setting", with typed getters and setters routed through MHJsonParser. The constructor
 * and Reset both run KeyCheck, which adds missing keys with defaults chosen by the "type" value
 * and saves after each one. Both then cache the "joystick" value in bIsUsingJoystick. Only the
 * constructor, Reset and CheckUsingJoystick refresh that cache, so SetObjectValue("joystick", ...)
 * on its own leaves it out of date. Reset also deletes files in the Output folder before loading a
 * fresh config.
 */
using System.Net.Json;
using UnityEngine;
using System;
using System.IO;

public class Config : SingletonA<Config>
{
    public JsonObject m_json { get; private set; }
    public bool bIsUsingJoystick { get; private set; } = false;

    Config()
    {
        m_json = MHFileManager.ReadGameConfig("setting");
        KeyCheck();

        // Reading joystick after KeyCheck means the key is present, added as false when it was
        // absent.
        bIsUsingJoystick = GetValueBool("joystick");
    }


    public void Release()
    {
        m_json = null;
    }
    public void Save()
    {
        MHFileManager.Write("Output/setting", m_json);
    }

    internal void Load()
    {
    }

    #region GetValue_System.Net
    public bool GetValueBool(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetBoolValue(m_json, key);
    }
    public int GetValueInt(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetIntegerValue(m_json, key);
    }

    /// <summary>
    /// Reads element nIdx of the array under key. A null element gives 0; anything else goes
    /// through Convert.ToInt32, which throws on non-numeric text.
    /// </summary>
    public int GetValueInt(string key, int nIdx)
    {
        var json = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);
        string result = SingletonA<MHJsonParser>.Instance.GetArrayValue(json, nIdx);
        if (result == null)
            return 0;
        return Convert.ToInt32(result);
    }
    public double GetValueDouble(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetDoubleValue(m_json, key);
    }
    public string GetValueString(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetStringValue(m_json, key);
    }
    #endregion


    public double GetValueDouble(string key, int nIdx)
    {
        var json = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);
        string result = SingletonA<MHJsonParser>.Instance.GetArrayValue(json, nIdx);
        if (result == null)
            return 0;
        return Convert.ToDouble(result);
    }

    #region SetValue_System.Net
    public void SetObjectValue(string key, string value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }
    public void SetObjectValue(string key, int value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }
    public void SetObjectValue(string key, bool value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }
    public void SetArrayValue(string key, int nIdx, string value)
    {
        // If there is no array under key, the write is dropped without adding the key.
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
    #endregion

    #region public(Func)
    public void Reset()
    {
        //setting 초기화하면서 사이클 파일도 같이 삭제하기
        string[] files = System.IO.Directory.GetFiles(MHFileManager.PathForDocumentsFile("Output/"));
        // Deletes every file directly in Output/ whose full path contains neither ".bin" nor
        // ".txt". A failed delete is logged and the loop moves on to the next file.
        for (int i = 0; i < files.Length; i++)
        {
            if (!files[i].Contains(".bin") && !files[i].Contains(".txt"))
                try
                {
                    System.IO.File.Delete(files[i]);
                    Debug.LogError(string.Format("{0} Remove Ok", files[i]));
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
        }
        // The type is read from the old settings before m_json is replaced, so the fresh defaults
        // match the current game type.
        int type = GetValueInt("type");
        m_json = MHFileManager.ResetConfig(type);
        // The reset tree is saved before KeyCheck, so it reaches disk even when KeyCheck adds
        // nothing. KeyCheck then saves again for each key it adds.
        Save();
        KeyCheck();
        bIsUsingJoystick = GetValueBool("joystick");
    }
    #endregion
    #region KeyCheck
    void KeyCheck()
    {
        string subtype = GetValueString("subtype");
        int gametype = GetValueInt("type");
        // When subtype is missing or equals "n", the current tree is written out; no key is added
        // for subtype here.
        if (subtype == null)
        {
            var jsonObj = m_json as JsonObjectCollection;
            m_json = jsonObj;
            Save();
        }
        else
        {
            if (subtype.Equals("n"))
            {
                Save();
            }
        }

        bool match = false;
        // Each key is found by a linear scan of names; an absent key is appended with its default
        // and saved at once.
        var json = m_json as JsonObjectCollection;
        for (int i = 0; i < json.Count; i++)
        {
            if (json[i].Name.Equals("masterCmdSkip"))
            {
                match = true;
                break;
            }
        }
        if (!match)
        {
            json.Add(new JsonBooleanValue("masterCmdSkip", false));
            m_json = json;
            Save();
        }

        match = false;
        for (int i = 0; i < json.Count; i++)
        {
            if (json[i].Name.Equals("joystick"))
            {
                match = true;
                break;
            }
        }
        if (!match)
        {
            json.Add(new JsonBooleanValue("joystick", false));
            m_json = json;
            Save();
        }

        // Defaults for warningtype, nMoSize and subtype_n depend on gametype 0-5. Type 3 adds
        // "warning_24A", nMoSize 24 and subtype_n 1; type 0 adds "warning_32", 32 and 0. A type
        // outside 0-5 adds none of these but still saves.
        bool findWarnType = false;
        bool findMoSize = false;
        bool findMoSubType = false;
        for (int i = 0; i < json.Count; i++)
        {
            if (json[i].Name.Equals("warningtype"))
            {
                findWarnType = true;
                break;
            }
        }
        for (int i = 0; i < json.Count; i++)
        {
            if (json[i].Name.Equals("nMoSize"))
            {
                findMoSize = true;
                break;
            }
        }
        for (int i = 0; i < json.Count; i++)
        {
            if (json[i].Name.Equals("subtype_n"))
            {
                findMoSubType = true;
                break;
            }
        }

        if (!findWarnType)
        {
            switch (gametype)
            {
                case 0:
                    json.Add(new JsonStringValue("warningtype", "warning_32"));
                    break;
                case 1:
                    json.Add(new JsonStringValue("warningtype", "warning_49"));
                    break;
                case 2:
                    json.Add(new JsonStringValue("warningtype", "warning_20"));
                    break;
                case 3:
                    json.Add(new JsonStringValue("warningtype", "warning_24A"));
                    break;
                case 4:
                    json.Add(new JsonStringValue("warningtype", "warning_27"));
                    break;
                case 5:
                    json.Add(new JsonStringValue("warningtype", "warning_32A"));
                    break;
            }

            m_json = json;
            Save();
        }

        if (!findMoSize)
        {
            switch (gametype)
            {
                case 0:
                    json.Add(new JsonNumericValue("nMoSize", 32));
                    break;
                case 1:
                    json.Add(new JsonNumericValue("nMoSize", 49));
                    break;
                case 2:
                    json.Add(new JsonNumericValue("nMoSize", 20));
                    break;
                case 3:
                    json.Add(new JsonNumericValue("nMoSize", 24));
                    break;
                case 4:
                    json.Add(new JsonNumericValue("nMoSize", 27));
                    break;
                case 5:
                    json.Add(new JsonNumericValue("nMoSize", 32));
                    break;
            }

            m_json = json;
            Save();
        }
        if (!findMoSubType)
        {
            switch (gametype)
            {
                case 0:
                    json.Add(new JsonNumericValue("subtype_n", 0));
                    break;
                case 1:
                    json.Add(new JsonNumericValue("subtype_n", 0));
                    break;
                case 2:
                    json.Add(new JsonNumericValue("subtype_n", 0));
                    break;
                case 3:
                    json.Add(new JsonNumericValue("subtype_n", 1));
                    break;
                case 4:
                    json.Add(new JsonNumericValue("subtype_n", 0));
                    break;
                case 5:
                    json.Add(new JsonNumericValue("subtype_n", 0));
                    break;
            }

            m_json = json;
            Save();
        }
    }

    public void CheckUsingJoystick(bool isUsing)
    {
        // Updates the cache and the JSON together and saves right away, which the plain setters do
        // not do.
        bIsUsingJoystick = isUsing;
        SetObjectValue("joystick", isUsing);

        Save();
    }
    #endregion
}
