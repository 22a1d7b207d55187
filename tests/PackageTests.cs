/*
 * Integration tests for the launcher's package handling, run against a local web server that
 * serves package zips and the NewMath DLLs. WebStandin is an xunit class fixture. It fills
 * stubs/www, starts python3's http.server on a free loopback port, and waits until the port
 * accepts connections. It then publishes the server address in the WEB_STANDIN environment
 * variable; Dispose clears the variable and kills the server. Each test starts the launcher
 * through LauncherRun, drives it with keypad letters and EngineHost steps, then checks singleton
 * state, files on disk and the screen text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ionic.Zip;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The web stand-in as start.sh runs it: the package zips packed from the ContentPackage build,
/// stubs/www served by python3 -m http.server on a free port, WEB_STANDIN set; stopped afterwards.
/// </summary>
public sealed class WebStandin : IDisposable
{
    /// <summary>
    /// Shared with Installed, which unpacks the same zips this fixture writes under Www/package.
    /// </summary>
    public static readonly string Www = Path.Combine(LauncherRun.Repo, "stubs", "www");
    readonly Process server;

    public WebStandin()
    {
        // The one ContentPackage build is packed under both names, so the two zips differ only in
        // the entry name, NAME.exe.
        byte[] exe = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ContentPackage.exe"));
        foreach (string name in new[] { "ZEROING", "TARGETRUSH" })
            using (var zip = new ZipFile())
            {
                zip.AddEntry(name + ".exe", exe);
                zip.Save(Path.Combine(Www, "package", name + ".zip"));
            }
        // CreateDirectory does nothing if the folder exists, and Copy passes true to overwrite, so
        // a rerun replaces DLLs left from an earlier run.
        Directory.CreateDirectory(Path.Combine(Www, "smt", "newmath_dll"));
        foreach (string dll in new[] { "NewMath.dll", "SmtDB.dll" })
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll), Path.Combine(Www, "smt", "newmath_dll", dll), true);
        // Binding to port 0 makes the OS pick a free port. The listener is stopped right away so
        // python can bind the same number.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // UseShellExecute must be false for the output and error streams to be redirected.
        server = Process.Start(new ProcessStartInfo("python3", $"-m http.server --bind 127.0.0.1 {port} --directory \"{Www}\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        // Reading both streams asynchronously keeps the pipes drained while the server logs
        // requests.
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();
        // Polls every 50 ms until a connection succeeds. The loop has no upper bound, so the
        // constructor returns only once the server accepts.
        while (true)
        {
            try { new TcpClient("127.0.0.1", port).Close(); break; }
            catch (SocketException) { Thread.Sleep(50); }
        }
        // Set last, so the address is published only after the server answers.
        Environment.SetEnvironmentVariable("WEB_STANDIN", "http://127.0.0.1:" + port);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("WEB_STANDIN", null);
        server.Kill();
    }
}

/// <summary>
/// xunit builds one WebStandin before the first test here and disposes it after the last, so every
/// test shares one server and one WEB_STANDIN value.
/// </summary>
public class PackageTests : IClassFixture<WebStandin>
{
    /// <summary>
    /// Re-read on each access, so tests read it again after keypresses rather than reusing an
    /// earlier string.
    /// </summary>
    static string Screen => EngineHost.ScreenText();

    [Fact]
    public void FreshInstallDownloadsNewMathAndLoadsItAndAMissingOneIsFetchedAgain()
    {
        // Start returns the run folder. Passing it back as again makes the second launch reuse the
        // same install, where only the deleted DLL is missing.
        string run = LauncherRun.Start(dlls: false);
        Assert.True(File.Exists("C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/SmtDB.dll"));
        Assert.True(Singleton<NewMath>.Instance.isNewmathRun);
        File.Delete("C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/SmtDB.dll");
        LauncherRun.Start(again: run);
        Assert.True(File.Exists("C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/SmtDB.dll"));
        Assert.True(Singleton<NewMath>.Instance.isNewmathRun);
    }

    /// <summary>Behind the licence gate: the main menu, as the warning page's agree opens it.</summary>
    static void MainMenu()
    {
        Singleton<LauncherUIProductPage>.Instance.Close();
        LauncherMainScript.eGAME_STATE = GAME_STATE.COMMANDPOST;
        Singleton<LauncherUICommandPost>.Instance.StartShow();
    }

    /// <summary>Packages installed before the launcher starts again in this run folder: their folders and
    /// Output/package.bin.</summary>
    static void Installed(params string[] names)
    {
        // Only ZEROING and TARGETRUSH have zips under Www/package; any other name gets an empty
        // folder.
        var list = new List<PackageInformation>();
        foreach (string name in names)
        {
            string zipPath = Path.Combine(WebStandin.Www, "package", name + ".zip");
            if (File.Exists(zipPath))
                using (var zip = ZipFile.Read(zipPath))
                    zip.ExtractAll(MHFileManager.GetPath(name));
            else                                        // a package the server does not list
                Directory.CreateDirectory(MHFileManager.GetPath(name));
            // Every entry gets version 1.0 and the name as its title.
            list.Add(new PackageInformation { name = name, title = name, version = "1.0" });
        }
        MHFileManager.Write(MHFileManager.PathForDocumentsFile("Output/package.bin"), JsonConvert.SerializeObject(list));
        // The current directory is passed as the run folder, so the relaunch reads the package.bin
        // written above. Each caller runs LauncherRun.Start before this.
        LauncherRun.Start(again: Directory.GetCurrentDirectory());
    }

    [Fact]
    public void MenuShowsTheNoticeAndItsUpdateCheckInstallsOnlyTheLicensedPackage()
    {
        LauncherRun.Start();
        Assert.True(Singleton<LauncherUIBootPage>.Instance.bIsInternet);
        MainMenu();
        EngineHost.RunSeconds(8);
        // After 8 seconds of engine time, ZEROING is installed and TARGETRUSH is absent. This
        // shows the update check installed one of the two served packages.
        Assert.True(File.Exists(MHFileManager.GetPath("ZEROING/ZEROING.exe")));
        Assert.False(Directory.Exists(MHFileManager.GetPath("TARGETRUSH")));
        string screen = Screen;
        // The C# literal holds a backslash followed by n, so the screen text must contain those
        // two characters, not a line break.
        Assert.Contains("NoticeUIPanel/Notice Text: DOWNLOAD AND UPDATE\\nIS COMPLETE.", screen);
        Assert.Contains("UserPackageGame 000/Title Text: ZEROING", screen);
        Assert.Contains("TXT_Content: Welcome! New content arrives every month.", screen);
        // S on the highlighted banner leaves the state at COMMANDPOST.
        LauncherRun.Keypad("S");
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(GAME_STATE.COMMANDPOST, LauncherMainScript.eGAME_STATE);
        screen = Screen;                        // the banner alone is highlighted, no row
        Assert.Contains("[Notice_SelectImg]", screen);
        Assert.DoesNotContain("[Select Image]", screen);
    }

    [Fact]
    public void OfflineTheMenuShowsTheNoInternetNoticeAndItsEmptyListTakesKeys()
    {
        // Kept so that finally can restore the fixture's address for the other tests of the class.
        string standin = Environment.GetEnvironmentVariable("WEB_STANDIN");
        Environment.SetEnvironmentVariable("WEB_STANDIN", null);
        try
        {
            LauncherRun.Start();
            Assert.False(Singleton<LauncherUIBootPage>.Instance.bIsInternet);
            MainMenu();
            EngineHost.RunSeconds(1);
            Assert.Contains("TXT_Content: INTERNET CONNECTION IS REQUIRED.", Screen);
            Assert.DoesNotContain("UpdateUIPanel", Screen);
            LauncherRun.Keypad("D", "S", "U", "U", "U", "S", "D", "S"); // the empty list from both ends, then the setting
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(GAME_STATE.SETTING, LauncherMainScript.eGAME_STATE);
        }
        finally
        {
            Environment.SetEnvironmentVariable("WEB_STANDIN", standin);
        }
    }

    [Fact]
    public void MenuRunsTheLicensedPackageAndShowsTheRunErrorForTheOther()
    {
        LauncherRun.Start();
        Installed("ZEROING", "TARGETRUSH");
        MainMenu();
        EngineHost.RunSeconds(0.5f);
        PackageManager packages = Singleton<PackageManager>.Instance;
        LauncherRun.Keypad("D", "D", "S");      // from the banner: TARGETRUSH, ZEROING; run it
        Assert.Equal("ZEROING", packages.strTempProcess);
        // Steps the engine every 10 ms for up to 20 seconds while the run of ZEROING is in
        // progress. The assert after the loop fails if the state never returns to COMMANDPOST.
        Stopwatch clock = Stopwatch.StartNew();
        while (LauncherMainScript.eGAME_STATE != GAME_STATE.COMMANDPOST && clock.Elapsed.TotalSeconds < 20)
        {
            EngineHost.Step();
            Thread.Sleep(10);
        }
        Assert.Equal(GAME_STATE.COMMANDPOST, LauncherMainScript.eGAME_STATE);

        EngineHost.RunSeconds(0.5f);
        // U moves from ZEROING up to TARGETRUSH, and S tries to run it. strTempProcess still reads
        // ZEROING, so the refused run did not record TARGETRUSH.
        LauncherRun.Keypad("U", "S");
        Assert.Equal("ZEROING", packages.strTempProcess);
        Assert.Equal(GAME_STATE.NOTICE, LauncherMainScript.eGAME_STATE);
        Assert.Contains("CONTENT CANNOT BE RUN.", Screen);
    }

    /// <summary>The row index at the top of the page's list view.</summary>
    static float TopRow(string panel) =>
        GameObject.Find(panel).transform.Find("Tab Background Image/Item View/Viewport/Thumbnail Root").localPosition.y / 165;

    [Fact]
    public void UpFromTheSettingOrBackWrapsToTheLastRowInView()
    {
        LauncherRun.Start();
        // Eleven names, P00 to P10, plus ZEROING make 12 rows; the P names get empty folders
        // because no zip exists for them.
        Installed(Enumerable.Range(0, 11).Select(i => "P" + i.ToString("00")).Concat(new[] { "ZEROING" }).ToArray());
        MainMenu();
        EngineHost.RunSeconds(1);
        LauncherRun.Keypad("U", "U");           // from the banner: setting, then the last of 12 rows
        // The last row has index 11, and it must lie 0 to 8 rows below the top row. For example, a
        // top row of 5 gives 6, which is in range.
        Assert.InRange(11 - TopRow("CommandPostUIPanel"), 0, 8);

        Singleton<LauncherUICommandPost>.Instance.Close();
        LauncherMainScript.eGAME_STATE = GAME_STATE.PACKAGEMANAGER;
        Singleton<LauncherUIPackageManagerPage>.Instance.StartShow();
        // The row count is read from the install list rather than fixed, because this page lists
        // its own set of packages.
        int rows = Singleton<PackageManager>.Instance.listPackageInstallInformation.Count;
        LauncherRun.Keypad("U", "U");           // from the first row: BACK, then the last row
        Assert.InRange(rows - 1 - TopRow("PackageManagerUIPanel"), 0, 8);
    }

    [Fact]
    public void PackageManagerRefusesAnInstallAndUninstallRemovesTheFolder()
    {
        LauncherRun.Start();
        Installed("ZEROING");
        Singleton<LauncherUIProductPage>.Instance.Close();
        LauncherMainScript.eGAME_STATE = GAME_STATE.PACKAGEMANAGER;
        Singleton<LauncherUIPackageManagerPage>.Instance.StartShow();
        LauncherRun.Keypad("S");                // TARGETRUSH, the first row: install
        EngineHost.RunSeconds(0.5f);
        Assert.Contains("Notice Text: THE PRODUCT IS NOT REGISTERED.", Screen);
        // The refused install leaves no TARGETRUSH folder behind.
        Assert.False(Directory.Exists(MHFileManager.GetPath("TARGETRUSH")));
        LauncherRun.Keypad("S", "D", "S");      // OK; ZEROING: uninstall
        Assert.Contains("Notice Text: UNINSTALL\\nZEROING?", Screen);
        LauncherRun.Keypad("R", "S");
        EngineHost.RunSeconds(0.5f);
        Assert.False(Directory.Exists(MHFileManager.GetPath("ZEROING")));
    }

    [Fact]
    public void RegistrationWithATypedKeyIsRefusedAndChangesNothing()
    {
        LauncherRun.Start(serial: "SN-0042");
        Assert.Contains("SERIAL NUMBER : SN-0042", Screen);
        // The config text and file bytes are captured before the attempt, so the checks below can
        // show that the refusal left both unchanged.
        string ats = ATSConfig.Instance.m_json.ToString();
        byte[] file = File.ReadAllBytes(MHFileManager.PathForDocumentsFile("Output/ats.bin"));
        LauncherRun.Keypad("S", "R", "R", "D", "D", "D", "S");   // key 1, then SEND
        EngineHost.RunSeconds(0.5f);
        Assert.Contains("THE PRODUCT KEY WAS NOT ACCEPTED.", Screen);
        Assert.Equal(ats, ATSConfig.Instance.m_json.ToString());
        Assert.Equal(file, File.ReadAllBytes(MHFileManager.PathForDocumentsFile("Output/ats.bin")));
        // checkPass stays false after the refused key.
        Assert.False(ATSConfig.Instance.GetValueBool("checkPass"));
    }
}
