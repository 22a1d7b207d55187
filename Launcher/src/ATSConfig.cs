/*
 * Keeps the ATS settings as a JSON tree loaded through MHFileManager, with typed reads and writes
 * that all go through the shared MHJsonParser singleton. On construction, CheckATSKey fills in any
 * missing keys with defaults and makes sure both package arrays hold a "ZEROING" entry. It then
 * swaps the edited tree back in with Replace and writes it out. CheckCopyDevice turns joystick use
 * off in Config, trims basepackage to the names in its list, and makes checkpackage the same list.
 * The setters here never call Save themselves.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Json;

public class ATSConfig : SingletonA<ATSConfig>
{
    /// <summary>
    /// Live settings tree: Replace swaps in a whole new one, and Release sets it to null, after
    /// which every getter and setter passes null to the parser.
    /// </summary>
    public JsonObject m_json { get; private set; }

    ATSConfig()
    {
        m_json = MHFileManager.LoadATS();
        // This must run after m_json is loaded, because CheckATSKey starts by converting m_json to
        // text.
        CheckATSKey();
    }


    public void Release()
    {
        m_json = null;
    }
    public void Save()
    {
        MHFileManager.ATSWrite(m_json);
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
    public string GetValueString(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetStringValue(m_json, key);
    }

    /// <summary>
    /// Reads element nIdx of the array stored under key as a string. A null result gives 0;
    /// otherwise Convert.ToInt32 parses it and throws FormatException on non-numeric text.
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
    #endregion

    public void Load()
    {
    }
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
        // If there is no array under key, the write is dropped and the key is not created.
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
    #region Public CheckSwitch
    internal void Replace(string v)
    {
        // Parses v with MHJsonParser and makes the result the new tree, which is how Newtonsoft
        // edits get back into the System.Net.Json object.
        m_json = SingletonA<MHJsonParser>.Instance.parse(v);
    }
    #endregion
    #region Private Switch
    private void CheckATSKey()
    {
        string[] nameList = new string[] {
            "ZEROING"
        };

        string[] keyList = new string[] {
            "checkUserId",
            "checkUserPassword" ,
            "checkSerial" ,
            "checkPcbSerial",
            "checkFile" ,
            "checkPass" ,
            "checkUnregistry" ,
            "checkpackage",
            "basepackage"
        };
        // The tree goes through text into a Newtonsoft JObject, so ContainsKey and Add can be used
        // for the edits.
        var jsonObj = JObject.Parse(m_json.ToString());

        for (int i = 0; i < keyList.Length; i++)
        {

            if (!jsonObj.ContainsKey(keyList[i]))
            {
                // Defaults depend on position in keyList. checkUserId through checkPcbSerial (0-3)
                // get "", checkFile through checkUnregistry (4-6) get false, and checkpackage and
                // basepackage (7-8) get an empty JArray. Reordering the list changes which default
                // each key gets.
                if (i < 4)
                {
                    jsonObj.Add(keyList[i], "");
                }
                else if (i < 7)
                {
                    jsonObj.Add(keyList[i], false);
                }
                else
                {
                    jsonObj.Add(keyList[i], new JArray());
                }
            }
        }
        if (!jsonObj.ContainsKey("copyCheck"))
        {
            jsonObj.Add("copyCheck", false);
        }
        if (!jsonObj.ContainsKey("joystick"))
        {
            jsonObj.Add("joystick", false);
        }

        // Each name in nameList is added as {"name": ...} only when no element already has that
        // name, so repeated runs add no duplicates. Every element must be an object with a "name"
        // field.
        var checkjsonArr = jsonObj["checkpackage"] as JArray;
        for (int i = 0; i < nameList.Length; i++)
        {
            bool match = false;
            for (int j = 0; j < checkjsonArr.Count; j++)
            {
                if ((checkjsonArr[j] as JObject)["name"].ToString().Equals(nameList[i]))
                {
                    match = true;
                    break;
                }
            }
            if (!match)
            {
                JObject tempDictionary = new JObject();
                tempDictionary.Add("name", nameList[i]);

                checkjsonArr.Add(tempDictionary);
            }
        }
        jsonObj["checkpackage"] = checkjsonArr;

        // Same check-and-append for basepackage.
        var basejsonArr = jsonObj["basepackage"] as JArray;
        for (int i = 0; i < nameList.Length; i++)
        {
            bool match = false;
            for (int j = 0; j < basejsonArr.Count; j++)
            {
                if ((basejsonArr[j] as JObject)["name"].ToString().Equals(nameList[i]))
                {
                    match = true;
                    break;
                }
            }
            if (!match)
            {
                JObject tempDictionary = new JObject();
                tempDictionary.Add("name", nameList[i]);

                basejsonArr.Add(tempDictionary);
            }
        }
        jsonObj["basepackage"] = basejsonArr;

        // Replace must come before Save, because Save writes m_json, not jsonObj.
        Replace(jsonObj.ToString());
        Save();
    }
    public void CheckCopyDevice()
    {
        // This saves the setting file, with joystick set to false, before any ATS change is made.
        Config.Instance.CheckUsingJoystick(false);
        string[] nameList = new string[] {
            "ZEROING",
        };

        var jsonObj = JObject.Parse(m_json.ToString());

        var basejsonArr = jsonObj["basepackage"] as JArray;
        // Walks backward so RemoveAt(i) only shifts elements already visited. With [A, ZEROING,
        // B]: i=2 removes B, i=1 keeps ZEROING, i=0 removes A, leaving [ZEROING].
        for (int i = (basejsonArr.Count - 1); i >= 0; i--)
        {
            bool match = false;
            string temstr = (basejsonArr[i] as JObject)["name"].ToString();
            for (int j = (nameList.Length - 1); j >= 0; j--)
            {
                string itemValue = nameList[j];
                if (temstr.Equals(itemValue))
                {
                    match = true;
                    break;
                }
            }
            if (!match)
            {
                basejsonArr.RemoveAt(i);
            }
        }
        jsonObj["basepackage"] = basejsonArr;
        // After this, checkpackage holds the same trimmed list as basepackage.
        jsonObj["checkpackage"] = jsonObj["basepackage"];
        Replace(jsonObj.ToString());
        Save();
    }
    #endregion
}
