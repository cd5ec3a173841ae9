/*
 * Shows a guide character window whose speech label types out a node's helpdesc text. Two
 * character textures load asynchronously, and the window opens only after both have arrived. A
 * coroutine then reveals about 30 characters per second. A click during typing shows the full text
 * at once, and a later click either forwards to Rookie or closes the window, depending on the node
 * type. A node with a control name also opens the UILogicRookie pointer over that control.
 */
using System.Collections;
using UnityEngine;

//固定位置，固定弹出提示
public class UIRookieHelp : MonoBehaviour {
    Transform mTrans;
    GameObject mWnd;
    UITexture mTexGuider;
    UITexture mTexTalkLeft;
    UITexture mTexTalkRight;
    UILabel mLabelDesc;

    string m_info;
    /// <summary>
    /// Each flag is set by its load callback so RealOpen can tell when both textures are ready.
    /// </summary>
    bool m_bTex1, m_bTex2;
    bool m_bMoving = false;
    /// <summary>
    /// Time of the click that skipped the typing, used to ignore a second click that follows too
    /// closely.
    /// </summary>
    float lastClickTime = 0.0f;

    public static UIRookieHelp Instance { get; private set; }
    MB.LogicRookieNode mCurNode;

    void Awake() {
        // Init adds this component before deactivating the window, so Awake can run and set
        // Instance for OnOpen to use right after Init.
        Instance = this;
        mWnd = this.gameObject;
        mLabelDesc = MyGui.GetLabel("Label_desc_gr");
        mTexGuider = MyGui.GetTexture("bg1_gr");
        mTexTalkLeft = MyGui.GetTexture("bg2_gr");
        mTexTalkRight = MyGui.GetTexture("bg3_gr");
    }

    public bool Open(MB.LogicRookieNode info) {
        mCurNode = info;
        m_bTex1 = false;
        m_bTex2 = false;
        WWWLoader.Instance().LoadResAsync<Texture>("texture", "guiderole1", (UnityEngine.Object obj) => {
            m_bTex1 = true;
            mTexGuider.mainTexture = obj as Texture;
            RealOpen();
        });

        WWWLoader.Instance().LoadResAsync<Texture>("texture", "guiderole2", (UnityEngine.Object obj) => {
            m_bTex2 = true;
            mTexTalkLeft.mainTexture = obj as Texture;
            mTexTalkRight.mainTexture = obj as Texture;
            RealOpen();
        });


        return true;
    }

    void RealOpen() {

        // Both load callbacks call RealOpen; only the one that finishes second passes this check,
        // whichever order they arrive in.
        if (!m_bTex1 || !m_bTex2)
            return;

        mWnd.SetActive(true);

        if (!string.IsNullOrEmpty(mCurNode.ctrl)) {
            UILogicRookie.Instance.Open(mCurNode);
        }

        StartCoroutine(MoveText());
    }


    public IEnumerator MoveText() {
        m_bMoving = true;
        int len = 0;

        yield return null;
        float startTime = RealTime.time;
        while (len <= mCurNode.helpdesc.Length) {
            // Example: 0.5 s after start, passLen = floor(0.5 * 30) = 15, so 15 characters show;
            // len is capped at the text length to keep Substring in range.
            int passLen =  Mathf.FloorToInt((RealTime.time - startTime) * 30.0f);
            len = passLen > mCurNode.helpdesc.Length ? mCurNode.helpdesc.Length : passLen;
            mLabelDesc.text = mCurNode.helpdesc.Substring(0, len);
            // Once len reaches the full length the <= loop condition would stay true, so this
            // break is what ends the loop.
            if (len == mCurNode.helpdesc.Length)
                break;
            yield return null;
        }

        m_bMoving = false;
    }


    public void Close() {
        mWnd.SetActive(false);
    }

    public void Click() {
        // Typing is skipped on the first click; otherwise a node of type 1 hands the click to
        // Rookie, and any other type just closes the window.
        if (m_bMoving) {
            lastClickTime = RealTime.time;
            m_bMoving = false;
            StopAllCoroutines();
            mLabelDesc.text = mCurNode.helpdesc;
        } else {
            // Example: a skip at 10.00 s makes a click at 10.05 s do nothing, while a click at
            // 10.20 s goes through.
            if (RealTime.time - lastClickTime < 0.1f)
                return;

            //引导角色引导窗口的点击，因为会打开一个新窗口，游戏根据表来开启下一挂在当前窗口上下一条
            if(mCurNode.type==1)
                Rookie.OnClick();
            else Close();
        }
    }

    public static void Init() {
        var wndobj = WWWLoader.Instance().GetResource<GameObject>("atlas", "window_guiderole");
        var obj = NGUITools.AddChild(MyGui.GetAnchor("Front_NormalCenter"), wndobj);
        obj.name = "window_guiderole";
        MySync.DataSync.RecordUI(obj.transform);

        // The UIRookieHelp component is added at runtime to the loaded prefab, and the window
        // stays hidden until Open's textures are ready.
        NGUITools.AddMissingComponent<UIRookieHelp>(obj);
        obj.SetActive(false);
    }

    public static void OnOpen(MB.LogicRookieNode info) {
        if (Instance == null) {
            Init();
        }
        Instance.Open(info);
    }

    public static void OnClick() {
        // Clicks before any window exists are ignored.
        if (Instance == null)
            return;
        Instance.Click();
    }

}
