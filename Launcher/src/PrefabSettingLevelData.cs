using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level row of LevelSettingPage (on the Prefab/Level Prefab row): the level's name, its point
/// threshold stepped by the Minus and Plus buttons within its range (the neighbouring levels'
/// points; an upper bound of 0 is none), and the highlight.
/// </summary>
public class PrefabSettingLevelData : MonoBehaviour
{
    // The rows stand this far apart below the level content, as its layout places them.
    private const float fRowHeight = 87f;

    private int m_nIndex;
    private int m_nValue;
    private int m_nStep;
    private int m_nMin;
    private int m_nMax;

    private Text m_textName;
    private Text m_textValue;
    private GameObject m_goSelect;
    private GameObject m_goMinus;
    private GameObject m_goPlus;

    private void FindParts()
    {
        m_textName = transform.Find("Level Name Text").GetComponent<Text>();
        m_textValue = transform.Find("Level Value Text").GetComponent<Text>();
        m_goSelect = transform.Find("Select Image").gameObject;
        m_goMinus = transform.Find("Level Button Minus").gameObject;
        m_goPlus = transform.Find("Level Button Plus").gameObject;
    }

    /// <summary>
    /// Level index (0 to 29) with its points and the step of one press. The buttons take the
    /// names LevelSettingPage.UIOnClick reads: "Level Button Minus i", "Level Button Plus i".
    /// </summary>
    public void SetName(int index, int value, int step)
    {
        // The page's first call on a new row, which may be made under a hidden panel (so before
        // any Awake): the row's parts are found here.
        if (m_textName == null)
        {
            FindParts();
        }
        m_nIndex = index;
        m_nStep = step;
        m_nValue = value;
        m_textName.text = string.Format("LEVEL {0}", index + 1);
        m_textValue.text = value.ToString();
        m_goMinus.name = string.Format("Level Button Minus {0}", index);
        m_goPlus.name = string.Format("Level Button Plus {0}", index);
        transform.localPosition = new Vector3(0f, -fRowHeight * index, 0f);
    }

    public void SetRange(int min, int max)
    {
        m_nMin = min;
        m_nMax = max;
    }

    /// <summary>
    /// The range from the neighbouring rows' current points: the previous level's (0 for the
    /// first) to the next level's (0, none, for the last).
    /// </summary>
    public void SetRangeUpdate()
    {
        PrefabSettingLevelData[] rows = Singleton<LevelSettingPage>.Instance.prefabSettingLevelDatas;
        m_nMin = m_nIndex == 0 ? 0 : rows[m_nIndex - 1].GetValue();
        m_nMax = m_nIndex == rows.Length - 1 ? 0 : rows[m_nIndex + 1].GetValue();
    }

    public int GetValue()
    {
        return m_nValue;
    }

    public void UpValue()
    {
        SetRangeUpdate();
        SetValue(m_nValue + m_nStep);
    }

    public void DownValue()
    {
        SetRangeUpdate();
        SetValue(m_nValue - m_nStep);
    }

    public void Select(bool select)
    {
        m_goSelect.SetActive(select);
    }

    public void SetActive(bool bIsActive)
    {
        gameObject.SetActive(bIsActive);
    }

    private void SetValue(int value)
    {
        if (value < m_nMin)
        {
            value = m_nMin;
        }
        if (m_nMax > 0 && value > m_nMax)
        {
            value = m_nMax;
        }
        m_nValue = value;
        m_textValue.text = value.ToString();
    }
}
