/*
 * Downloads the notice text and shows it on the announcement panel, then reports through Proc when
 * the user goes back. StartA must run first: it finds the panel, text and select image that every
 * later call uses. StartShow clears the answer, shows "LOADING..." and starts the download
 * coroutine, which writes either the body or a connection message into the same text. Close stops
 * a running download, hides the panel and clears the answer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Announcement page: the notice text from the notice server shown whole, line breaks kept (the
/// main menu's banner scrolls the same text as one line). S or the Back button goes back (Proc 2).
/// </summary>
public class LauncherUIAnnouncementPage : Singleton<LauncherUIAnnouncementPage>
{
    private GameObject m_goAnnouncementPanel;
    private Text m_textNotice;
    private GameObject m_goBackSelect;

    private int m_nRet;
    /// <summary>
    /// Holds the running download so StartShow and Close can stop it; it is null when no download
    /// runs.
    /// </summary>
    private Coroutine coGetNotice;

    private const string strNoticeUri = "https://notice.example/smt/notice/Notice.txt";
    private string strLoading = "LOADING...";
    private string strNetworkDisconnect = "INTERNET CONNECTION IS REQUIRED.\n\n인터넷 연결이 필요합니다.";

    public void StartA()
    {
        m_goAnnouncementPanel = GameObject.Find("AnnouncementUIPanel");
        m_goAnnouncementPanel.transform.localPosition = Vector3.zero;

        m_textNotice = m_goAnnouncementPanel.transform.Find("Announcement Text").GetComponent<Text>();
        m_goBackSelect = m_goAnnouncementPanel.transform.Find("Announcement Back Btn/Select Image").gameObject;
    }

    public void StartShow()
    {
        m_nRet = 0;
        m_goAnnouncementPanel.SetActive(true);
        m_goBackSelect.SetActive(true);

        m_textNotice.text = strLoading;

        // Stopping an earlier download keeps its late answer from overwriting the new text.
        if (coGetNotice != null)
        {
            StopCoroutine(coGetNotice);
        }
        coGetNotice = StartCoroutine(CoGetNotice());
    }

    private IEnumerator CoGetNotice()
    {
        using (UnityWebRequest www = UnityWebRequest.Get(strNoticeUri))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                m_textNotice.text = strNetworkDisconnect;
            }
            else
            {
                // The raw bytes are decoded as UTF-8 here rather than read through
                // downloadHandler.text.
                m_textNotice.text = System.Text.Encoding.UTF8.GetString(www.downloadHandler.data);
            }
        }

        // Cleared so Close has nothing to stop once the download is done.
        coGetNotice = null;
    }

    /// <summary>
    /// 2 goes back to the main menu, else 0.
    /// </summary>
    public int Proc()
    {
        return m_nRet;
    }

    public bool UIOnClick(float x, float y)
    {
        if (!m_goAnnouncementPanel.activeInHierarchy)
        {
            return false;
        }

        GameObject[] gos = MHGameObjectManager.GetClickedObjects2D(new Vector2(x, y), Camera.main);

        // The tap position is shown for every tap on the page, whether or not it hits a button.
        SingletonA<InputDisplay>.Instance.Display(x, y);

        if (gos != null)
        {
            for (int i = 0; i < gos.Length; i++)
            {
                if (gos[i].name.Equals("Announcement Back Btn"))
                {
                    SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                    m_nRet = 2;
                    return true;
                }
            }
        }

        // Any tap that misses the Back button plays the miss sound and returns false.
        SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!m_goAnnouncementPanel.activeInHierarchy)
        {
            return;
        }

        if (keys.CompareTo("S") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            m_nRet = 2;
        }
    }

    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();

        if (coGetNotice != null)
        {
            StopCoroutine(coGetNotice);
            coGetNotice = null;
        }

        m_goAnnouncementPanel.SetActive(false);
        // Reset so that Proc answers 0 until the page is shown and left again.
        m_nRet = 0;
    }
}
