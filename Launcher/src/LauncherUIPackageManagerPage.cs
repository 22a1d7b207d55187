/*
 * Drives the launcher's package manager screen. It lists entries from PackageManager as rows under
 * a scrolling root, tracks whether the back button, the tabs or a row has focus, and answers touch
 * input in UIOnClick and keypad input in OnKeypadBegan. StartA must run first, because it finds
 * the panel objects and creates the row list that the other methods dereference. StartShow then
 * opens the panel, and ChangePackage fills the rows. Choosing a row opens a confirmation notice
 * through UninstallCheck, and NoticeButtonSelect later applies the choice held in nAsk to the
 * shared item field.
 */
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Scroll, selection and tab state live in fields shared by the touch, keypad and coroutine paths.
/// CheckPosition reads the scroll position one frame after it is started, so it sees any change
/// made later in that frame.
/// </summary>
public class LauncherUIPackageManagerPage : Singleton<LauncherUIPackageManagerPage>
{
    private GameObject m_goPackageManagerPanel;
    private GameObject m_goPackageRoot;
    private GameObject[] m_goTabBackgroundImages;
    private GameObject m_goPackageItem;
    /// <summary>
    /// Result code read by the owner through Proc. It is 0 after show or close, 1 when the back
    /// button is chosen, 2 on the SLR key, and 10 or 0 from MasterSlaveShow.
    /// </summary>
    private int m_nRet;
    /// <summary>
    /// One row component per package slot, in package order after ChangePackage. ChangePackage adds
    /// rows but does not take any out, so rows left over from a longer earlier list stay, in their
    /// reset state.
    /// </summary>
    private List<PrefabInstallPackageItem> prefabPackageItems;
    /// <summary>
    /// Tells which part has focus. For clicks and keys, 0 is the back button and 1 is the package
    /// list. OnUpAction, OnDownAction and OnSelectIndex also use 2, where a row is highlighted.
    /// </summary>
    private int nSelectIndex = 1;
    /// <summary>
    /// Half-second delay passed to InputDisplay.HideObjcet after a tab touch.
    /// </summary>
    private WaitForSeconds wait;
    /// <summary>
    /// Same list object as PackageManager's listPackageInstallInformation, so the sort in
    /// ChangePackage reorders that list too.
    /// </summary>
    private List<PackageInstallInformation> packages;

    private GameObject m_goBackSelectImage;
    private int nSelectPageIndex;
    /// <summary>
    /// Index of the highlighted row, which equals the package index. NextItem turns it into a
    /// scroll position.
    /// </summary>
    public int nSelectItemIndex;
    private int nSelectTabIndex;
    private Coroutine clockwise;
    /// <summary>
    /// One row step. NextItem and the arrow buttons scroll by multiples of it, so with the default
    /// of 165, eight rows is 1320 units of y.
    /// </summary>
    public Vector3 vector3Move = new Vector3(0f, 165f, 0f);
    private bool bIsCheckRun;
    private Coroutine coCheckTimer;
    private string strSelectColor = "BFFF55FF";
    private string strIsRunContent = "";
    private string strIsCheckingContent = "";
    private string strRunError = "CONTENT CANNOT BE RUN.\n(THIS CONTENT IS NOT REGISTERED.)";

    private GameObject[] m_gosTabOn;
    private GameObject[] m_gosTabOff;
    /// <summary>
    /// Element 0 is the up arrow and element 1 the down arrow. CheckPosition shows or hides them
    /// from the root position.
    /// </summary>
    private GameObject[] m_gosArrowButtons;
    private int nLastItemIndex;
    private int nTempChecked;
    private string strUninstall = "UNINSTALL";
    private string strInstall = "INSTALL";
    /// <summary>
    /// What an OK on the pending notice does: 1 uninstalls, 2 installs, and -1 does nothing.
    /// </summary>
    private int nAsk;

    /// <summary>
    /// Element 0 is the install image and element 1 the uninstall image; both are handed to every
    /// row that gets created.
    /// </summary>
    private Sprite[] installImages;
    /// <summary>
    /// Row that the open confirmation notice refers to. It is set before UninstallCheck starts and
    /// read by NoticeButtonSelect when a notice button is pressed.
    /// </summary>
    private PrefabInstallPackageItem item;

    /// <summary>
    /// Holds the last package index filled by ChangePackage rather than a count. It keeps its old
    /// value when the list is empty.
    /// </summary>
    private int nShowItemCount { get; set; }
    [SerializeField]
    private int nLastBottomIndex { get; set; }
    [SerializeField]
    private int nLastTopIndex { get; set; }

    /// <summary>
    /// Rebuilds the list from PackageManager. Rows are reset, the shared list is sorted, and each
    /// package is written into the row with the same index, creating rows only when the list
    /// outgrows them. Selection and scroll then return to the top, and arrow visibility is
    /// rechecked one frame later.
    /// </summary>
    public void ChangePackage()
    {
        ResetPackage();

        packages = Singleton<PackageManager>.Instance.listPackageInstallInformation;
        // Null names sort first, and the rest are ordered by string.CompareTo, which is
        // culture-sensitive rather than ordinal.
        packages.Sort(delegate (PackageInstallInformation x, PackageInstallInformation y)
        {
            if (x.name == null && y.name == null) return 0;
            else if (x.name == null) return -1;
            else if (y.name == null) return 1;
            else return x.name.CompareTo(y.name);
        });

        for (int i = 0; i < packages.Count; i++)
        {
            // Rows grow one at a time. When i equals the row count, no row exists for this package
            // yet, so a new one is made and becomes index i.
            if (prefabPackageItems.Count == i)
            {
                CreatePackageItem(i);
            }

            prefabPackageItems[i].SetItem(i, packages[i]);
            prefabPackageItems[i].UnSelectItem();
            // Alternates backgrounds: even rows get 0 and odd rows get 1.
            prefabPackageItems[i].SetBackground(i % 2);
            nShowItemCount = i;
        }

        // Selection is reset to the first row and the scroll position to the top. With no
        // packages and no rows yet, SelectItem highlights nothing.
        nSelectPageIndex = 0;
        nSelectItemIndex = 0;
        nLastItemIndex = 0;

        m_goPackageRoot.transform.localPosition = Vector3.zero;
        SelectItem();
        ShowUpDownArrowButton();
    }
    /// <summary>
    /// Only sets the value Proc reports, 10 when shown and 0 otherwise; the panel itself is not
    /// touched.
    /// </summary>
    public void MasterSlaveShow(bool show)
    {
        if (show)
        {
            m_nRet = 10;
        }
        else
        {
            m_nRet = 0;
        }
    }
    /// <summary>
    /// Sets the scroll position for nSelectItemIndex, then highlights that row. Callers pass true
    /// after lowering the index and false after raising it. Any exception is caught and dropped,
    /// which also skips SelectItem.
    /// </summary>
    public void NextItem(bool up)
    {
        try
        {
            if (up)
            {
                // This is the number of rows left over on the final partial page. For example, 30
                // packages gives (30-17)%8 = 5, so last_scroll_item = 24. Counts of 16 or fewer give
                // a zero or negative remainder in C#.
                int unshow_item = (packages.Count - 8 - 8 - 1) % 8;
                int last_scroll_item = packages.Count - 1 - unshow_item;
                // Scrolling moves only while the selection is at or before last_scroll_item. Later
                // rows leave the root where it is.
                if (last_scroll_item + 1 > nSelectItemIndex)
                {
                    // Rows 0 to 8 fit without scrolling, so the root returns to the top.
                    if (nSelectItemIndex < 9)
                    {
                        m_goPackageRoot.transform.localPosition = Vector3.zero;
                    }
                    else if (packages.Count - 1 - unshow_item == nSelectItemIndex)
                    {
                        m_goPackageRoot.transform.localPosition = vector3Move * (nSelectItemIndex - 8);
                    }
                    else
                    {
                        // Index 9 and beyond maps to 8-row pages. For example, index 9–16 gives
                        // page 0 and an offset of 8 rows, and 17–24 gives page 1 and an offset of
                        // 16 rows.
                        var page_index = (nSelectItemIndex - 9) / 8;
                        m_goPackageRoot.transform.localPosition = vector3Move * ((page_index + 2) * 8 - 8);
                    }
                }
            }
            else
            {
                // Moving down only scrolls once the selection passes row 8. Index 9 shifts the
                // view by eight rows (1320 units). Later rows use the page formula, so index 20
                // gives (20-9)/8 = 1 and an offset of 16 rows.
                if (nSelectItemIndex > 8)
                {
                    if (nSelectItemIndex == 9)
                    {
                        m_goPackageRoot.transform.localPosition = vector3Move * (nSelectItemIndex - 1);
                    }
                    else
                    {
                        var page_index = (nSelectItemIndex - 9) / 8;
                        m_goPackageRoot.transform.localPosition = vector3Move * ((page_index + 2) * 8 - 8);
                    }
                }
            }

            SelectItem();
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Resets every existing row, including rows beyond the new package count, which keep that
    /// reset state.
    /// </summary>
    private void ResetPackage()
    {
        for (int i = 0; i < prefabPackageItems.Count; i++)
        {
            prefabPackageItems[i].ResetItem();
        }
    }
    /// <summary>
    /// Builds a block of ten rows placed 173 units apart, starting at y=705, so row 9 sits at
    /// 705-1557 = -852. The rows keep the prefab instance name and are appended after any rows
    /// already in prefabPackageItems.
    /// </summary>
    private void CreatePackageList()
    {
        for (int i = 0; i < 10; i++)
        {
            GameObject go = GameObject.Instantiate(m_goPackageItem, m_goPackageRoot.transform);
            PrefabInstallPackageItem packageItem = go.AddComponent<PrefabInstallPackageItem>();
            packageItem.SetSprite(installImages, Singleton<LauncherUICommandPost>.Instance.backgroundImages);
            packageItem.ResetItem();
            prefabPackageItems.Add(packageItem);
            go.transform.localPosition = new Vector3(0f, 705f - i * 173f, 1f);
        }
    }
    /// <summary>
    /// Adds one row under the root without setting its position. The name holds
    /// UserInstallPackageGame plus a three-digit index, so 7 gives 007, and UIOnClick recognises
    /// rows by that text.
    /// </summary>
    private void CreatePackageItem(int i)
    {
        GameObject go = GameObject.Instantiate(m_goPackageItem, m_goPackageRoot.transform);
        go.name = $"UserInstallPackageGame {i:D3}";
        Debug.LogError("=================================================================CreatePackageItem_0");
        Debug.LogError(go.name + ", " + i.ToString() + ", ");
        PrefabInstallPackageItem packageItem = go.AddComponent<PrefabInstallPackageItem>();
        packageItem.SetSprite(installImages, Singleton<LauncherUICommandPost>.Instance.backgroundImages);
        packageItem.ResetItem();
        prefabPackageItems.Add(packageItem);
    }
    /// <summary>
    /// Must run once before any other member. It finds the panel children by fixed hierarchy paths,
    /// loads the row prefab and the two sprites, and creates prefabPackageItems. A missing path
    /// makes Find return null and the .gameObject access throw. The first tab starts shown with its
    /// On image, and the second starts hidden.
    /// </summary>
    public void StartA()
    {
        m_goPackageManagerPanel = GameObject.Find("PackageManagerUIPanel");
        m_goPackageManagerPanel.transform.localPosition = Vector3.zero;
        m_goPackageRoot = m_goPackageManagerPanel.transform.Find("Tab Background Image" + "/Item View" + "/Viewport" + "/Thumbnail Root").gameObject;
        m_goBackSelectImage = m_goPackageManagerPanel.transform.Find("Back Image" + "/Select Image").gameObject;
        m_goPackageItem = Resources.Load("Prefab/UserInstallPackageGame") as GameObject;

        m_goTabBackgroundImages = new GameObject[2];
        m_goTabBackgroundImages[0] = m_goPackageManagerPanel.transform.Find("Tab Background Image" + "/Recent Tab Image").gameObject;
        m_goTabBackgroundImages[1] = m_goPackageManagerPanel.transform.Find("Tab Background Image" + "/Favorites Tab Image").gameObject;
        m_goTabBackgroundImages[1].SetActive(false);

        installImages = new Sprite[2];
        installImages[0] = Resources.Load<Sprite>("Image/Install/Install");
        installImages[1] = Resources.Load<Sprite>("Image/Install/Uninstall");

        m_gosTabOn = new GameObject[2];
        m_gosTabOff = new GameObject[2];
        for (int i = 0; i < m_gosTabOn.Length; i++)
        {
            m_gosTabOn[i] = m_goTabBackgroundImages[i].transform.Find("On").gameObject;
            m_gosTabOff[i] = m_goTabBackgroundImages[i].transform.Find("Off").gameObject;
            m_gosTabOn[i].SetActive(false);
            m_gosTabOff[i].SetActive(true);
        }
        m_gosTabOn[0].SetActive(true);
        m_gosTabOff[0].SetActive(false);

        prefabPackageItems = new List<PrefabInstallPackageItem>();

        wait = new WaitForSeconds(0.5f);
        nSelectIndex = 1;

        m_gosArrowButtons = new GameObject[2];
        m_gosArrowButtons[0] = m_goPackageManagerPanel.transform.Find("Up Arrow Background").gameObject;
        m_gosArrowButtons[1] = m_goPackageManagerPanel.transform.Find("Down Arrow Background").gameObject;
    }
    public void SetActive(bool bIsActive)
    {
        m_goPackageManagerPanel.SetActive(bIsActive);
    }
    /// <summary>
    /// Opens the panel with focus on the list and on row 0; the catch sets the same state if the
    /// early steps throw. ChangePackage runs last, so it overrides the selection and scroll set
    /// here and fills the rows from the current package list.
    /// </summary>
    public void StartShow()
    {
        try
        {
            m_nRet = 0;
            SetActive(true);
            nSelectItemIndex = 0;
            // With index 0, the down branch of NextItem leaves the scroll untouched and only
            // highlights row 0 if that row exists.
            NextItem(false);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log(ex);
            m_nRet = 0;
            SetActive(true);
            nSelectItemIndex = 0;
        }
        SelectBackButton(false);
        nSelectIndex = 1;

        ChangePackage();
    }
    /// <summary>
    /// Destroys every child of the row root. Unity applies Destroy at the end of the frame, so
    /// childCount stays the same during the loop and indexing by i reaches each child.
    /// </summary>
    private void RemovePackage()
    {
        for (int i = 0; i < m_goPackageRoot.transform.childCount; i++)
        {
            GameObject.Destroy(m_goPackageRoot.transform.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Hides the panel and resets the result to 0. CancelInvoke stops all pending Invoke calls on
    /// this component.
    /// </summary>
    public void Close()
    {
        InputDisplay.Instance.Clear();

        CancelInvoke();
        SetActive(false);
        m_nRet = 0;
    }
    /// <summary>
    /// Handles a touch in 1080×1920 screen space and returns true when it hits something this page
    /// acts on. Points outside that range, a null hit list, or hits on nothing recognised play the
    /// miss sound and return false. Hit objects are checked in the order the hit test returns them,
    /// and the first one a case acts on decides the result.
    /// </summary>
    public bool UIOnClick(float x, float y)
    {
        if (!m_goPackageManagerPanel.activeInHierarchy)
        {
            return false;
        }
        if (x < 0 || x > 1080)
        {
            AudioPlayer.Instance.Play("MissA", "MissA1");
            return false;
        }
        if (y < 0 || y > 1920)
        {
            AudioPlayer.Instance.Play("MissA", "MissA1");
            return false;
        }

        // The touch marker is displayed before the null check, so it appears even when nothing is
        // hit.
        GameObject[] gos = MHGameObjectManager.GetClickedObjects2D(new Vector2(x, y), Camera.main);
        InputDisplay.Instance.Display(x, y);

        if (gos == null)
        {
            AudioPlayer.Instance.Play("MissA", "MissA1");
            return false;
        }
        for (int i = 0; i < gos.Length; i++)
        {
            GameObject go = gos[i];
            // A tab object carries its index as the second space-separated word of its name, and
            // int.Parse throws if that word is not a number.
            if (go.name.Contains("Tab"))
            {
                string[] words = go.name.Split(' ');
                AudioPlayer.Instance.Play("Etc", "Button");
                StartCoroutine(InputDisplay.Instance.HideObjcet(wait));

                nSelectTabIndex = int.Parse(words[1]);

                // While the list has focus, a tab touch only records the index and leaves the
                // shown tab unchanged.
                if (nSelectIndex == 1)
                {
                    return true;
                }
                nSelectItemIndex = 0;
                nLastTopIndex = 0;
                nLastBottomIndex = 8;
                SelectBackButton(false);
                StartCoroutine(ChangeTab(nSelectTabIndex));
                StartCoroutine(InputDisplay.Instance.HideObjcet());
                return true;
            }
            else if (go.name.Contains("UserInstallPackageGame"))
            {
                // A row touch is ignored when the same point also hits a tab, the back button, a
                // dummy image or an arrow. Overlapping controls therefore take priority over the
                // row under them, and the loop moves on.
                bool bIsCheck = false;
                for (int j = 0; j < gos.Length; j++)
                {
                    string strName = gos[j].name;
                    if (strName.Contains("Tab") || strName.Contains("Back Image") || strName.Contains("Dummy Image") || strName.Contains("Arrow"))
                    {
                        bIsCheck = true;
                        break;
                    }
                }
                if (!bIsCheck)
                {
                    SelectBackButton(false);
                    SelectTabAction(nSelectTabIndex, true);

                    AudioPlayer.Instance.Play("Etc", "Button");

                    item = go.GetComponent<PrefabInstallPackageItem>();
                    nSelectIndex = 1;
                    // Both branches set the selection to the touched row; when that row is already
                    // selected, the value stays the same.
                    if (nSelectItemIndex > item.index)
                    {
                        nSelectItemIndex = item.index;
                    }
                    else if (nSelectItemIndex < item.index)
                    {
                        nSelectItemIndex = item.index;
                    }
                    SelectItem();
                    ShowUpDownArrowButton();
                    // The touched row's install flag picks the uninstall or the install path. item
                    // must be assigned first, because NoticeButtonSelect later acts on it.
                    StartCoroutine(UninstallCheck(item.install, item.strName));
                    return true;
                }
            }
            else if (go.name.Equals("Back Image"))
            {
                nSelectIndex = 0;
                OnSelectIndex();

                AudioPlayer.Instance.Play("Etc", "Button");
                SelectTabAction(nSelectTabIndex, false);
                // Result 1 tells the owner, through Proc, that the page should be left.
                m_nRet = 1;
                return true;
            }
            else if (go.name.Equals("Down Arrow"))
            {
                AudioPlayer.Instance.Play("Etc", "Move");
                // The down arrow raises the root by eight rows, showing later rows. Neither arrow
                // changes the selected row.
                m_goPackageRoot.transform.localPosition += vector3Move * 8f;
                ShowUpDownArrowButton();
                StartCoroutine(InputDisplay.Instance.HideObjcet());
                return true;
            }
            else if (go.name.Equals("Up Arrow"))
            {
                AudioPlayer.Instance.Play("Etc", "Move");
                m_goPackageRoot.transform.localPosition -= vector3Move * 8f;
                ShowUpDownArrowButton();
                StartCoroutine(InputDisplay.Instance.HideObjcet());
                return true;
            }
        }
        AudioPlayer.Instance.Play("MissA", "MissA1");
        return false;
    }

    /// <summary>
    /// Handles the keypad codes S, U, D, M, L, R and SLR, but only while the panel is active. With
    /// U and D, focus moves in a loop: back button, rows from top to bottom, then the back button
    /// again.
    /// </summary>
    public void OnKeypadBegan(string keys)
    {
        if (!m_goPackageManagerPanel.activeInHierarchy)
        {
            return;
        }
        if (keys.CompareTo("S") == 0)
        {
            // With the back button focused, S gives result 1. With the list focused and not empty,
            // it opens the confirmation for the selected row.
            if (nSelectIndex == 0)
            {
                m_nRet = 1;
            }
            else if (nSelectIndex == 1 && packages.Count > 0)
            {
                // Row index matches package index only because ChangePackage fills rows in package
                // order. An empty list has no row to act on.
                item = prefabPackageItems[nSelectItemIndex];
                StartCoroutine(UninstallCheck(item.install, item.strName));
            }
            AudioPlayer.Instance.Play("Etc", "Button");
            return;
        }
        else if (keys.CompareTo("U") == 0)
        {
            // From the back button, U jumps to the last row: the index is set to 0, lowered to -1
            // and wrapped to Count-1. NextItem(false) then scrolls to that row's page; with 30
            // packages, row 29 gives (29-9)/8 = 2 and an offset of 24 rows.
            if (nSelectIndex == 0)
            {
                nSelectIndex = 1;
                nSelectItemIndex = 0;
                SelectBackButton(false);
                SelectTabAction(nSelectTabIndex, true);

                nSelectItemIndex--;
                if (nSelectItemIndex < 0)
                {
                    nSelectItemIndex = packages.Count - 1;

                    NextItem(false);
                    ShowUpDownArrowButton();
                }
                else
                {
                    NextItem(true);
                    ShowUpDownArrowButton();
                }
            }
            else
            {
                nSelectItemIndex--;
                // Moving above row 0 hands focus back to the back button, clears the row highlight
                // and scrolls to the top.
                if (nSelectItemIndex < 0)
                {
                    nSelectIndex = 0;
                    nSelectItemIndex = 0;
                    SelectBackButton(true);
                    SelectTabAction(nSelectTabIndex, false);
                    UnSelectItem();
                    m_goPackageRoot.transform.localPosition = Vector3.zero;
                }
                else
                {
                    NextItem(true);
                    ShowUpDownArrowButton();
                }
            }
            AudioPlayer.Instance.Play("Etc", "Move");
            return;
        }
        else if (keys.CompareTo("D") == 0)
        {
            // From the back button, D lands on row 0: the index is set to the last row, raised
            // past it, and wrapped to 0 with the scroll at the top.
            if (nSelectIndex == 0)
            {
                nSelectItemIndex = packages.Count - 1;
                nSelectIndex = 1;
                SelectBackButton(false);
                SelectTabAction(nSelectTabIndex, true);

                nSelectItemIndex++;
                if (nSelectItemIndex > packages.Count - 1)
                {
                    nSelectItemIndex = 0;
                    m_goPackageRoot.transform.localPosition = Vector3.zero;

                    NextItem(true);
                    ShowUpDownArrowButton();
                }
                else
                {
                    NextItem(false);
                    ShowUpDownArrowButton();
                }
            }
            else
            {
                nSelectItemIndex++;
                // Moving past the last row returns focus to the back button. The index stays on
                // the last row and the scroll returns to the top.
                if (nSelectItemIndex > packages.Count - 1)
                {
                    nSelectIndex = 0;
                    nSelectItemIndex = packages.Count - 1;
                    SelectBackButton(true);
                    SelectTabAction(nSelectTabIndex, false);
                    UnSelectItem();
                    m_goPackageRoot.transform.localPosition = Vector3.zero;
                }
                else
                {
                    NextItem(false);
                    ShowUpDownArrowButton();
                }
            }
            AudioPlayer.Instance.Play("Etc", "Move");
            return;
        }
        else if (keys.CompareTo("M") == 0)
        {
            // M only plays a sound, and only while the list has focus.
            if (nSelectIndex == 0)
            {
                return;
            }
            AudioPlayer.Instance.Play("Etc", "Button");
        }
        else if (keys.CompareTo("L") == 0)
        {
            AudioPlayer.Instance.Play("Etc", "Move");
            return;
        }
        else if (keys.CompareTo("R") == 0)
        {
            AudioPlayer.Instance.Play("Etc", "Move");
            return;
        }
        else if (keys.CompareTo("SLR") == 0)
        {
            AudioPlayer.Instance.Play("Etc", "Button");
            m_nRet = 2;
        }
    }
    /// <summary>
    /// Clears every highlight first, so at most one row is highlighted after this call.
    /// </summary>
    private void SelectItem()
    {
        UnSelectItem();
        // An index past the row list, for example with an empty list, highlights nothing. Rows
        // that are not active are not highlighted.
        if (nSelectItemIndex < prefabPackageItems.Count && prefabPackageItems[nSelectItemIndex] != null)
        {
            if (prefabPackageItems[nSelectItemIndex].gameObject.activeInHierarchy)
                prefabPackageItems[nSelectItemIndex].SelectItem();
        }
    }
    /// <summary>
    /// Touches only active rows; inactive rows keep whatever state they had.
    /// </summary>
    private void UnSelectItem()
    {
        for (int i = 0; i < prefabPackageItems.Count; i++)
        {
            if (prefabPackageItems[i].gameObject.activeInHierarchy)
                prefabPackageItems[i].UnSelectItem();
        }
    }
    private void SelectBackButton(bool select)
    {
        m_goBackSelectImage.SetActive(select);
    }
    /// <summary>
    /// Steps focus backwards from 2 to 1 to 0, with 0 wrapping to 2. On 2 it selects the last
    /// package and scrolls 141 units per row past row 8. For example, 30 packages gives 141*21 =
    /// 2961, with a window of rows 21 to 29.
    /// </summary>
    private void OnUpAction()
    {
        nSelectIndex -= 1;
        if (nSelectIndex < 0)
        {
            nSelectIndex = 2;
        }
        if (nSelectIndex == 2)
        {
            nSelectItemIndex = packages.Count - 1;
            m_goPackageRoot.transform.localPosition = new Vector3(0, 141 * (nSelectItemIndex - 8), 0);
            nLastTopIndex = nSelectItemIndex - 8;
            nLastBottomIndex = nSelectItemIndex;
        }
        OnSelectIndex();

    }
    /// <summary>
    /// Steps focus forward from 0 to 1 to 2, and anything past 2 returns to 0. On 2 it selects row
    /// 0 at the top, with a window of rows 0 to 8.
    /// </summary>
    private void OnDownAction()
    {
        nSelectIndex += 1;
        if (nSelectIndex > 3)
        {
            nSelectIndex = 0;
        }
        else if (nSelectIndex > 2)
        {
            nSelectIndex = 0;
        }

        if (nSelectIndex == 2)
        {
            nSelectItemIndex = 0;
            m_goPackageRoot.transform.localPosition = Vector3.zero;
            nLastTopIndex = 0;
            nLastBottomIndex = 8;
        }
        OnSelectIndex();
    }
    /// <summary>
    /// Acts only while focus is 1. It steps the tab index down, wrapping below 0 to 2, and
    /// ChangeTab shows that tab one frame later.
    /// </summary>
    private void OnLeftAction()
    {
        switch (nSelectIndex)
        {
            case 1:
                nSelectTabIndex -= 1;
                if (nSelectTabIndex < 0)
                {
                    nSelectTabIndex = 2;
                }
                StartCoroutine(ChangeTab(nSelectTabIndex));
                break;
        }
    }

    /// <summary>
    /// From focus 0 it only moves focus to 1. From focus 1 it steps the tab index up, wrapping past
    /// 2 to 0.
    /// </summary>
    private void OnRightAction()
    {
        switch (nSelectIndex)
        {
            case 0:
                nSelectIndex += 1;
                break;
            case 1:
                nSelectTabIndex += 1;
                if (nSelectTabIndex > 2)
                {
                    nSelectTabIndex = 0;
                }
                StartCoroutine(ChangeTab(nSelectTabIndex));
                break;
        }
    }
    /// <summary>
    /// Switches tabs by menu direction. From the back button, left moves focus to the tabs at index
    /// 2 and right moves it to index 0. With tab focus, each direction steps the index and wraps
    /// within 0 to 2. Every branch starts ChangeTab once.
    /// </summary>
    private void OnChangeMenu(bool left)
    {
        if (left)
        {
            switch (nSelectIndex)
            {
                case 0:
                    nSelectIndex = 1;
                    nSelectTabIndex = 2;
                    SelectBackButton(false);
                    StartCoroutine(ChangeTab(nSelectTabIndex));
                    break;
                case 1:
                    nSelectTabIndex--;
                    if (nSelectTabIndex < 0)
                    {
                        nSelectTabIndex = 2;
                        StartCoroutine(ChangeTab(nSelectTabIndex));
                        break;
                    }
                    StartCoroutine(ChangeTab(nSelectTabIndex));
                    break;
            }
        }
        else
        {
            switch (nSelectIndex)
            {
                case 0:
                    nSelectIndex = 1;
                    nSelectTabIndex = 0;
                    SelectBackButton(false);
                    StartCoroutine(ChangeTab(nSelectTabIndex));
                    break;
                case 1:
                    nSelectTabIndex++;
                    if (nSelectTabIndex > 2)
                    {
                        nSelectTabIndex = 0;
                        StartCoroutine(ChangeTab(nSelectTabIndex));
                        break;
                    }
                    StartCoroutine(ChangeTab(nSelectTabIndex));
                    break;
            }
        }
    }

    private void BookMarkCheck()
    {
        _ = prefabPackageItems[nSelectItemIndex].gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Applies nSelectIndex to the visuals. The back highlight and row highlights are cleared
    /// first; then 0 highlights the back button, 1 reapplies the current tab one frame later, and 2
    /// highlights the selected row. The ChangeTab(-1) or ChangeTab(-2) call waits one frame and
    /// then stops.
    /// </summary>
    private void OnSelectIndex()
    {
        SelectBackButton(false);

        if (nSelectIndex != 2)
        {
            StartCoroutine(ChangeTab(-1));
        }
        else
        {
            StartCoroutine(ChangeTab(-2));
        }

        UnSelectItem();
        if (nSelectIndex == 0)
        {
            SelectBackButton(true);
            return;
        }
        if (nSelectIndex == 1)
        {
            StartCoroutine(ChangeTab(nSelectTabIndex, false));
            return;
        }
        if (nSelectIndex == 2)
        {
            SelectItem();
        }
    }

    /// <summary>
    /// Polled by the owner. Reading the value does not reset it, so a code stays until StartShow,
    /// Close, MasterSlaveShow or another input changes it.
    /// </summary>
    public int Proc()
    {
        return m_nRet;
    }
    /// <summary>
    /// Waits one frame, then shows only the tab background whose index equals sort and switches
    /// that tab to its On image. Sort values -1 and -2 stop right after the wait.
    /// </summary>
    private IEnumerator ChangeTab(int sort, bool change = true)
    {
        yield return null;
        if (sort == -1)
        {
            yield break;
        }
        else if (sort == -2)
        {
            yield break;
        }
        for (int i = 0; i < m_goTabBackgroundImages.Length; i++)
        {
            if (i == sort)
            {
                m_goTabBackgroundImages[i].SetActive(true);

            }
            else
            {
                m_goTabBackgroundImages[i].SetActive(false);
            }
        }
        SelectTabAction(sort, true);
        yield return null;
    }
    /// <summary>
    /// Sets every tab to its Off image, then switches tab k to On when on is true, so k must be a
    /// valid index into m_gosTabOn. It ends by scheduling an arrow refresh.
    /// </summary>
    private void SelectTabAction(int k, bool on)
    {
        for (int i = 0; i < m_gosTabOn.Length; i++)
        {
            m_gosTabOn[i].SetActive(false);
            m_gosTabOff[i].SetActive(true);
        }

        if (on)
        {
            m_gosTabOn[k].SetActive(true);
            m_gosTabOff[k].SetActive(false);
        }

        ShowUpDownArrowButton();
    }
    private void ShowUpDownArrowButton()
    {
        StartCoroutine(CheckPosition());
    }
    /// <summary>
    /// Waits one frame so that a position set in this frame is read, then sets the arrows from the
    /// root's y. Within 10 units of 0 is the top: the up arrow hides, and the down arrow shows only
    /// with 10 or more packages. Within 10 units of sizeDelta.y is the bottom: the down arrow hides
    /// and the up arrow shows. Anything between shows both arrows.
    /// </summary>
    private IEnumerator CheckPosition()
    {
        yield return null;
        var currentPosition = m_goPackageRoot.transform.localPosition.y;
        var rectTransform = (RectTransform)m_goPackageRoot.transform;
        var max = rectTransform.sizeDelta.y;
        if (currentPosition <= 10f)
        {
            if (m_gosArrowButtons[0].activeSelf)
            {
                m_gosArrowButtons[0].SetActive(false);
            }
            if (packages.Count < 10)
            {
                if (m_gosArrowButtons[1].activeSelf)
                {
                    m_gosArrowButtons[1].SetActive(false);
                }
            }
            else
            {
                if (!m_gosArrowButtons[1].activeSelf)
                {
                    m_gosArrowButtons[1].SetActive(true);
                }
            }
        }
        else if (currentPosition >= max - 10f)
        {
            if (m_gosArrowButtons[1].activeSelf)
            {
                m_gosArrowButtons[1].SetActive(false);
            }
            if (!m_gosArrowButtons[0].activeSelf)
            {
                m_gosArrowButtons[0].SetActive(true);
            }
        }
        else
        {
            if (!m_gosArrowButtons[0].activeSelf)
            {
                m_gosArrowButtons[0].SetActive(true);
            }
            if (!m_gosArrowButtons[1].activeSelf)
            {
                m_gosArrowButtons[1].SetActive(true);
            }
        }
    }
    /// <summary>
    /// Opens the confirmation notice for a row. An installed row asks to uninstall at once.
    /// Otherwise the install needs, in order, a passing network check, a true checkPass config
    /// value, and a checkpackage entry whose name exactly equals the game. The first step that
    /// fails shows notice error 0, 1 or 2 and ends the coroutine.
    /// </summary>
    private IEnumerator UninstallCheck(bool uninstall, string game)
    {
        string strMessage;

        if (uninstall)
        {
            nAsk = 1;
            strMessage = string.Format("{0}\n{1}?", strUninstall, game);
        }
        else
        {
            // Waits for the boot page's network check to finish before reading its bIsInternet
            // result.
            yield return StartCoroutine(LauncherUIBootPage.Instance.CoNetCheck());
            if (!LauncherUIBootPage.Instance.bIsInternet)
            {
                LauncherUINoticePage.Instance.SetCallbackRetEnded(NoticeButtonSelect);
                LauncherUINoticePage.Instance.SetLastState(GAME_STATE.PACKAGEMANAGER);
                LauncherUINoticePage.Instance.ErrorMessage(0);
                yield break;
            }
            if (!ATSConfig.Instance.GetValueBool("checkPass"))
            {
                LauncherUINoticePage.Instance.SetCallbackRetEnded(NoticeButtonSelect);
                LauncherUINoticePage.Instance.SetLastState(GAME_STATE.PACKAGEMANAGER);
                LauncherUINoticePage.Instance.ErrorMessage(1);
                yield break;
            }

            // The config is converted to text and parsed again on each call to read the
            // checkpackage array.
            var checkpackage = JObject.Parse(ATSConfig.Instance.m_json.ToString())["checkpackage"] as JArray;
            bool bIsCheck = false;
            for (int i = 0; i < checkpackage.Count; i++)
            {
                if (game.Equals(checkpackage[i]["name"].ToString()))
                {
                    bIsCheck = true;
                    break;
                }
            }
            if (!bIsCheck)
            {
                LauncherUINoticePage.Instance.SetCallbackRetEnded(NoticeButtonSelect);
                LauncherUINoticePage.Instance.SetLastState(GAME_STATE.PACKAGEMANAGER);
                LauncherUINoticePage.Instance.ErrorMessage(2);
                yield break;
            }

            nAsk = 2;
            // The message is the action word, a line break, then the game name followed by a
            // question mark.
            strMessage = string.Format("{0}\n{1}?", strInstall, game);

        }

        LauncherUINoticePage.Instance.SetCallbackRetEnded(NoticeButtonSelect);
        LauncherUINoticePage.Instance.SetLastState(GAME_STATE.PACKAGEMANAGER);
        LauncherUINoticePage.Instance.StartShow(false);
        LauncherUINoticePage.Instance.SetNoticeText(strMessage);
        LauncherUINoticePage.Instance.SetNoticeButton(1);

        // The settings page is hidden only after the confirmation notice has been set up; the
        // error paths above leave it as it was.
        LauncherUISettingPage.Instance.SetActive(false);
    }
    /// <summary>
    /// Callback for the notice: 11 confirms and 10 cancels. On confirm with a pending install or
    /// uninstall, it closes the notice, hides this panel and passes the choice to the stored row.
    /// Otherwise, and on cancel, nAsk becomes -1. Other codes do nothing.
    /// </summary>
    private void NoticeButtonSelect(int select)
    {
        if (select == 11)//OK
        {
            if (nAsk == 1)//uninstall
            {
                LauncherUINoticePage.Instance.Close();
                SetActive(false);
                item.InstallCheck(false);
            }
            else if (nAsk == 2)//install
            {
                LauncherUINoticePage.Instance.Close();
                SetActive(false);
                item.InstallCheck(true);
            }
            else//close
            {
                nAsk = -1;
            }
        }
        else if (select == 10)//cancel
        {
            nAsk = -1;
        }
    }
}
