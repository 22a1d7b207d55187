/*
 * Interprets text received over serial links from a keypad board and a sensor board. Keypad text
 * only has its braces stripped, while sensor text is buffered until a piece ends in '}' and is
 * then parsed as JSON. Each Is* check looks at the name of the first JSON member, and some also
 * store that member's integer value in a static field, so a caller must run the check before
 * reading the field. ToPosition turns the C1 to C4 members and the last stored temperature into an
 * x/y point through NewMath.
 */
using System;
using UnityEngine;
using System.Net.Json;
using System.Text;

public class MHSerialMsgBill
{


    public static void Bill(string a)
    {
    }


}

public class MHSerialMsgKeypad
{

    /// <summary>
    /// Removes every '{' and '}' and returns null when nothing is left. For example, "{12}" becomes
    /// "12" and "{}" becomes null. Null input ends in the catch, so it also returns null.
    /// </summary>
    public static string Validate(string data)
    {
        try
        {
            data = data.Replace("{", "");
            data = data.Replace("}", "");
            
            if (0 >= data.Length)
            {
                return null;
            }

            return data;

        }
        catch
        {
            return null;
        }
    }
    
    
    public static bool IsDev(string msg)
    {
        if (msg == null) return false;

        // Callers pass text already run through Validate, so the braces are gone and the text must
        // be exactly ARCADE.
        if(msg.CompareTo("ARCADE")==0)
        {
            return true;
        }
        return false;
    }


}

public class MHSerialMsgSensor
{


    /// <summary>
    /// Both builders are static and shared by every caller. m_strBuilderValidate keeps unfinished
    /// sensor text from one Validate call to the next.
    /// </summary>
    private static StringBuilder m_strBuilder = new StringBuilder();
    private static StringBuilder m_strBuilderValidate = new StringBuilder();
    private static JsonTextParser m_parser = new JsonTextParser();

    /// <summary>
    /// Holds the last temperature read by GetTemp, and ToPosition uses it. GetTemp must therefore
    /// run first for a reading to affect the position.
    /// </summary>
    public static double temp = 0;
    public static int nDevVer = 0;
    public static int nErrorCode = 0;
    public static int nSensorErrorCode = 0;

    public static int nResetCode = 0;

    public static int nHitCount = 0;

    public static int nErrorCount = 0;

    public static int nMinute = 0;
    public static int nSecond = 0;

    /// <summary>
    /// 스트링을 Json으로 변환해 준다.
    /// </summary>
    /// <param name="data">data스트링</param>
    /// <returns>변환된 Json</returns>
    public static JsonObject Validate(string data)
    {        
        try
        {

            // Text is appended before the end check, so a message split across reads is joined.
            // For example, "{"C1":5," returns null, and a following "C2":7} parses the whole
            // object. The buffer is cleared before parsing, so text that fails to parse is dropped
            // rather than kept.
            m_strBuilderValidate.Append(data);

            if ('}' != data[data.Length - 1])
            {
                return null;
            }
            data = m_strBuilderValidate.ToString();
            m_strBuilderValidate.Length = 0;

            return m_parser.Parse(data);
        }
        catch
        {
            return null;
        }
    }


    public static double[] ToPosition(JsonObject json)
    {
        // Member i counts only if it is named C(i+1), so the C values must come first and in
        // order. For {"C1":10,"C2":20,"C3":30,"C4":40,"T":25}, p is [10,20,30,40,0] and cnt is 4.
        // Members named M and S update nMinute and nSecond instead.
        JsonObjectCollection cols = (JsonObjectCollection)json;
        double[] p = new double[cols.Count];
        int i = 0;
        int cnt = 0;
        string str;
        string value;
        while (i < cols.Count)
        {
            m_strBuilder.Length = 0;
            m_strBuilder.Append("C");
            m_strBuilder.Append(i+1);
            str = m_strBuilder.ToString();
            if (cols[i].Name.CompareTo(str) == 0)
            {           
                value = cols[i].GetValue().ToString();
                p[i] = Convert.ToDouble(value);
                cnt++;
            }
            else if(cols[i].Name.CompareTo("M")==0)
            {
                nMinute = Int32.Parse(cols[i].GetValue().ToString());
            }
            else if(cols[i].Name.CompareTo("S")==0)
            {
                nSecond = Int32.Parse(cols[i].GetValue().ToString());
            }
            
            i++;

        }

        if (4 > cnt) //이벤트가 발생하지 않음
        {
            return null;
        }

        double[] xy;
        int type = SingletonA<Config>.Instance.GetValueInt("type");
        int subtype_n = SingletonA<Config>.Instance.GetValueInt("subtype_n");

        // When SB is set, the third and fourth values are passed before the first two. Each value
        // is cut to an int.
        if (SingletonA<Config>.Instance.GetValueBool("SB"))
        {
            xy = Singleton<NewMath>.Instance.PositionXY((int)p[2], (int)p[3], (int)p[0], (int)p[1], temp, type, subtype_n);
        }
        else
        {
            xy = Singleton<NewMath>.Instance.PositionXY((int)p[0], (int)p[1], (int)p[2], (int)p[3], temp, type, subtype_n);
        }

        p = null;

        // Math.Round rounds halves to even, and y is negated. For example, (12.6, 3.4) becomes
        // (13, -3).
        xy[0] = Math.Round(xy[0]);
        xy[1] = Math.Round(xy[1]);

        xy[1] = -xy[1];
        
        return xy;
    }

    public static string GetKey(JsonObject json, int nIdx)
    {
        // Returns null for a null object or an index past the last member, and the Is* checks
        // treat that as false.
        if (json == null) { return null; }
        JsonObjectCollection cols = (JsonObjectCollection)json;
        if (nIdx >= cols.Count) { return null; }
        return cols[nIdx].Name;
    }

    public static string GetValue(JsonObject json, int nIdx)
    {
        if (json == null) { return null; }
        JsonObjectCollection cols = (JsonObjectCollection)json;
        if (nIdx >= cols.Count) { return null; }
        return cols[nIdx].GetValue().ToString();
    }

    public static bool IsDev(JsonObject json)
    {
        string key0 = GetKey(json, 0);
        if (key0 == null) { return false; }


        if (key0.CompareTo("DEV")==0)
        {
            // Int32.Parse is not wrapped here, so a non-integer value throws to the caller.
            nDevVer = Int32.Parse(GetValue(json, 0));
            return true;            
        }

        return false;
    }

    public static bool IsE1(JsonObject json)
    {
        string key0 = GetKey(json, 0);
        if (key0 == null) { return false; }

        
        if (key0.CompareTo("E1") == 0)
        {
            nSensorErrorCode = Int32.Parse(GetValue(json, 0));
            return true;
        }

        return false;
    }




    /// <summary>
    /// A missing or non-numeric S member gives 0 through the catch, and GetMTime does the same for
    /// M.
    /// </summary>
    public static int GetSTime(JsonObject json)
    {
        try
        {
            JsonObjectCollection cols = (JsonObjectCollection)json;
            string value = cols["S"].GetValue().ToString();
            return Convert.ToInt32(value);
        }
        catch
        {
            return 0;
        }
    }

    public static int GetMTime(JsonObject json)
    {
        try
        {
            JsonObjectCollection cols = (JsonObjectCollection)json;
            string value = cols["M"].GetValue().ToString();
            return Convert.ToInt32(value);
        }
        catch
        {
            return 0;
        }
    }

    public static double GetTemp(JsonObject json)
    {
        try
        {
            JsonObjectCollection cols = (JsonObjectCollection)json;
            string value = cols["T"].GetValue().ToString();

            temp = Convert.ToDouble(value);
            
            // A reading of exactly zero, or a missing or unreadable T, raises the boot page's
            // temperature error flag.
            if (temp == 0.0f)
            {
                Singleton<LauncherUIBootPage>.Instance.bIsCheckTempError = true;
            }
            
            return temp;
        }
        catch
        {
            Singleton<LauncherUIBootPage>.Instance.bIsCheckTempError = true;
            return 0.0f;
        }
    }

    public static bool IsERR(JsonObject json)
    {
        string key0 = GetKey(json, 0);
        if (key0 == null) { return false; }

        if (key0.CompareTo("ERR") == 0)
        {
            nErrorCode = Int32.Parse(GetValue(json, 0));
            return true;
        }

        return false;
    }

    public static bool IsResetCode(JsonObject json)
    {
        string key0 = GetKey(json, 0);
        if (key0 == null) { return false; }

        if (key0.CompareTo("RESET") == 0)
        {
            nResetCode = Int32.Parse(GetValue(json, 0));
            return true;
        }

        return false;
    }


    public static bool IsKey(JsonObject json)
    {
        string key0 = GetKey(json, 0);
        if (key0 == null) { return false;  }

        if(key0.CompareTo("KEY")==0)
        {


            string value = GetValue(json, 0);

            // Hands the key value to the product page as a side effect of the check.
            Singleton<LauncherUIProductPage>.Instance.Setkey(value);

            return true;
        }

        return false;
    }

    public static bool IsHitCount(JsonObject json)
    {
        string key0 = GetKey(json, 0);
        if (key0 == null) { return false; }

        // Only the name is checked, and no count is stored.
        if (key0.CompareTo("HC") == 0)
        {
            return true;
        }

        return false;
    }

    internal static string ToKey(JsonObject json)
    {
       return GetValue(json, 0);
    }

    public static bool IsGetTemper(JsonObject json)
    {
        string key0 = GetKey(json, 0);
        if (key0 == null) { return false; }

        if (key0.CompareTo("TEMPER") == 0)
        {
            return true;
        }

        return false;
    }
}
