using UnityEngine;

/// <summary>
/// Master command page, entered from the main menu's code 10 (LauncherUICommandPost.MasterSlaveShow).
/// The main loop only changes the state, so Proc shows the page on entry; S, the Back button or
/// regaining the window focus go back (Proc 2) and clear the main menu's code.
/// </summary>
public class LauncherUIMasterCommand : Singleton<LauncherUIMasterCommand>
{
    private GameObject m_goMasterCommandPanel;
    private GameObject m_goBackSelect;

    private int m_nRet;

    public void StartA()
    {
        m_goMasterCommandPanel = GameObject.Find("MasterCommandUIPanel");
        m_goMasterCommandPanel.transform.localPosition = Vector3.zero;

        m_goBackSelect = m_goMasterCommandPanel.transform.Find("MasterCommand Back Btn/Select Image").gameObject;
    }

    /// <summary>
    /// Polled in the MASTERCOMMAND state: shows the page when it is entered, 2 goes back.
    /// </summary>
    public int Proc()
    {
        if (m_nRet == 0 && !m_goMasterCommandPanel.activeSelf)
        {
            m_goMasterCommandPanel.SetActive(true);
            m_goBackSelect.SetActive(true);
        }
        return m_nRet;
    }

    /// <summary>
    /// The window got the focus back (a content program ended): back to the main menu.
    /// </summary>
    public void FocusClose()
    {
        Back();
    }

    public bool UIOnClick(float x, float y)
    {
        if (!m_goMasterCommandPanel.activeInHierarchy)
        {
            return false;
        }

        GameObject[] gos = MHGameObjectManager.GetClickedObjects2D(new Vector2(x, y), Camera.main);

        SingletonA<InputDisplay>.Instance.Display(x, y);

        if (gos != null)
        {
            for (int i = 0; i < gos.Length; i++)
            {
                if (gos[i].name.Equals("MasterCommand Back Btn"))
                {
                    SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                    Back();
                    return true;
                }
            }
        }

        SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!m_goMasterCommandPanel.activeInHierarchy)
        {
            return;
        }

        if (keys.CompareTo("S") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            Back();
        }
    }

    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();
        m_goMasterCommandPanel.SetActive(false);
        m_nRet = 0;
    }

    private void Back()
    {
        // The main menu keeps answering 10 until MasterSlaveShow(false) clears it.
        Singleton<LauncherUICommandPost>.Instance.MasterSlaveShow(false);
        m_nRet = 2;
    }
}
