// Stand-in for NGUI's widgets and helpers: UIWidget, UILabel, UISprite, UIAtlas, UITexture, UISlider, UIButton, UIPanel,
// UIDrawCall, UIToggle, UIGrid, UICamera, RealTime. No drawing: they only hold the values the game sets and reads.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100, height = 100;
    public float alpha { get { return color.a; } set { color.a = value; } }
    public GameObject cachedGameObject => gameObject;
}

public class UILabel : UIWidget { public string text = ""; }

public class UISprite : UIWidget
{
    public string spriteName = "";
    public UIAtlas atlas = UIAtlas.Get("");
}

// An atlas asset by name, with a blank material texture.
public class UIAtlas : Object
{
    static readonly Dictionary<string, UIAtlas> s_atlases = new Dictionary<string, UIAtlas>();
    public Material spriteMaterial;

    public static UIAtlas Get(string name)
    {
        if (!s_atlases.TryGetValue(name, out UIAtlas atlas))
        {
            Material m = new Material { name = name, mainTexture = new Texture { width = 128, height = 128 } };
            s_atlases[name] = atlas = new UIAtlas { name = name, spriteMaterial = m };
        }
        return atlas;
    }
}

public class UITexture : UIWidget { public Texture mainTexture; }

public class UISlider : MonoBehaviour
{
    [SerializeField] float mValue = 1f;
    public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
    float mTarget = -1f;
    // Game addition: the bar moves to progress, two whole bars a second.
    public void PlayAnimateBg(float progress) { mTarget = Mathf.Clamp01(progress); }
    void Update()
    {
        if (mTarget < 0f) return;
        float step = 2f * Time.deltaTime;
        value = Mathf.Abs(mTarget - mValue) <= step ? mTarget : mValue + Mathf.Sign(mTarget - mValue) * step;
        if (mValue == mTarget) mTarget = -1f;
    }
}

public class UIButton : MonoBehaviour { public bool isEnabled = true; }
public class UIDrawCall : MonoBehaviour { public enum Clipping { None, SoftClip } }

public class UIPanel : MonoBehaviour
{
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector4 baseClipRegion;
    public Transform cachedTransform => transform;
}

// Game addition: the Lua the toggle's action runs (read by the guide).
public class UIToggle : MonoBehaviour { public string functionLua = ""; }

public class UIGrid : MonoBehaviour
{
    // Game addition: the index-th item (child) of the grid, or null.
    public Transform GetItem(int index) { var c = transform.m_children; return index >= 0 && index < c.Count ? c[index] : null; }
}

// currentCamera is set by the host (the camera the UI is seen through).
public class UICamera : MonoBehaviour { public static Camera currentCamera; }
public class RealTime : MonoBehaviour { public static float time => Time.realtimeSinceStartup; }
