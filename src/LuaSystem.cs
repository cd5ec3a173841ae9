using System;
using System.Collections.Generic;
using System.IO;
using UniLua;
using UnityEngine;

/// <summary>
/// The game's one Lua state: the base libraries, the DataMgr library, the C# functions the UI's Lua
/// strings call, and every script of res/lua, run once at start.
/// </summary>
public class LuaSystem
{
    static LuaSystem s_Instance;
    static Dictionary<string, GameObject> s_Windows = new Dictionary<string, GameObject>();
    ILuaState m_Lua;

    public static LuaSystem Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = new LuaSystem();
        }
        return s_Instance;
    }

    LuaSystem()
    {
        m_Lua = LuaAPI.NewState();
        m_Lua.L_OpenLibs();
        m_Lua.L_RequireF(LuaDataMgrLib.LIB_NAME, LuaDataMgrLib.OpenLib, true);
        m_Lua.Pop(1);

        // The guide's pointer prefixes a control's Lua with SaveRookie() (save the step) or
        // appends GuideClick() (go on to the next node).
        RegisterFunction("SaveRookie", SaveRookie);
        RegisterFunction("GuideClick", GuideClick);
        RegisterFunction("BattleHeadClick", BattleHeadClick);
        // The OK of the tutorial picture (window_guide) and the tap on the typed help (window_guiderole).
        RegisterFunction("RookieOK", l => { UIImgRookie.Instance.OnOK(); return 0; });
        RegisterFunction("RookieHelpClick", l => { UIRookieHelp.OnClick(); return 0; });
        RegisterFunction("ShowWindow", ShowWindow);

        string[] files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "res", "lua"), "*.lua");
        Array.Sort(files, StringComparer.Ordinal);
        for (int i = 0; i < files.Length; ++i)
        {
            m_Lua.L_DoString(File.ReadAllText(files[i]));
        }
    }

    public int CallFunction_II_RetI(string func, int a, int b)
    {
        m_Lua.GetGlobal(func);
        m_Lua.PushInteger(a);
        m_Lua.PushInteger(b);
        m_Lua.Call(2, 1);
        int ret = m_Lua.ToInteger(-1);
        m_Lua.Pop(1);
        return ret;
    }

    /// <summary>
    /// A Lua error comes out as MoonSharp's ScriptRuntimeException.
    /// </summary>
    public void DoString(string lua)
    {
        m_Lua.L_DoString(lua);
    }

    public void RegisterFunction(string name, CSharpFunctionDelegate f)
    {
        m_Lua.PushCSharpFunction(f);
        m_Lua.SetGlobal(name);
    }

    static int SaveRookie(ILuaState lua)
    {
        Rookie.SaveRookie();
        return 0;
    }

    static int GuideClick(ILuaState lua)
    {
        Rookie.OnClick();
        return 0;
    }

    /// <summary>
    /// ShowWindow(name, text) opens the window res/atlas/name under the front anchor with its label
    /// showing text; ShowWindow(name) hides it.
    /// </summary>
    static int ShowWindow(ILuaState lua)
    {
        string name = lua.L_CheckString(1);
        GameObject wnd;
        if (!s_Windows.TryGetValue(name, out wnd) || !wnd)
        {
            wnd = NGUITools.AddChild(MyGui.GetAnchor("Front_NormalCenter"), WWWLoader.Instance().GetResource<GameObject>("atlas", name));
            s_Windows[name] = wnd;
        }
        wnd.SetActive(lua.GetTop() > 1);
        if (lua.GetTop() > 1)
        {
            wnd.GetComponentInChildren<UILabel>().text = lua.L_CheckString(2);
        }
        return 0;
    }

    static int BattleHeadClick(ILuaState lua)
    {
        MBUIBattle.Instance.OnClick(lua.L_CheckInteger(1));
        return 0;
    }
}
