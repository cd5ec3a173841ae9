/*
 * Displays one tutorial step from a BattleRookieAttr record. The title and description are set at
 * once, while the picture loads asynchronously and the window only turns on once it arrives.
 * OnOpen builds the window on first use, and OnOK releases the picture, reports to Rookie and
 * hides the window.
 */
using UnityEngine;

//每一步骤信息
/// <summary>
/// Step window: shows one tutorial step's title, description and picture, and reports back to
/// Rookie when confirmed.
/// </summary>
class UIImgRookie : UIBase {
    Transform mTrans;
    UILabel mTitle;
    UILabel mDesc;
    UITexture mTexture;

    static UIImgRookie s_Instance;
    public static UIImgRookie Instance {
        get {
            if (s_Instance == null) {
                s_Instance = new UIImgRookie();
            }
            return s_Instance;
        }
    }

    MB.BattleRookieAttr mRookieInfo;

    public override void Init() {
        var wndobj = WWWLoader.Instance().GetResource<GameObject>("atlas", "window_guide");
        mWnd = NGUITools.AddChild(MyGui.GetAnchor("Front_NormalCenter"), wndobj);
        mWnd.name = "window_guide";
        mTrans = mWnd.transform;
        MySync.DataSync.RecordUI(mTrans);

        mTitle = MyGui.GetLabel("Label_title_guide");
        mDesc = MyGui.GetLabel("Label_desc_guide");
        mTexture = MyGui.GetTexture("bg3_guide");
    }

    public void OnOpen(MB.BattleRookieAttr info) {
        if (mWnd == null) {
            Init();
        }
        // mRookieInfo must be set before Update, because Update and SetTexture read its title,
        // desc and pic.
        mRookieInfo = info;
        Update();
    }

    public void SetTexture() {
        WWWLoader.Instance().LoadResAsync<Texture>("texture", mRookieInfo.pic, (UnityEngine.Object obj) => {
            mTexture.mainTexture = obj as Texture;
            // The window is activated here, after the picture is assigned, rather than in Update,
            // so a new step appears together with its picture.
            mWnd.SetActive(true);
        });
        
    }

    public override void Update() {
        mTitle.text = mRookieInfo.title;
        mDesc.text = mRookieInfo.desc;
        SetTexture();
    }

    public void OnOK() {
        // The picture named by pic is unloaded and the texture reference cleared before Rookie is
        // told the step is done.
        WWWLoader.Instance().UnloadRes("texture", mRookieInfo.pic);
        mTexture.mainTexture = null;
        Rookie.Instance.OnRookieOK();
        mWnd.SetActive(false);
    }
}
