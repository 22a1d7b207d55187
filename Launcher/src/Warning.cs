/*
 * Holds one warning settings JSON document as a single shared instance and gives typed reads and
 * writes over it. Load takes the document name and screen type from Config, then reads the
 * document. Getters and setters act on whatever m_json is current, so after Release they work on
 * null. CheckSensorData can swap in another document once per screen type, hand it to NewMath and
 * record a subtype in Config. Save writes the current document under Output.
 */
using System;
using System.Net.Json;

public class Warning : SingletonA<Warning>
{
    private string m_strWarningType;
    /// <summary>
    /// Each flag lets its branch of CheckSensorData run only once per instance. Load does not reset
    /// them, so reloading does not re-enable a switch.
    /// </summary>
    private bool bIs24TCheck = false;
    private bool bIs27TCheck = false;
    private bool bIs32TCheck = false;

    public JsonObject m_json { get; private set; }

    public int type { get; private set; }

    // Constructor 
    private Warning()
    {
        Load();
    }

    public void Load()
    {
        m_strWarningType = SingletonA<Config>.Instance.GetValueString("warningtype");
        // The screen type picks the sensor settings that CheckSensorData switches to.
        type = SingletonA<Config>.Instance.GetValueInt("type");

        // Replacing m_json drops any unsaved edits made through the setters.
        m_json = MHFileManager.ReadGameConfig(m_strWarningType);
    }

    public void Release()
    {
        m_json = null;
    }

    public void Save()
    {
        // The sensor settings go back to the file they were read from.
        MHFileManager.Write($"Output/{m_strWarningType}", m_json);
    }

    public int GetValueInt(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetIntegerValue(m_json, key);
    }

    /// <summary>
    /// Reads element nIdx of the array under key. A null string from the parser gives 0, while a
    /// non-numeric string makes Convert.ToInt32 throw a FormatException.
    /// </summary>
    public int GetValueInt(string key, int nIdx)
    {
        JsonObject objJson = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);
        string strValue = SingletonA<MHJsonParser>.Instance.GetArrayValue(objJson, nIdx);

        if (strValue == null)
        { return 0; }

        return Convert.ToInt32(strValue);
    }

    public double GetValueDouble(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetDoubleValue(m_json, key);
    }

    public double GetValueDouble(string key, int nIdx)
    {
        JsonObject objJson = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);
        string strValue = SingletonA<MHJsonParser>.Instance.GetArrayValue(objJson, nIdx);

        if (strValue == null)
        { return 0.0; }

        return Convert.ToDouble(strValue);
    }


    public void SetObjectValue(string key, string value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }

    public void SetObjectValue(string key, int value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }

    public void SetArrayValue(string key, int nIdx, string value)
    {
        JsonObject objJson = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);

        // When key has no object, the write is skipped silently and nothing is created.
        if (objJson == null)
            return;

        SingletonA<MHJsonParser>.Instance.SetArrayValue(objJson, nIdx, value);
    }

    public void SetArrayValue(string key, int nIdx, int value)
    {
        JsonObject objJson = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);

        if (objJson == null)
            return;

        SingletonA<MHJsonParser>.Instance.SetArrayValue(objJson, nIdx, value);
    }

    /// <summary>
    /// Only types 3, 4 and 5 act; any other type keeps the document from Load. For type 3, a dev
    /// string containing "PA" anywhere, case-sensitive (for example "XPA1"), picks warning_24A with
    /// subtype "A". Any other string picks warning_24 with "N".
    /// </summary>
    public void CheckSensorData(string dev)
    {
        // 24inch
        if (type == 3)
        {
            if (bIs24TCheck == false)
            {
                bIs24TCheck = true;
                if (dev.Contains("PA"))
                {
                    m_strWarningType = "warning_24A";
                    m_json = MHFileManager.ReadGameConfig(m_strWarningType);
                    // NewMath receives the new document before Config is saved, so the math
                    // settings match the document now held in m_json.
                    Singleton<NewMath>.Instance.SetMathConfig(m_json);
                    SingletonA<Config>.Instance.SetObjectValue("subtype", "A");
                    SingletonA<Config>.Instance.Save();
                    UnityEngine.Debug.LogError("24inch type A(2) change ok");
                }
                else
                {
                    m_strWarningType = "warning_24";
                    m_json = MHFileManager.ReadGameConfig(m_strWarningType);
                    Singleton<NewMath>.Instance.SetMathConfig(m_json);
                    SingletonA<Config>.Instance.SetObjectValue("subtype", "N");
                    SingletonA<Config>.Instance.Save();
                    UnityEngine.Debug.LogError("24inch type N(1) change ok");
                }
            }
        }
        else if (type == 4)
        {
            //27
            if (bIs27TCheck == false)
            {
                bIs27TCheck = true;
                m_strWarningType = "warning_27";
                m_json = MHFileManager.ReadGameConfig(m_strWarningType);
                Singleton<NewMath>.Instance.SetMathConfig(m_json);
                // Types 4 and 5 store subtype through the int overload as 0, unlike the "A" and
                // "N" strings of type 3.
                SingletonA<Config>.Instance.SetObjectValue("subtype", 0);
                SingletonA<Config>.Instance.Save();
            }
        }
        //32inch type
        else if (type == 5)
        {
            if (bIs32TCheck == false)
            {
                bIs32TCheck = true;
                // The 32-inch branch always loads the A document, whatever dev holds.
                m_strWarningType = "warning_32A";
                m_json = MHFileManager.ReadGameConfig(m_strWarningType);
                Singleton<NewMath>.Instance.SetMathConfig(m_json);
                SingletonA<Config>.Instance.SetObjectValue("subtype", 0);
                SingletonA<Config>.Instance.Save();
            }
        }
    }
}
