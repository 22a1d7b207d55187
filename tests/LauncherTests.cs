/*
 * Each test starts the whole launcher with LauncherRun and drives it as a user would: sensor count
 * lines, keypad lines and taps at screen pixels, with EngineHost.RunSeconds letting time pass
 * between steps. The checks read the game state in LauncherMainScript.eGAME_STATE, the text
 * EngineHost.ScreenText gathers, and the encrypted files under Output. ShotAt turns a screen pixel
 * into the counts the sensor board would send, so a test can aim a shot at a chosen key.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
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
        // Pixels become sensor millimetres by scaling 398 mm over 1080 pixels across and 708 mm
        // over 1920 pixels up, flipping y and adding the 11 mm offset. For example, (540, 890)
        // gives x = 199 + 11 = 210 mm and y = 1030 × 0.36875 + 11 ≈ 390.8 mm.
        double mmX = (x + 11 * 1080 / 398.0) * 398 / 1080, mmY = (1920 - y + 11 * 1920 / 708.0) * 708 / 1920;
        // Each count stands for 0.22836 mm of distance.
        double tick = 346 * 0.00066;
        // Each count is the distance to one corner divided by tick, then rounded. From (210,
        // 390.8) to the corner (0, 0) is about 443.7 mm, which is about 1943 counts.
        Func<double, double, long> c = (cx, cy) => (long)Math.Round(Math.Sqrt((mmX - cx) * (mmX - cx) + (mmY - cy) * (mmY - cy)) / tick);
        long[] counts = { c(0, 730), c(0, 0), c(420, 0), c(420, 730) };
        string line = "{";
        // A count below 4 leaves off the last corners, so ShotAt(x, y, 3) sends only C1 to C3.
        // T:25 is appended either way.
        for (int i = 0; i < count; i++) line += "\"C" + (i + 1) + "\":" + counts[i] + ",";
        return line + "\"T\":25}";
    }

    [Fact]
    public void SensorLineTapsThePointNewMathComputesAndFewerCountsDoNot()
    {
        LauncherRun.Start();
        string keyText = "ProductUIPanel/Key Text: ";
        // The line with three counts must not tap any key, so no key text may appear. Only the
        // full four-count line after it types 5.
        LauncherRun.Sensor(ShotAt(540, 890, 3));
        EngineHost.RunSeconds(0.5f);
        Assert.DoesNotContain(keyText, EngineHost.ScreenText());

        LauncherRun.Sensor(ShotAt(540, 890));          // Key 5: x 390..690, y 810..970
        EngineHost.RunSeconds(0.5f);
        Assert.Contains(keyText + "5", EngineHost.ScreenText());
    }

    [Fact]
    public void AShotsLogLineIsKeptThroughAQuitAtOnceAndTheNextStart()
    {
        string run = LauncherRun.Start();
        Thread.Sleep(500);                              // the first start's log save ends
        string path = MHFileManager.PathForDocumentsFile("Output/444F4E4F54455241534554484546494C452E.bin");
        // 4000 earlier entries and a detection count of 7 are written first. Finding 4001 entries,
        // the shot among them and detection still at 7 then shows the shot was appended to the
        // kept log.
        var earlier = new JArray(Enumerable.Range(0, 4000).Select(i => "{\"C1\":" + i + "}"));
        Singleton<LibAES256>.Instance.Write(path, new JObject { ["detection"] = 7, ["error"] = 0, ["etc"] = 0, ["log"] = earlier }.ToString());
        // Starting again in the same run folder keeps its Output files, so this start finds the
        // log written above.
        LauncherRun.Start(again: run);
        string shot = ShotAt(540, 890);
        LauncherRun.Sensor(shot);
        Application.Quit();                             // while the shot's log save runs
        // The third start reads back whatever the quit left on disk.
        LauncherRun.Start(again: run);
        JObject log = JObject.Parse(Singleton<LibAES256>.Instance.Read(path));
        Assert.Equal(4001, ((JArray)log["log"]).Count);
        Assert.Contains(shot, log["log"].Select(line => (string)line));
        Assert.Equal(7, (int)log["detection"]);
    }

    [Fact]
    public void KeypadLinesLeadFromTheProductPageToTheSettingsWhoseMainMenuRefusesTheUnregisteredProduct()
    {
        LauncherRun.Start();
        LauncherRun.Keypad("D", "D", "D", "D", "S");
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(GAME_STATE.SETTING, LauncherMainScript.eGAME_STATE);
        string screen = EngineHost.ScreenText();
        Assert.Contains("SENSOR REVERSE", screen);
        Assert.Contains("Effect Volume/Vol Info/Text: 80", screen);

        EngineHost.Tap(780, 590);                       // MAIN MENU
        EngineHost.RunSeconds(0.5f);
        Assert.Contains("Notice Text: THE PRODUCT IS NOT REGISTERED.\\nPLEASE REGISTER", EngineHost.ScreenText());
        // Select on the notice closes it without leaving the settings. The state stays SETTING and
        // the main menu panel never shows.
        LauncherRun.Keypad("S");
        EngineHost.RunSeconds(1);
        Assert.Equal(GAME_STATE.SETTING, LauncherMainScript.eGAME_STATE);
        screen = EngineHost.ScreenText();
        Assert.Contains("CP Btn/Label: MAIN MENU", screen);
        Assert.DoesNotContain("CommandPostUIPanel", screen);
    }

    [Fact]
    public void PackageManagerWithNoPackagesOpensAndLeadsBackToTheSettings()
    {
        LauncherRun.Start();                            // offline: no server list, nothing installed
        LauncherRun.Keypad("D", "D", "D", "D", "S");
        EngineHost.Tap(500, 1340);                      // PACKAGE MANAGER
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(GAME_STATE.PACKAGEMANAGER, LauncherMainScript.eGAME_STATE);
        Assert.Contains("PackageManagerUIPanel/Back Image: BACK", EngineHost.ScreenText());
        LauncherRun.Keypad("S", "U", "S");              // the empty list, then BACK
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(GAME_STATE.SETTING, LauncherMainScript.eGAME_STATE);
    }

    [Fact]
    public void AScreenSizeAfterTheCurrentOneIsSaved()
    {
        LauncherRun.Start();
        LauncherRun.Keypad("D", "D", "D", "D", "S");
        Assert.Equal(0, Config.Instance.GetValueInt("type"));   // the third toggle of six
        EngineHost.Tap(630, 1220);                      // the fourth toggle: type 1
        EngineHost.Tap(300, 590);                       // SAVE
        EngineHost.RunSeconds(3);
        Assert.Equal(1, SingletonA<MHJsonParser>.Instance.GetIntegerValue(MHFileManager.ReadGameConfig("setting"), "type"));
    }

    [Fact]
    public void WarningPagesTurnByTimeKeypadAndTapAndAgreeOpensTheMainMenu()
    {
        LauncherRun.Start();
        LauncherRun.BeginBehindGate();
        // After 14 seconds with no input, the warning pages have turned by time as far as
        // Warning_4.
        EngineHost.RunSeconds(14);
        Assert.Equal(GAME_STATE.WARNING, LauncherMainScript.eGAME_STATE);
        Assert.Contains("[Warning_4]", EngineHost.ScreenText());
        LauncherRun.Keypad("L", "L", "S");              // from Agree to the left button
        Assert.Contains("[Warning_3]", EngineHost.ScreenText());
        EngineHost.Tap(940, 160);                       // the right button
        EngineHost.RunSeconds(0.2f);
        Assert.Contains("[Warning_4]", EngineHost.ScreenText());
        LauncherRun.Keypad("R", "R", "S");              // Agree
        EngineHost.RunSeconds(1.5f);
        Assert.Equal(GAME_STATE.COMMANDPOST, LauncherMainScript.eGAME_STATE);
        Assert.Contains("CommandPostUIPanel", EngineHost.ScreenText());
    }

    [Fact]
    public void SettingsRoundTripThroughTheEncryptedFiles()
    {
        string run = LauncherRun.Start(0.2f);
        Config.Instance.SetObjectValue("bgmvolume", 35);
        Config.Instance.Save();
        string path = MHFileManager.PathForDocumentsFile("Output/setting");
        // The saved file does not contain the key name as text, yet ReadGameConfig gives 35 back,
        // so the value is stored encoded and decoded on reading.
        Assert.DoesNotContain("bgmvolume", File.ReadAllText(path));
        var reread = MHFileManager.ReadGameConfig("setting");
        Assert.Equal(35, SingletonA<MHJsonParser>.Instance.GetIntegerValue(reread, "bgmvolume"));
        Assert.Equal("warning_32", SingletonA<MHJsonParser>.Instance.GetStringValue(reread, "warningtype"));

        Warning.Instance.SetObjectValue("v", 351);      // the sensor settings go back to their own file
        Warning.Instance.Save();
        Warning.Instance.Load();
        Assert.Equal(351, Warning.Instance.GetValueInt("v"));
    }

    [Fact]
    public void CancelledSettingResetNoticeReturnsToTheSettingsWithTheValuesKept()
    {
        LauncherRun.Start();
        LauncherRun.Keypad("D", "D", "D", "D", "S");    // product page: SETTING
        LauncherRun.Keypad("D", "D", "D", "D", "D", "R"); // effect volume 80 -> 85
        EngineHost.Tap(540, 730);                       // SETTING RESET
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(GAME_STATE.NOTICE, LauncherMainScript.eGAME_STATE);
        Assert.Contains("Notice Text: SETTING RESET?", EngineHost.ScreenText());
        LauncherRun.Keypad("S");                        // Cancel, selected first
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(GAME_STATE.SETTING, LauncherMainScript.eGAME_STATE);
        string screen = EngineHost.ScreenText();
        // The effect volume raised to 85 before the reset notice is expected to survive the
        // cancel.
        Assert.DoesNotContain("SETTING RESET?", screen);
        Assert.Contains("Effect Volume/Vol Info/Text: 85", screen);
    }
}
