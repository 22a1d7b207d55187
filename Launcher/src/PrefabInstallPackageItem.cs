using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the package manager page (on the Prefab/UserInstallPackageGame row): one package of
/// the server's list with its title, version and size, an Install or Uninstall icon, the
/// alternating background and the highlight.
/// </summary>
public class PrefabInstallPackageItem : MonoBehaviour
{
    public int index { get; private set; }
    public bool install { get; private set; }
    public string strName { get; private set; }

    private Text m_textTitle;
    private Text m_textVersion;
    private Text m_textSize;
    private Image m_imgInstall;
    private Image m_imgBackground;
    private GameObject m_goSelect;

    private Sprite[] installImages;
    private Sprite[] backgroundImages;

    /// <summary>
    /// The page's first call on a new row (made under a list that may be hidden, so before any
    /// Awake): finds the row's parts. installImages: 0 Install, 1 Uninstall; backgroundImages:
    /// the two alternating backgrounds.
    /// </summary>
    public void SetSprite(Sprite[] installImages, Sprite[] backgroundImages)
    {
        m_textTitle = transform.Find("Title Text").GetComponent<Text>();
        m_textVersion = transform.Find("Version Text").GetComponent<Text>();
        m_textSize = transform.Find("Size Text").GetComponent<Text>();
        m_imgInstall = transform.Find("Install Image").GetComponent<Image>();
        m_imgBackground = GetComponent<Image>();
        m_goSelect = transform.Find("Select Image").gameObject;
        this.installImages = installImages;
        this.backgroundImages = backgroundImages;
    }

    public void ResetItem()
    {
        strName = null;
        m_goSelect.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the package at position index of the list, one scroll step
    /// (LauncherUIPackageManagerPage.vector3Move) apart below the list root.
    /// </summary>
    public void SetItem(int index, PackageInstallInformation info)
    {
        this.index = index;
        strName = info.name;
        install = info.install;
        m_textTitle.text = info.title ?? info.name;
        m_textVersion.text = info.version;
        m_textSize.text = string.Format("{0:0.0} MB", info.size / 1048576.0);
        m_imgInstall.sprite = installImages[install ? 1 : 0];
        transform.localPosition = -Singleton<LauncherUIPackageManagerPage>.Instance.vector3Move * index;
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
    /// The confirmed action: installs (true) or uninstalls (false) this package through the
    /// update page.
    /// </summary>
    public void InstallCheck(bool install)
    {
        Singleton<LauncherUIUpdatePage>.Instance.InstallPackageItem(strName, MHFileManager.GetPath(strName), false, install);
    }
}
