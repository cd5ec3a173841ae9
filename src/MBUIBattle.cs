/*
 * Battle HUD singleton. The first Init loads the window, caches its controls and sizes a soft clip
 * panel to the map bounds. Every Init also adds the current map's wall and background, then leaves
 * the window hidden. Open shows the window and refreshes the counters, and Close unloads the map
 * textures, atlas and per-map objects. Static helpers forward to Instance for the HP bars, wall
 * tween, menu and charge bar, and MoveMap scrolls the background down by one map height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MB;
class MBUIBattle : UIBase
{
    public static readonly string strWnd = "window_battle";
    /// <summary>
    /// Number of player slots. Array indices 0 to 3 map to controls whose names end in 1 to 4.
    /// </summary>
    static readonly int NUMBER = 4;
    Transform mTrans;
    UILabel[] mNameLabel = new UILabel[NUMBER];
    GameObject[] mNameObj = new GameObject[NUMBER];
    GameObject mWallParent;
    GameObject mWall;
    UITweener mWallTweener;
    UIPanel mClipPanel;
    Animator mAnimator;
    GameObject mMapParent;
    GameObject mMapBg;

    static MBUIBattle s_Instance;
    /// <summary>
    /// Created on first access. Every static helper goes through this instance, so Init must have
    /// run before they touch its controls.
    /// </summary>
    public static MBUIBattle Instance { get { if (s_Instance == null) s_Instance = new MBUIBattle(); return s_Instance; } }

    /// <summary>
    /// Height of the clip region in panel space, and the distance MoveMap scrolls the background.
    /// </summary>
    float m_fPerMapHeight;
    /// <summary>
    /// Clip panel centre computed on the first Init and restored on every later Init.
    /// </summary>
    Vector3 m_oldClipPos;
    //UI
    UISlider mBossSlider;
    UISlider mMySlider;
    UISlider mMyAniSlider;
    UISprite mMyAniSprite;
    UISprite mBossAttrSprite;
    UISprite mBossHPBgSprite;
    UILabel mMyLabel;
    UIButton mMenu;

    UILabel mLabelMoney;
    UILabel mLabelItems;
    UILabel mLabelGoldEgg;
    UILabel mLabelSilverEgg;
    UILabel mLabelRound;
	public GameObject mbossRoundObj;
	public GameObject mbossRoundBgObj;

    public GameObject mObjShapedCharge;
    public GameObject mObjChargeGood;
    public GameObject mObjChargeFantastic;
    public UILabel mLabelChargeSkill;
	public UILabel mbossRoundLabel;

    string mStrBattleBg;

    public override void Init()
    {
        GameObject res = null;

        // One-time setup. Later Init calls skip straight to adding the per-map wall and
        // background.
        if (mWnd == null)
        {
            res = WWWLoader.Instance().GetResource<GameObject>("atlas", strWnd);

            mWnd = NGUITools.AddChild(MyGui.GetAnchor("Anchor_Center"), res);
            mWnd.name = strWnd;
            mTrans = mWnd.transform;
			MySync.DataSync.RecordUI(mTrans);
            mWallParent = MyGui.GetCtrl("wall_battle");

            mBossSlider = MyGui.GetSlider("Slider_enemy_battle");
            mMySlider = MyGui.GetSlider("Slider_myself_battle");
            mMyAniSlider = MyGui.GetSlider("slider2_myself_battle");
            mMyAniSprite = MyGui.GetSprite("bg4_m_battle");
            mBossAttrSprite = MyGui.GetSprite("bossroce_battle");
            mBossHPBgSprite = MyGui.GetSprite("bossbg_battle");
            mMyLabel = MyGui.GetLabel("Label_m_battle");
            mMenu = MyGui.GetButton("Button_menu_battle");
            mLabelMoney = MyGui.GetLabel("Label4_h_battle");
            mLabelItems = MyGui.GetLabel("Label1_h_battle");
            mLabelGoldEgg = MyGui.GetLabel("Label2_h_battle");
            mLabelSilverEgg = MyGui.GetLabel("Label3_h_battle");
            mLabelRound = MyGui.GetLabel("Label5_h_battle");
			mbossRoundObj = MyGui.GetCtrl("times_battle");
			mbossRoundBgObj = MyGui.GetCtrl("bg2_head_battle");
			mbossRoundLabel = MyGui.GetLabel("Label_times_battle");
		

            mObjShapedCharge = MyGui.GetCtrl("gathering_battle");
            mObjShapedCharge.SetActive(false);
            mObjChargeGood = MyGui.GetCtrl("good_battle");
            mObjChargeFantastic = MyGui.GetCtrl("fantastic_battle");
            mLabelChargeSkill = MyGui.GetLabel("Label_skillname_battle");


            for (int i = 0; i < NUMBER; ++i)
            {
                mNameObj[i] = MyGui.GetCtrl("multi_head_battle" + (i + 1));
                mNameLabel[i] = MyGui.GetLabel("Label2_h_battle" + (i + 1));
            }
            mMySlider.value = 1;
            mMyAniSlider.value = 1;

            mWallTweener = MyGui.GetCtrl("wall_battle").GetComponent<UITweener>();
            mWallTweener.delay = 0;
            mMapParent = MyGui.GetCtrl("battle_bgobj");


            res = MyGui.GetCtrl("battlebg_battle");
            NGUITools.SetLayer(mWnd, (int)MyGui.eUI.BATTLE);
            NGUITools.SetLayer(res, (int)MyGui.eUI.BATTLE_FIELD);
            NGUITools.SetLayer(mWallParent, (int)MyGui.eUI.BATTLE_FIELD);
            mClipPanel = res.GetComponent<UIPanel>();
            mClipPanel.clipping = UIDrawCall.Clipping.SoftClip;

            // c is the map's bottom-left corner and d is its right edge at the screen top, both
            // converted into panel-local space. For example, c = (-300, -400) and d = (300, 500)
            // give a centre of (0, 50), a clip size of 610 by 900, and a per-map height of 900.
            Vector3 c = UICamera.currentCamera.ScreenToWorldPoint(new Vector3(MB.MBMap.xMin, MB.MBMap.yMin, 0));
            Vector3 d = UICamera.currentCamera.ScreenToWorldPoint(new Vector3(MB.MBMap.xMax, Screen.height, 0));
            c = mClipPanel.cachedTransform.InverseTransformPoint(c);
            d = mClipPanel.cachedTransform.InverseTransformPoint(d);
            m_oldClipPos = (c + d) / 2;
            mClipPanel.cachedTransform.localPosition = (c + d) / 2;
            mClipPanel.baseClipRegion = new Vector4(0, 0, (d.x - c.x) + 10, d.y - c.y);

            m_fPerMapHeight = d.y - c.y;
        }
        mWnd.SetActive(true);
        BallMapKey key = Singleton<MBCfg>.Instance.GetMapKey(MBGame.Instance().idMap);
        // New wall and background objects are added on each Init and destroyed in Close, so each
        // Init needs a matching Close.
        mWall = NGUITools.AddChild(mWallParent, WWWLoader.Instance().GetResource<GameObject>("independence", key.wall));
        mMapBg = NGUITools.AddChild(mMapParent, WWWLoader.Instance().GetResource<GameObject>("independence", key.mapbg));

        mClipPanel.cachedTransform.localPosition = m_oldClipPos;
        Vector4 oldClipRegion = mClipPanel.baseClipRegion;
        // Keeps the clip size but zeroes the clip offset.
        mClipPanel.baseClipRegion = new Vector4(0, 0, oldClipRegion.z, oldClipRegion.w);
        mWallTweener.gameObject.SetActive(false);
        mWnd.SetActive(false);
        LoadWallAndBg();
    }

    /// <summary>
    /// Starts asynchronous loads of the current map's wall and background with no callback. Init
    /// loads these same resources synchronously.
    /// </summary>
    public static void LoadWallAndBg()
    {
        BallMapKey key = Singleton<MBCfg>.Instance.GetMapKey(MBGame.Instance().idMap);
        WWWLoader.Instance().LoadResAsync<GameObject>("independence", key.wall, null);
        WWWLoader.Instance().LoadResAsync<GameObject>("independence", key.mapbg, null);
    }
    
    public void OnOpen()
    {
        mWnd.SetActive(true);
        MyGui.LoadAtlasTex("battle2");
        NGUITools.StopUITween(MyGui.GetCtrl("bossbg_battle"),false);

		// Opening hides the boss round counter and shows its header background.
		mbossRoundObj.SetActive (false);
		mbossRoundBgObj.SetActive (true);
        Update();
    }

    /// <summary>
    /// In single player all four slots are hidden with empty text. In multiplayer, GetPlayerByIndex
    /// must return a player for each of the four indices.
    /// </summary>
    public void InitMulti()
    {
        for (int i = 0; i < NUMBER; ++i)
        {
            mNameObj[i].SetActive(MBGame.Instance().IsMultiPlayer());
            mNameLabel[i].text = MBGame.Instance().IsMultiPlayer() ? MBGame.Instance().GetPlayerByIndex(i).GetName() : string.Empty;
        }
        SetMyHp(MBGame.Instance().hp, MBGame.Instance().maxHp, false);
        Update();
    }

    public void UpdateAllName()
    {
        // Does nothing until at least one player exists.
        if (MBGame.Instance().GetPlayerCount() == 0)
            return;
        for (int i = 0; i < NUMBER; ++i)
        {
            mNameObj[i].SetActive(MBGame.Instance().IsMultiPlayer());
            mNameLabel[i].text = MBGame.Instance().IsMultiPlayer() ? MBGame.Instance().GetPlayerByIndex(i).GetName() : string.Empty;
        }
    }
    public override void Update()
    {
        mLabelMoney.text = MBGame.Instance().money.ToString();
        mLabelItems.text = MBGame.Instance().itemnum.ToString();
        // Round is zero-based, so Round 0 shows "STAGE  1".
        mLabelRound.text = "STAGE  " + (MBGame.Instance().Round + 1).ToString();
        mLabelGoldEgg.text = MBGame.Instance().eggnum.ToString();
        mLabelSilverEgg.text = MBGame.Instance().normaleggnum.ToString();
    }

    public void UpdateBossAttr()
    {
        MonsterBall boss = MBGame.Instance().GetBoss();
        if (boss)
        {
            mBossHPBgSprite.spriteName = boss.IsBoss() ? "slider3" : "slider2";
            mBossAttrSprite.spriteName = "type" + boss.CfgData.GetAttrType().ToString();
        }
    }

    public void HideChargedBar()
    {
        // The activeSelf checks make HideChargedBar and StartCharged safe to call repeatedly.
        if (!mObjShapedCharge.activeSelf)
            return;
        NGUITools.StopUITween(mObjShapedCharge,true);
        mObjShapedCharge.SetActive(false);
    }

    public void StartCharged()
    {
        if (mObjShapedCharge.activeSelf)
            return;
        mObjShapedCharge.SetActive(true);
        NGUITools.PlayGroupTween(mObjShapedCharge, (int)MBGame.eBroadCastAnim.SHOW_CHARGED);
    }

    public void StopCharged(ref float fProgress, float fTriggerValue, string name)
    {
        if (!mObjShapedCharge.activeSelf)
            return;
        NGUITools.StopUITween(mObjShapedCharge, false);
        UISlider s = mObjShapedCharge.GetComponent<UISlider>();
        // The result is taken from the slider after its tween stops. With a trigger of 0.8, a
        // value of 0.85 shows "fantastic" and the skill name, while 0.5 shows "good". The hide
        // tween plays in both cases.
        fProgress = s.value;
        if (fProgress >= fTriggerValue)
        {
            mObjChargeFantastic.SetActive(true);
            NGUITools.PlayGroupTween(mObjChargeFantastic, (int)MBGame.eBroadCastAnim.SHOW_CHARGE_FANSTNSTIC);
            mLabelChargeSkill.text = name;
        }
        else
        {
            mObjChargeGood.SetActive(true);
            NGUITools.PlayGroupTween(mObjChargeGood, (int)MBGame.eBroadCastAnim.SHOW_CHARGE_GOOD);
        }

        NGUITools.PlayGroupTween(mObjShapedCharge, (int)MBGame.eBroadCastAnim.HIDE_CHARGED);
    }

    public void OnInitBossUI()
    {
        GameObject headbg = MyGui.GetCtrl("bossbg_battle");
        headbg.SetActive(false);
        ShowBossHp(false);
    }

    public void OnClick(int nIndex)
    {
        // Clicks are ignored outside the player's turn, and for a missing or inactive player.
        if (!MBGame.Instance().isPlayerTurn)
            return;
        Ballbase player = MBGame.Instance().GetPlayerByIndex(nIndex);
        if (player == null)
            return;
        if (!player.Active)
            return;

        ((PlayerBall)player).TurnGoStatus();
		
    }

    public void _MoveMap(bool first)
    {
        // Resets the background's y position to 0 before each scroll.
        mMapBg.transform.localPosition = new Vector3(mMapBg.transform.localPosition.x, 0, mMapBg.transform.localPosition.z);
        MBGame.Instance().StartCoroutine(Instance.MoveMap());
    }
    public IEnumerator MoveMap()
    {
        Vector3 oldPos = mMapBg.transform.localPosition;
        float yOld = oldPos.y;
        float startTime = Time.time;
        // Moves down 150 units per second until it passes one map height, then snaps to the exact
        // offset. A height of 900 takes about 6 seconds.
        while (mMapBg.transform.localPosition.y > yOld - m_fPerMapHeight)
        {
            mMapBg.transform.localPosition = new Vector3(oldPos.x, yOld - (Time.time - startTime) * 150, oldPos.z);
            yield return null;
        }
        mMapBg.transform.localPosition = new Vector3(oldPos.x, yOld - m_fPerMapHeight, oldPos.z);
    }

    public static void PlayWall(bool forward)
    {
        Instance.mWallTweener.gameObject.SetActive(true);
        // Starts from the matching end, 0 forward and 1 backward, so the tween always plays its
        // full length.
        Instance.mWallTweener.tweenFactor = forward ? 0 : 1;
        Instance.mWallTweener.Play(forward);
    }

    public static void PlayBossHp()
    {
        Instance.mBossSlider.gameObject.SetActive(true);
    }
    public static void PlayMyHp()
    {
        float progress = (float)MBGame.Instance().hp / MBGame.Instance().maxHp;
        Instance.mMySlider.PlayAnimateBg(progress);
        Instance.mMyAniSlider.PlayAnimateBg(progress);
    }
    public static void SetMyHp(int hp, int max, bool bAdd)
    {
        // Returns until Init has created the window.
        if (!Instance.mWnd)
            return;
        if (bAdd)
        {
            // Healing updates the animated slider in blue, while damage updates the main slider
            // and turns the animated sprite red. The animated slider then lags or leads the main
            // one.
            Instance.mMyAniSlider.value = (float)hp / max;
            Instance.mMyAniSprite.color = new Color(0.0f, 0.588f, 1.0f);
            Instance.mMyLabel.text = hp.ToString() + "/" + max.ToString();
        }
        else
        {
            Instance.mMySlider.value = (float)hp / max;
            Instance.mMyAniSprite.color = Color.red;
            Instance.mMyLabel.text = hp.ToString() + "/" + max.ToString();
        }
        // At full HP the animated slider is forced to 1, whichever branch ran.
        if (hp == max)
        {
            Instance.mMyAniSlider.value = 1;
        }
    }
    public static void SetBossHp(int hp, int max)
    {
        if (!Instance.mWnd)
            return;
        Instance.mBossSlider.value = (float)hp / max;
    }
    public static void ShowBossHp(bool bActive)
    {
        Instance.mBossSlider.gameObject.SetActive(bActive);
    }

    public static void EnableMenu(bool bEnable)
    {
        Instance.mMenu.isEnabled = bEnable;
    }

    public static void Open()
    {
        Instance.OnOpen();
    }
    public static void InitBossUI()
    {
        Instance.OnInitBossUI();
    }
    //CLOSE
    public static void Close()
    {
        // Unloads the background bundle and textures, the wall texture, the battle atlas and the
        // per-map objects, then hides the window. It needs an earlier Init to have set mMapBg and
        // mWall.
        BallMapKey key = Singleton<MBCfg>.Instance.GetMapKey(MBGame.Instance().idMap);
        WWWLoader.Instance().UnloadRes("independence", key.mapbg);
        UITexture map = Instance.mMapBg.GetComponentInChildren<UITexture>();
        if (map != null && map.mainTexture != null)
        {
            Resources.UnloadAsset(map.mainTexture);
        }
        UISprite wall = Instance.mWall.GetComponentInChildren<UISprite>();
        if (wall != null && wall.atlas.spriteMaterial != null)
        {
            Resources.UnloadAsset(wall.atlas.spriteMaterial.mainTexture);
        }
        WWWLoader.Instance().UnloadRes("independence", key.wall);

        MyGui.ClearAtlasRes("battle2");
        NGUITools.Destroy(Instance.mWall);
        NGUITools.Destroy(Instance.mMapBg);
        Instance.mWnd.SetActive(false);
        Resources.UnloadUnusedAssets();
    }
}
