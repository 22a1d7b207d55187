/*
 * Runs a launcher menu panel in Unity: a scrolling list of package rows under three tabs, a
 * settings button, and a notice banner whose text scrolls once a web connectivity check succeeds
 * or times out. StartA must run first, because it finds the scene objects and creates the lists
 * that every other member uses. Clicks (UIOnClick) and keypad keys (OnKeypadBegan) move a focus
 * value between settings, banner and list, refresh the highlights, scroll the row container and
 * write a result code that a caller reads through Proc. Coroutines do the delayed work: tab
 * re-sorting through PackageManager, the run-check overlay spinner, the connectivity polling, the
 * notice download and the banner marquee.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class LauncherUICommandPost : Singleton<LauncherUICommandPost>
{
    /// <summary>
    /// Root panel found in StartA; child lookups go through its transform, and its active state
    /// gates input and the notice coroutines.
    /// </summary>
    private GameObject m_goCommandPostPanel;
    /// <summary>
    /// Parent of the package rows; scrolling moves its localPosition on y, and larger y moves the
    /// content up to show later rows.
    /// </summary>
    private GameObject m_goPackageRoot;
    /// <summary>
    /// Background objects of the three tabs, indexed 0..2 like the tab index given to ChangeTab and
    /// SelectTabAction.
    /// </summary>
    private GameObject[] m_goTabBackgroundImages;

	/// <summary>
	/// Handed to every row: index 0 is the On icon, index 1 the Off icon.
	/// </summary>
	private Sprite[] bookmarkImages;
    public Sprite[] backgroundImages { get; private set; }

    private GameObject m_goPackageItem;
    /// <summary>
    /// Result code returned by Proc: 0 after reset or Close, 1 for settings, 2 for the SLR key, 3
    /// for the banner, 10 from MasterSlaveShow(true).
    /// </summary>
    private int m_nRet;

    /// <summary>
    /// Keypad focus in OnKeypadBegan: -1 settings, 0 banner, 1 list. OnUpAction, OnDownAction,
    /// OnRightAction and OnSelectIndex read it on a -1..2 scale where 2 is the row list.
    /// </summary>
    private int nSelectIndex = 1;
	/// <summary>
	/// Scroll step per row; callers multiply it by a row count, so with the default 165, seven rows
	/// move the root 1155 units.
	/// </summary>
	public Vector3 vector3Move = new Vector3(0, 165, 0);
    /// <summary>
    /// Row components reused across ChangePackage calls; row i shows packages[i], and the list only
    /// grows.
    /// </summary>
    private List<PrefabPackageItem> prefabPackageItems;
	private WaitForSeconds wait;

	/// <summary>
	/// Packages currently bound, set by ChangePackage; its Count bounds nSelectItemIndex.
	/// </summary>
	private List<PackageInformation> packages;

	private Image m_imgSetting;

    /// <summary>
    /// Parsed by HexToColor as RRGGBBAA to tint the settings image while it has focus.
    /// </summary>
    private string strSelectColor = "BFFF55FF";
    /// <summary>
    /// Text PackageCheck shows when it is called with null.
    /// </summary>
    private string strIsRunContent = "";
    private string strIsCheckingContent = "";
    private string strRunError = "CONTENT CANNOT BE RUN.\n(THIS CONTENT IS NOT REGISTERED.)";

    private int nSelectPageIndex = 0;
	/// <summary>
	/// Index of the highlighted row within packages.
	/// </summary>
	public int nSelectItemIndex = 0;

	/// <summary>
	/// Kept so SelectSetting can stop the running spin before starting a new one or resetting the
	/// image.
	/// </summary>
	private Coroutine clockwise;

	private GameObject m_goLodingImage;
    private Text m_goRunText;
    /// <summary>
    /// Spinner handle; it is never set back to null, which decides how PackageCheck(false) hides
    /// the overlay.
    /// </summary>
    private Coroutine coLoadingProgess;
	/// <summary>
	/// Loop condition of CoLoadingProgess; clearing it lets the spinner finish and hide the
	/// overlay.
	/// </summary>
	private bool bIsCheckRun = false;
    /// <summary>
    /// Pending DelayPackageCheck timer, replaced by each new call.
    /// </summary>
    private Coroutine coCheckTimer;


	/// <summary>
	/// "On" and "Off" children of each tab background; SelectTabAction keeps one of each pair
	/// active.
	/// </summary>
	private GameObject[] m_gosTabOn;
	private GameObject[] m_gosTabOff;

	/// <summary>
	/// Index 0 is the up arrow and index 1 the down arrow; CheckPosition toggles them from the
	/// scroll position.
	/// </summary>
	private GameObject[] m_gosArrowButtons;

	private int nLastItemIndex = 0;

	/// <summary>
	/// First and last row indices treated as visible; tab changes reset them to 0 and 8, a nine-row
	/// window.
	/// </summary>
	[SerializeField] private int nLastBottomIndex { get; set; }
    [SerializeField] private int nLastTopIndex { get; set; }

	private int nShowItemCount { get; set; }

	private int nTempChecked = 0;

	/// <summary>
	/// Set by StartA and consumed by the first FirstInCPSelectFocus call.
	/// </summary>
	private bool firstInCP = false;

    /// <summary>
    /// Current tab 0..2; StartShow sets 1, the tab that StartA leaves lit.
    /// </summary>
    public int nSelectTabIndex { get; private set; }

	/// <summary>
	/// Run-check overlay; while it is active, clicks and keys are ignored.
	/// </summary>
	public GameObject m_goPackageCheck { get; private set; }

	private Text txt_Content;
    private GameObject selectAnnouncement;
    private GameObject loading_Back_Img;
    private GameObject loading_Img_Obj;

    /// <summary>
    /// MoveTxtContent loops while this is true; checking it before a start also keeps a second
    /// marquee from running.
    /// </summary>
    private bool notice_Flag = false;
    /// <summary>
    /// Every InternetCheck started by the loading loop, so all of them can be stopped after a
    /// success, on timeout, or when a package runs.
    /// </summary>
    private List<Coroutine> co_Notice_Internet_Check_List;

    /// <summary>
    /// World position of the notice text taken in StartA; the marquee returns here when it wraps
    /// and when it stops.
    /// </summary>
    Vector2 start_Txt_Content_Pos;
    float loading_TimeOut_Num;
    float width_Txt_Content;
    float txt_Content_Spd;
    int padding_Txt_Content;
    /// <summary>
    /// X the text must pass before it wraps, computed as -(preferredWidth + padding + 1050).
    /// </summary>
    float posX_Destination_Txt_Content;

    string str_Network_Disconnect;

    /// <summary>
    /// Set only by InternetCheck on the expected reply; each loading run resets it.
    /// </summary>
    public bool b_Internet_Check;

    private Coroutine packageCheckAfterCo;

	#region Initalize
	/// <summary>
	/// Rebinds the rows to a new package list and returns selection and scroll to the top, then
	/// refreshes the highlight and the arrows.
	/// </summary>
	public void ChangePackage(List<PackageInformation> packages)
	{
		// Every row is reset first, so rows beyond the new Count stay reset instead of showing
		// stale packages.
		this.ResetPackage();
		this.packages = packages;

		for (int i = 0; i < packages.Count; i++)
		{
			// The row list grows by one per missing index, so Count == i is the only case that
			// needs a new row.
			if (this.prefabPackageItems.Count == i)
			{
				this.CreatePackageItem(i);
			}

			this.prefabPackageItems[i].SetItem(i, packages[i]);
			this.prefabPackageItems[i].UnSelectItem();

			// Backgrounds alternate 0, 1, 0 … by row parity.
			this.prefabPackageItems[i].SetBackground(i % 2);

			// Ends as the last index (Count - 1); an empty list leaves the old value.
			nShowItemCount = i;
		}

		this.nSelectPageIndex = 0;
		this.nSelectItemIndex = 0;

		nLastItemIndex = 0;

		this.m_goPackageRoot.transform.localPosition = Vector3.zero;

		this.SelectItem();

		this.ShowUpDownArrowButton();
	}

    /// <summary>
    /// Only writes the result code: 10 when shown, 0 otherwise.
    /// </summary>
    public void MasterSlaveShow(bool show)
	{
		if (show)
		this.m_nRet = 10;
		else
		this.m_nRet = 0;
	}
    
    /// <summary>
    /// Scrolls the row root so nSelectItemIndex is in view, then highlights it. Rows 0..8 fit at
    /// the top position, and past that the root moves in pages of eight rows. Any exception is
    /// caught and discarded, so the highlight may stay unrefreshed.
    /// </summary>
    public void NextItem(bool up)
	{
	    try {
            if (up)
            {
                // Example: 30 packages give (30 - 17) % 8 = 5, so the last full page ends at index
                // 24. Below 17 packages C# % gives a negative remainder (10 packages give -7), and
                // the next test then holds for every valid index.
                int nRemain = (this.packages.Count - 16 - 1) % 8;

                // Only indices below Count - nRemain move the root; indices after the last full
                // page (25..29 above) keep the current position.
                if (this.packages.Count - 1 - nRemain + 1 > nSelectItemIndex)
                {
                    if (nSelectItemIndex < 9)
                    {
                        this.m_goPackageRoot.transform.localPosition = Vector3.zero;
                    }
                    else
                    {
                        // The last full-page index is placed exactly: index 24 gives an offset of
                        // 16 rows.
                        if (this.packages.Count - 1 - nRemain == nSelectItemIndex)
                        {
                            this.m_goPackageRoot.transform.localPosition = this.vector3Move * (nSelectItemIndex - 8);
                        }
                        else
                        {
                            // Page for index 9 or more: index 12 gives 0 + 2 = 2, an offset of 8
                            // rows; index 17 gives 3, an offset of 16 rows.
                            int count = ((nSelectItemIndex - 9) / 8) + 2;

                            this.m_goPackageRoot.transform.localPosition = this.vector3Move * ((count * 8) - 8);
                        }
                        
                    }
                }
            }
            else
            {
                // Moving down, indices 0..8 need no scroll, index 9 gives 8 rows, 10..16 also give
                // 8, and 17..24 give 16.
                if (nSelectItemIndex > 8)
                {
                    if (nSelectItemIndex == 9)
                    {
                        this.m_goPackageRoot.transform.localPosition = this.vector3Move * (nSelectItemIndex - 1);
                    }
                    else
                    {
                        int count = ((nSelectItemIndex - 9) / 8) + 2;

                        this.m_goPackageRoot.transform.localPosition = this.vector3Move * ((count * 8) - 8);
                    }
                }
            }

            this.SelectItem();
	    } catch (Exception) {}

	}

	/// <summary>
	/// Resets every row ever created, including rows past the next package count.
	/// </summary>
	private void ResetPackage()
	{
		for (int i = 0; i < this.prefabPackageItems.Count; i++)
		{
			this.prefabPackageItems[i].ResetItem();
		}
	}
	
	/// <summary>
	/// 패키지 리스트 10개 생성
	/// </summary>
	private void CreatePackageList()
	{
		// Creates ten rows 173 units apart, from y = 705 down to 705 - 9 * 173 = -852;
		// ChangePackage binds packages to them later.
		for (int i = 0; i < 10; i++)
		{
			GameObject go = GameObject.Instantiate(this.m_goPackageItem, this.m_goPackageRoot.transform);
			PrefabPackageItem packageItem = go.AddComponent<PrefabPackageItem>();
			packageItem.SetSprite(this.bookmarkImages, this.backgroundImages);
			packageItem.ResetItem();
            this.prefabPackageItems.Add(packageItem);

            go.transform.localPosition = new Vector3(0f, 705f - (i * 173f), 1f);
		}
	}
	
	/// <summary>
	/// 패키지 리스트 i번 생성
	/// </summary>
	private void CreatePackageItem(int i)
	{
		// Creates one row without setting its position.
		GameObject go = GameObject.Instantiate(this.m_goPackageItem, this.m_goPackageRoot.transform);
		// Index zero-padded to three digits, e.g. 7 gives "UserPackageGame 007"; UIOnClick
		// recognises rows by the "UserPackageGame" part of the name.
		go.name = string.Format("UserPackageGame {0:D3}", i);
		PrefabPackageItem packageItem = go.AddComponent<PrefabPackageItem>();
		packageItem.SetSprite(this.bookmarkImages, this.backgroundImages);
		packageItem.ResetItem();
		this.prefabPackageItems.Add(packageItem);
	}
    #endregion

	public void StartA()
	{
		// One-time setup that assigns every object reference and creates prefabPackageItems and
		// the coroutine list, so no other member works before it. All lookups are by name or path,
		// so a renamed scene object makes the lookup return null and the next access throw.
		this.m_goCommandPostPanel = GameObject.Find("CommandPostUIPanel");
		this.m_goCommandPostPanel.transform.localPosition = Vector3.zero;
		this.m_goPackageRoot = this.m_goCommandPostPanel.transform.Find("Tab Background Image/Item View/Viewport/Thumbnail Root").gameObject;
        this.m_imgSetting = this.m_goCommandPostPanel.transform.Find("Setting Image").GetComponent<Image>();
        this.m_goPackageItem = (Resources.Load("Prefab/UserPackageGame") as GameObject);

		this.bookmarkImages = new Sprite[2];
		this.bookmarkImages[0] = Resources.Load<Sprite>("Image/Bookmark/Bookmark_On_Icon");
		this.bookmarkImages[1] = Resources.Load<Sprite>("Image/Bookmark/Bookmark_Off_Icon");

        this.backgroundImages = new Sprite[2];
        this.backgroundImages[0] = Resources.Load<Sprite>("Image/ItemBackground/Gudie1");
        this.backgroundImages[1] = Resources.Load<Sprite>("Image/ItemBackground/Gudie2");
        
        this.m_goTabBackgroundImages = new GameObject[3];
        this.m_goTabBackgroundImages[0] = this.m_goCommandPostPanel.transform.Find("Tab Background Image/Recent Tab Image").gameObject;
        this.m_goTabBackgroundImages[1] = this.m_goCommandPostPanel.transform.Find("Tab Background Image/Favorites Tab Image").gameObject;
        this.m_goTabBackgroundImages[2] = this.m_goCommandPostPanel.transform.Find("Tab Background Image/A-Z Tab Image").gameObject;
		// Only tab background 1 stays visible at start.
		this.m_goTabBackgroundImages[0].SetActive(false);
		this.m_goTabBackgroundImages[2].SetActive(false);

		m_gosTabOn = new GameObject[3];
		m_gosTabOff = new GameObject[3];
		// Every tab starts Off, and then tab 1 is turned On.
		for (int i = 0; i < 3; i++)
		{
			m_gosTabOn[i] = m_goTabBackgroundImages[i].transform.Find("On").gameObject;
			m_gosTabOff[i] = m_goTabBackgroundImages[i].transform.Find("Off").gameObject;

			m_gosTabOn[i].SetActive(false);
			m_gosTabOff[i].SetActive(true);
		}
		m_gosTabOn[1].SetActive(true);
		m_gosTabOff[1].SetActive(false);

		firstInCP = true;

        co_Notice_Internet_Check_List = new List<Coroutine>();
        txt_Content = this.m_goCommandPostPanel.transform.Find("NOTICE_Banner/MASK_Content/TXT_Content").GetComponent<Text>();
        selectAnnouncement = this.m_goCommandPostPanel.transform.Find("NOTICE_Banner/Notice_SelectImg").gameObject;
        notice_Flag = false;
        // World position, not local; MoveTxtContent writes it back on wrap and on exit.
        start_Txt_Content_Pos = txt_Content.transform.position;
        
        loading_Back_Img = this.m_goCommandPostPanel.transform.Find("NOTICE_Banner/MASK_Content/Loading_BackIMG").gameObject;
        loading_Img_Obj = loading_Back_Img.transform.Find("Loading Image").gameObject;

        loading_TimeOut_Num = 15f;
        txt_Content_Spd = 0.3f;
        padding_Txt_Content = 37;
        b_Internet_Check = false;
        str_Network_Disconnect = "INTERNET CONNECTION IS REQUIRED.          인터넷 연결이 필요합니다.";

        this.prefabPackageItems = new List<PrefabPackageItem>();
		this.wait = new WaitForSeconds(0.5f);

		// GameObject.Find sees only active objects, so the overlay must be active in the scene at
		// startup; it is hidden once its children have been found.
		this.m_goPackageCheck = GameObject.Find("Package Run Check Image").gameObject;
		this.m_goLodingImage = this.m_goPackageCheck.transform.Find("Loding Image").gameObject;
		this.m_goRunText = this.m_goPackageCheck.transform.Find("Run Text").GetComponent<Text>();
        this.m_goPackageCheck.transform.localPosition = Vector3.zero;
		this.m_goPackageCheck.SetActive(false);

		this.m_gosArrowButtons = new GameObject[2];
		this.m_gosArrowButtons[0] = this.m_goCommandPostPanel.transform.Find("Up Arrow Background").gameObject;
		this.m_gosArrowButtons[1] = this.m_goCommandPostPanel.transform.Find("Down Arrow Background").gameObject;
    }

	/// <summary>
	/// Each activation starts a new connectivity loop, and a loop ends by itself once the panel is
	/// inactive.
	/// </summary>
	public void SetActive(bool active)
	{
		this.m_goCommandPostPanel.SetActive(active);

        if(active)
        {
            StartCoroutine(Notice_Internet_Check_Loading());
        }
    }

	/// <summary>
	/// 커맨드 포스트 화면 진입시
	/// </summary>
	public void StartShow()
	{
		// Swaps the opening music for this screen's loop.
		SingletonA<AudioPlayer>.Instance.Stop("BGM", "Opening_BGM");
		SingletonA<AudioPlayer>.Instance.Play("BGM", "CommandPost_BGM", true);

        this.nSelectTabIndex = 1;

        try
        {
            this.m_nRet = 0;
            this.SetActive(true);
            this.nSelectItemIndex = 0;
            // With index 0, NextItem leaves the scroll position alone and only highlights row 0.
            this.NextItem(false);
        }
        catch (Exception e)
        {
            // If any step throws, the same setup is repeated without the scroll call.
            Debug.Log(e);
            this.m_nRet = 0;
            this.SetActive(true);
            this.nSelectItemIndex = 0;
        }

		// When online, the overlay shows the checking text while PackageManager.UpdateCheck runs,
		// and the method returns before FirstInCPSelectFocus.
		if(Singleton<LauncherUIBootPage>.Instance.bIsInternet == true)
        {
            this.PackageCheck(true, this.strIsCheckingContent);
            Singleton<PackageManager>.Instance.UpdateCheck(true, true);
            return;
        }
        else
        {
            // Offline, PackageCheck(false) hides the overlay only if the spinner was never
            // started.
            this.PackageCheck(false, null);
        }
		
		// 이동하려는 컨텐츠 하이라이트
		FirstInCPSelectFocus();
	}

	/// <summary>
	/// 이동하려는 컨텐츠 하이라이트
	/// </summary>
	public void FirstInCPSelectFocus()
	{	
		// Acts once after each StartA. Index 0 drops to -1, so focus moves to the banner with tabs
		// unlit and rows cleared. A positive index only decreases by one, with no highlight
		// change.
		if(firstInCP == true)
		{
			firstInCP = false;
			this.nSelectItemIndex = this.nSelectItemIndex - 1;
			if(this.nSelectItemIndex < 0)
			{
				nSelectIndex = 0;
				this.nSelectItemIndex = 0;

				selectAnnouncement.SetActive(true);
				SelectTabAction(nSelectTabIndex, false);

				UnSelectItem();
				this.m_goPackageRoot.transform.localPosition = Vector3.zero;
			}
		}
	}
    
    /// <summary>
    /// Shows the loader, polls the check URL until one check succeeds or the timeout passes, then
    /// either fetches the notice or scrolls whatever text the banner already holds.
    /// </summary>
    IEnumerator Notice_Internet_Check_Loading()
    {
        loading_Back_Img.SetActive(true);
        b_Internet_Check = false;
        string uri = "https://notice.example/smt/core/SMT.Netcheck.php";

        float time_Cnt = 0f;
        bool b_Time_Check = false;

        while (true)
        {
            // Checked before every frame, so hiding the panel ends the loop.
            if (!m_goCommandPostPanel.activeSelf)
            {
                yield break;
            }

            yield return null;

            // Spins the loader 300 degrees per second clockwise.
            loading_Img_Obj.transform.Rotate(0f, 0f, -300f * Time.deltaTime);

            time_Cnt += Time.deltaTime;

            // Starts a check in each even whole-second window and rearms the flag in odd windows,
            // so checks start at about 0, 2, 4 … 14 s, eight within the 15 s timeout.
            if ((int)time_Cnt % 2 == 0 && !b_Time_Check)
            {
                co_Notice_Internet_Check_List.Add(StartCoroutine(InternetCheck(uri)));
                b_Time_Check = true;
            }

            if((int)time_Cnt % 2 == 1)
            {
                if(b_Time_Check)
                {
                    b_Time_Check = false;
                }
            }

            // The first success stops all checks and moves on to the notice download.
            if (b_Internet_Check)
            {
                for(int i = 0; i < co_Notice_Internet_Check_List.Count; i++)
                {
                    StopCoroutine(co_Notice_Internet_Check_List[i]);
                }

                StartCoroutine(GetNoticeNum());

                yield break;
            }

            // On timeout the banner scrolls its current text, which is the disconnect message if
            // any check failed.
            if(time_Cnt > loading_TimeOut_Num)
            {
                for (int i = 0; i < co_Notice_Internet_Check_List.Count; i++)
                {
                    StopCoroutine(co_Notice_Internet_Check_List[i]);
                }

                // Example: text width 2000 gives a destination of -(2000 + 37 + 1050) = -3087.
                width_Txt_Content = txt_Content.preferredWidth;
                posX_Destination_Txt_Content = -(width_Txt_Content + padding_Txt_Content + 1050f);

                if (!notice_Flag)
                {
                    notice_Flag = true;
                    StartCoroutine(MoveTxtContent());
                }
                loading_Back_Img.SetActive(false);
                yield break;
            }
        }
    }

    /// <summary>
    /// A network or HTTP error writes the disconnect message to the banner; only a body exactly
    /// equal to "web check ok" sets b_Internet_Check, and any other reply leaves it false.
    /// </summary>
    IEnumerator InternetCheck(string uri)
    {
        string str_Internet_Check = "";

        using (UnityWebRequest www = UnityWebRequest.Get(uri))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                txt_Content.text = str_Network_Disconnect;
            }
            else
            {
                str_Internet_Check = www.downloadHandler.text;
            }
        }

        if (str_Internet_Check == "web check ok")
        {
            b_Internet_Check = true;
        }
    }

    /// <summary>
    /// An error here only hides the loader; GetNotice starts after the request whatever its result.
    /// </summary>
    IEnumerator GetNoticeNum()
    {
        string uri = "";

        uri = "https://notice.example/smt/notice/Notice0.png";

        using (UnityWebRequest www = UnityWebRequest.Get(uri))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                loading_Back_Img.SetActive(false);
            }
        }

        StartCoroutine(GetNotice());
    }

    /// <summary>
    /// Downloads the notice text into the banner, or the disconnect message on error, then starts
    /// the marquee if it is not running and hides the loader.
    /// </summary>
    IEnumerator GetNotice()
    {
        string uri = "";

        uri = "https://notice.example/smt/notice/Notice.txt";

        using (UnityWebRequest www = UnityWebRequest.Get(uri))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                txt_Content.text = str_Network_Disconnect;
            }
            else
            {
                byte[] results = www.downloadHandler.data;

                // Decoded as UTF-8 from the raw bytes.
                string strData = System.Text.Encoding.UTF8.GetString(results);

                // Newlines become ten spaces, so a multi-line notice scrolls as one line.
                txt_Content.text = strData.Replace("\n", "          ");
            }

            // The destination is recomputed from the new text width, so longer notices scroll
            // further before they wrap.
            width_Txt_Content = txt_Content.preferredWidth;
            posX_Destination_Txt_Content = -(width_Txt_Content + padding_Txt_Content + 1050f);

            if (!notice_Flag)
            {
                notice_Flag = true;
                StartCoroutine(MoveTxtContent());
            }
        }
        
        loading_Back_Img.SetActive(false);
    }

    /// <summary>
    /// Scrolls the banner text left each frame until notice_Flag is cleared or the update page is
    /// active.
    /// </summary>
    IEnumerator MoveTxtContent()
    {
        while (notice_Flag)
        {
            yield return null;
            
            // Moves left by 0.3 × deltaTime per frame along the text's own x axis.
            txt_Content.transform.Translate(-(Time.deltaTime * txt_Content_Spd), 0, 0);

            // The wrap test reads local x, while the reset writes the world position saved in
            // StartA.
            if (posX_Destination_Txt_Content > txt_Content.transform.localPosition.x)
            {
                txt_Content.transform.position = start_Txt_Content_Pos;
            }

            // An active update page stops the marquee.
            if(Singleton<LauncherUIUpdatePage>.Instance.GetActive())
            {
                notice_Flag = false;
            }
        }

        // Restores the start position, so the next marquee starts from the same place.
        txt_Content.transform.position = start_Txt_Content_Pos;
    }
    
    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays stable during the loop;
    /// prefabPackageItems keeps its entries.
    /// </summary>
    private void RemovePackage()
	{
		for (int i = 0; i < this.m_goPackageRoot.transform.childCount; i++)
		{
			GameObject.Destroy(this.m_goPackageRoot.transform.GetChild(i).gameObject);
		}
	}

	public void Close()
	{
        // Ends the marquee within a frame, and deactivating the panel ends the connectivity loop
        // at its next check.
        notice_Flag = false;

        SingletonA<InputDisplay>.Instance.Clear();
		// Cancels pending Invoke calls on this component.
		this.CancelInvoke();
        this.SetActive(false);
		this.m_nRet = 0;
	}

	#region UI
	/// <summary>
	/// 클릭 이벤트
	/// </summary>
	public bool UIOnClick(float x, float y)
	{
		// Returns true only when the click was handled; it is ignored while the panel is hidden or
		// the overlay is up.
		if (!this.m_goCommandPostPanel.activeInHierarchy)
		{
			return false;
		}
		
		if (m_goPackageCheck.activeSelf)
		{
			return false;
		}

		// Coordinates are checked against a 1080 × 1920 area; anything outside plays the miss
		// sound.
		if (x < 0 || 1080 < x)
        {
			SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
			return false;
		}

        if (y < 0 || 1920 < y)
        {
			SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
			return false;
		}

		// Hit objects are tested in array order, and the first one that matches a branch decides
		// the result.
		GameObject[] gos = MHGameObjectManager.GetClickedObjects2D(new Vector2(x, y), Camera.main);
		
		SingletonA<InputDisplay>.Instance.Display(x, y);

		if (gos == null)
		{
			SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
			return false;
		}

		for (int i = 0; i < gos.Length; i++)
		{
			GameObject go = gos[i];
			
			if (go.name.Contains("Tab"))
			{
				// The name is split on spaces and its second word is read as the tab index, e.g.
				// "Tab 2" gives 2; a name without a numeric second word makes the index or
				// int.Parse throw.
				string[] words = go.name.Split(' ');
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
				
				this.StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(this.wait));

                this.nSelectTabIndex = int.Parse(words[1]);
                this.nSelectItemIndex = 0;

                // The visible window returns to rows 0..8.
                this.nLastTopIndex = 0;
				this.nLastBottomIndex = 8;

                this.StartCoroutine(this.ChangeTab(this.nSelectTabIndex));

                this.StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(null));
				return true;
			}
			else if (go.name.Contains("UserPackageGame"))
			{
				// A row hit is skipped when a control overlapping it was also hit; the loop goes
				// on so that control's branch handles the click.
				bool isButton = false;
				for (int p = 0; p < gos.Length; p++)
				{
					string strName = gos[p].name;
					if (strName.Contains ("Tab") || strName.Contains ("Setting") || strName.Contains ("Dummy Image") || strName.Contains("Arrow"))
					{
						isButton = true;
					}
				}
				if(!isButton)
				{
					SelectSetting(false);
					selectAnnouncement.SetActive(false);

					SelectTabAction(nSelectTabIndex, true);

					SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);

					PrefabPackageItem packageItem = go.GetComponent<PrefabPackageItem>();

					nSelectIndex = 1;

					// Both branches assign the row's index, so the net effect is nSelectItemIndex
					// = packageItem.index.
					if(nSelectItemIndex > packageItem.index)
					{
						nSelectItemIndex = packageItem.index;
					}
					else if(nSelectItemIndex < packageItem.index)
					{
						nSelectItemIndex = packageItem.index;
					}

					SelectItem();
					packageItem.RunItem();

					ShowUpDownArrowButton();
					// Running a package stops the marquee.
					notice_Flag = false;
					return true;
				}
			}
			else if (go.name.Contains("Setting Image"))
			{
				// OnSelectIndex with -1 clears the setting and row highlights, and its
				// ChangeTab(-1) waits a frame and exits.
				nSelectIndex = -1;
				OnSelectIndex();

				selectAnnouncement.SetActive(false);
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
				SelectTabAction(nSelectTabIndex, false);
                this.m_nRet = 1;
				return true;
			}
			else if (go.name.Contains("NOTICE_Banner"))
			{
                nSelectIndex = 0;
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                selectAnnouncement.SetActive(true);
                SelectSetting(false);
                UnSelectItem();
                this.m_nRet = 3;

                return true;
			}
			else if (go.name.Contains("Down Arrow"))
			{
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);

				// Moves the content up seven rows (1155 units at the default step) to show later
				// rows; CheckPosition then updates the arrows.
				m_goPackageRoot.transform.localPosition += vector3Move * 7;
				
				ShowUpDownArrowButton();

				this.StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(null));
				return true;
			}
			else if(go.name.Contains("Up Arrow"))
			{
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);

				m_goPackageRoot.transform.localPosition -= vector3Move * 7;

				ShowUpDownArrowButton();
				
				this.StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(null));
				return true;
			}
		}

		// No hit object matched a branch.
		SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
		return false;
	}
	
	/// <summary>
	/// 키패드 오픈한 상태에서 들어올 이벤트
	/// </summary>
	public void OnKeypadBegan(string keys)
	{
		// Keys are compared as whole strings: S, U, D, M, L, R and the combination SLR; any other
		// string does nothing.
		if (!m_goCommandPostPanel.activeInHierarchy)
		{
			return;
		}
		
		if (m_goPackageCheck.activeSelf)
		{
			return;
		}
		
		// S acts on the focused element: settings and banner only set the result code, and the
		// list runs the highlighted row.
		if (keys.CompareTo("S").Equals(0))
		{	
			if (this.nSelectIndex == -1)
			{
                this.m_nRet = 1;
			}
			else if (this.nSelectIndex == 0)
            {
                this.m_nRet = 3;
            }
			else if(this.nSelectIndex == 1)
			{
				// An empty list does nothing; before a run, the marquee and pending connectivity
				// checks are stopped.
				if(this.packages.Count > 0 && this.prefabPackageItems[this.nSelectItemIndex] != null)
				{
					notice_Flag = false;
                    for (int i = 0; i < co_Notice_Internet_Check_List.Count; i++)
                    {
                        StopCoroutine(co_Notice_Internet_Check_List[i]);
                    }
                    this.prefabPackageItems[this.nSelectItemIndex].RunItem();
                }
			}

			SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
		}
		else if(keys.CompareTo("U").Equals(0))
		{
			// From settings, setting the index to 0 and then decrementing always gives -1, so Up
			// wraps to the last row.
			if(this.nSelectIndex == -1)
			{
				nSelectIndex = 1;
				nSelectItemIndex = 0;

				SelectSetting(false);
				SelectTabAction(nSelectTabIndex, true);

				this.nSelectItemIndex--;
				if (this.nSelectItemIndex < 0)
				{
					this.nSelectItemIndex = this.packages.Count - 1;
					this.NextItem(false);
					ShowUpDownArrowButton();
				}
				else
				{
					this.NextItem(true);
					ShowUpDownArrowButton();
				}
			}
			else if(this.nSelectIndex == 0)
			{
				// Banner moves up to settings.
				nSelectIndex = -1;

                selectAnnouncement.SetActive(false);
                SelectSetting(true);
				SelectTabAction(nSelectTabIndex, false);
			}
			else
			{
				// Up from row 0 leaves the list for the banner and resets the scroll.
				this.nSelectItemIndex -= 1;

				if (this.nSelectItemIndex < 0)
				{
					nSelectIndex = 0;
					this.nSelectItemIndex = 0;

					selectAnnouncement.SetActive(true);
					SelectTabAction(nSelectTabIndex, false);

					UnSelectItem();
					this.m_goPackageRoot.transform.localPosition = Vector3.zero;
				}
				else
				{
					this.NextItem(true);
					ShowUpDownArrowButton();
				}
			}

			SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
		}
		else if(keys.CompareTo("D").Equals(0))
		{
			// Down from settings goes to the banner.
			if(this.nSelectIndex == -1)
			{
				nSelectIndex = 0;
				SelectSetting(false);
				SelectTabAction(nSelectTabIndex, false);
                selectAnnouncement.SetActive(true);
                
            }
			else if(this.nSelectIndex == 0)
			{
				// Setting the index to Count - 1 and adding one always exceeds the last index, so
				// Down from the banner lands on row 0 with the scroll reset; 5 packages give 4,
				// then 5, then 0.
				nSelectItemIndex = packages.Count - 1;
				nSelectIndex = 1;
				selectAnnouncement.SetActive(false);
				SelectTabAction(nSelectTabIndex, true);

				this.nSelectItemIndex += 1;
				if (this.nSelectItemIndex > packages.Count - 1)
				{
					this.nSelectItemIndex = 0;
					this.m_goPackageRoot.transform.localPosition = Vector3.zero;
					this.NextItem(true);
					ShowUpDownArrowButton();
				}
				else
				{
					this.NextItem(false);
					ShowUpDownArrowButton();
				}
			}
			else
			{
				this.nSelectItemIndex += 1;

				// Down from the last row moves focus to settings and keeps the index on that row.
				if (this.nSelectItemIndex > packages.Count - 1)
				{
					nSelectIndex = -1;
					nSelectItemIndex = packages.Count - 1;

					SelectSetting(true);
					SelectTabAction(nSelectTabIndex, false);

					UnSelectItem();
					this.m_goPackageRoot.transform.localPosition = Vector3.zero;
				}
				else
				{
					this.NextItem(false);
					ShowUpDownArrowButton();
				}
			}

			SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
		}
		else if(keys.CompareTo("M").Equals(0))
		{
			// Bookmarks toggle only while the list has focus.
			if(nSelectIndex == 0 || nSelectIndex == -1)
			{
				return;
			}
			SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
			this.BookMarkCheck();
		}
		else if(keys.CompareTo("L").Equals(0))
		{
			// L and R cycle tabs through OnChangeMenu.
			OnChangeMenu(true);

			SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
			return;
		}
		else if(keys.CompareTo("R").Equals(0))
		{
			OnChangeMenu(false);

			SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
			return;
		}
		else if(keys.CompareTo("SLR").Equals(0))
		{
			SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
			this.m_nRet = 2;
		}
	}
	#region UI 선택 및 탭 변경
	/// <summary>
	/// Only an active row is highlighted; an index past the row list highlights none.
	/// </summary>
	private void SelectItem()
	{
		// Clears every highlight first, so at most one row stays highlighted.
		this.UnSelectItem();
		
		if (this.nSelectItemIndex < this.prefabPackageItems.Count && prefabPackageItems[this.nSelectItemIndex].gameObject.activeInHierarchy)
		{
            this.prefabPackageItems[this.nSelectItemIndex].SelectItem();
		}
	}

	private void UnSelectItem()
	{
		for (int i = 0; i < this.prefabPackageItems.Count; i++)
		{
			// Inactive rows are skipped.
			if (prefabPackageItems[i].gameObject.activeInHierarchy)
			{
				this.prefabPackageItems[i].UnSelectItem();
			}
		}
	}

	/// <summary>
	/// Focus tints the settings image and spins it; losing focus restores its color, rotation and
	/// scale.
	/// </summary>
	private void SelectSetting(bool select)
	{
        if(select)
		{
			m_imgSetting.color = HexToColor(strSelectColor);

			// 회전 코루틴 실행
			if(clockwise != null)
			{
				StopCoroutine(clockwise);
			}
			clockwise = StartCoroutine(CoClockwise());
		}
		else
		{	
            m_imgSetting.color = Color.white;

			if(clockwise != null)
			{
				StopCoroutine(clockwise);
			}
			m_imgSetting.transform.localRotation = Quaternion.identity;
			m_imgSetting.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}

	/// <summary>
	/// Enlarges the image 1.5 times and turns it 50 degrees per second clockwise until
	/// SelectSetting stops it.
	/// </summary>
	IEnumerator CoClockwise()
	{	
		m_imgSetting.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		
		while(true)
		{
			yield return null;
			m_imgSetting.transform.Rotate(new Vector3(0, 0, -1) * Time.deltaTime * 50);
		}
	}

	private void OnUpAction()
	{
        // Steps focus up on the -1..2 scale, wrapping below -1 to 2.
        this.nSelectIndex -= 1;

		if (this.nSelectIndex < -1)
			this.nSelectIndex = 2;

		// 리스트 크기에 따른 최하단으로 이동
		if (this.nSelectIndex == 2)
		{
			// Jumps to the last row with nine rows in view: 20 packages give index 19, y = 141 ×
			// 11 = 1551, and a window of 11..19.
			this.nSelectItemIndex = this.packages.Count - 1;
			this.m_goPackageRoot.transform.localPosition = new Vector3(0, 141 * (this.nSelectItemIndex - 8), 0);
			nLastTopIndex = nSelectItemIndex - 8;
			nLastBottomIndex = nSelectItemIndex;
		}
		OnSelectIndex();
	}

	private void OnDownAction()
	{
        // Steps focus down; a value of 3 wraps to 0 and values above 3 wrap to -1.
        this.nSelectIndex += 1;

		if (this.nSelectIndex > 3)
            this.nSelectIndex = -1;
		else if (this.nSelectIndex > 2)
            this.nSelectIndex = 0;
        
		// Entering the list starts at row 0 with the window 0..8.
		if (this.nSelectIndex == 2)
		{
			this.nSelectItemIndex = 0;
			this.m_goPackageRoot.transform.localPosition = Vector3.zero;
			nLastTopIndex = 0;
			nLastBottomIndex = 8;
		}
		this.OnSelectIndex();
	}

	private void OnLeftAction()
	{
		// Focus 1 cycles the tab left, wrapping 0 to 2; focus 2 toggles the highlighted row's
		// bookmark by passing the opposite of its current flag.
		if(this.nSelectIndex == 1)
		{
            this.nSelectTabIndex -= 1;
			if (this.nSelectTabIndex < 0)
			{
                this.nSelectTabIndex = 2;
			}

            this.StartCoroutine(this.ChangeTab(this.nSelectTabIndex));
		}
		else if(this.nSelectIndex == 2)
		{
			if (this.prefabPackageItems[this.nSelectItemIndex].gameObject.activeInHierarchy)
			{
				if (this.prefabPackageItems[this.nSelectItemIndex].bookmark)
				{
					this.prefabPackageItems[this.nSelectItemIndex].BookMakrCheck(false, true);
				}
				else
				{
					this.prefabPackageItems[this.nSelectItemIndex].BookMakrCheck(true, true);
				}
			}
		}
	}

	private void OnRightAction()
	{
		// Focus 0 moves to 1; focus 1 cycles the tab right, wrapping 2 to 0; focus 2 toggles the
		// bookmark.
		if(this.nSelectIndex == 0)
		{
			this.nSelectIndex += 1;
		}
		else if(this.nSelectIndex == 1)
		{
			this.nSelectTabIndex += 1;
			if (this.nSelectTabIndex > 2)
			{
                this.nSelectTabIndex = 0;
			}

            this.StartCoroutine(this.ChangeTab(this.nSelectTabIndex));
		}
		else if(this.nSelectIndex == 2)
		{
			if (this.prefabPackageItems[this.nSelectItemIndex].gameObject.activeInHierarchy)
			{
				if (this.prefabPackageItems[this.nSelectItemIndex].bookmark)
				{
					this.prefabPackageItems[this.nSelectItemIndex].BookMakrCheck(false, true);
				}
				else
				{
					this.prefabPackageItems[this.nSelectItemIndex].BookMakrCheck(true, true);
				}
			}
		}
	}

	private void OnChangeMenu(bool left)
	{
        // Moves focus to the list, clears the setting and banner highlights, steps the tab with
        // wraparound in 0..2 and re-sorts through ChangeTab.
        if (left)
		{
			nSelectTabIndex -= 1;
            nSelectIndex = 1;

            SelectSetting(false);
            selectAnnouncement.SetActive(false);

            if (this.nSelectTabIndex < 0)
			{
				this.nSelectTabIndex = 2;
				this.StartCoroutine(this.ChangeTab(this.nSelectTabIndex));
			}
			else
			{
				this.StartCoroutine(this.ChangeTab(this.nSelectTabIndex));
			}
		}
		else
		{
			nSelectTabIndex += 1;
            nSelectIndex = 1;

            SelectSetting(false);
            selectAnnouncement.SetActive(false);

            if (this.nSelectTabIndex > 2)
			{
				this.nSelectTabIndex = 0;
                this.StartCoroutine(this.ChangeTab(this.nSelectTabIndex));
			}
			else
			{
                this.StartCoroutine(this.ChangeTab(this.nSelectTabIndex));
			}
			
		}
	}

	private void BookMarkCheck()
	{
		// Only an active row toggles its bookmark, by passing the opposite of its current flag.
		if (prefabPackageItems[nSelectItemIndex].gameObject.activeInHierarchy)
		{
			if (this.prefabPackageItems[this.nSelectItemIndex].bookmark)
			{
				this.prefabPackageItems[this.nSelectItemIndex].BookMakrCheck(false, true);
			}
			else
			{
				this.prefabPackageItems[this.nSelectItemIndex].BookMakrCheck(true, true);
			}
		}
	}
    
	private void OnSelectIndex()
	{
		// Clears every highlight, then lights what the focus value selects: 0 settings, 1 the
		// current tab without re-sorting, 2 the current row.
		this.SelectSetting(false);
		
		if(this.nSelectIndex != 2)
		{
            // ChangeTab(-1) and ChangeTab(-2) only wait a frame and exit.
            StartCoroutine(ChangeTab(-1));
		}
		else
		{
            StartCoroutine(ChangeTab(-2));
		}
		
		this.UnSelectItem();
		
		if (this.nSelectIndex == 0)
		{
			this.SelectSetting(true);
		}
		else if (this.nSelectIndex == 1)
		{
			this.StartCoroutine(this.ChangeTab(this.nSelectTabIndex, false));
		}
		else if (this.nSelectIndex == 2)
		{
			this.SelectItem();
		}
	}
	#endregion
	#endregion

    public int Proc()
	{
		// Polled by the caller; the value stays until something here overwrites it.
		return this.m_nRet;
    }
    
	private IEnumerator ChangeTab(int sort, bool change = true)
	{
		// The first yield delays the change by one frame, and -1 or -2 then exit with no change.
		yield return null;

        if (sort == -1)
            yield break;

		if(sort == -2)
            yield break;
        
        // Shows only the chosen tab's background.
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
        // A second frame passes before PackageManager sorts by the tab index; change is false only
        // from OnSelectIndex, which lights the tab without re-sorting.
        yield return null;
		if(change == true)
		{
			this.StartCoroutine(Singleton<PackageManager>.Instance.SortPackageList(sort));
		}
	}

	/// <summary>
	/// 16진수 컬러코드 변환
	/// </summary>
	public Color HexToColor(string hex)
	{
		// Needs at least eight hex digits in RRGGBBAA order, e.g. "FF000080" gives (255, 0, 0,
		// 128). A shorter string throws ArgumentOutOfRangeException, non-hex digits throw
		// FormatException, and characters past the eighth are ignored.
		byte r = byte.Parse(hex.Substring(0,2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), NumberStyles.HexNumber);
		byte a = byte.Parse(hex.Substring(6,2), NumberStyles.HexNumber);

		// Color32 converts implicitly to Color, scaling each byte to 0..1.
		return new Color32(r,g,b,a);
	}
    
	/// <summary>
	/// 패키지 실행 체크 이미지 실행(로컬)
	/// </summary>
	public void PackageCheck(bool start, string txt)
	{
		// true shows the overlay through CoLoadingProgess with txt, or strIsRunContent if txt is
		// null; false clears the loop flag so a running spinner ends and hides the overlay.
		bIsCheckRun = start;
		if(bIsCheckRun == true)
		{
			if(txt == null)
			{
				m_goRunText.text = this.strIsRunContent;
			}
			else
			{
				m_goRunText.text = txt;
			}

			// Restarting instead of adding keeps one spinner.
			if (this.coLoadingProgess != null)
			{
				this.StopCoroutine (this.coLoadingProgess);
			}
			this.coLoadingProgess = this.StartCoroutine(this.CoLoadingProgess());
		}
		else 
		{
			// Hides directly only when no spinner was ever started; after that the coroutine does
			// the hiding.
			if(this.coLoadingProgess == null)
				this.m_goPackageCheck.SetActive(false);	
		}
	}

    public void DelayPackageCheck(bool v, string p)
    {
        // Debounces: each call cancels the pending timer, so only the last call within 3 s
        // applies.
        if (this.coCheckTimer != null)
        {
            this.StopCoroutine(this.coCheckTimer);
        }
        this.coCheckTimer = this.StartCoroutine(this.CheckTimer(3f, v, p));
    }

    private IEnumerator CheckTimer(float time, bool v, string p)
    {
        float ftime = 0f;
        // Counts scaled frame time, so a timeScale of 0 holds the timer.
        while (ftime< time)
        {
            ftime += Time.deltaTime;
            yield return null;
        }
        this.PackageCheck(v, p);
    }
    
	private IEnumerator CoLoadingProgess()
	{	
        // Spins the overlay image 300 degrees per second clockwise while bIsCheckRun holds, then
        // hides the overlay.
        this.m_goPackageCheck.SetActive(true);
		while (bIsCheckRun == true)
		{
            m_goLodingImage.transform.Rotate(0f, 0f, -300 * Time.deltaTime);
            yield return null;
		}
        this.m_goPackageCheck.SetActive(false);

        // Ending a check restarts the connectivity loop and the notice fetch.
        StartCoroutine(Notice_Internet_Check_Loading());
    }

    /// <summary>
    /// 선택한 패키지 런 에러 공지
    /// </summary>
    public void SetRunErrorNotice()
    {
		// Hides the panel and shows the notice page with strRunError, button layout 0 and
		// COMMANDPOST as the state to return to, reporting the choice to NoticeButtonSelect.
		this.SetActive (false);
		Singleton<LauncherUINoticePage>.Instance.StartShow(false);
		Singleton<LauncherUINoticePage>.Instance.SetNoticeText(this.strRunError);
		Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
		Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.COMMANDPOST);
		Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(this.NoticeButtonSelect);
    }

	/// <summary>
	/// 에러 공지 상태 변경 콜백 함수
	/// </summary>
	private void NoticeButtonSelect(int select)
	{
		// Only 10 reopens the panel, and SetActive then restarts the connectivity loop.
		if (select == 10)
		{
			this.SetActive (true);
		}
	}

	/// <summary>
	/// 세 개의 탭 전환 출력 이벤트
	/// </summary>
	private void SelectTabAction(int k, bool on)
	{
		// Turns every tab Off, then lights tab k when on is true; k must be 0..2 in that case.
		for (int i = 0; i < 3; i++)
		{
			m_gosTabOn[i].SetActive(false);
			m_gosTabOff[i].SetActive(true);
		}

		if(on == true)
		{
			m_gosTabOn[k].SetActive(true);
			m_gosTabOff[k].SetActive(false);
		}

		ShowUpDownArrowButton();
	}

	private void ShowUpDownArrowButton()
	{
		// Runs as a coroutine, so the check reads the position one frame later, after pending
		// moves.
		StartCoroutine (CheckPosition ());
	}

	private IEnumerator CheckPosition()
	{
		// 백그라운드 에러 발생 여부 방지용
		yield return null;

		// A tolerance of 10 units decides top and bottom: with height 2000, y = 5 counts as top,
		// 1995 as bottom, and 1000 shows both arrows.
		float pos = m_goPackageRoot.transform.localPosition.y;
		float height = m_goPackageRoot.transform.GetComponent<RectTransform>().sizeDelta.y;

		if (pos <= 10) // 최상단
		{
			// 위만 끄고끄고
			if (m_gosArrowButtons [0].activeSelf == true)
			{
				m_gosArrowButtons [0].SetActive (false);
			}

			// At the top, the down arrow appears only with ten or more packages.
			if (packages.Count < 10)
			{
				if (m_gosArrowButtons [1].activeSelf == true)
				{
					m_gosArrowButtons [1].SetActive (false);
				}
			}
			else
			{
				if (m_gosArrowButtons [1].activeSelf == false)
				{
					m_gosArrowButtons [1].SetActive (true);
				}
			}
		}
		else if (pos >= height - 10) // 최하단
		{
			// At the bottom, only the up arrow shows.
			if (m_gosArrowButtons [1].activeSelf == true)
			{
				m_gosArrowButtons [1].SetActive (false);
			}

			if (m_gosArrowButtons [0].activeSelf == false)
			{
				m_gosArrowButtons [0].SetActive (true);
			}
		}
		else
		{
			if (m_gosArrowButtons [0].activeSelf == false)
			{
				m_gosArrowButtons [0].SetActive (true);
			}

			if (m_gosArrowButtons [1].activeSelf == false)
			{
				m_gosArrowButtons [1].SetActive (true);
			}
		}
	}
}
