using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// The licence gate: a product key typed on the page's keypad (taps, the arcade keys or the
/// board's KEY messages) is sent with the machine's serial number to the licence server. Only the
/// server's acceptance registers the product (Proc 1, on to boot); a refusal shows the notice and
/// changes nothing. The page also leads to the settings (Proc 3) and to the end (Proc 2).
/// </summary>
public class LauncherUIProductPage : Singleton<LauncherUIProductPage>
{
    private GameObject m_goProductPanel;
    private Text m_textTitle;
    private Text m_textSerial;
    private Text m_textKey;
    private Text m_textInfo;
    private Text m_textSetting;

    // In keypad order: 1 2 3 / 4 5 6 / 7 8 9 / DEL 0 SEND / SETTING EXIT.
    private string[] strButtons = new string[]
    {
        "Key 1", "Key 2", "Key 3",
        "Key 4", "Key 5", "Key 6",
        "Key 7", "Key 8", "Key 9",
        "Key Del", "Key 0", "Key Send",
        "Setting Btn", "Exit Btn"
    };
    private const int nDel = 9;
    private const int nSend = 11;
    private const int nSetting = 12;
    private const int nExit = 13;

    private GameObject[] m_goSelects;
    private int nSelectIndex;

    private int m_nRet;
    private bool bIsRegister = true;
    private bool bIsSending;
    private bool bIsShow;

    // Written by Setkey, which the serial reader thread calls, and applied in Update.
    private readonly object keyLock = new object();
    private string strKey = "";
    private bool bIsKeyChanged;
    private bool bIsSendRequest;

    private const int nMaxKeyLength = 16;
    private const string strLicenseUri = "https://notice.example/license";
    private const string strLicenseOk = "license ok";

    private string strRegisterTitle = "PRODUCT REGISTRATION";
    private string strLoginTitle = "PRODUCT LOGIN";
    private string strEnterKey = "ENTER THE PRODUCT KEY.";
    private string strSending = "CHECKING THE PRODUCT KEY...";
    private string strRefused = "THE PRODUCT KEY WAS NOT ACCEPTED.\nTHE PRODUCT IS NOT REGISTERED.\n\n제품 키가 승인되지 않았습니다.\n등록되지 않은 제품입니다.";
    private string strRegistered = "THE PRODUCT IS REGISTERED.";

    private Coroutine coLoopLogin;

    public void StartA()
    {
        m_goProductPanel = GameObject.Find("ProductUIPanel");
        m_goProductPanel.transform.localPosition = Vector3.zero;

        m_textTitle = m_goProductPanel.transform.Find("Title Text").GetComponent<Text>();
        m_textSerial = m_goProductPanel.transform.Find("Serial Text").GetComponent<Text>();
        m_textKey = m_goProductPanel.transform.Find("Key Text").GetComponent<Text>();
        m_textInfo = m_goProductPanel.transform.Find("Info Text").GetComponent<Text>();
        m_textSetting = m_goProductPanel.transform.Find("Setting Btn/Label").GetComponent<Text>();

        m_goSelects = new GameObject[strButtons.Length];
        for (int i = 0; i < strButtons.Length; i++)
        {
            m_goSelects[i] = m_goProductPanel.transform.Find(strButtons[i] + "/Select Image").gameObject;
        }
    }

    /// <summary>
    /// Shows or hides the page. bIsSetting: opened from the settings, whose button then reads
    /// BACK.
    /// </summary>
    public void StartShow(bool bIsActive, bool bIsSetting)
    {
        m_nRet = 0;
        bIsSending = false;

        m_goProductPanel.SetActive(bIsActive);
        bIsShow = bIsActive;

        if (!bIsActive)
        {
            return;
        }

        m_textSetting.text = bIsSetting ? "BACK" : "SETTING";

        string serial = MHFileManager.GetUserInputSerialNumber();
        m_textSerial.text = string.Format("SERIAL NUMBER : {0}", serial ?? "-");

        ClearKey();
        m_textInfo.text = strEnterKey;

        SelectButton(0);
    }

    /// <summary>
    /// true: registration of a new product key; false: login with the key.
    /// </summary>
    public void ProductRegister(bool TF)
    {
        bIsRegister = TF;
        m_textTitle.text = TF ? strRegisterTitle : strLoginTitle;
        ClearKey();
        m_textInfo.text = strEnterKey;
    }

    /// <summary>
    /// A key typed on the board (KEY message): "DEL" removes the last character, "ENTER" sends,
    /// anything else is added to the key. Called from the serial reader thread.
    /// </summary>
    public void Setkey(string value)
    {
        if (!bIsShow || value == null)
        {
            return;
        }

        lock (keyLock)
        {
            if (value.Equals("DEL"))
            {
                if (strKey.Length > 0)
                {
                    strKey = strKey.Substring(0, strKey.Length - 1);
                }
            }
            else if (value.Equals("ENTER"))
            {
                bIsSendRequest = true;
            }
            else if (strKey.Length + value.Length <= nMaxKeyLength)
            {
                strKey += value.ToUpper();
            }
            bIsKeyChanged = true;
        }
    }

    private void Update()
    {
        if (!bIsShow)
        {
            return;
        }

        bool bIsSend = false;
        lock (keyLock)
        {
            if (bIsKeyChanged)
            {
                bIsKeyChanged = false;
                m_textKey.text = strKey;
            }
            if (bIsSendRequest)
            {
                bIsSendRequest = false;
                bIsSend = true;
            }
        }

        if (bIsSend && LauncherMainScript.eGAME_STATE == GAME_STATE.PRODUCT)
        {
            Send();
        }
    }

    /// <summary>
    /// Checks the login with the licence server now and then while the launcher runs (started at
    /// boot when the product is registered). A refusal shows the "not registered" notice.
    /// </summary>
    public void LoopLoginCheck()
    {
        if (coLoopLogin != null)
        {
            StopCoroutine(coLoopLogin);
        }
        coLoopLogin = StartCoroutine(CoLoopLoginCheck());
    }

    private IEnumerator CoLoopLoginCheck()
    {
        WaitForSeconds wait = new WaitForSeconds(600f);

        while (true)
        {
            string serial = MHFileManager.GetUserInputSerialNumber() ?? "";
            string uri = string.Format("{0}/login?serial={1}", strLicenseUri, Uri.EscapeDataString(serial));

            bool bIsAnswered = false;
            string strAnswer = "";
            using (UnityWebRequest www = UnityWebRequest.Get(uri))
            {
                yield return www.SendWebRequest();

                if (!www.isNetworkError)
                {
                    bIsAnswered = true;
                    if (!www.isHttpError)
                    {
                        strAnswer = www.downloadHandler.text;
                    }
                }
            }

            // No answer (no network) is not a refusal: the check is tried again later.
            if (bIsAnswered && strAnswer.Trim() != strLicenseOk)
            {
                while (LauncherMainScript.eGAME_STATE == GAME_STATE.NOTICE)
                {
                    yield return null;
                }

                Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(null);
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(1);

                coLoopLogin = null;
                yield break;
            }

            yield return wait;
        }
    }

    /// <summary>
    /// 1 registered (on to boot), 2 end, 3 settings, else 0.
    /// </summary>
    public int Proc()
    {
        return m_nRet;
    }

    public bool UIOnClick(float x, float y)
    {
        if (!m_goProductPanel.activeInHierarchy || bIsSending || m_nRet != 0)
        {
            return false;
        }

        GameObject[] gos = MHGameObjectManager.GetClickedObjects2D(new Vector2(x, y), Camera.main);

        SingletonA<InputDisplay>.Instance.Display(x, y);

        if (gos != null)
        {
            for (int i = 0; i < gos.Length; i++)
            {
                int index = Array.IndexOf(strButtons, gos[i].name);
                if (index >= 0)
                {
                    SelectButton(index);
                    PressButton(index);
                    return true;
                }
            }
        }

        SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
        return false;
    }

    /// <summary>
    /// L, R, U and D move over the keypad and the two exit buttons, S presses, M deletes the last
    /// character.
    /// </summary>
    public void OnKeypadBegan(string keys)
    {
        if (!m_goProductPanel.activeInHierarchy || bIsSending || m_nRet != 0)
        {
            return;
        }

        if (keys.CompareTo("S") == 0)
        {
            PressButton(nSelectIndex);
        }
        else if (keys.CompareTo("M") == 0)
        {
            PressButton(nDel);
        }
        else if (keys.CompareTo("L") == 0)
        {
            if (nSelectIndex == nExit)
            {
                MoveSelect(nSetting);
            }
            else if (nSelectIndex < nSetting && nSelectIndex % 3 > 0)
            {
                MoveSelect(nSelectIndex - 1);
            }
        }
        else if (keys.CompareTo("R") == 0)
        {
            if (nSelectIndex == nSetting)
            {
                MoveSelect(nExit);
            }
            else if (nSelectIndex < nSetting && nSelectIndex % 3 < 2)
            {
                MoveSelect(nSelectIndex + 1);
            }
        }
        else if (keys.CompareTo("U") == 0)
        {
            if (nSelectIndex == nSetting)
            {
                MoveSelect(nDel);
            }
            else if (nSelectIndex == nExit)
            {
                MoveSelect(nSend);
            }
            else if (nSelectIndex >= 3)
            {
                MoveSelect(nSelectIndex - 3);
            }
        }
        else if (keys.CompareTo("D") == 0)
        {
            if (nSelectIndex >= nDel && nSelectIndex <= nSend)
            {
                MoveSelect(nSelectIndex == nSend ? nExit : nSetting);
            }
            else if (nSelectIndex < nDel)
            {
                MoveSelect(nSelectIndex + 3);
            }
        }
    }

    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();

        bIsShow = false;
        bIsSending = false;
        m_goProductPanel.SetActive(false);
        m_nRet = 0;
    }

    private void MoveSelect(int index)
    {
        SelectButton(index);
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
    }

    private void SelectButton(int index)
    {
        nSelectIndex = index;
        for (int i = 0; i < m_goSelects.Length; i++)
        {
            m_goSelects[i].SetActive(i == index);
        }
    }

    private void PressButton(int index)
    {
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);

        if (index == nSetting)
        {
            // CoProc only shows the settings panel: its rows are filled and shown here.
            Singleton<GameSettingPage>.Instance.StartShow();
            m_nRet = 3;
        }
        else if (index == nExit)
        {
            m_nRet = 2;
        }
        else if (index == nSend)
        {
            Send();
        }
        else if (index == nDel)
        {
            Setkey("DEL");
        }
        else
        {
            // Keys 1 to 9 are indexes 0 to 8, key 0 is index 10.
            Setkey(index == 10 ? "0" : (index + 1).ToString());
        }
    }

    private void ClearKey()
    {
        lock (keyLock)
        {
            strKey = "";
            bIsSendRequest = false;
            bIsKeyChanged = false;
        }
        m_textKey.text = "";
    }

    private void Send()
    {
        if (bIsSending)
        {
            return;
        }

        string key;
        lock (keyLock)
        {
            key = strKey;
        }

        if (key.Length == 0)
        {
            m_textInfo.text = strEnterKey;
            return;
        }

        StartCoroutine(CoSend(key));
    }

    /// <summary>
    /// Sends the key and the serial number to the licence server. Only its answer "license ok"
    /// registers the product; any other answer is a refusal, no answer means no internet. Neither
    /// changes ATSConfig.
    /// </summary>
    private IEnumerator CoSend(string key)
    {
        bIsSending = true;
        m_textInfo.text = strSending;

        string serial = MHFileManager.GetUserInputSerialNumber() ?? "";
        string uri = string.Format("{0}/{1}?serial={2}&key={3}", strLicenseUri, bIsRegister ? "register" : "login",
            Uri.EscapeDataString(serial), Uri.EscapeDataString(key));

        bool bIsNetworkError = false;
        string strAnswer = "";
        using (UnityWebRequest www = UnityWebRequest.Get(uri))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError)
            {
                bIsNetworkError = true;
            }
            else if (!www.isHttpError)
            {
                strAnswer = www.downloadHandler.text;
            }
        }

        bIsSending = false;

        // Closed or left while the request ran: the answer is dropped.
        if (!bIsShow || LauncherMainScript.eGAME_STATE != GAME_STATE.PRODUCT)
        {
            yield break;
        }

        if (!bIsNetworkError && strAnswer.Trim() == strLicenseOk)
        {
            SingletonA<ATSConfig>.Instance.SetObjectValue("checkSerial", serial);
            SingletonA<ATSConfig>.Instance.SetObjectValue("checkFile", true);
            SingletonA<ATSConfig>.Instance.SetObjectValue("checkPass", true);
            SingletonA<ATSConfig>.Instance.Save();

            m_textInfo.text = strRegistered;
            m_nRet = 1;
            yield break;
        }

        ClearKey();
        m_textInfo.text = strEnterKey;

        Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(null);
        Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.PRODUCT);
        if (bIsNetworkError)
        {
            Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0);
        }
        else
        {
            Singleton<LauncherUINoticePage>.Instance.ErrorMessage(1, strRefused);
        }
    }
}
