using UnityEngine;

/// <summary>
/// Raises windowResizeEvent when the screen width or height changes (resolution or rotation).
/// </summary>
public class EVRONIAWindowChange : EVRONIAObject
{
    public OnWindowResize windowResizeEvent;

    protected int m_width;
    protected int m_height;

    protected override void onAwake()
    {
        base.onAwake();
        m_width = Screen.width;
        m_height = Screen.height;
    }

    void Update()
    {
        if (Screen.width == m_width && Screen.height == m_height)
            return;
        m_width = Screen.width;
        m_height = Screen.height;
        if (windowResizeEvent != null)
            windowResizeEvent();
    }
}
