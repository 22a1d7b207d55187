using System.Collections;
using System.Net.Json;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Boot page: shows the version, checks the sensor board, the keypad board, the temperature
/// reading and the internet connection, shows the board's messages while it is up, and reports 1
/// through Proc when the checks are done.
/// </summary>
public class LauncherUIBootPage : Singleton<LauncherUIBootPage>
{
    /// <summary>
    /// True when the last net check got "web check ok" back.
    /// </summary>
    public bool bIsInternet;

    /// <summary>
    /// Set by the sensor messages when a temperature reading is missing or zero.
    /// </summary>
    public bool bIsCheckTempError;

    private GameObject m_goBootPanel;
    private Text m_textInfo;
    private Text m_textBoard;
    private GameObject m_goVersion;
    private Text m_textVersion;

    private int m_nRet;
    private Coroutine coBootCheck;

    private StringBuilder m_sbBoard = new StringBuilder();

    private const string strNetCheckUri = "https://notice.example/smt/core/SMT.Netcheck.php";

    // Seconds the check waits for the sensor board to report itself.
    private float fSensorWait = 3f;

    public void StartA()
    {
        m_goBootPanel = GameObject.Find("BootUIPanel");
        m_goBootPanel.transform.localPosition = Vector3.zero;

        m_textInfo = m_goBootPanel.transform.Find("Boot Info Text").GetComponent<Text>();
        m_textBoard = m_goBootPanel.transform.Find("Boot Board Text").GetComponent<Text>();

        m_goVersion = GameObject.Find("Version Text");
        m_textVersion = m_goVersion.GetComponent<Text>();

        bIsInternet = false;
        m_nRet = 0;
    }

    /// <summary>
    /// Shows or hides the page with the version text.
    /// </summary>
    public void SetActive(bool active)
    {
        m_goBootPanel.SetActive(active);
        m_goVersion.SetActive(active);
    }

    /// <summary>
    /// Starts the boot checks; Proc gives 1 once they are done.
    /// </summary>
    public void StartShow()
    {
        m_nRet = 0;
        m_sbBoard.Length = 0;
        m_textBoard.text = "";

        SetActive(true);

        SingletonA<AudioPlayer>.Instance.Play("BGM", "Opening_BGM", true);

        if (coBootCheck != null)
        {
            StopCoroutine(coBootCheck);
        }
        coBootCheck = StartCoroutine(CoBootCheck());
    }

    public void Close()
    {
        if (coBootCheck != null)
        {
            StopCoroutine(coBootCheck);
            coBootCheck = null;
        }

        SetActive(false);
        m_nRet = 0;
    }

    /// <summary>
    /// 1 when the boot checks are done, else 0.
    /// </summary>
    public int Proc()
    {
        return m_nRet;
    }

    private IEnumerator CoBootCheck()
    {
        StringBuilder sb = new StringBuilder();

        m_textInfo.text = "CHECKING SENSOR BOARD...";
        float fTime = 0f;
        while (!Singleton<MHSerialInterface>.Instance.bIsConnectSensor && fTime < fSensorWait)
        {
            fTime += Time.deltaTime;
            yield return null;
        }
        sb.AppendLine(Singleton<MHSerialInterface>.Instance.bIsConnectSensor ? "SENSOR BOARD : OK" : "SENSOR BOARD : NOT CONNECTED");
        sb.AppendLine(Singleton<MHSerialInterface>.Instance.bIsConnectKeypad ? "KEYPAD BOARD : OK" : "KEYPAD BOARD : NOT CONNECTED");
        sb.AppendLine(bIsCheckTempError ? "TEMPERATURE : ERROR" : "TEMPERATURE : OK");
        m_textInfo.text = sb.ToString() + "CHECKING INTERNET...";

        yield return StartCoroutine(CoNetCheck());

        sb.AppendLine(bIsInternet ? "INTERNET : OK" : "INTERNET : NOT CONNECTED");
        m_textInfo.text = sb.ToString();

        yield return new WaitForSeconds(1f);

        coBootCheck = null;
        m_nRet = 1;
    }

    /// <summary>
    /// Asks the net-check page; bIsInternet is true only when it answers "web check ok".
    /// </summary>
    public IEnumerator CoNetCheck()
    {
        string strAnswer = "";

        using (UnityWebRequest www = UnityWebRequest.Get(strNetCheckUri))
        {
            yield return www.SendWebRequest();

            if (!www.isNetworkError && !www.isHttpError)
            {
                strAnswer = www.downloadHandler.text;
            }
        }

        bIsInternet = strAnswer == "web check ok";
    }

    /// <summary>
    /// Hands the device the sensor board reported (its DEV version) to Warning, which picks the
    /// sensor settings of the screen size. Nothing is handed before the board has reported.
    /// </summary>
    public void CheckSensorType()
    {
        if (Singleton<MHSerialInterface>.Instance.bIsConnectSensor)
        {
            SingletonA<Warning>.Instance.CheckSensorData(MHSerialMsgSensor.nDevVer.ToString());
        }
    }

    public void SetVerText()
    {
        m_textVersion.text = string.Format("VER {0}", Application.version);
    }

    public void VerSetActive(bool active)
    {
        m_goVersion.SetActive(active);
    }

    /// <summary>
    /// Registers this page's handler for the board's ERR, RESET, KEY and HC messages.
    /// </summary>
    public void SetCallbackJsonData()
    {
        Singleton<MHSerialInterface>.Instance.SetCallbackJsonData(OnJsonData);
    }

    /// <summary>
    /// While the page shows: errors, resets and keys are listed on it, hit counts are kept in
    /// MHSerialMsgSensor. KEY messages have also gone to the product page (IsKey).
    /// </summary>
    private void OnJsonData(JsonObject json)
    {
        if (!m_goBootPanel.activeSelf)
        {
            return;
        }

        JsonObjectCollection cols = json as JsonObjectCollection;
        string key = cols[0].Name;

        if (key.Equals("ERR"))
        {
            m_sbBoard.AppendLine(string.Format("SENSOR ERROR : {0}", MHSerialMsgSensor.nErrorCode));
        }
        else if (key.Equals("RESET"))
        {
            m_sbBoard.AppendLine(string.Format("SENSOR BOARD RESET : {0}", MHSerialMsgSensor.nResetCode));
        }
        else if (key.Equals("KEY"))
        {
            m_sbBoard.AppendLine(string.Format("KEY : {0}", cols[0].GetValue()));
        }
        else if (key.Equals("HC"))
        {
            MHSerialMsgSensor.nHitCount = int.Parse(cols[0].GetValue().ToString());
            if (cols.Count > 1)
            {
                MHSerialMsgSensor.nErrorCount = int.Parse(cols[1].GetValue().ToString());
            }
            return;
        }
        else
        {
            return;
        }

        m_textBoard.text = m_sbBoard.ToString();
    }
}
