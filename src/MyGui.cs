/*
 * Looks up UI objects by name. GetAnchor starts from the "UI Root" object, and GetCtrl searches
 * each window in MySync.DataSync.s_listUI until one has the named child. The typed getters take
 * the component they need from GetCtrl's result without checking it for null, so the name must
 * resolve.
 */
using UnityEngine;

/// <summary>
/// Finds the UI: the anchors under "UI Root", and controls by name in the windows recorded by
/// MySync.DataSync.RecordUI, the newest window first. There is no art, so atlases are not loaded.
/// </summary>
public static class MyGui
{
    public enum eUI
    {
        BATTLE,
        BATTLE_FIELD,
    }

    public static GameObject GetAnchor(string name)
    {
        return NGUITools.FindChild(GameObject.Find("UI Root"), name).gameObject;
    }

    public static GameObject GetCtrl(string name)
    {
        // Walking backwards lets the latest window win a name clash: with windows [A, B] both
        // holding "btnOk", B's control is returned.
        for (int i = MySync.DataSync.s_listUI.Count - 1; i >= 0; --i)
        {
            Transform wnd = MySync.DataSync.s_listUI[i];
            // Unity's bool check is false for destroyed windows, so stale entries are passed over
            // instead of searched.
            if (!wnd)
            {
                continue;
            }
            Transform ctrl = FindChildEx(wnd.gameObject, name);
            if (ctrl != null)
            {
                return ctrl.gameObject;
            }
        }
        // No recorded window has the control.
        return null;
    }

    public static UILabel GetLabel(string name)
    {
        return GetCtrl(name).GetComponent<UILabel>();
    }

    public static UISprite GetSprite(string name)
    {
        return GetCtrl(name).GetComponent<UISprite>();
    }

    public static UISlider GetSlider(string name)
    {
        return GetCtrl(name).GetComponent<UISlider>();
    }

    public static UIButton GetButton(string name)
    {
        return GetCtrl(name).GetComponent<UIButton>();
    }

    public static UITexture GetTexture(string name)
    {
        return GetCtrl(name).GetComponent<UITexture>();
    }

    public static UIGrid GetGrid(string name)
    {
        return GetCtrl(name).GetComponent<UIGrid>();
    }

    public static Transform FindChildEx(GameObject parent, string name)
    {
        return NGUITools.FindChild(parent, name);
    }

    public static void SetSprite(UISprite sprite, string atlas, string spriteName)
    {
        NGUITools.SetSprite(sprite, atlas, spriteName);
    }

    public static void SetSpriteEx(UISprite sprite, string bundle, string atlas, string spriteName)
    {
        NGUITools.SetSprite(sprite, atlas, spriteName);
    }

    public static void LoadAtlasTex(string name)
    {
    }

    public static void ClearAtlasRes(string name)
    {
    }
}
