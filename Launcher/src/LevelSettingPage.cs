/*
 * Builds and drives a settings panel of 30 level entries whose values come from the nLevelPoint
 * array in Setting. StartA must run first: it finds the panel, instantiates one Level Prefab per
 * level with a PrefabSettingLevelData component, then hides the panel. StartShow later reloads the
 * values and shows it. Keys move a selection cursor over the title (0), the entries (1 to 30) and
 * the save button (31), while touches act on the entry Plus/Minus buttons or on the titles. The
 * Game Title, or left/right on the title, switches to the game settings page, and SaveLevelConfig
 * copies entry values back into Setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSettingPage : Singleton<LevelSettingPage>
{
    GameObject _objLevelSettingPanel;
    GameObject _objLevelBody;
    Transform _prefabRoot;

    public PrefabSettingLevelData[] prefabSettingLevelDatas;

    /// <summary>
    /// Names of the two clickable title objects: index 0 selects this page's title, and index 1
    /// switches to the game settings page.
    /// </summary>
    string[] subParents = new string[] { "Level Title Text", "Game Title Text" };

    /// <summary>
    /// Selection cursor: 0 is the title, 1 to 30 is entry cursor-1, and 31 is the save button.
    /// </summary>
    int _nSelectIndex = 0;

    /// <summary>
    /// Scroll positions of the content with x unchanged: a y of 0 shows the top of the list and a y
    /// of 1300 the bottom.
    /// </summary>
    Vector3 _vectorTop;
    Vector3 _vectorBottom;

    public void StartA()
    {
        _nSelectIndex = 0;
        _objLevelSettingPanel = GameObject.Find("LevelSettingPanel");
        _objLevelBody = _objLevelSettingPanel.transform.Find("Scroll View/Viewport/Level Content").gameObject;

        // Sized for the fixed 30 levels; LevelUISetup fills every slot.
        prefabSettingLevelDatas = new PrefabSettingLevelData[30];
        LevelUISetup();
        Close();
    }


    void LevelUISetup()
    {
        // Loaded from a Resources folder; each instance is parented to the scroll content.
        GameObject prefab = Resources.Load("Prefab/Level Prefab") as GameObject;
        _prefabRoot = _objLevelBody.transform;
        _vectorTop = new Vector3(_prefabRoot.localPosition.x, 0);
        _vectorBottom = new Vector3(_prefabRoot.localPosition.x, 1300);

        for (int i = 0; i < 30; i++)
        {
            PrefabSettingLevelData pl = Instantiate(prefab, _prefabRoot).AddComponent<PrefabSettingLevelData>();

            int value = SingletonA<Setting>.Instance.GetValueInt("nLevelPoint", i);
            pl.SetName(i, value, 1);
            
            // Each entry's range runs from the previous level's point to its own. Level 0 starts
            // from 0, and level 29 passes its own point followed by 0. For level 5 with points 40
            // at index 4 and 50 at index 5, the call is SetRange(40, 50).
            if (i == 0)
            {
                pl.SetRange(0, value);
            }
            else if (i == 29)
            {
                pl.SetRange(value, 0);
            }
            else
            {
                int pValue = SingletonA<Setting>.Instance.GetValueInt("nLevelPoint", i - 1);
                pl.SetRange(pValue, value);
            }

            prefabSettingLevelDatas[i] = pl;
        }
    }

    /// <summary>
    /// Applies the same name and range logic as LevelUISetup to the existing entries, so values
    /// changed in Setting since startup are shown.
    /// </summary>
    void UIRefresh()
    {
        for (int i = 0; i < prefabSettingLevelDatas.Length; i++)
        {
            PrefabSettingLevelData pl = prefabSettingLevelDatas[i];
            int value = SingletonA<Setting>.Instance.GetValueInt("nLevelPoint", i);

            pl.SetName(i, value, 1);

            if (i == 0)
            {
                pl.SetRange(0, value);
            }
            else if (i == 29)
            {
                pl.SetRange(value, 0);
            }
            else
            {
                int pValue = SingletonA<Setting>.Instance.GetValueInt("nLevelPoint", i - 1);
                pl.SetRange(pValue, value);
            }
        }
    }


    /// <summary>
    /// Takes a zero-based level index and returns the entry's current value, which can differ from
    /// Setting until SaveLevelConfig runs.
    /// </summary>
    public int GetLevelData(int _nIndex)
    {
        return prefabSettingLevelDatas[_nIndex].GetValue();
    }

    /// <summary>
    /// Resets the cursor to the title and clears every highlight, without highlighting the title.
    /// </summary>
    public void SettingUpdate()
    {
        _nSelectIndex = 0;
        AllDeselect();
    }

    void AllDeselect()
    {
        Singleton<LauncherUISettingPage>.Instance.SelectTitle(1, false);
        Singleton<LauncherUISettingPage>.Instance.SelectSaveButton(false);

        for (int i = 0; i < prefabSettingLevelDatas.Length; i++)
        {
            prefabSettingLevelDatas[i].Select(false);
        }
    }

    /// <summary>
    /// Clears all highlights, then highlights only the cursor's target. Cursor 1 and 15 scroll to
    /// the top, and 16 and 30 scroll to the bottom, so crossing the 15/16 boundary or wrapping onto
    /// either end moves the list. Other cursor values keep the current scroll position.
    /// </summary>
    void SelectUpdate()
    {
        AllDeselect();
        if (_nSelectIndex == 0)
        {
            Singleton<LauncherUISettingPage>.Instance.SelectTitle(1, true);
        }
        else if (_nSelectIndex < 31)
        {

            if (_nSelectIndex == 1 || _nSelectIndex == 15)
                _prefabRoot.localPosition = _vectorTop;
            else if (_nSelectIndex == 16 || _nSelectIndex == 30)
                _prefabRoot.localPosition = _vectorBottom;

            prefabSettingLevelDatas[_nSelectIndex - 1].Select(true);
        }
        else
        {
            Singleton<LauncherUISettingPage>.Instance.SelectSaveButton(true);
        }
    }

    /// <summary>
    /// Writes each entry's value into nLevelPoint at the same index; entry edits reach Setting only
    /// through this method.
    /// </summary>
    public void SaveLevelConfig()
    {
        for (int i = 0; i < prefabSettingLevelDatas.Length; i++)
        {
            int value = prefabSettingLevelDatas[i].GetValue();
            SingletonA<Setting>.Instance.SetArrayValue("nLevelPoint", i, value);
        }
    }

    /// <summary>
    /// v is a zero-based entry index, not a cursor value.
    /// </summary>
    public void RangeUpdate(int v)
    {
        prefabSettingLevelDatas[v].SetRangeUpdate();
    }

    /// <summary>
    /// Right on the title leaves for the game settings page; on an entry it raises that entry's
    /// value; on the save button (31) it does nothing.
    /// </summary>
    void UpValueUpdate()
    {
        if (_nSelectIndex == 0)
        {
            Close();
            Singleton<LauncherUISettingPage>.Instance.ChangePage(0);
            Singleton<GameSettingPage>.Instance.StartShow();
        }
        else if (_nSelectIndex < 31)
        {
            prefabSettingLevelDatas[_nSelectIndex - 1].UpValue();
        }
    }

    /// <summary>
    /// Left mirrors UpValueUpdate: it does the same page switch on the title and lowers the value
    /// on an entry.
    /// </summary>
    void DownValueUpdate()
    {
        if (_nSelectIndex == 0)
        {
            Close();
            Singleton<LauncherUISettingPage>.Instance.ChangePage(0);
            Singleton<GameSettingPage>.Instance.StartShow();
        }
        else if (_nSelectIndex < 31)
        {
            prefabSettingLevelDatas[_nSelectIndex - 1].DownValue();
        }
    }

    /// <summary>
    /// Moves the cursor down the page (D key), wrapping from 31 back to the title.
    /// </summary>
    void UpSelectUpdate()
    {
        _nSelectIndex++;
        if (_nSelectIndex > 31)
            _nSelectIndex = 0;
        SelectUpdate();
    }

    /// <summary>
    /// Moves the cursor up the page (U key), wrapping from the title to the save button.
    /// </summary>
    void DownSelectUpdate()
    {
        _nSelectIndex--;
        if (_nSelectIndex < 0)
            _nSelectIndex = 31;
        SelectUpdate();
    }

    void ValueUpdate(Text text, int n)
    {
        text.text = n.ToString();
    }

    /// <summary>
    /// 0 shows entries 0 to 17 and hides the rest. 1 hides entries 0 to 11 and shows 12 to 29, so
    /// entries 12 to 17 appear in both cases. Any other value leaves visibility unchanged.
    /// </summary>
    void HideLevelPrefab(int _n)
    {
        if (_n == 0)
        {
            for (int i = 0; i < prefabSettingLevelDatas.Length; i++)
            {
                if (i < 18) prefabSettingLevelDatas[i].SetActive(true);
                else prefabSettingLevelDatas[i].SetActive(false);
            }

        }
        else if (_n == 1)
        {
            for (int i = 0; i < prefabSettingLevelDatas.Length; i++)
            {
                if (i < 12) prefabSettingLevelDatas[i].SetActive(false);
                else prefabSettingLevelDatas[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Resets the cursor to the title, highlights the title, and re-reads nLevelPoint into every
    /// entry before showing the panel.
    /// </summary>
    public void StartShow()
    {
        AllDeselect();
        _nSelectIndex = 0;
        
        Singleton<LauncherUISettingPage>.Instance.SelectTitle(1, true);
        UIRefresh();
        SetActive(true);
    }

    public void SetActive(bool bIsActive)
    {
        _objLevelSettingPanel.SetActive(bIsActive);
    }

    public bool GetActive()
    {
        return _objLevelSettingPanel.activeSelf;
    }

    public void Close()
    {
        SetActive(false);
        Singleton<LauncherUISettingPage>.Instance.SelectTitle(1, false);
        SingletonA<InputDisplay>.Instance.Clear();
    }

    /// <summary>
    /// Returns true when the touch changed page, saved, or hit an entry. A touch on this page's
    /// title only moves the cursor and returns false. Every hit plays the button sound before the
    /// name is examined.
    /// </summary>
    public bool UIOnClick(float x, float y)
    {
        GameObject clicked = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
        if (_objLevelSettingPanel.activeInHierarchy == false)
            return false;

        SingletonA<InputDisplay>.Instance.Display(x, y);

        if (clicked == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
            return false;
        }

        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);

        if (clicked.name.Equals(subParents[0]))
        {
            _nSelectIndex = 0;
            SelectUpdate();
            return false;
        }
        else if (clicked.name.Equals(subParents[1]))
        {
            _nSelectIndex = 0;
            Close();
            Singleton<LauncherUISettingPage>.Instance.ChangePage(0);
            Singleton<GameSettingPage>.Instance.StartShow();
            return true;
        }
        else if (clicked.name.Equals("Start"))
        {
            Singleton<LauncherUISettingPage>.Instance.Save();
            return true;
        }
        else
        {
            // Any other hit must be named with at least four space-separated words: the third is
            // Plus or Minus, and the fourth is a zero-based level index. Otherwise the array
            // indexing or int.Parse throws. For a name ending in Plus 4, the cursor becomes 5 and
            // entry 4 is raised.
            string[] words = clicked.name.Split(' ');
            _nSelectIndex = int.Parse(words[3]) + 1;

            PrefabSettingLevelData pl = prefabSettingLevelDatas[_nSelectIndex - 1];

            if (words[2].Equals("Plus"))
            {
                pl.UpValue();
            }
            else if (words[2].Equals("Minus"))
            {
                pl.DownValue();
            }
            SelectUpdate();
            return true;
        }
    }

    /// <summary>
    /// While the panel is visible, every key plays the button sound, including keys this method
    /// does not handle.
    /// </summary>
    public void OnKeypadBegan(string keys)
    {
        if (_objLevelSettingPanel.activeInHierarchy == false)
            return;

        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);

        if (keys.Equals("U"))
        {
            DownSelectUpdate();
        }
        else if (keys.Equals("D"))
        {
            UpSelectUpdate();
        }
        else if (keys.Equals("L"))
        {
            DownValueUpdate();
        }
        else if (keys.Equals("R"))
        {
            UpValueUpdate();
        }
        else if (keys.Equals("S"))
        {
            // S saves only when the cursor is on the save button.
            if (_nSelectIndex == 31)
            {
                Singleton<LauncherUISettingPage>.Instance.Save();
            }
        }
        else if (keys.Equals("M"))
        {
            // M and SM pass the values 1 and 2 to the settings page's SetProc.
            Singleton<LauncherUISettingPage>.Instance.SetProc(1);
        }
        else if (keys.Equals("SM"))
        {
            Singleton<LauncherUISettingPage>.Instance.SetProc(2);
        }
    }
}
