/*
 * Polls mouse button 0 once per frame and reports it as touch phases. A press records the position
 * and fires began. Holding the button fires moved only when the position differs from the last one
 * recorded. Release fires ended.
 */
using UnityEngine;

/// <summary>
/// Mouse button 0 as touches: its press, drag and release reach the registered callbacks as
/// began, moved and ended with the screen position.
/// </summary>
public class MHTouchesEvent : Singleton<MHTouchesEvent>
{
    public delegate void OnCallbackTouch(float x, float y);

    event OnCallbackTouch CallbackTouchBegan;
    event OnCallbackTouch CallbackTouchMoved;
    event OnCallbackTouch CallbackTouchEnded;

    private Vector3 m_vecLast;

    public void SetCallbackTouchBegan(OnCallbackTouch callback)
    {
        // Assigning with = replaces any earlier callback, so each phase has at most one listener.
        CallbackTouchBegan = callback;
    }

    public void SetCallbackTouchMoved(OnCallbackTouch callback)
    {
        CallbackTouchMoved = callback;
    }

    public void SetCallbackTouchEnded(OnCallbackTouch callback)
    {
        CallbackTouchEnded = callback;
    }

    private void Update()
    {
        Vector3 pos = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            // Seeding the last position on press means moved fires only once the pointer leaves
            // the press point.
            m_vecLast = pos;
            if (CallbackTouchBegan != null)
                CallbackTouchBegan(pos.x, pos.y);
        }
        else if (Input.GetMouseButton(0))
        {
            if (pos != m_vecLast)
            {
                m_vecLast = pos;
                if (CallbackTouchMoved != null)
                    CallbackTouchMoved(pos.x, pos.y);
            }
        }
        // This is a separate if rather than else, so a press and a release in the same frame fire
        // both began and ended.
        if (Input.GetMouseButtonUp(0))
        {
            if (CallbackTouchEnded != null)
                CallbackTouchEnded(pos.x, pos.y);
        }
    }
}
