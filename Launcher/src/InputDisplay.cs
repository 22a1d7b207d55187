/*
 * Marks input points on the UI by spawning "Prefab/Bullet" instances under the "InputDisplay"
 * object. It can hide the newest one after a delay or destroy them all.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InputDisplay : SingletonA<InputDisplay>
{
    GameObject m_goInputDisplay = null;
    GameObject m_goBulletPrefab = null;
    float m_fScale = 0.0f;
    Vector2 m_vec;

    WaitForSeconds wait = new WaitForSeconds(0.2f);
    InputDisplay()
    {
        RectTransform rt = GameObject.Find("Canvas").GetComponent<RectTransform>();
        // Canvas units per screen pixel; a 960-wide canvas on a 1920-pixel screen gives 0.5.
        m_fScale = rt.rect.width / Screen.width;

        m_goInputDisplay = GameObject.Find("InputDisplay");
        m_goBulletPrefab = Resources.Load<GameObject>("Prefab/Bullet");
    }
    public void Release()
    {

    }
    public void Clear()
    {
        MHGameObjectManager.AllChildDestroy(m_goInputDisplay);
    }

    public void Display(float fPointX, float fPointY)
    {
        // Moves the origin to the screen center, then scales. With the numbers above, x=1440 gives
        // (1440-960)*0.5=240. Screen.width/2 is integer division.
        m_vec.x = (fPointX - Screen.width / 2) * m_fScale;
        m_vec.y = (fPointY - Screen.height / 2) * m_fScale;

        MHGameObjectManager.CreateGameObject(m_goInputDisplay, m_goBulletPrefab, m_vec);
    }

    public IEnumerator HideObjcet(WaitForSeconds wait = null)
    {
        if (wait == null)
            wait = this.wait;

        // Takes the last child in sibling order before waiting. With no children it ends at once.
        // The null check covers the child being destroyed during the wait, for example by Clear.
        int count = m_goInputDisplay.transform.childCount;

        if(  count > 0)
        {
            GameObject gobject = m_goInputDisplay.transform.GetChild(count - 1).gameObject;
            yield return wait;

            if (gobject != null)
            {
                gobject.SetActive(false);
            }
        }
        else
        {
            yield break;
        }
    }
}
