using System;
using System.IO;
using System.Net.Json;
using UnityEngine;
using Xunit;

public class LauncherTests
{
    [Fact]
    public void StartLoadsNewMathAndStopsAtTheProductPage()
    {
        LauncherRun.Start();
        Assert.True(Singleton<NewMath>.Instance.isNewmathRun);
        Assert.Equal(GAME_STATE.PRODUCT, LauncherMainScript.eGAME_STATE);
        Assert.Contains("PRODUCT REGISTRATION", EngineHost.ScreenText());
        Assert.False(ATSConfig.Instance.GetValueBool("checkPass"));
    }

    // Counts C1..C4 of a shot at screen pixel (x, y), origin bottom left, on the bundled 32-inch
    // sensor settings (warning_32: sensors 420 x 730 mm, screen 398 x 708 mm offset 11 mm).
    static string ShotAt(double x, double y, int count = 4)
    {
        double mmX = (x + 11 * 1080 / 398.0) * 398 / 1080, mmY = (1920 - y + 11 * 1920 / 708.0) * 708 / 1920;
        double tick = 346 * 0.00066;
        Func<double, double, long> c = (cx, cy) => (long)Math.Round(Math.Sqrt((mmX - cx) * (mmX - cx) + (mmY - cy) * (mmY - cy)) / tick);
        long[] counts = { c(0, 730), c(0, 0), c(420, 0), c(420, 730) };
        string line = "{";
        for (int i = 0; i < count; i++) line += "\"C" + (i + 1) + "\":" + counts[i] + ",";
        return line + "\"T\":25}";
    }

    [Fact]
    public void SensorLineTapsThePointNewMathComputesAndFewerCountsDoNot()
    {
        LauncherRun.Start();
        string keyText = "ProductUIPanel/Key Text: ";
        LauncherRun.Sensor(ShotAt(540, 890, 3));
        EngineHost.RunSeconds(0.5f);
        Assert.DoesNotContain(keyText, EngineHost.ScreenText());

        string shot = ShotAt(540, 890);
        var json = (JsonObjectCollection)new JsonTextParser().Parse(shot);
        double[] point = Singleton<NewMath>.Instance.PositionXY((int)(double)json["C1"].GetValue(), (int)(double)json["C2"].GetValue(),
            (int)(double)json["C3"].GetValue(), (int)(double)json["C4"].GetValue(), 25, 0, 0);
        Assert.InRange(point[0], 390, 690);            // Key 5: x 390..690, y 810..970
        Assert.InRange(1920 - point[1], 810, 970);
        LauncherRun.Sensor(shot);
        EngineHost.RunSeconds(0.5f);
        Assert.Contains(keyText + "5", EngineHost.ScreenText());
    }

    [Fact]
    public void KeypadLinesLeadFromTheProductPageToTheSettingsRows()
    {
        LauncherRun.Start();
        LauncherRun.Keypad("D", "D", "D", "D", "S");
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(GAME_STATE.SETTING, LauncherMainScript.eGAME_STATE);
        string screen = EngineHost.ScreenText();
        Assert.Contains("SENSOR REVERSE", screen);
        Assert.Contains("Effect Volume/Vol Info/Text: 80", screen);
    }

    [Fact]
    public void SettingsRoundTripThroughTheEncryptedFiles()
    {
        string run = LauncherRun.Start(0.2f);
        Config.Instance.SetObjectValue("bgmvolume", 35);
        Config.Instance.Save();
        string path = MHFileManager.PathForDocumentsFile("Output/setting");
        Assert.DoesNotContain("bgmvolume", File.ReadAllText(path));
        var reread = MHFileManager.ReadGameConfig("setting");
        Assert.Equal(35, SingletonA<MHJsonParser>.Instance.GetIntegerValue(reread, "bgmvolume"));
        Assert.Equal("warning_32", SingletonA<MHJsonParser>.Instance.GetStringValue(reread, "warningtype"));
        Assert.Null(SingletonA<MHJsonParser>.Instance.GetStringValue(reread, "missing"));
    }

    [Fact]
    public void NoticeReturnsToTheLastStateAndAnswersItsCallback()
    {
        LauncherRun.Start();
        LauncherMainScript.eGAME_STATE = GAME_STATE.COMMANDPOST;
        var notice = Singleton<LauncherUINoticePage>.Instance;
        int answer = -1;
        notice.SetLastState(GAME_STATE.COMMANDPOST);
        notice.SetNoticeText("CONTINUE?");
        notice.SetNoticeButton(1);
        notice.SetCallbackRetEnded(ret => answer = ret);
        notice.StartShow(false);
        Assert.Equal(GAME_STATE.NOTICE, LauncherMainScript.eGAME_STATE);
        Assert.Contains("CONTINUE?", EngineHost.ScreenText());
        EngineHost.RunSeconds(3.1f);
        LauncherRun.Keypad("R", "S");
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(11, answer);
        Assert.Equal(GAME_STATE.COMMANDPOST, LauncherMainScript.eGAME_STATE);
        Assert.DoesNotContain("CONTINUE?", EngineHost.ScreenText());
    }
}
