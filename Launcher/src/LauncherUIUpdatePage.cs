/*
 * Drives a wait panel for downloads, installs, uninstalls and factory resets, with two spinning
 * circles that CoUpdateProgress rotates until Close. Messages come from strTexts by index or are
 * composed by SetText. tempStr keeps the last composed message, so a call that reopens a hidden
 * panel can put it back. DelayClose and Complete end a run by closing the panel and opening the
 * notice page. Complete shows a different final text when SetText(1) has marked a launcher update.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class LauncherUIUpdatePage : Singleton<LauncherUIUpdatePage>
{
    private GameObject m_goWaitpage;

    private Text infoText;
    public UnityEngine.Coroutine coUpdateProgress { get; private set;}

    public bool bIsLauncherUpdate { get; private set; }

    float max;
    string[] strTexts;

    /// <summary>
    /// Spin rates in degrees per second for circles 0 and 2; the negative value turns circle 0 the
    /// opposite way.
    /// </summary>
    public float fspeed1 = -300f;
    public float fspeed2 = 150f;

    bool downloadCompleted;
    bool updateCompleted;

    Image[] circleImages;

    private string nulls="";
    private string tempStr="";
    private string tempPackageStr="";
    private Text downloadCount;
    private Text downloadPercent;

    /// <summary>
    /// currentDownloadCount and totalDownloadCount are set from outside, and totalDownloadCount is
    /// the denominator in UpdateDonwloadCount.
    /// </summary>
    public bool firstUpdateCheck=false;
    public int currentDownloadCount;
    public int totalDownloadCount;
    public void StartA()
    {
        m_goWaitpage = GameObject.Find("UpdateUIPanel");
        m_goWaitpage.transform.localPosition = Vector3.zero;

        infoText = m_goWaitpage.transform.Find("Info Text").GetComponent<Text>();

        circleImages = new Image[3];

        for (int i = 0; i < circleImages.Length; i++)
        {
            circleImages[i] = m_goWaitpage.transform.Find(string.Format("Circle{0} Image", i + 1)).GetComponent<Image>();
        }


        // The methods below pick messages by numeric index, so inserting or reordering entries
        // changes which message each call shows.
        strTexts = new string[]
        {
            "LAUNCHER UPDATE DOWNLOAD",

            "DOWNLOAD COMPLETE.\nTHE UPDATE WILL PROCEED ON THE NEXT BOOT.",
            "START CONTENT UPDATE.",
            "DOWNLOAD",
            "UPDATE PACKAGE",
            "CHECKING CONTENT",
            "INSTALL COMPLETE.",
            "INSTALLING",
            "DOWNLOAD COMPLETE",
            "DOWNLOAD AND UPDATE\nIS COMPLETE.",
            "FACTORY RESET PROGRESSING.",
            "FACTORY RESET COMPLETE.",
            "INSTALL BASIC CONTENT.\nDO NOT TURN OFF THE POWER.",
            "INITIALIZATION IS COMPLETE.",
            "DOWNLOAD AND\nUPDATE IS COMPLETE.\nI DOWNLOADED\nTHE LAUNCHER UPDATE FILE.\nTHE NEXT TIME THE SMT IS TURNED ON,\nTHE LAUNCHER UPDATE PROCEEDS.\n(IF YOU WANT TO UPDATE THE LAUNCHER IMMEDIATELY,\nSELECT CLOSE AND TURN THE SMT OFF AND ON)"

        };
        downloadCount = m_goWaitpage.transform.Find("Download Info Text").GetComponent<Text>();
        downloadPercent = m_goWaitpage.transform.Find("Download Percent Text").GetComponent<Text>();

        downloadCompleted = true;
        updateCompleted = true;

    }
    public void DownloadOnOff(bool value)
    {
        if (value)
        {
            downloadCount.gameObject.SetActive(true);
            downloadPercent.gameObject.SetActive(true);
        }
        else
        {
            downloadCount.gameObject.SetActive(false);
            downloadPercent.gameObject.SetActive(false);
        }
    }
    public void SetTextDownloadPercent(float value)
    {
        // Expects a fraction from 0 to 1: 0.42 is shown as "42 %".
        downloadPercent.text =  string.Format("{0:0} %", value*100);
    }
    public void UpdateDonwloadCount(int value)
    {
        // With totalDownloadCount 10, value 3 shows "3 / 10".
        downloadCount.text =  string.Format("{0} / {1}",value, totalDownloadCount);
    }
    /// <summary>
    /// A launcher update hides the file counter, and any other update shows it.
    /// </summary>
    public void LauncherUpdate(bool value)
    {
        if (value)
        {
            downloadCount.gameObject.SetActive(false);
        }
        else
        {
            downloadCount.gameObject.SetActive(true);
        }

    }    

    public void SetActive(bool isActive)
    {
        m_goWaitpage.SetActive(isActive);
        InputDisplay.Instance.Clear();
    }

    /// <summary>
    /// Restarts the spinner, stopping any earlier CoUpdateProgress first so only one rotates the
    /// circles.
    /// </summary>
    public void StartShow()
    {
        SetActive(true);

        downloadCompleted = true;
        updateCompleted = true;

        if (coUpdateProgress != null)
        {
            StopCoroutine(coUpdateProgress);
        }
        coUpdateProgress = StartCoroutine(CoUpdateProgress());
    }

    public void Close()
    {
        SetActive(false);

        // Setting updateCompleted also ends the CoUpdateProgress loop, which is then stopped as
        // well.
        updateCompleted = true;

        if (coUpdateProgress != null)
        {
            StopCoroutine(coUpdateProgress);
        }

        downloadCompleted = true;
    }

    public void SetText(string text)
    {
        infoText.text = text;
    }

    /// <summary>
    /// If the panel is hidden, it is reopened with the last saved message. Type 0 composes
    /// "DOWNLOAD &lt;text&gt; UPDATE PACKAGE" and remembers text as the package name. Types 1, 2
    /// and 3 append INSTALLING, INSTALL COMPLETE. or DOWNLOAD COMPLETE to that name. Any other type
    /// leaves the restored text.
    /// </summary>
    public void SetText(string text, int type)
    {
        if (!m_goWaitpage.activeSelf)
        {
            StartShow();

            infoText.text = tempStr;
        }
        
        if (type == 0)
        {
            infoText.text = string.Format("{0} {1} {2}", strTexts[3], text, strTexts[4]);

            tempPackageStr = text;

            tempStr = infoText.text;
        }
        else if (type == 1)
        {
            infoText.text = string.Format("{0} {1}", tempPackageStr, strTexts[7]);

            tempStr = infoText.text;
        }
        else if (type == 2)
        {
            infoText.text = string.Format("{0} {1}", tempPackageStr, strTexts[6]);

            tempStr = infoText.text;
        }
        else if (type == 3)
        {
            infoText.text = string.Format("{0} {1}", tempPackageStr, strTexts[8]);

            tempStr = infoText.text;
            downloadCompleted = true;
        }

    }

    public void CheckMessage()
    {
    }
    public void LauncherUpdateDownloadText()
    {
        infoText.text = strTexts[0];
    }
    public void LauncherDownloadCompleteText()
    {
        infoText.text = strTexts[1];
    }
    /// <summary>
    /// Index 1 is the launcher-download-complete message, and choosing it marks the run as a
    /// launcher update for Complete.
    /// </summary>
    public void SetText(int index)
    {

        if (index == 1)
        {
            bIsLauncherUpdate = true;
        }
        infoText.text = strTexts[index];

    }

    public void SetUpdatePackage(float p)
    {
    }

    public void SetDownload(float p)
    {
        if (!m_goWaitpage.activeSelf)
        {
            StartShow();

            infoText.text = tempStr;
        }
    }

    /// <summary>
    /// During an item check, this clears the flag and goes straight back to the package manager
    /// page. Otherwise Complete runs, and unless reset is true, PackageManager's install data check
    /// starts alongside it.
    /// </summary>
    public void DelayClose(bool reset = false)
    {
        if (!Singleton<PackageManager>.Instance.bIsItemCheck)
        {
            StartCoroutine(Complete(reset));

            if (!reset)
            {
                StartCoroutine(Singleton<PackageManager>.Instance.OnInstallDataCheck());
            }
        }
        else
        {
            Singleton<PackageManager>.Instance.bIsItemCheck = false;

            Close();

            Singleton<LauncherUIPackageManagerPage>.Instance.StartShow();
        }
    }

    /// <summary>
    /// A normal end shows the done message for 5 s plus 2 s, while a reset shows the reset message
    /// for 2 s. The panel then closes and a notice opens. After a launcher update that notice shows
    /// the longer launcher text, and the flag is cleared so the next run starts unmarked.
    /// </summary>
    public IEnumerator Complete(bool reset)
    {
        if (!reset)
        {
            infoText.text = strTexts[9];

            yield return new WaitForSeconds(5);
        }
        else
        {
            infoText.text = strTexts[11];
        }

        yield return new WaitForSeconds(2);

        Close();

        if (bIsLauncherUpdate)
        {
            Singleton<LauncherUINoticePage>.Instance.StartShow(true);

        }
        else
        {
            Singleton<LauncherUINoticePage>.Instance.StartShow(false);
        }

        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);

        if (!reset)
        {
            string text = strTexts[9];

            if (bIsLauncherUpdate)
            {
                bIsLauncherUpdate = false;
                
                text = strTexts[14];

                Singleton<LauncherUINoticePage>.Instance.SetNoticeText(text);
            }
            else
            {
                Singleton<LauncherUINoticePage>.Instance.SetNoticeText(text);
            }
        }
        else
        {
            Singleton<LauncherUINoticePage>.Instance.SetNoticeText(strTexts[11]);
        }
    }

    public void SetFactoryResetText()
    {
        infoText.text = strTexts[10];
    }

    public bool GetActive()
    {
        return m_goWaitpage.activeSelf;
    }

    public void SetFactoryInstallText()
    {
        infoText.text = strTexts[12];
    }

    /// <summary>
    /// Rotates circles 0 and 2 each frame, scaled by deltaTime. Circle 1 is not turned, and the
    /// loop ends once Close sets updateCompleted.
    /// </summary>
    IEnumerator CoUpdateProgress()
    {
        updateCompleted = false;

        while (!updateCompleted)
        {
            circleImages[0].transform.Rotate(0.0f, 0.0f, fspeed1 * Time.deltaTime);

            circleImages[2].transform.Rotate(0.0f, 0.0f, fspeed2 * Time.deltaTime);

            yield return null;
        }
    }

    /// <summary>
    /// Installing is passed straight to PackageManager, while removal runs as a coroutine on this
    /// page.
    /// </summary>
    public void InstallPackageItem(string name, string package, bool complete, bool install)
    {
        if (install)
        {
            Singleton<PackageManager>.Instance.InstallItem(name);
        }
        else
        {
            StartCoroutine(CoRemovePackageItem(name, package, complete));
        }
    }

    /// <summary>
    /// If complete is false, it shows UNINSTALLING and the item name and waits one frame so the
    /// text can be drawn before RemoveItem runs. If complete is true, it waits over 5 s, shows the
    /// completion text for over 2 s, then closes and returns to the package manager page.
    /// </summary>
    private IEnumerator CoRemovePackageItem(string name, string package, bool complete)
    {
        if (!m_goWaitpage.activeSelf)
        {
            StartShow();
        }

        if (complete)
        {
            float ftime = 0;

            while (true)
            {
                ftime += Time.deltaTime;

                if (ftime > 5f)
                {
                    break;
                }

                yield return null;
            }


            infoText.text = string.Format("{0}\n{1}", name, "UNINSTALL COMPLETE.");

            ftime = 0;

            while (true)
            {
                ftime += Time.deltaTime;

                if (ftime > 2f)
                {
                    break;
                }

                yield return null;
            }

            Close();

            Singleton<LauncherUIPackageManagerPage>.Instance.StartShow();
        }
        else
        {
            infoText.text = string.Format("{0}\n{1}", "UNINSTALLING", name);

            yield return null;

            Singleton<PackageManager>.Instance.RemoveItem(name, package, false);
        }
    }
}
