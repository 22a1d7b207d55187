/*
 * Shows a hardware check panel for four sensors, six arcade buttons and a card reader, and reports
 * each result as coloured images plus a rich-text summary. StartA must run first because it looks
 * up every panel object that the other members use. StartShow resets the display and registers
 * SetSensorChecker as the error-code callback. It also starts CoConnectCheck, which updates the
 * connection labels every frame. Clicks and keypad strings then produce results that CoResultCheck
 * clears after five seconds. Close stops both coroutines and unregisters the callback, while Proc
 * exposes the exit code that the caller polls.
 */
using System;
using System.Text;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class LauncherUISensorPage : Singleton<LauncherUISensorPage>
{
    private GameObject m_goSensorPanel;

    public string strRed = "FF001FFF";
    public string strGreen = "79C12FFF";
    /// <summary>
    /// Entries 0 and 1 are the sensor connection labels and entries 2 and 3 are the arcade labels;
    /// CoConnectCheck picks one of each pair by index on every frame.
    /// </summary>
    public string[] strConnectMessages = new string[]
    {
        "Sensor : Connect",
        "Sensor : Disconnect",
        "Arcade : Connect",
        "Arcade : Disconnect",
    };

    /// <summary>
    /// Default prompt shown while no result is on screen; StartShow sets it and CoResultCheck
    /// restores it.
    /// </summary>
    string strDef = "SHOOT TOWARDS\nTHE SCREEN\n\nOR\n\nPRESS THE\nARCADE BUTTON.";

    /// <summary>
    /// Exit code read through Proc: StartShow sets 0, and it becomes 1 once the user leaves through
    /// the Back object or the "SM" key string.
    /// </summary>
    int m_nRet;

    Image[] images;
    Image[] acimages;
    Text sensorText;
    Text arcadeText;

    GameObject m_goSensorPoint;
    GameObject m_goArcadePress;


    public int _type;

    /// <summary>
    /// Loaded from the config key "SB" in StartShow; when true, SetSensorChecker swaps the two
    /// halves of the four-digit sensor string before colouring.
    /// </summary>
    public bool _back;

    StringBuilder stringBuilder = new StringBuilder();

    Coroutine coConnectCheck;
    Text resultText;
    GameObject overlayImage;
    Coroutine coResultCheck;

    /// <summary>
    /// Takes a bit mask, one bit per sensor, and renders it as a four-digit string of 0s and 1s
    /// that colours the images and fills the result text.
    /// </summary>
    public void SetSensorChecker(int k)
    {
        AcColorChange('r');

        stringBuilder.Clear();

        for (int i = 0; i < 4; i++)
        {
            ColorChange(i, 2);
        }
        
        int a = 0;
        string bits = "";

        // Repeated division by two builds the binary digits of k; the loop stops once k reaches
        // zero, so k = 0 leaves bits empty.
        while (a < a + 1)
        {
            if (k <= 0)
            {
                break;
            }

            // Prepends each remainder, so bits reads most significant bit first: k = 13 gives "1101".
            bits = (k % 2) + bits;
            k /= 2;
        }

        // The binary digit string is parsed as a decimal number only so that D4 can left-pad it:
        // "101" becomes 101 and then "0101". Values of k from 0 to 15 yield exactly four digits,
        // and 0 yields "0000".
        int bitsAsNumber = bits.Length > 0 ? int.Parse(bits) : 0;

        sensor = string.Format("{0:D4}", bitsAsNumber);

        if (_back)
        {
            // Swaps the first and last pairs, so "1101" becomes "0111".
            sensor = String.Format("{0}{1}{2}{3}", sensor[2], sensor[3], sensor[0], sensor[1]);
        }

        stringBuilder.AppendLine("SENSOR CHECK RESULT\n");

        for (int i = 0; i < sensor.Length; i++)
        {
            // Each digit is 0 (error) or 1 (OK) for image i; the call with i = 3 is the one that
            // can raise the error notice.
            ColorChange(i, int.Parse(sensor[i].ToString()));
        }

        resultText.text = stringBuilder.ToString();

        InputDisplay.Instance.Clear();

        // Restarting the coroutine resets the five-second display timer for the new result.
        if (coResultCheck != null)
        {
            StopCoroutine(coResultCheck);
        }

        coResultCheck = StartCoroutine(CoResultCheck());
    }

    /// <summary>
    /// The four-digit 0/1 string last produced by SetSensorChecker.
    /// </summary>
    string sensor;
    /// <summary>
    /// Sensor labels in error, built across successive ColorChange calls and cleared whenever index
    /// 0 is processed.
    /// </summary>
    string color_Change_Msg;

    /// <summary>
    /// Sets image k to red, green or white for c = 0, 1 or 2. Red and green also append a result
    /// line to stringBuilder, and any other c changes nothing.
    /// </summary>
    void ColorChange(int k, int c)
    {
        if (k == 0)
        {
            color_Change_Msg = "";
        }

        string line;

        switch (c)
        {
            case 0:
                images[k].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strRed);

                // Labels run in reverse of the image index: index 0 is shown as sensor 4 and index
                // 3 as sensor 1.
                line = string.Format("<color=red>SENSOR {0} ERROR</color>", Math.Abs(k - 4));

                stringBuilder.AppendLine(line);

                if (color_Change_Msg.Length == 0)
                {
                    line = string.Format("{0}", Math.Abs(k - 4));
                }
                else
                {
                    line = string.Format("{0}, ", Math.Abs(k - 4));
                }

                // Each new error is prepended with ", " when earlier errors exist. For example,
                // errors at indexes 0 and 2 produce "4" and then "2, 4", so labels read in
                // ascending order.
                color_Change_Msg = string.Format("{0}{1}", line, color_Change_Msg);

                break;

            case 1:
                images[k].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);

                line = string.Format("<color=green>SENSOR {0} OK</color>", Math.Abs(k - 4));

                stringBuilder.AppendLine(line);

                break;

            case 2:
                images[k].color = Color.white;
                break;
        }

        // The notice is raised only on the final index and only if at least one error was
        // collected. Reset calls pass c = 2 and therefore never raise it.
        if (2 != c && k == 3 && color_Change_Msg != "")
        {
            string text = string.Format("{0} DETECTION ERROR.\nIF REPEATED SYMPTOMS APPEAR, CONTACT THE DEALER OR THE MANUFACTURER.\n\n{0}번 감지 오류.\n반복적인 증상이 나타날 시 판매처 또는 제조사에 문의해주십시오.", color_Change_Msg);

            // Records SENSORCHECK as the state for the notice page to return to.
            Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.SENSORCHECK);
            Singleton<LauncherUINoticePage>.Instance.StartShow(false);
            Singleton<LauncherUINoticePage>.Instance.SetNoticeText(text);
            Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
        }
    }

    /// <summary>
    /// Maps a key character to an arcade image and appends an OK line: U to 0, D to 1, L to 2, R to
    /// 3, M to 4 and S to 5. 'T' and any other character change nothing.
    /// </summary>
    void AcColorChange(char c)
    {
        string line;

        switch (c)
        {
            case 'D':
                acimages[1].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);

                line = string.Format("<color=green>{0}</color>", "TRIANGLE DOWN\nBUTTON OK");

                stringBuilder.AppendLine(line);
                break;

            case 'L':
                acimages[2].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);

                line = string.Format("<color=green>{0}</color>", "TRIANGLE LEFT\nBUTTON OK");

                stringBuilder.AppendLine(line);
                break;

            case 'M':
                acimages[4].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);

                line = string.Format("<color=green>{0}</color>", "QUADRANGLE\nBUTTON OK");

                stringBuilder.AppendLine(line);
                break;

            case 'R':
                acimages[3].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);

                line = string.Format("<color=green>{0}</color>", "TRIANGLE RIGHT\nBUTTON OK");

                stringBuilder.AppendLine(line);
                break;

            case 'S':
                acimages[5].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);

                line = string.Format("<color=green>{0}</color>", "CIRCLE\nBUTTON OK");

                stringBuilder.AppendLine(line);
                break;

            case 'T':
                break;

            case 'U':
                acimages[0].color = Singleton<LauncherUICommandPost>.Instance.HexToColor(strGreen);

                line = string.Format("<color=green>{0}</color>", "TRIANGLE UP\nBUTTON OK");

                stringBuilder.AppendLine(line);
                break;
        }
    }

    /// <summary>
    /// Looks up the panel by name and caches its sensor images, arcade images, labels and overlay;
    /// every other member depends on these references.
    /// </summary>
    public void StartA()
    {
        m_goSensorPanel = GameObject.Find("SensorCheck Panel");
        m_goSensorPanel.transform.localPosition = Vector3.zero;

        images = new Image[4];
        acimages = new Image[6];

        for (int i = 0; i < 4; i++)
        {
            images[i] = m_goSensorPanel.transform.Find(string.Format("Sensor/sensor {0}", i + 1)).GetComponent<Image>();
        }

        for (int i = 0; i < 6; i++)
        {
            acimages[i] = m_goSensorPanel.transform.Find(string.Format("Arcade/arcade {0}", i + 1)).GetComponent<Image>();
        }

        sensorText = m_goSensorPanel.transform.Find("Sensor/Disconnect Text").GetComponent<Text>();
        arcadeText = m_goSensorPanel.transform.Find("Arcade/Disconnect Text").GetComponent<Text>();

        overlayImage = m_goSensorPanel.transform.Find("Sensor Overlay Image").gameObject;
        resultText = overlayImage.transform.Find("Sensor Result Text").GetComponent<Text>();

        m_goSensorPoint = m_goSensorPanel.transform.Find("Shoot Point Text").gameObject;
        m_goArcadePress = m_goSensorPanel.transform.Find("Arcade Box Image").gameObject;
    }

    public void StartShow()
    {
        m_nRet = 0;

        // The serial interface now holds SetSensorChecker as its error-code callback until Close
        // passes null.
        Singleton<MHSerialInterface>.Instance.SetCallbackErrorCode(SetSensorChecker);

        m_goSensorPanel.SetActive(true);

        coConnectCheck = StartCoroutine(CoConnectCheck());


        _type = SingletonA<Config>.Instance.GetValueInt("type");

        _back = SingletonA<Config>.Instance.GetValueBool("SB");


        resultText.text = strDef;

        stringBuilder.Clear();

        for (int i = 0; i < 4; i++)
        {
            ColorChange(i, 2);
        }
        AcColorChange('r');

        m_goArcadePress.SetActive(true);
        m_goSensorPoint.SetActive(true);

        // If the sensor link is already down when the page opens, a notice is raised right away,
        // and it returns to the launcher's current state.
        if (!Singleton<MHSerialInterface>.Instance.bIsConnectSensor)
        {
            string text = "INTERNAL COMMUNICATION ERROR. IF THE SYMPTOMS PERSIST EVEN AFTER REBOOTING, CONTACT THE DEALER OR THE MANUFACTURER.\n\n내부 통신 오류.\n재부팅 후에도 반복적인 증상일 시 판매처 또는 제조사에 문의해주십시오.";
            Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
            Singleton<LauncherUINoticePage>.Instance.StartShow(false);
            Singleton<LauncherUINoticePage>.Instance.SetNoticeText(text);
            Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
        }
    }

    /// <summary>
    /// Reverses StartShow: it hides the panel, stops and forgets both coroutines, and unregisters
    /// the serial callback.
    /// </summary>
    public void Close()
    {
        InputDisplay.Instance.Clear();

        m_goSensorPanel.SetActive(false);

        if (coConnectCheck != null)
        {
            StopCoroutine(coConnectCheck);
        }
        coConnectCheck = null;

        if (coResultCheck != null)
        {
            StopCoroutine(coResultCheck);
        }
        coResultCheck = null;

        Singleton<MHSerialInterface>.Instance.SetCallbackErrorCode(null);
    }

    /// <summary>
    /// Returns true only when the Back object is hit, after setting the exit code to 1 and the
    /// settings page's code to 0. A click that hits no object counts as a shot toward the screen.
    /// </summary>
    public bool UIOnClick(float x, float y)
    {
        if (!m_goSensorPanel.activeInHierarchy)
        {
            return false;
        }

        GameObject obj = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);

        InputDisplay.Instance.Display(x, y);

        if (null != obj)
        {
            if (obj.name.Contains("Back"))
            {
                m_nRet = 1;

                Singleton<LauncherUISettingPage>.Instance.SetProc(0);

                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

                return true;
            }
        }

        else
        {
            // 15 is the mask "1111", so a shot marks all four sensors OK; the _back swap leaves
            // "1111" unchanged.
            SetSensorChecker(15);
        }

        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!m_goSensorPanel.activeInHierarchy)
        {
            return;
        }

        // The exact string "SM" requests leaving the page, and the caller sees this through Proc
        // returning 1.
        if (0 == keys.CompareTo("SM"))
        {
            m_nRet = 1;

            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

            return;
        }

        else if (0 == keys[0].CompareTo('!'))
        {
            // A key string starting with '!' is treated as a card read: all images are reset and
            // the result text shows a single READ OK line.
            for (int i = 0; i < 4; i++)
            {
                ColorChange(i, 2);
            }

            for (int i = 0; i < 6; i++)
            {
                acimages[i].color = Color.white;
            }

            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

            stringBuilder.Clear();

            stringBuilder.AppendLine("RF CARD READ CHECK RESULT\n");

            string line = string.Format("<color=green>{0}</color>", "READ OK");

            stringBuilder.AppendLine(line);

            resultText.text = stringBuilder.ToString();

            if (coResultCheck != null)
            {
                StopCoroutine(coResultCheck);
            }
            coResultCheck = StartCoroutine(CoResultCheck());

            return;
        }

        // Any other string is a list of button codes. The first character resets the images and
        // writes the header, and each character then lights its button and restarts the
        // five-second timer, so "UD" shows both UP and DOWN as OK.
        for (int i = 0; i < keys.Length; i++)
        {
            if (i == 0)
            {
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

                stringBuilder.Clear();
                stringBuilder.AppendLine("ARCADE BUTTON CHECK RESULT\n");

                for (int z = 0; z < 4; z++)
                {
                    ColorChange(z, 2);
                }

                for (int z = 0; z < 6; z++)
                {
                    acimages[z].color = Color.white;
                }

            }

            AcColorChange(keys[i]);

            resultText.text = stringBuilder.ToString();

            if (coResultCheck != null)
            {
                StopCoroutine(coResultCheck);
            }
            coResultCheck = StartCoroutine(CoResultCheck());
        }
    }

    public int Proc()
    {
        return m_nRet;
    }

    /// <summary>
    /// Hides the shoot and press prompts while a result is visible. After more than five seconds of
    /// frame time it restores them along with the default text.
    /// </summary>
    private IEnumerator CoResultCheck()
    {
        float fTime = 0;

        m_goArcadePress.SetActive(false);
        m_goSensorPoint.SetActive(false);
        while (true)
        {
            yield return null;
            fTime += Time.deltaTime;

            if(fTime > 5f)
            {
                break;
            }
        }
        m_goArcadePress.SetActive(true);
        m_goSensorPoint.SetActive(true);

        resultText.text = strDef;
    }

    /// <summary>
    /// Runs until Close stops it, refreshing both connection labels from the serial interface's
    /// flags once per frame.
    /// </summary>
    IEnumerator CoConnectCheck()
    {
        while (true)
        {
            yield return null;

            if (Singleton<MHSerialInterface>.Instance.bIsConnectSensor)
            {
                sensorText.text = strConnectMessages[0];
            }
            else
            {
                sensorText.text = strConnectMessages[1];
            }

            if (Singleton<MHSerialInterface>.Instance.bIsConnectKeypad)
            {
                arcadeText.text = strConnectMessages[2];
            }
            else
            {
                arcadeText.text = strConnectMessages[3];
            }
        }
    }
}
