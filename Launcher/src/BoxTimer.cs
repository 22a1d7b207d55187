/*
 * Drives a box indicator on screen. While it runs, a coroutine moves a square glyph between
 * positions in the "BoxTimerText" text every 0.1 seconds. Stopping either hides the text or shows
 * a red "UP" until other code clears the up-view flag. StartBoxTimer must be called before
 * StopBoxTimer, because stopping uses the enumerator that the start stored. The timer itself only
 * ever sets bIsUpView to true, and TimerEnd waits for it to become false.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class BoxTimer : Singleton<BoxTimer>
{

    Text m_txTimer = null;
    int m_nPreviousTime = -1;
    IEnumerator m_ieTimer = null;
    bool bIsUpView = false;
    bool bUseUp = true; // UP 사용 유무 
    bool bIsRunLock = false;
    /// <summary>
    /// Parses an RRGGBBAA string two hex digits at a time; for example "FF000080" gives r=255, g=0,
    /// b=0, a=128. A string shorter than eight characters makes Substring throw.
    /// </summary>
    Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        byte a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
        return new Color32(r, g, b, a);
    }
    #region SettingFunc

    public void StartBoxTimer(bool bIsClickRun = false)
    {
        // A click run stops without the UP display; any other run shows it on stop.
        bIsRunLock = bIsClickRun;
        // A click run sets bUseUp to false so the stop hides the text straight away; any other run
        // sets it to true.
        if (bIsClickRun) // Click하고 몇초동안 타이머 흘러가는 경우
        {
            bUseUp = false;
        }
        else
        {
            bUseUp = true;
        }
        m_ieTimer = TimerRun();
        if (m_txTimer == null)
        {
            // The text is found once and cached for later runs.
            m_txTimer = GameObject.Find("BoxTimerText").GetComponent<Text>();
        }
        m_txTimer.gameObject.SetActive(true);
        StartCoroutine(m_ieTimer);
    }
    public void SetRunLock(bool bIsRunLock)
    {
        this.bIsRunLock = bIsRunLock;
    }
    public bool GetRunLock()
    {
        return bIsRunLock;
    }
    // 타이머 종료
    public void StopBoxTimer()
    {
        StopCoroutine(m_ieTimer);
        StartCoroutine(TimerEnd());
    }
    public bool IsUpView()
    {
        return bIsUpView;
    }

    public void SetUpView(bool bRun)
    {
        bIsUpView = bRun;
    }

    #endregion
    #region RunTimer
    IEnumerator TimerRun()
    {
        bIsUpView = true;
        m_txTimer.color = HexToColor("D1D1D1FF");
        while (true)
        {
            // Integer Random.Range leaves out the upper bound, so the draws are 0 through 4. A
            // draw equal to the previous one is redrawn at once, without waiting, so each
            // 0.1-second step shows a new position.
            int random = UnityEngine.Random.Range(0, 5);
            if (m_nPreviousTime != random)
            {
                m_nPreviousTime = random;
                switch (random)
                {
                    case 0: m_txTimer.text = "■       ";
                        break;
                    case 1: m_txTimer.text = "■";
                        break;
                    case 2: m_txTimer.text = "       ■";
                        break;
                    case 3: m_txTimer.text = "\r\n■       ";
                        break;
                    case 4: m_txTimer.text = "\r\n■";
                        break;
                    case 5: m_txTimer.text = "\r\n       ■";
                        break;
                    default: break;
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
    #endregion
    #region TimerEnd
    public void ChangeColor()
    {
        // Uses the same red that TimerEnd applies, without changing the text.
        m_txTimer.color = HexToColor("DB1A1AFF");
    }
    IEnumerator TimerEnd()
    {
        if (bUseUp)
        {
            m_txTimer.color = HexToColor("DB1A1AFF");
            m_txTimer.text = "UP";
            // Checks once per frame; "UP" stays on screen until something calls SetUpView(false).
            while (bIsUpView)
            {
                yield return null;
            }
            m_txTimer.gameObject.SetActive(false);
        }
        else
        {
            m_txTimer.gameObject.SetActive(false);
        }
    }
    #endregion
}
