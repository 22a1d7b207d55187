// Package server protocol (the notice host that LauncherUICommandPost names):
//   GET https://notice.example/package/list.json
//       a JSON array, one object a package that can be installed:
//       [{"name":"ZEROING","title":"ZEROING","version":"1.0","size":123456}, ...]
//       name: the package's folder beside the launcher and the name ATSConfig's checkpackage
//       lists; title: the rows' text; version: any difference from the installed one is an
//       update; size: bytes of the zip, shown on the package manager rows.
//   GET https://notice.example/package/<name>.zip
//       the package, unpacked into MHFileManager.GetPath(name); the folder holds the exe that runs.
// The zip is kept beside the folders (GetPath(name + ".zip")) until it is unpacked, so a zip
// found there at start is a download that never finished (CheckFileNotDown).

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The content packages: the installed ones (folders beside the launcher, listed with title,
/// version, bookmark and last run in Output/package.bin) for the main menu, the package server's
/// list for the package manager page, installs, updates and removals shown on the update page,
/// and running a package's exe.
/// </summary>
public class PackageManager : Singleton<PackageManager>
{
    private const string strServerUrl = "https://notice.example/package/";
    private const string strSaveFile = "Output/package.bin";

    /// <summary>
    /// The package manager page's rows: the server's packages, then installed ones it does not
    /// list.
    /// </summary>
    public List<PackageInstallInformation> listPackageInstallInformation = new List<PackageInstallInformation>();

    /// <summary>
    /// Set by an install from the package manager page, so the update page returns there.
    /// </summary>
    public bool bIsItemCheck;

    public int downloadCount;
    public int downloadCountToReset;

    /// <summary>
    /// Process name of the content last run (its exe's name), which MHFileManager.ProcessKill
    /// ends.
    /// </summary>
    public string strTempProcess = "";

    private List<PackageInformation> listPackageInformation = new List<PackageInformation>();
    private List<PackageInstallInformation> listServerPackage = new List<PackageInstallInformation>();

    // The last sort asked for; the main menu starts on its favourites tab.
    private int nSort = 1;
    // Set after the main menu's update installed something: the banner takes the focus once the
    // install check that follows has re-sorted the rows.
    private bool bIsFocusAfterSort;

    /// <summary>
    /// A zip left beside the package folders is a download that was never unpacked: the zip and
    /// whatever of it was unpacked go.
    /// </summary>
    public void CheckFileNotDown()
    {
        string dir = MHFileManager.GetPath("");
        if (!Directory.Exists(dir))
        {
            return;
        }
        foreach (string zip in Directory.GetFiles(dir, "*.zip"))
        {
            string folder = zip.Substring(0, zip.Length - 4);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            File.Delete(zip);
        }
    }

    public void StartA()
    {
        LoadPackageList();
        MakeInstallList();
    }

    /// <summary>
    /// Reads the installed packages and the server's list (the warning page's check image shows
    /// meanwhile), then hands the main menu its list.
    /// </summary>
    public IEnumerator OnInstallDataCheck()
    {
        Singleton<LauncherUIWarningPage>.Instance.PackageCheck(true);
        LoadPackageList();
        yield return CoServerList();
        MakeInstallList();
        Singleton<LauncherUIWarningPage>.Instance.PackageCheck(false);
        yield return SortPackageList(nSort);
    }

    /// <summary>
    /// Downloads and installs the packages checkpackage names whose server version differs from
    /// the installed one or that are not installed (when bIsDownload). From the main
    /// menu (bIsCommandPost) it runs behind the menu's check image and shows the update page only
    /// when there is something to download; from the settings the update page shows throughout.
    /// </summary>
    public void UpdateCheck(bool bIsDownload, bool bIsCommandPost)
    {
        bIsItemCheck = false;
        StartCoroutine(CoUpdateCheck(bIsDownload, bIsCommandPost));
    }

    private IEnumerator CoUpdateCheck(bool bIsDownload, bool bIsCommandPost)
    {
        LauncherUIUpdatePage updatePage = Singleton<LauncherUIUpdatePage>.Instance;
        LauncherUICommandPost commandPost = Singleton<LauncherUICommandPost>.Instance;
        if (!bIsCommandPost)
        {
            updatePage.StartShow();
            updatePage.SetText(5);
        }

        LoadPackageList();
        yield return CoServerList();
        MakeInstallList();

        List<PackageInstallInformation> updates = new List<PackageInstallInformation>();
        if (bIsDownload)
        {
            foreach (PackageInstallInformation server in listServerPackage)
            {
                PackageInformation installed = FindPackage(server.name);
                if ((installed == null || installed.version != server.version) && IsListed("checkpackage", server.name))
                {
                    updates.Add(server);
                }
            }
        }

        if (bIsCommandPost && updates.Count == 0)
        {
            commandPost.PackageCheck(false, null);
            commandPost.FirstInCPSelectFocus();
            yield break;
        }

        yield return CoDownload(updates);

        if (bIsCommandPost)
        {
            commandPost.PackageCheck(false, null);
            bIsFocusAfterSort = true;
            // The completion notice returns to the menu and starts its notice banner again.
            Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.COMMANDPOST);
            Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(OnUpdateNoticeRet);
        }
        else
        {
            // Ends the settings page's update check image.
            Singleton<GameSettingPage>.Instance.SetActive(true);
        }
        updatePage.DelayClose();
    }

    private void OnUpdateNoticeRet(int select)
    {
        if (select == 10)
        {
            Singleton<LauncherUICommandPost>.Instance.SetActive(true);
        }
    }

    /// <summary>
    /// Installs one package of the server's list (the package manager page's install); the
    /// update page then returns to that page.
    /// </summary>
    public void InstallItem(string name)
    {
        bIsItemCheck = true;
        StartCoroutine(CoInstallItem(name));
    }

    private IEnumerator CoInstallItem(string name)
    {
        yield return CoDownload(listServerPackage.FindAll(p => p.name == name));
        MakeInstallList();
        Singleton<LauncherUIUpdatePage>.Instance.DelayClose();
        yield return SortPackageList(nSort);
    }

    /// <summary>
    /// Deletes the package's folder (package) and forgets it. A single removal (reset false)
    /// hands back to the update page, which shows it complete and returns to the package manager.
    /// </summary>
    public void RemoveItem(string name, string package, bool reset)
    {
        MHFileManager.SetFileAttribute(package);
        if (Directory.Exists(package))
        {
            Directory.Delete(package, true);
        }
        listPackageInformation.RemoveAll(p => p.name == name);
        SavePackageList();
        MakeInstallList();

        if (!reset)
        {
            Singleton<LauncherUIUpdatePage>.Instance.InstallPackageItem(name, package, true, false);
            StartCoroutine(SortPackageList(nSort));
        }
    }

    /// <summary>
    /// Factory reset: removes every installed package but the base packages (ATSConfig's
    /// basepackage), whose bookmark and last run are cleared, on the update page.
    /// </summary>
    public IEnumerator RemoveAllPackage()
    {
        LauncherUIUpdatePage updatePage = Singleton<LauncherUIUpdatePage>.Instance;
        bIsItemCheck = false;
        updatePage.StartShow();
        updatePage.SetFactoryResetText();
        yield return null;

        foreach (PackageInformation info in listPackageInformation.ToArray())
        {
            if (IsListed("basepackage", info.name))
            {
                info.bookmark = false;
                info.recent = 0;
            }
            else
            {
                RemoveItem(info.name, MHFileManager.GetPath(info.name), true);
            }
            yield return null;
        }
        SavePackageList();

        updatePage.DelayClose(true);
        yield return SortPackageList(nSort);
    }

    /// <summary>
    /// Hands the main menu the installed packages: 0 last run first, 1 bookmarked first, 2 by
    /// title A-Z (ties by title).
    /// </summary>
    public IEnumerator SortPackageList(int sort)
    {
        nSort = sort;
        List<PackageInformation> list = new List<PackageInformation>(listPackageInformation);
        Comparison<PackageInformation> byTitle = (x, y) => string.Compare(x.title, y.title, StringComparison.OrdinalIgnoreCase);
        if (sort == 0)
        {
            list.Sort((x, y) => x.recent != y.recent ? y.recent.CompareTo(x.recent) : byTitle(x, y));
        }
        else if (sort == 1)
        {
            list.Sort((x, y) => x.bookmark != y.bookmark ? y.bookmark.CompareTo(x.bookmark) : byTitle(x, y));
        }
        else
        {
            list.Sort(byTitle);
        }
        Singleton<LauncherUICommandPost>.Instance.ChangePackage(list);
        if (bIsFocusAfterSort)
        {
            bIsFocusAfterSort = false;
            Singleton<LauncherUICommandPost>.Instance.FirstInCPSelectFocus();
        }
        yield break;
    }

    public void SetBookmark(string name, bool bookmark)
    {
        FindPackage(name).bookmark = bookmark;
        SavePackageList();
    }

    /// <summary>
    /// Runs the package's exe (under Mono through "mono" where the player is not on Windows) when
    /// checkpackage names it, else the menu's run error notice shows. The menu's check image
    /// shows while it runs; when it exits the launcher is back on the main menu.
    /// </summary>
    public void RunItem(string name)
    {
        LauncherUICommandPost commandPost = Singleton<LauncherUICommandPost>.Instance;
        if (!IsListed("checkpackage", name))
        {
            commandPost.SetRunErrorNotice();
            return;
        }

        string folder = MHFileManager.GetPath(name);
        string exe = MHFileManager.FindExeFile(folder);
        if (exe == null)
        {
            Debug.LogError(string.Format("no exe in {0}", folder));
            return;
        }

        FindPackage(name).recent = DateTime.Now.Ticks;
        SavePackageList();

        commandPost.PackageCheck(true, null);
        strTempProcess = Path.GetFileNameWithoutExtension(exe);

        System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            startInfo.FileName = exe;
        }
        else
        {
            startInfo.FileName = "mono";
            startInfo.Arguments = string.Format("\"{0}\"", exe);
        }
        startInfo.WorkingDirectory = folder;
        startInfo.UseShellExecute = false;

        System.Diagnostics.Process process = System.Diagnostics.Process.Start(startInfo);
        LauncherMainScript.eGAME_STATE = GAME_STATE.RUNAPP;
        StartCoroutine(CoRunApp(process));
    }

    private IEnumerator CoRunApp(System.Diagnostics.Process process)
    {
        while (!process.HasExited)
        {
            yield return null;
        }
        Singleton<LauncherUICommandPost>.Instance.PackageCheck(false, null);
        LauncherMainScript.eGAME_STATE = GAME_STATE.COMMANDPOST;
    }

    /// <summary>
    /// Downloads each package's zip with the update page's count and percent, unpacks it into
    /// its folder and records it as installed. A failed download is logged and skipped.
    /// </summary>
    private IEnumerator CoDownload(List<PackageInstallInformation> list)
    {
        LauncherUIUpdatePage updatePage = Singleton<LauncherUIUpdatePage>.Instance;
        downloadCount = 0;
        downloadCountToReset = list.Count;
        updatePage.totalDownloadCount = downloadCountToReset;
        updatePage.DownloadOnOff(true);

        foreach (PackageInstallInformation info in list)
        {
            downloadCount++;
            updatePage.currentDownloadCount = downloadCount;
            updatePage.SetText(info.name, 0);
            updatePage.UpdateDonwloadCount(downloadCount);
            updatePage.SetTextDownloadPercent(0f);

            string zip = MHFileManager.GetPath(info.name + ".zip");
            using (UnityWebRequest www = UnityWebRequest.Get(strServerUrl + info.name + ".zip"))
            {
                www.SendWebRequest();
                while (!www.isDone)
                {
                    updatePage.SetDownload(www.downloadProgress);
                    updatePage.SetTextDownloadPercent(www.downloadProgress);
                    yield return null;
                }
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.LogError(string.Format("{0} download failed: {1}", info.name, www.error));
                    continue;
                }
                updatePage.SetTextDownloadPercent(1f);
                File.WriteAllBytes(zip, www.downloadHandler.data);
            }
            updatePage.SetText(info.name, 3);
            yield return null;

            updatePage.SetText(info.name, 1);
            yield return null;

            using (ZipFile zipFile = ZipFile.Read(zip))
            {
                zipFile.ExtractAll(MHFileManager.GetPath(info.name), ExtractExistingFileAction.OverwriteSilently);
            }
            File.Delete(zip);

            PackageInformation installed = FindPackage(info.name);
            if (installed == null)
            {
                installed = new PackageInformation();
                installed.name = info.name;
                listPackageInformation.Add(installed);
            }
            installed.title = info.title;
            installed.version = info.version;
            SavePackageList();

            updatePage.SetText(info.name, 2);
            yield return null;
        }
    }

    private IEnumerator CoServerList()
    {
        using (UnityWebRequest www = UnityWebRequest.Get(strServerUrl + "list.json"))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(string.Format("package list: {0}", www.error));
                yield break;
            }
            listServerPackage = JsonConvert.DeserializeObject<List<PackageInstallInformation>>(www.downloadHandler.text);
        }
    }

    private void MakeInstallList()
    {
        listPackageInstallInformation = new List<PackageInstallInformation>();
        foreach (PackageInstallInformation server in listServerPackage)
        {
            server.install = FindPackage(server.name) != null;
            listPackageInstallInformation.Add(server);
        }
        foreach (PackageInformation installed in listPackageInformation)
        {
            if (listServerPackage.Find(p => p.name == installed.name) == null)
            {
                PackageInstallInformation info = new PackageInstallInformation();
                info.name = installed.name;
                info.title = installed.title;
                info.version = installed.version;
                info.install = true;
                listPackageInstallInformation.Add(info);
            }
        }
    }

    /// <summary>
    /// The installed packages from Output/package.bin, less those whose folder is gone.
    /// </summary>
    private void LoadPackageList()
    {
        string path = MHFileManager.PathForDocumentsFile(strSaveFile);
        listPackageInformation = new List<PackageInformation>();
        if (MHFileManager.ExistsFile(path))
        {
            listPackageInformation = JsonConvert.DeserializeObject<List<PackageInformation>>(MHFileManager.Read(path));
        }
        listPackageInformation.RemoveAll(p => !Directory.Exists(MHFileManager.GetPath(p.name)));
    }

    private void SavePackageList()
    {
        MHFileManager.Write(MHFileManager.PathForDocumentsFile(strSaveFile), JsonConvert.SerializeObject(listPackageInformation));
    }

    private PackageInformation FindPackage(string name)
    {
        return listPackageInformation.Find(p => p.name == name);
    }

    /// <summary>True when ATSConfig's list under key (checkpackage, basepackage) has an entry named name.</summary>
    private bool IsListed(string key, string name)
    {
        JArray list = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString())[key] as JArray;
        for (int i = 0; i < list.Count; i++)
        {
            if (name.Equals(list[i]["name"].ToString()))
            {
                return true;
            }
        }
        return false;
    }
}
