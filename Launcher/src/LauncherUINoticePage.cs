using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The modal notice every page uses: a text with one button (answers 10) or Cancel (10) and OK
/// (11). Showing it puts the launcher in the NOTICE state; when a button is pressed, Proc closes
/// it, returns the state to the one set with SetLastState and hands the answer to the callback.
/// </summary>
public class LauncherUINoticePage : Singleton<LauncherUINoticePage>
{
    public delegate void OnCallbackRet(int ret);

    private OnCallbackRet CallbackRetEnded;

    /// <summary>
    /// Set by the sensor board watchdog when it forces the sensor check page: the next notice that
    /// closes returns there instead of to the last state.
    /// </summary>
    public bool b_Go_SensorCheck;

    private GameObject m_goNoticePanel;
    private GameObject m_goNoticeImage;
    private GameObject m_goNoticeLargeImage;
    private Text m_textNotice;

    private GameObject m_goOneButton;
    private GameObject m_goCancelButton;
    private GameObject m_goOkButton;

    private GameObject m_goOneSelect;
    private GameObject m_goCancelSelect;
    private GameObject m_goOkSelect;

    private GAME_STATE m_eLastState = GAME_STATE.NONE;

    // 0 one button, 1 Cancel and OK.
    private int m_nButtonType;
    // In the two-button layout: 0 Cancel, 1 OK.
    private int m_nSelectIndex;

    private int m_nRet;

    private string[] strErrorMessages = new string[]
    {
        "INTERNET CONNECTION IS REQUIRED.\n\n인터넷 연결이 필요합니다.",
        "THE PRODUCT IS NOT REGISTERED.\n\n등록되지 않은 제품입니다.",
        "THE CONTENT IS NOT REGISTERED.\n\n등록되지 않은 콘텐츠입니다."
    };

    public void StartA()
    {
        m_goNoticePanel = GameObject.Find("NoticeUIPanel");
        m_goNoticePanel.transform.localPosition = Vector3.zero;

        m_goNoticeImage = m_goNoticePanel.transform.Find("Notice Image").gameObject;
        m_goNoticeLargeImage = m_goNoticePanel.transform.Find("Notice Large Image").gameObject;
        m_textNotice = m_goNoticePanel.transform.Find("Notice Text").GetComponent<Text>();

        m_goOneButton = m_goNoticePanel.transform.Find("Notice One Button").gameObject;
        m_goCancelButton = m_goNoticePanel.transform.Find("Notice Cancel Button").gameObject;
        m_goOkButton = m_goNoticePanel.transform.Find("Notice OK Button").gameObject;

        m_goOneSelect = m_goOneButton.transform.Find("Select Image").gameObject;
        m_goCancelSelect = m_goCancelButton.transform.Find("Select Image").gameObject;
        m_goOkSelect = m_goOkButton.transform.Find("Select Image").gameObject;

        b_Go_SensorCheck = false;
        m_nRet = 0;
    }

    /// <summary>
    /// Shows the notice (the large frame for long texts) and puts the launcher in the NOTICE
    /// state. The callback and the last state are kept: callers set them before or after.
    /// </summary>
    public void StartShow(bool bIsLarge)
    {
        m_nRet = 0;

        m_goNoticeImage.SetActive(!bIsLarge);
        m_goNoticeLargeImage.SetActive(bIsLarge);
        m_goNoticePanel.SetActive(true);

        LauncherMainScript.eGAME_STATE = GAME_STATE.NOTICE;
    }

    public void SetNoticeText(string text)
    {
        m_textNotice.text = text;
    }

    /// <summary>
    /// 0: one button that answers 10. 1: Cancel (10) and OK (11), Cancel selected first.
    /// </summary>
    public void SetNoticeButton(int type)
    {
        m_nButtonType = type;
        m_nSelectIndex = 0;

        m_goOneButton.SetActive(type == 0);
        m_goCancelButton.SetActive(type == 1);
        m_goOkButton.SetActive(type == 1);

        ShowSelect();
    }

    /// <summary>
    /// The callback is called once, with the answer, when the notice closes.
    /// </summary>
    public void SetCallbackRetEnded(OnCallbackRet callback)
    {
        CallbackRetEnded = callback;
    }

    public void SetLastState(GAME_STATE state)
    {
        m_eLastState = state;
    }

    /// <summary>
    /// The one-button error notice: 0 internet connection required, 1 product not registered,
    /// 2 content not registered. A text replaces the code's message.
    /// </summary>
    public void ErrorMessage(int code, string text = null)
    {
        StartShow(false);
        SetNoticeText(text ?? strErrorMessages[code]);
        SetNoticeButton(0);
    }

    /// <summary>
    /// Once a button is pressed: closes the notice, returns the state and calls the callback with
    /// the answer (10 or 11). Returns that answer, 0 while no button is pressed.
    /// </summary>
    public int Proc()
    {
        int ret = m_nRet;
        if (ret == 0)
        {
            return 0;
        }

        Close();

        if (b_Go_SensorCheck)
        {
            b_Go_SensorCheck = false;
            LauncherMainScript.eGAME_STATE = GAME_STATE.SENSORCHECK;
        }
        else
        {
            LauncherMainScript.eGAME_STATE = m_eLastState;
        }

        OnCallbackRet callback = CallbackRetEnded;
        CallbackRetEnded = null;
        if (callback != null)
        {
            callback(ret);
        }

        return ret;
    }

    public bool UIOnClick(float x, float y)
    {
        if (!m_goNoticePanel.activeInHierarchy || m_nRet != 0)
        {
            return false;
        }

        GameObject[] gos = MHGameObjectManager.GetClickedObjects2D(new Vector2(x, y), Camera.main);

        SingletonA<InputDisplay>.Instance.Display(x, y);

        if (gos != null)
        {
            for (int i = 0; i < gos.Length; i++)
            {
                string name = gos[i].name;

                if (name.Equals("Notice One Button") && m_nButtonType == 0)
                {
                    Press(10);
                    return true;
                }
                if (name.Equals("Notice Cancel Button") && m_nButtonType == 1)
                {
                    m_nSelectIndex = 0;
                    ShowSelect();
                    Press(10);
                    return true;
                }
                if (name.Equals("Notice OK Button") && m_nButtonType == 1)
                {
                    m_nSelectIndex = 1;
                    ShowSelect();
                    Press(11);
                    return true;
                }
            }
        }

        SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
        return false;
    }

    /// <summary>
    /// L and R choose between Cancel and OK, S presses the chosen button.
    /// </summary>
    public void OnKeypadBegan(string keys)
    {
        if (!m_goNoticePanel.activeInHierarchy || m_nRet != 0)
        {
            return;
        }

        if (keys.CompareTo("S") == 0)
        {
            if (m_nButtonType == 0)
            {
                Press(10);
            }
            else
            {
                Press(m_nSelectIndex == 1 ? 11 : 10);
            }
        }
        else if (keys.CompareTo("L") == 0)
        {
            if (m_nButtonType == 1)
            {
                m_nSelectIndex = 0;
                ShowSelect();
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
            }
        }
        else if (keys.CompareTo("R") == 0)
        {
            if (m_nButtonType == 1)
            {
                m_nSelectIndex = 1;
                ShowSelect();
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
            }
        }
    }

    /// <summary>
    /// Hides the notice; the state is left to the caller.
    /// </summary>
    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();
        m_goNoticePanel.SetActive(false);
        m_nRet = 0;
    }

    private void Press(int ret)
    {
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        m_nRet = ret;
    }

    private void ShowSelect()
    {
        m_goOneSelect.SetActive(m_nButtonType == 0);
        m_goCancelSelect.SetActive(m_nButtonType == 1 && m_nSelectIndex == 0);
        m_goOkSelect.SetActive(m_nButtonType == 1 && m_nSelectIndex == 1);
    }
}
