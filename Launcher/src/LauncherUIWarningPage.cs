/*
 * Runs the launcher's warning screen. StartA must run first: it looks up the panel, its Warning_N
 * pages, the navigation buttons and the boot-check spinner. StartShow then shows page 0 and steps
 * forward every two seconds until the last page. Reaching the last page for the first time reveals
 * the left, right and Agree buttons and highlights Agree. Touches go through UIOnClick and keys
 * through OnKeypadBegan, and both end in OnLeft, OnRight or OnAgree; agreeing changes what Proc
 * returns from 0 to 1 and locks further input. PackageCheck separately shows a spinning image that
 * blocks input while it is visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LauncherUIWarningPage : Singleton<LauncherUIWarningPage>
{
    GameObject m_goWarningPanel;

    /// <summary>
    /// Pages are indexed by the number in their Warning_N name, so array order follows the names,
    /// not the hierarchy order.
    /// </summary>
    GameObject[] m_agoWarningObjects;

    GameObject m_goWarningRootObject;
    GameObject m_goAgreeButton;
    GameObject selectAgree;
    GameObject shutdownBtnTest;

    /// <summary>
    /// Index of the page currently shown in m_agoWarningObjects.
    /// </summary>
    int m_nLoadingPageIndex = 0;
    /// <summary>
    /// Result polled through Proc: 0 while waiting, 1 once the user has agreed.
    /// </summary>
    int m_nRet;
    /// <summary>
    /// Keyboard highlight: 0 is Left, 1 is Right, 2 is Agree. Values outside 0..2 are dropped
    /// rather than wrapped, so pressing L at 0 leaves it at 0. Nothing changes once agreed. Each
    /// accepted value shows exactly one of the three highlight images.
    /// </summary>
    int SelectObjIdx
    {
        get { return selectObjIdx; }
        set
        {
            if (isAgree) return;
            if (value < 0 || value > 2) return;

            selectObjIdx = value;

            switch (selectObjIdx)
            {
                case 0:
                    rightSelectImg.SetActive(false);
                    selectAgree.SetActive(false);
                    leftSelectImg.SetActive(true);
                    break;
                case 1:
                    selectAgree.SetActive(false);
                    leftSelectImg.SetActive(false);
                    rightSelectImg.SetActive(true);
                    break;
                case 2:
                    leftSelectImg.SetActive(false);
                    rightSelectImg.SetActive(false);
                    selectAgree.SetActive(true);
                    break;
            }
        }
    }

    /// <summary>
    /// Cleared by PackageCheck(false); CoLoadingProgess checks it every frame to decide when to
    /// stop.
    /// </summary>
    bool bIsCheckRun;

    Coroutine coLoadingProgess;
    Image m_goLodingImage;
    GameObject m_goBootPackageCheck;

    GameObject warningBtn;
    GameObject leftBtn;
    GameObject leftSelectImg;
    GameObject rightBtn;
    GameObject rightSelectImg;

    bool isAgree = false;
    bool isShutdownTest = false;

    /// <summary>
    /// Makes the last-page button reveal happen once; only StartA sets it back to true.
    /// </summary>
    bool firstOpenLastPage = true;

    int selectObjIdx;

    public void StartA()
    {
        m_goWarningPanel = GameObject.Find("WarningPanel");
        m_goWarningPanel.transform.localPosition = Vector3.zero;

        m_goWarningRootObject = m_goWarningPanel.transform.Find("WarningPages").gameObject;
        m_agoWarningObjects = new GameObject[m_goWarningRootObject.transform.childCount];

        warningBtn = m_goWarningPanel.transform.Find("Warning_BTN").gameObject;
        m_goAgreeButton = warningBtn.transform.Find("Agree").gameObject;
        selectAgree = m_goAgreeButton.transform.Find("Agree Select Image").gameObject;

        // Each child must be named Warning_0 up to Warning_{count-1}; a gap makes Find return null
        // and the .gameObject access throws.
        for (int i = 0; i < m_goWarningRootObject.transform.childCount; i++)
        {
            m_agoWarningObjects[i] = m_goWarningRootObject.transform.Find("Warning_" + i).gameObject;
        }

        m_goBootPackageCheck = m_goWarningPanel.transform.Find("Boot Check Image").gameObject;
        m_goLodingImage = m_goBootPackageCheck.transform.Find("Loading Image").GetComponent<Image>();

        m_agoWarningObjects[m_goWarningRootObject.transform.childCount - 1].gameObject.SetActive(false);

        leftBtn = warningBtn.transform.Find("Left_Btn").gameObject;
        // The first child of each arrow button is its highlight image, which SelectObjIdx toggles.
        leftSelectImg = leftBtn.transform.GetChild(0).gameObject;

        rightBtn = warningBtn.transform.Find("Right_Btn").gameObject;
        rightSelectImg = rightBtn.transform.GetChild(0).gameObject;

        isAgree = false;

        firstOpenLastPage = true;

        selectAgree.SetActive(false);
    }

    public void StartShow()
    {
        // Resets the result so each showing starts undecided.
        m_nRet = 0;

        m_goWarningPanel.SetActive(true);
        m_goWarningRootObject.SetActive(true);

        m_nLoadingPageIndex = 0;
        for (int i = 0; i < m_goWarningRootObject.transform.childCount; i++)
        {
            m_agoWarningObjects[i].SetActive(false);
        }

        m_agoWarningObjects[0].SetActive(true);
        // The coroutine drives the automatic page rotation and ends on the last page.
        StartCoroutine(WarningFirstRotation());
    }

    /// <summary>
    /// Advances count-1 times at two-second intervals. With four pages it calls OnRight three times
    /// and reaches Warning_3 after six seconds, which triggers the button reveal in RunWarningPage.
    /// </summary>
    IEnumerator WarningFirstRotation()
    {
        for (int i = 0; i < m_goWarningRootObject.transform.childCount - 1; i++)
        {
            yield return new WaitForSeconds(2f);

            OnRight();
        }
    }

    /// <summary>
    /// Moves one page forward or back, with wrap-around. Back from page 0 goes to the last page,
    /// and forward from the last page goes to page 0. The current page is hidden before the new one
    /// is activated, so only one page is visible at a time.
    /// </summary>
    void RunWarningPage(bool nextPage)
    {
        if (nextPage == false && m_nLoadingPageIndex == 0)
        {
            m_agoWarningObjects[m_nLoadingPageIndex].SetActive(false);

            m_nLoadingPageIndex = m_goWarningRootObject.transform.childCount - 1;

            m_agoWarningObjects[m_nLoadingPageIndex].SetActive(true);
        }
        else if (nextPage == true && m_nLoadingPageIndex >= m_agoWarningObjects.Length - 1)
        {
            m_agoWarningObjects[m_nLoadingPageIndex].SetActive(false);

            m_nLoadingPageIndex = 0;

            m_agoWarningObjects[m_nLoadingPageIndex].SetActive(true);
        }
        else if (nextPage == true)
        {
            m_agoWarningObjects[m_nLoadingPageIndex].SetActive(false);

            m_nLoadingPageIndex++;
            m_agoWarningObjects[m_nLoadingPageIndex].SetActive(true);
        }
        else
        {
            m_agoWarningObjects[m_nLoadingPageIndex].SetActive(false);

            m_nLoadingPageIndex--;
            m_agoWarningObjects[m_nLoadingPageIndex].SetActive(true);
        }

        // The first arrival on the last page, whether by auto-rotation or by the user, shows the
        // navigation and Agree buttons and highlights Agree.
        if (m_nLoadingPageIndex == m_goWarningRootObject.transform.childCount - 1 && firstOpenLastPage == true)
        {
            firstOpenLastPage = false;

            leftBtn.SetActive(true);
            rightBtn.SetActive(true);
            m_goAgreeButton.SetActive(true);
            SelectObjIdx = 2;
        }
        
    }

    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();
        // CancelInvoke stops any Invoke-scheduled calls on this component before the panel is
        // hidden.
        CancelInvoke();

        m_goWarningRootObject.SetActive(false);
        m_goWarningPanel.SetActive(false);
    }

    /// <summary>
    /// Returns true only when the touch hit Agree, Left_Btn or Right_Btn. The touch marker appears
    /// only after the agreed, panel-hidden and spinner checks pass. Names are matched with
    /// Contains, so Agree is tested first, and its highlight child also counts as Agree.
    /// </summary>
    public bool UIOnClick(float x, float y)
    {
        if (isAgree) return false;

        GameObject clicked = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
        if (m_goWarningPanel.activeInHierarchy == false)
            return false;

        if (m_goBootPackageCheck.activeSelf == true)
            return false;

        SingletonA<InputDisplay>.Instance.Display(x, y);

        if (clicked == null)
        {
            // A touch on no object plays the miss sound and is not handled.
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
            return false;
        }

        if (clicked.name.Contains("Agree"))
        {
            OnAgree();
            return true;
        }

        if (clicked.name.Contains("Left_Btn"))
        {
            OnLeft();
            return true;
        }

        if (clicked.name.Contains("Right_Btn"))
        {
            OnRight();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Keys are ignored until the Left button has been revealed on the last page. S activates the
    /// highlighted button. L and R move the highlight and play the move sound even when the setter
    /// rejects the new value at either end.
    /// </summary>
    public void OnKeypadBegan(string keys)
    {
        if (isAgree == true)
            return;
        if (m_goWarningPanel.activeInHierarchy == false)
            return;

        if (m_goBootPackageCheck.activeSelf == true)
            return;

        if (leftBtn.activeSelf == false)
            return;

        if (keys.CompareTo("S") == 0)
        {
            switch (SelectObjIdx)
            {
                case 0:
                    OnLeft();
                    break;
                case 1:
                    OnRight();
                    break;
                case 2:
                    OnAgree();
                    break;
            }
        }
        else if (keys.CompareTo("L") == 0)
        {
            if (leftBtn.activeSelf == true)
            {
                SelectObjIdx--;
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
            }
        }
        else if (keys.CompareTo("R") == 0)
        {
            if (rightBtn.activeSelf == true)
            {
                SelectObjIdx++;
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
            }
        }
    }

    /// <summary>
    /// Polled by the caller; 1 means the user agreed.
    /// </summary>
    public int Proc()
    {
        return m_nRet;
    }

    /// <summary>
    /// True restarts the spinner, stopping any previous run first so that two coroutines never
    /// rotate it at once. False only clears the flag: a running spinner hides itself on its next
    /// frame. The image is hidden directly only when no spinner has ever been started.
    /// </summary>
    public void PackageCheck(bool start)
    {
        bIsCheckRun = start;
        if (bIsCheckRun == true)
        {
            if (coLoadingProgess != null)
                StopCoroutine(coLoadingProgess);
            coLoadingProgess = StartCoroutine(CoLoadingProgess());
        }
        else
        {
            if (coLoadingProgess == null)
                m_goBootPackageCheck.SetActive(false);
        }
    }

    private IEnumerator CoLoadingProgess()
    {
        m_goBootPackageCheck.SetActive(true);

        while (bIsCheckRun)
        {
            // Spins at 300 degrees per second regardless of frame rate; at 60 fps that is 5
            // degrees per frame.
            m_goLodingImage.transform.Rotate(0, 0, -300f * Time.deltaTime);
            yield return null;
        }

        m_goBootPackageCheck.SetActive(false);
    }

    void OnLeft()
    {
        CancelInvoke();
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Next", false);
        RunWarningPage(false);
    }

    void OnRight()
    {
        CancelInvoke();
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Next", false);
        RunWarningPage(true);
    }

    /// <summary>
    /// Repeated clicks or S presses after the first agreement do nothing.
    /// </summary>
    void OnAgree()
    {
        if (isAgree)
            return;
        isAgree = true;

        CancelInvoke();
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        m_nRet = 1;
    }
}
