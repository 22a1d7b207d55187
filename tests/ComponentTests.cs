/*
 * Each test restarts the launcher through LauncherRun.Start, mostly for only 0.2 seconds, then
 * calls one component through its singleton rather than through page input. It checks what that
 * component wrote to the settings files, the Output folder or the screen text. Start makes a new
 * run folder and clears the SingletonA instances, such as Config and Warning, so their files and
 * values begin anew in every test.
 */
using System.IO;
using System.Linq;
using System.Net.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The settings files and the components that the pages reach through their public calls: sensor
/// settings, ATSConfig, the setting reset, the sensor watchdog, BoxTimer and the level settings.
/// </summary>
public class ComponentTests
{
    [Fact]
    public void TwentyFourInchBoardSwitchesToTheTypeASensorSettingsOnce()
    {
        LauncherRun.Start(0.2f);
        Config.Instance.SetObjectValue("type", 3);
        Config.Instance.SetObjectValue("warningtype", "warning_24");
        Warning.Instance.Load();
        // With type 3 and the 24-inch sensor settings, the first device report, SMT-PA, is
        // expected to set the subtype to A.
        Warning.Instance.CheckSensorData("SMT-PA");
        Assert.Equal("A", Config.Instance.GetValueString("subtype"));
        // A second, different device name must leave the subtype at A, so the switch happens only
        // once.
        Warning.Instance.CheckSensorData("SMT-N");
        Assert.Equal("A", Config.Instance.GetValueString("subtype"));
    }

    [Fact]
    public void CheckCopyDeviceKeepsZeroingAloneInBothListsAndTurnsTheJoystickOff()
    {
        LauncherRun.Start(0.2f);
        // A TARGETRUSH entry is added to both package lists in memory. The check that each saved
        // list holds only ZEROING then shows that CheckCopyDevice removed it.
        foreach (string list in new[] { "basepackage", "checkpackage" })
            ((JsonArrayCollection)SingletonA<MHJsonParser>.Instance.GetJsonObject(ATSConfig.Instance.m_json, list))
                .Add(new JsonObjectCollection { new JsonStringValue("name", "TARGETRUSH") });
        // The joystick is turned on first, so the false read at the end can only come from
        // CheckCopyDevice.
        Config.Instance.CheckUsingJoystick(true);
        ATSConfig.Instance.CheckCopyDevice();
        // The ATS file is read back from disk, so the checks cover what was written.
        // Formatting.None prints compact JSON to match the literals.
        JObject saved = JObject.Parse(MHFileManager.LoadATS().ToString());
        Assert.Equal("[{\"name\":\"ZEROING\"}]", saved["basepackage"].ToString(Formatting.None));
        Assert.Equal("[{\"name\":\"ZEROING\"}]", saved["checkpackage"].ToString(Formatting.None));
        Assert.False(Config.Instance.GetValueBool("joystick"));
    }

    [Fact]
    public void SettingResetClearsTheOutputFolderButItsBinAndTxtFiles()
    {
        LauncherRun.Start(0.2f);
        string output = MHFileManager.PathForDocumentsFile("Output/");
        File.WriteAllText(Path.Combine(output, "stale"), "x");
        File.WriteAllText(Path.Combine(output, "keep.txt"), "x");
        // A volume of 5 is saved first, so reading 80 from the setting file afterwards shows that
        // Reset wrote its value back to disk.
        Config.Instance.SetObjectValue("bgmvolume", 5);
        Config.Instance.Save();
        Config.Instance.Reset();
        Assert.False(File.Exists(Path.Combine(output, "stale")));
        Assert.True(File.Exists(Path.Combine(output, "keep.txt")));
        Assert.Equal(80, SingletonA<MHJsonParser>.Instance.GetIntegerValue(MHFileManager.ReadGameConfig("setting"), "bgmvolume"));
    }

    [Fact]
    public void SilentSensorBoardOpensTheSensorCheckPage()
    {
        LauncherRun.Start(2, board: false);
        LauncherRun.BeginBehindGate();
        EngineHost.RunSeconds(8);
        // The sensor check page opens; it then shows its own notice of the silent board.
        Assert.Contains("SensorCheck Panel/Sensor/Disconnect Text: Sensor : Disconnect", EngineHost.ScreenText());
    }

    [Fact]
    public void BoxTimerShowsUpOnStopButAfterAClickRun()
    {
        LauncherRun.Start(0.2f);
        var timer = Singleton<BoxTimer>.Instance;
        // A run started with true and stopped at once must leave no BoxTimerText on screen. A
        // plain run of 0.2 seconds that is then stopped must show UP.
        timer.StartBoxTimer(true);
        timer.StopBoxTimer();
        EngineHost.RunSeconds(0.2f);
        Assert.DoesNotContain("BoxTimerText", EngineHost.ScreenText());
        timer.StartBoxTimer();
        EngineHost.RunSeconds(0.2f);
        timer.StopBoxTimer();
        EngineHost.RunSeconds(0.2f);
        Assert.Contains("BoxTimerText: UP", EngineHost.ScreenText());
    }

    [Fact]
    public void LevelPointsStepWithinTheirNeighboursAndAreSaved()
    {
        LauncherRun.Start(0.2f);
        int[] points = Enumerable.Range(1, 30).Select(i => i * 100).ToArray();
        Singleton<LibAES256>.Instance.Write(MHFileManager.PathForDocumentsFile("Output/testgame"),
            "{\"nLevelPoint\":[" + string.Join(",", points) + "]}");
        Setting.Instance.Load("testgame");
        var page = Singleton<LevelSettingPage>.Instance;
        Singleton<LauncherUISettingPage>.Instance.SetActive(true);
        page.StartA();
        page.StartShow();
        page.OnKeypadBegan("D");               // level 0: between 0 and level 1's 200
        // Level 0 starts at 100. At the one-point step the last checks show, 150 presses would
        // reach 250, so reading 200 shows the cap at level 1's value.
        for (int i = 0; i < 150; i++) page.OnKeypadBegan("R");
        Assert.Equal(200, page.GetLevelData(0));
        for (int i = 0; i < 300; i++) page.OnKeypadBegan("L");
        Assert.Equal(0, page.GetLevelData(0));
        // One step up from 0 gives 1. After a save and a reload, level 0 reads 1 and level 1 still
        // reads 200.
        page.OnKeypadBegan("R");
        page.SaveLevelConfig();
        Setting.Instance.Save();
        Setting.Instance.Load("testgame");
        Assert.Equal(1, Setting.Instance.GetValueInt("nLevelPoint", 0));
        Assert.Equal(200, Setting.Instance.GetValueInt("nLevelPoint", 1));
    }
}
