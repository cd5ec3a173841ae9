using UnityEngine;

/// <summary>
/// Runs a control's Lua: functionLua on a click (or on the release when trigger is OnRelease) and
/// functionLuaLongPress on a long press, only while enabled.
/// </summary>
public class UIMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnRelease,
    }

    public Trigger trigger = Trigger.OnClick;
    public string functionLua;
    public string functionLuaLongPress;

    void OnClick()
    {
        if (trigger == Trigger.OnClick)
        {
            Run(functionLua);
        }
    }

    void OnPress(bool isPressed)
    {
        if (!isPressed && trigger == Trigger.OnRelease)
        {
            Run(functionLua);
        }
    }

    void OnLongPress()
    {
        Run(functionLuaLongPress);
    }

    void Run(string lua)
    {
        if (enabled && !string.IsNullOrEmpty(lua))
        {
            LuaSystem.Instance().DoString(lua);
        }
    }
}
