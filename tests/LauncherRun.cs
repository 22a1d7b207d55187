using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the launcher as the host does: a fresh run folder standing for drive C:, NewMath.dll and
/// SmtDB.dll where the installed launcher finds them, Launcher.scene and Launcher/Resources.
/// </summary>
static class LauncherRun
{
    public static readonly string Repo = FindRepo();

    /// <summary>board: the sensor board reports its device, as a connected board does;
    /// dlls: the two DLLs are in place; else the launcher downloads them. again: the run folder of
    /// an earlier start, started anew. serial: the machine's serial.txt in the Output folder.</summary>
    public static string Start(float seconds = 4, bool board = true, bool dlls = true, string again = null, string serial = null)
    {
        string run = again ?? Path.Combine(Path.GetTempPath(), "launcher-test-" + Guid.NewGuid().ToString("N"));
        string launcher = Path.Combine(run, "C:", "FentaDor", "Fentador", "Launcher");
        string sensorDll = Path.Combine(launcher, "Output", "Sensor_dll");
        if (again == null)
        {
            Directory.CreateDirectory(sensorDll);
            foreach (string dll in dlls ? new[] { "NewMath.dll", "SmtDB.dll" } : new string[0])
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll), Path.Combine(sensorDll, dll));
            // The fixed paths spell the install folder three ways, as start.sh lays them out.
            Process.Start("ln", "-s FentaDor \"" + Path.Combine(run, "C:", "Fentador") + "\"").WaitForExit();
            Process.Start("ln", "-s Fentador \"" + Path.Combine(run, "C:", "FentaDor", "FentaDor") + "\"").WaitForExit();
        }
        if (serial != null)
            File.WriteAllText(Path.Combine(launcher, "Output", "serial.txt"), "{\"serial\":\"" + serial + "\"}");
        Directory.SetCurrentDirectory(run);
        Application.dataPath = run + "/C:/FentaDor/Fentador/Launcher/Launcher/Launcher_Data";
        EngineHost.Reset();
        // A fresh process: the SingletonA objects (Config, Warning, ATSConfig...) are made anew.
        foreach (Type type in typeof(LauncherMainScript).Assembly.GetTypes())
            if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(SingletonA<>))
                type.BaseType.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        EngineHost.LoadScene(Path.Combine(Repo, "stubs", "UnityEngine", "Launcher.scene"), Path.Combine(Repo, "Launcher", "Resources"));
        EngineHost.Step();
        if (board) Sensor("{\"DEV\":424}");
        EngineHost.RunSeconds(seconds);
        return run;
    }

    /// <summary>A try behind the licence gate begins at the boot page, as CoProc does for a registered product.</summary>
    public static void BeginBehindGate()
    {
        Singleton<LauncherUIProductPage>.Instance.Close();
        LauncherMainScript.eGAME_STATE = GAME_STATE.BOOT;
        Singleton<LauncherUIBootPage>.Instance.StartShow();
    }

    public static void Sensor(string line) { Singleton<MHSerialInterface>.Instance.OnRecv(line, (int)ENUM_SERIAL_TYPE.SENSOR); }

    public static void Keypad(params string[] keys)
    {
        foreach (string key in keys)
        {
            Singleton<MHSerialInterface>.Instance.OnRecv("{" + key + "}", (int)ENUM_SERIAL_TYPE.KEYPAD);
            EngineHost.RunSeconds(0.2f);
        }
    }

    static string FindRepo()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Launcher.sln")))
            dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        return dir;
    }
}
