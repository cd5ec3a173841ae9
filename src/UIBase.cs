using UnityEngine;

/// <summary>
/// A window: its root object, built by Init and refreshed by Update.
/// </summary>
public class UIBase
{
    protected GameObject mWnd;

    public virtual void Init()
    {
    }

    public virtual void Update()
    {
    }
}
