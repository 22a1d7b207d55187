/*
 * Controls the settings panel: it shows and hides the panel, moves a highlight among three
 * selection markers, and passes opening, closing and saving on to GameSettingPage. Other pages
 * signal through SetProc, and the caller reads the result through Proc. StartA must run before the
 * other members because it finds the panel and the markers.
 */
using UnityEngine;
using UnityEngine.UI;
public class LauncherUISettingPage : Singleton<LauncherUISettingPage>
{
    public string SelectColor = "BFFF55FF";

    private GameObject _objSettingPanel;

    private GameObject[] _objSelects;

    private int m_nRet;
    public int _nPage { get; private set; }

    public void StartA()
    {
        _objSettingPanel = GameObject.Find("Setting Panel");
        _objSettingPanel.transform.localPosition = Vector3.zero;
        // The three highlights SelectButton indexes; index 2 is the save button's.
        _objSelects = new GameObject[3];
        for (int i = 0; i < _objSelects.Length; i++)
        {
            // Marker objects are found by name as "Select 0" through "Select 2".
            _objSelects[i] = _objSettingPanel.transform.Find("Select " + i).gameObject;
        }

        Singleton<GameSettingPage>.Instance.StartA();
    }
    public void ChangePage(int n)
    {
        _nPage = n;
    }

    public void SelectTitle(int page, bool select)
    {

    }

    public void SelectSaveButton(bool isOn)
    {
        _objSelects[2].SetActive(isOn);
    }

    /// <summary>
    /// Hides all three markers first, so at most one stays visible.
    /// </summary>
    public void SelectButton(int index)
    {
        UnselectButton();
        _objSelects[index].SetActive(true);
    }

    public void StartShow()
    {
        m_nRet = 0;

        _nPage = 0;

        SetActive(true);

        Singleton<GameSettingPage>.Instance.StartShow();
    }

    /// <summary>
    /// On opening, this checks registration and records where the notice page should return to.
    /// With the default NONE, the launcher's current state is recorded, and otherwise it is e.
    /// </summary>
    public void SetActive(bool active, GAME_STATE e = GAME_STATE.NONE)
    {
        if (active)
        {
            Singleton<GameSettingPage>.Instance.CheckRegistration();

            if (e == GAME_STATE.NONE)
            {
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
            }

            else
            {
                Singleton<LauncherUINoticePage>.Instance.SetLastState(e);
            }
        }

        _objSettingPanel.SetActive(active);
    }

    public bool GetActive()
    {
        return _objSettingPanel.activeSelf;
    }

    public void Close()
    {
        InputDisplay.Instance.Clear();

        Singleton<GameSettingPage>.Instance.Close();

        // The config stores effect volume as a percentage, so 80 becomes 0.8f; this restores the
        // saved volume.
        SingletonA<AudioPlayer>.Instance.fEffectVolume = SingletonA<Config>.Instance.GetValueInt("effectvolume") * 0.01f;

        SetActive(false);

        m_nRet = 0;
    }

    /// <summary>
    /// The order matters: game settings are written into the config, the config is saved, and then
    /// Warning reloads and its json is passed to NewMath.
    /// </summary>
    public void Save()
    {
        Singleton<GameSettingPage>.Instance.SaveGameConfig();

        SingletonA<Config>.Instance.Save();

        SingletonA<Warning>.Instance.Load();

        Singleton<NewMath>.Instance.SetMathConfig(SingletonA<Warning>.Instance.m_json);
    }

    public void UnselectButton()
    {
        for (int i = 0; i < 3; i++)
        {
            _objSelects[i].SetActive(false);
        }
    }

    /// <summary>
    /// Lets other pages set the code; the sensor page passes 0 when its Back object is hit.
    /// </summary>
    public void SetProc(int n)
    {
        m_nRet = n;
    }

    public int Proc()
    {
        return m_nRet;
    }
}
