using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the main menu's package list (on the Prefab/UserPackageGame row): one installed
/// package's title, its bookmark icon, the alternating background and the highlight; a tap or S
/// on it runs the package.
/// </summary>
public class PrefabPackageItem : MonoBehaviour
{
    public int index { get; private set; }
    public bool bookmark { get; private set; }
    public string strName { get; private set; }

    private Text m_textTitle;
    private Image m_imgBookmark;
    private Image m_imgBackground;
    private GameObject m_goSelect;

    private Sprite[] bookmarkImages;
    private Sprite[] backgroundImages;

    /// <summary>
    /// The page's first call on a new row (made under a list that may be hidden, so before any
    /// Awake): finds the row's parts. bookmarkImages: 0 on, 1 off; backgroundImages: the two
    /// alternating backgrounds.
    /// </summary>
    public void SetSprite(Sprite[] bookmarkImages, Sprite[] backgroundImages)
    {
        m_textTitle = transform.Find("Title Text").GetComponent<Text>();
        m_imgBookmark = transform.Find("Bookmark Image").GetComponent<Image>();
        m_imgBackground = GetComponent<Image>();
        m_goSelect = transform.Find("Select Image").gameObject;
        this.bookmarkImages = bookmarkImages;
        this.backgroundImages = backgroundImages;
    }

    public void ResetItem()
    {
        strName = null;
        m_goSelect.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the package at position index of the list. The rows stand one scroll step
    /// (LauncherUICommandPost.vector3Move) apart below the list root, as the list's layout places
    /// them.
    /// </summary>
    public void SetItem(int index, PackageInformation info)
    {
        this.index = index;
        strName = info.name;
        m_textTitle.text = info.title ?? info.name;
        BookMakrCheck(info.bookmark, false);
        transform.localPosition = -Singleton<LauncherUICommandPost>.Instance.vector3Move * index;
        gameObject.SetActive(true);
    }

    public void SelectItem()
    {
        m_goSelect.SetActive(true);
    }

    public void UnSelectItem()
    {
        m_goSelect.SetActive(false);
    }

    public void SetBackground(int n)
    {
        m_imgBackground.sprite = backgroundImages[n];
    }

    /// <summary>
    /// Sets the bookmark and its icon; save keeps it with the installed package.
    /// </summary>
    public void BookMakrCheck(bool bookmark, bool save)
    {
        this.bookmark = bookmark;
        m_imgBookmark.sprite = bookmarkImages[bookmark ? 0 : 1];
        if (save)
        {
            Singleton<PackageManager>.Instance.SetBookmark(strName, bookmark);
        }
    }

    public void RunItem()
    {
        Singleton<PackageManager>.Instance.RunItem(strName);
    }
}
