using System;
using System.Net.Json;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The launcher's side of NewMath.dll: loads it (with SmtDB.dll beside it) at run time from the
/// Output/Sensor_dll folder that LauncherMainScript.NewMathDllSearch fills, hands it the sensor
/// settings and asks it for the screen point of a shot. Reached by reflection, as the DLL is not
/// known at build time.
/// </summary>
public class NewMath : Singleton<NewMath>
{
    private const string strNewMathPath = "C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/NewMath.dll";
    private const string strSmtDBPath = "C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/SmtDB.dll";

    public bool isNewmathRun { get; private set; }

    private object m_newMath;
    private MethodInfo m_setSetting;
    private MethodInfo m_newFiguresStart;
    private FieldInfo m_converFinal;

    /// <summary>Loads NewMath.dll and makes its LorraLor.NewMath; a missing DLL is logged.</summary>
    public void SearchNetmathDll()
    {
        try
        {
            Assembly.LoadFrom(strSmtDBPath);
            Type type = Assembly.LoadFrom(strNewMathPath).GetType("LorraLor.NewMath", true);
            m_setSetting = type.GetMethod("SetSetting");
            m_newFiguresStart = type.GetMethod("NewFiguresStart");
            m_converFinal = type.GetField("conver_final");
            m_newMath = Activator.CreateInstance(type);
            isNewmathRun = false;
            Debug.Log("NewMath.dll loaded");
        }
        catch (Exception e)
        {
            m_newMath = null;
            Debug.Log("NewMath.dll not loaded: " + e.Message);
        }
    }

    /// <summary>Hands the sensor settings to NewMath.SetSetting.</summary>
    public void SetMathConfig(JsonObject json)
    {
        if (m_newMath == null)
        {
            Debug.Log("NewMath not loaded, settings not applied");
            return;
        }
        m_setSetting.Invoke(m_newMath, new object[] { json });
        isNewmathRun = true;
        Debug.Log("NewMath configured");
    }

    /// <summary>The screen point of a shot: NewFiguresStart, then a copy of conver_final.</summary>
    public double[] PositionXY(int a, int b, int c, int d, double temp, int type, int subtype)
    {
        m_newFiguresStart.Invoke(m_newMath, new object[] { a, b, c, d, temp, type, subtype });
        return (double[])((double[])m_converFinal.GetValue(m_newMath)).Clone();
    }
}
