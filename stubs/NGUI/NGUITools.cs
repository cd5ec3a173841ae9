// Stand-in for NGUI's NGUITools (with the game's additions) and the host's way to click/press a control.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    // A copy of prefab under parent, keeping the prefab's local position/rotation/scale; takes the parent's layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
        }
        return go;
    }

    // Moves child under parent, keeping its local position/rotation/scale.
    public static void SetChild(GameObject parent, GameObject child) { child.transform.SetParent(parent == null ? null : parent.transform, false); }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform) SetLayer(child.gameObject, layer);
    }

    public static void Destroy(Object obj) { Object.Destroy(obj); }

    // The first descendant (depth first, inactive ones too) with that name.
    public static Transform FindChild(GameObject go, string name)
    {
        foreach (Transform child in go.transform)
        {
            Transform found = child.name == name ? child : FindChild(child.gameObject, name);
            if (found != null) return found;
        }
        return null;
    }

    // Plays from the start every tweener of that group on go and under it.
    public static void PlayGroupTween(GameObject go, int group)
    {
        foreach (UITweener tw in go.GetComponentsInChildren<UITweener>(true))
            if (tw.tweenGroup == group) { tw.Play(true); tw.ResetToBeginning(); }
    }

    // Stops every tweener on go and under it; reset puts them back to their start, else they keep their factor.
    public static void StopUITween(GameObject go, bool reset)
    {
        foreach (UITweener tw in go.GetComponentsInChildren<UITweener>(true))
        {
            if (reset) tw.ResetToBeginning();
            tw.enabled = false;
        }
    }

    public static void SetSprite(UISprite sprite, string atlas, string spriteName) { sprite.atlas = UIAtlas.Get(atlas); sprite.spriteName = spriteName; }

    public static T[] ToArray<T>(IEnumerable list)
    {
        if (list == null) return null;
        List<T> result = new List<T>();
        foreach (object item in list) result.Add((T)item);
        return result.ToArray();
    }

    public static T AddMissingComponent<T>(this GameObject go) where T : Component { return go.GetComponent<T>() ?? go.AddComponent<T>(); }

    // No particles are rendered.
    public static void PlayAllParticle(this GameObject go) { }

    // Host side: what a touch on the control sends (only to an active GameObject, as NGUI's events).
    public static void Click(GameObject go) { go.SendMessage("OnClick"); }
    public static void Press(GameObject go, bool pressed) { go.SendMessage("OnPress", pressed); }
    public static void LongPress(GameObject go) { go.SendMessage("OnLongPress"); }
}
