/*
 * Points the player at one on-screen control for a logic tutorial node. The hint window is
 * re-parented under the target control, centred on it, and its own UIMessage is given the Lua
 * action to run. The target's UIMessage or UIToggle is disabled while the hint covers it, and is
 * re-enabled by OnClose or by the next OnUpdate. Open builds the window lazily and shows it,
 * OnUpdate finds the target and builds the action, and OnClose moves the window back to the front
 * anchor and hides it.
 */
using UnityEngine;

public class UILogicRookie : UIBase {
    Transform mTrans;
    GameObject mRookie;
    UILabel mDesc;
    /// <summary>
    /// Click component found on the current target; it stays disabled while the hint sits over that
    /// control.
    /// </summary>
    MonoBehaviour mTargetScript;
    UIMessage mScript;

    static UILogicRookie s_Instance;
    public static UILogicRookie Instance {
        get {
            if (s_Instance == null) {
                s_Instance = new UILogicRookie();
            }
            return s_Instance;
        }
    }

    MB.LogicRookieNode mCurNode;
    int mIndex;
    public override void Init() {
        var wndobj = WWWLoader.Instance().GetResource<GameObject>("atlas", "window_rookie");
        mWnd = NGUITools.AddChild(MyGui.GetAnchor("Front_NormalCenter"), wndobj);
        mWnd.name = "window_rookie";
        mTrans = mWnd.transform;
        MySync.DataSync.RecordUI(mTrans,false);

        mRookie = MyGui.GetCtrl("helplabel_rookie");
        mDesc = MyGui.GetLabel("Label_rookie");

        // mScript is the UIMessage on the hint's own control; OnUpdate rewrites its functionLua
        // for every node.
        mScript = mRookie.GetComponent<UIMessage>();

        mWnd.SetActive(false);
    }

    void OnUpdate() {

        // Re-enabling the previous target first leaves the old control usable again when the hint
        // moves elsewhere.
        if(mTargetScript)
            mTargetScript.enabled = true;

        mDesc.text = mCurNode.info;

        // An empty ctrl means the node has nothing to point at, so the hint is closed instead of
        // positioned.
        if (string.IsNullOrEmpty(mCurNode.ctrl)) {
            OnClose();
            return;
        }

        Transform parentTrans;
        // Grid nodes take the gridIndex-th item of the grid named ctrl; other nodes look up ctrl
        // directly, or as a child of parent when parent is set.
        if(mCurNode.isGrid)
        {
            parentTrans = MyGui.GetGrid(mCurNode.ctrl).GetItem(mCurNode.gridIndex);
        }
        else
        {
            if (string.IsNullOrEmpty(mCurNode.parent)) {
                parentTrans = MyGui.GetCtrl(mCurNode.ctrl).transform;
            } else {
                parentTrans = MyGui.FindChildEx(MyGui.GetCtrl(mCurNode.parent), mCurNode.ctrl);//有具体母控件的特定控件
            }
        }

        // If the target is not found the window stays active where it is and the previous click
        // action is kept, with the previous target still disabled.
        if (parentTrans==null) {
            Debug.LogError("cant find ctrl!node id:" + mCurNode.ctrl);
            if(mTargetScript)
                mTargetScript.enabled = false;
            return;
        }

        // The action comes from the target's UIMessage, else its UIToggle, else the node's lua
        // field; with none of these the hint closes.
        UIMessage msgScript = parentTrans.GetComponent<UIMessage>();
        string mLua = string.Empty;
        if (msgScript == null) {
            UIToggle toggleScript = parentTrans.GetComponent<UIToggle>();
            if (toggleScript == null) {
                if(string.IsNullOrEmpty(mCurNode.lua)){
                    Debug.LogError(string.Format("目标控件[{0}]没有uimessage脚本或者toggle脚本或者没配置lua字段", mCurNode.ctrl));
                    OnClose();
                    return;
                }
                mLua = mCurNode.lua;
            }else{
                mLua = toggleScript.functionLua;
            }
            mTargetScript = toggleScript;
        }else{
            mTargetScript = msgScript;
            mLua = msgScript.functionLua;
        }

        //lua字段优先级高于挂在母控件上的脚本
        if (!string.IsNullOrEmpty(mCurNode.lua))
        {
            mScript.functionLua = mCurNode.lua;
        }
        else
        {
            mScript.functionLua = mLua;
        }

     

        // Example: with "A()" as the chosen action, an auto-click node gets "A();GuideClick();"
        // and any other node gets "SaveRookie();A()".
        if (mCurNode.bAutoClick) {
            mScript.functionLua += ";GuideClick();";
        } else {
            mScript.functionLua = "SaveRookie();" + mScript.functionLua;
        }

        if (mTargetScript)
            mTargetScript.enabled = false;

        // Parenting under the target and zeroing localPosition puts the hint on the target's
        // origin, so it moves with that control.
        mTrans.parent = parentTrans;

        mTrans.localPosition = Vector3.zero;

    }


    //打开规 UIMessage 挂在某个控件上

    public bool Open(MB.LogicRookieNode info) {
        if (mWnd == null) {
            Init();
        }
        mCurNode = info;
        RealOpen();
        return true;
    }

    public void RealOpen() {
        mWnd.gameObject.SetActive(true);
        OnUpdate();
    }

    /// <summary>
    /// Runs OnUpdate again on the same node, which re-enables and then disables the target and
    /// rebuilds the action string.
    /// </summary>
    public void Click() {
        mIndex++;
        OnUpdate();
    }


    public void OnClose() {
        if(mTargetScript)
            mTargetScript.enabled = true;


        // mWnd is null until Init has run, so a close before any open only restores the target.
        if (mWnd == null) return;

        
        // Moving the window back under the front anchor detaches it from the target control, so it
        // is not hidden or destroyed along with that control.
        NGUITools.SetChild(MyGui.GetAnchor("Front_NormalCenter"), mWnd);
        mWnd.SetActive(false);
    }

    public static void OnOpen(int id) {

    }

    public static void OnClick() {
        Instance.Click();
    }
}
