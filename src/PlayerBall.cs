/*
 * Drives one player-side ball in a turn-based bouncing battle. It reads up to four passive
 * attributes from config, counts down the offensive-skill cooldown shown on a head button in the
 * HUD, and turns a press-drag-release gesture into a shot angle. In multiplayer the shot goes out
 * as a SHOOT message instead of starting locally. Each frame Run calls UpdateEx, which handles
 * end-of-shot bookkeeping and arrow sync, and then Simulate. Simulate casts a circle along the
 * velocity, moves the ball with constant drag, and passes the hits, by tag or collider name, to
 * the OnTriggerEnter handlers. Those handlers reflect or slow the ball, deal damage through
 * MBDamageFormula, and run offensive-skill steps only while the "go" HUD object is active. They
 * may also queue timed events that set isCoroutineIng, which pauses simulation until the event
 * finishes.
 */
using UnityEngine;
using MB;
using msg;
using System.Collections;
using System.Collections.Generic;

public class PlayerBall : Ballbase
{
    /// <summary>
    /// Sizes mVecPassiveAttr and bounds every passive-attribute scan; OnStart fills the slots from
    /// the config keys sp_attr1 to sp_attr4.
    /// </summary>
    const int MAX_PASSIVEATTR = 4;

    public PlayerBall()
    {
    }

    #region Members
    /// <summary>
    /// Set by BeginFight and cleared in UpdateEx once the ball has come to rest and no game action
    /// is running; while it is set, press, drag, release and TurnGoStatus do nothing.
    /// </summary>
    bool mbHasBeenShot;
    /// <summary>
    /// Set by OnPressed only when the press lands on the map, and cleared on release; OnDrag and
    /// OnUnPressed need it, and UpdateEx uses it to stream the arrow angle while aiming in
    /// multiplayer.
    /// </summary>
    bool m_bHittest;
    /// <summary>
    /// Limits FriendSkillEmit to once until ToMyTurn or OnReborn resets it; OnPlayerHit also reads
    /// it on the struck ball to choose how that ball is pushed.
    /// </summary>
    public bool bFriendSkillEmit { get; set; }
    UISprite mSkillSprite;
    UITexture mSprite;
    UITexture mSpriteBg;

    /// <summary>
    /// The turn counter, head button and go marker are looked up by slot index in OnStart. The
    /// active state of mGoObj serves as the "offensive skill armed" flag: DoOffensiveSkill,
    /// IsFirstHitStop, IsThroughBall, CalcEndThroughPos and the wall-count damage bonus all read
    /// activeInHierarchy.
    /// </summary>
    GameObject mTurnObjNum;
    GameObject mBtnObj;
    GameObject mGoObj;
    UILabel mMultiTime;
    UILabel mTurnNumLabel;
    /// <summary>
    /// Charge level written by MBUIBattle.StopCharged on release; a type-7 passive slot counts as
    /// active only while this value is at least the slot's fTriggerValue.
    /// </summary>
    float mfShapedCharged;

    msg.BattleSoldier mData;

    /// <summary>
    /// Effects parented under the head button while this ball is the current one; DoActive(false)
    /// hands them back to MBGarbage.
    /// </summary>
    GameObject mCurBattleEffect;
    GameObject mBattleReadyEffect;
    /// <summary>
    /// World position where the press started; OnDrag and OnUnPressed measure the drag vector and
    /// length from it.
    /// </summary>
    Vector3 m_posBegin;
    /// <summary>
    /// Multiplayer aiming deadline, RealTime.time plus 18 seconds, set by SetMultiTimeStart.
    /// </summary>
    float m_endTime;
    /// <summary>
    /// True from the start of a shot (or, for a struck ball, from OnPlayerHit) until the end of the
    /// next SimulateEnter; while it is true, colliders the ball already overlaps at the start
    /// position still produce hits in GetEnterTrigger and GetRayHit.
    /// </summary>
    bool mbBeginFight;
    /// <summary>
    /// Set when a multiplayer SHOOT message is sent so TurnGoStatus cannot toggle the skill while
    /// waiting for the reply; BeginFight clears it.
    /// </summary>
    bool mbSkillLock;
    /// <summary>
    /// The arrow-sound timer is started at 0.15 s and the sync timer at 1 s in OnPressed;
    /// OnUnPressed clears both.
    /// </summary>
    CTimer mTimerArrowSound = new CTimer();
    CTimer mTimerSync = new CTimer();
    PASSIVEATTR[] mVecPassiveAttr = new PASSIVEATTR[MAX_PASSIVEATTR];
    /// <summary>
    /// Holds one damage-number HUD per damage-wall collider, so repeated hits on the same wall add
    /// to one running total; ClearDynamicHud recycles them and empties the map.
    /// </summary>
    Dictionary<Collider2D, MBHud> m_dynamicHud = new Dictionary<Collider2D, MBHud>();

    /// <summary>
    /// Wall bounces in the current shot, reset by BeginFight; OnTriggerEnterMonster uses it to
    /// scale the EVERYHIT_WALL bonus.
    /// </summary>
    int hitWallNum = 0;
    /// <summary>
    /// A single static buffer shared by every PlayerBall; GetEnterTrigger clears and refills it, so
    /// its returned list is valid only until the next GetEnterTrigger call on any ball.
    /// </summary>
    static List<MyRaycastHit2D> s_result = new List<MyRaycastHit2D>(8);
    /// <summary>
    /// Most recent ball of any kind hit in this shot; BeginFight resets it and the player or
    /// monster variant below to null.
    /// </summary>
    private Ballbase lastBall;
    public Ballbase lastMonsterBall;
    public Ballbase lastPlayerBall;
    /// <summary>
    /// First monster touched while MeetNum was 0; MeetNum goes back to 0 in ToMyTurn.
    /// </summary>
    private Ballbase firstMeetBall;

    /// <summary>
    /// Turns left before the offensive skill can be used; 0 means ready, and the code never lets it
    /// go below 0.
    /// </summary>
    int m_NextTurn;

    public float ShapedCharged
    {
        get { return mfShapedCharged; }
        set { mfShapedCharged = value; }
    }

    /// <summary>
    /// Config bouncetype 1 makes the ball pass through monsters and any other value makes it
    /// reflect. An armed TRANSFORM skill inverts this: a bouncetype 1 ball then reflects, and any
    /// other passes through.
    /// </summary>
    public override bool IsThroughBall()
    {
        if (mGoObj.activeInHierarchy && GetSkillModule().GetOffSkillParam().eOffType == OffExecuteType.TRANSFORM)
            return CfgData.typeData.bouncetype != 1;
        return CfgData.typeData.bouncetype == 1;
    }

    /// <summary>
    /// Checks the ANTI_ABSORPTION status first, then scans the slots in order. A slot of type 4
    /// always counts; a type-7 slot counts when its triggertype is 4 and the charge has reached its
    /// threshold. The scan returns at the first match. The gravity, fly, mine-sweeping and
    /// damage-wall checks below repeat the same scan with their own type code.
    /// </summary>
    public bool IsIgnoreBlackHole()
    {
        if (GetStatusModule().TestStatus(STATUS_TYPE.ANTI_ABSORPTION))
        {
            return true;
        }
        for (int i = 0; i < PlayerBall.MAX_PASSIVEATTR; ++i)
        {
            if (mVecPassiveAttr[i].nType == 4)
            {
                return true;
            }
            else if (mVecPassiveAttr[i].nType == 7 && mVecPassiveAttr[i].nTriggerType == 4 && mfShapedCharged >= mVecPassiveAttr[i].fTriggerValue)
            {
                return true;
            }
        }
        return false;
    }

    //重力穿越
    public bool IsIgnoreGravity()
    {
        // Unlike IsIgnoreBlackHole this scan does not consult ANTI_ABSORPTION;
        // OnTriggerEnterGravity checks that status separately.
        for (int i = 0; i < PlayerBall.MAX_PASSIVEATTR; ++i)
        {
            if (mVecPassiveAttr[i].nType == 6)
            {
                return true;
            }
            else if (mVecPassiveAttr[i].nType == 7 && mVecPassiveAttr[i].nTriggerType == 6 && mfShapedCharged >= mVecPassiveAttr[i].fTriggerValue)
            {
                return true;
            }
        }
        return false;
    }

    //悬浮飞行
    public bool IsHasFly()
    {
        for (int i = 0; i < PlayerBall.MAX_PASSIVEATTR; ++i)
        {
            if (mVecPassiveAttr[i].nType == 1)
            {
                return true;
            }
            else if (mVecPassiveAttr[i].nType == 7 && mVecPassiveAttr[i].nTriggerType == 1 && mfShapedCharged >= mVecPassiveAttr[i].fTriggerValue)
            {
                return true;
            }
        }
        return false;
    }

    //扫雷
    public bool IsMineSweeping()
    {
        for (int i = 0; i < PlayerBall.MAX_PASSIVEATTR; ++i)
        {
            if (mVecPassiveAttr[i].nType == 5)
            {
                return true;
            }
            else if (mVecPassiveAttr[i].nType == 7 && mVecPassiveAttr[i].nTriggerType == 5 && mfShapedCharged >= mVecPassiveAttr[i].fTriggerValue)
            {
                return true;
            }
        }
        return false;
    }

    //墙免伤
    public bool IsIgnoreDamageWall()
    {
        for (int i = 0; i < PlayerBall.MAX_PASSIVEATTR; ++i)
        {
            if (mVecPassiveAttr[i].nType == 2)
            {
                return true;
            }
            else if (mVecPassiveAttr[i].nType == 7 && mVecPassiveAttr[i].nTriggerType == 2 && mfShapedCharged >= mVecPassiveAttr[i].fTriggerValue)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the matching slot's nValue as a damage multiplier through nTimes and leaves nTimes
    /// unchanged when nothing matches, which is why callers set it to 0 first. For example, nValue
    /// 1.5 turns 100 shield damage into 150 in OnTriggerEnterMonster.
    /// </summary>
    public bool IsBreakShield(ref float nTimes)
    {
        for (int i = 0; i < PlayerBall.MAX_PASSIVEATTR; ++i)
        {
            if (mVecPassiveAttr[i].nType == 3)
            {
                nTimes = mVecPassiveAttr[i].nValue;
                return true;
            }
            else if (mVecPassiveAttr[i].nType == 7 && mVecPassiveAttr[i].nTriggerType == 3 && mfShapedCharged >= mVecPassiveAttr[i].fTriggerValue)
            {
                nTimes = mVecPassiveAttr[i].nValue;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same slot scan for type 51, but the slot's nRace must also equal the monster's race; the
    /// first matching slot's nValue becomes the multiplier.
    /// </summary>
    public bool IsDevilKiller(int nRace, ref float nTimes)
    {
        for (int i = 0; i < PlayerBall.MAX_PASSIVEATTR; ++i)
        {
            if (mVecPassiveAttr[i].nType == 51 && mVecPassiveAttr[i].nRace == nRace)
            {
                nTimes = mVecPassiveAttr[i].nValue;
                return true;
            }
            else if (mVecPassiveAttr[i].nType == 7 && mVecPassiveAttr[i].nTriggerType == 51 && mfShapedCharged >= mVecPassiveAttr[i].fTriggerValue && mVecPassiveAttr[i].nRace == nRace)
            {
                nTimes = mVecPassiveAttr[i].nValue;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Type 52 reuses the slot's nRace field, comparing it with the monster's base type (attrType)
    /// instead of its race.
    /// </summary>
    public bool IsBaseTypeKiller(int nBaseType, ref float nTimes)
    {
        for (int i = 0; i < PlayerBall.MAX_PASSIVEATTR; ++i)
        {
            if (mVecPassiveAttr[i].nType == 52 && mVecPassiveAttr[i].nRace == nBaseType)
            {
                nTimes = mVecPassiveAttr[i].nValue;
                return true;
            }
            else if (mVecPassiveAttr[i].nType == 7 && mVecPassiveAttr[i].nTriggerType == 52 && mfShapedCharged >= mVecPassiveAttr[i].fTriggerValue && mVecPassiveAttr[i].nRace == nBaseType)
            {
                nTimes = mVecPassiveAttr[i].nValue;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True for any type-7 slot, whatever the current charge; drag and release use it to show and
    /// stop the charge bar.
    /// </summary>
    public bool IsShapedCharge()
    {
        for (int i = 0; i < PlayerBall.MAX_PASSIVEATTR; ++i)
        {
            if (mVecPassiveAttr[i].nType == 7)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Copies the threshold and display name of the first type-7 slot; with no such slot both ref
    /// arguments keep their incoming values.
    /// </summary>
    public void GetShapedChargeValue(ref float fTriggerValue, ref string strname)
    {
        for (int i = 0; i < PlayerBall.MAX_PASSIVEATTR; ++i)
        {
            if (mVecPassiveAttr[i].nType == 7)
            {
                fTriggerValue = mVecPassiveAttr[i].fTriggerValue;
                strname = mVecPassiveAttr[i].name;
                return;
            }
        }
    }

    /// <summary>
    /// Re-evaluated on every access, so arming or disarming a TRANSFORM skill switches which shared
    /// arrow transform is rotated and scaled.
    /// </summary>
    Transform myArrowTrans { get { return IsThroughBall() ? MBGame.ThroughArrow() : MBGame.ReflectArrow(); } }

    #endregion

    #region Init

    /// <summary>
    /// Runs the base Init as a player object first, then stores the soldier's bonus values and
    /// owner and fills hp from maxHp; OnStart runs last because it reads index, idType and CfgData
    /// to build the HUD and passives.
    /// </summary>
    public void Init(int _id, int _idType, msg.BattleSoldier data, int nIndex)
    {
        Init(_id, _idType, BallObjDef.Player, 1, nIndex);
        this.idUser = data.iduser;
        nAppedLuckValue = data.nLuckValue;
        nAppedLifeValue = data.nLifeValue;
        nAppedAttackValue = data.nAttackValue;
        nAppedSpeedValue = data.nSpeedValue;
        mHp = maxHp;
        mData = data;
        mbHasBeenShot = false;
        LoadBallAsync();
        OnStart();
    }

    void LoadBallAsync()
    {
        // The callback runs when the texture arrives. It sizes the sprite to texture pixels
        // divided by CELLPIXEL, times the cell length, divided by the ball's local x scale, so a
        // texture twice CELLPIXEL wide spans two cells whatever the scale. The second background
        // sprite gets the same texture and size.
        WWWLoader.Instance().LoadResAsync<GameObject>("texture", CfgData.typeData.strBall, delegate(Object objTex)
        {
            GameObject objBorder = NGUITools.FindChild(gameObject, "bg_e_hero").gameObject;
            UITexture texBorder = objBorder.GetComponent<UITexture>();
            texBorder.mainTexture = objTex as Texture;
            texBorder.width = Mathf.RoundToInt(texBorder.mainTexture.width / CELLPIXEL * MBMap.cellLocalLen / myTrans.localScale.x);
            texBorder.height = Mathf.RoundToInt(texBorder.mainTexture.height / CELLPIXEL * MBMap.cellLocalLen / myTrans.localScale.x);

            objBorder = NGUITools.FindChild(gameObject, "bg2_e_hero").gameObject;
            UITexture text2Border = objBorder.GetComponent<UITexture>();
            text2Border.mainTexture = texBorder.mainTexture;
            text2Border.width = texBorder.width;
            text2Border.height = texBorder.height;
        });
    }

    /// <summary>
    /// Wires this ball to its HUD slot by name, using index + 1 as the suffix (slot 0 uses
    /// "head_battle1" and so on), so index must already be set.
    /// </summary>
    protected void OnStart()
    { 
        myTrans.tag = "PLAYER";

        GetSkillModule().InitFriendSkill(CfgData.typeData.idFriendSkill);
        GetSkillModule().InitOffSkill(CfgData.typeData.idOffSkill);
        if (!TestEffect("effect", "blink"))
        {
            AddEffect("effect", "blink", false);
        }

        mTurnObjNum = MyGui.GetCtrl("battle_trun" + (index + 1));
        mTurnNumLabel = MyGui.GetLabel("Label_h_battle" + (index + 1));
        mBtnObj = MyGui.GetCtrl("head_battle" + (index + 1));
        mGoObj = MyGui.GetCtrl("go_battle" + (index + 1));
        // The countdown label is spawned only the first time and reused if OnStart runs again.
        if (mMultiTime == null)
        {
            Transform tran = NGUITools.FindChild(gameObject, "Label_player");
            GameObject go = MBGarbage.Instance.Spawn("atlas", "Label_count_player");
            NGUITools.SetChild(tran.gameObject, go);
            go.SetActive(false);
            mMultiTime = go.GetComponent<UILabel>();
        }

        // A long press on the head opens the attribute view for this idType, and the OnRelease
        // UIMessage added below closes it.
        mBtnObj.GetComponent<UIMessage>().functionLuaLongPress = "CheckLoadLua('window_battleattribute');CUIBattleAttr:OnHeadLook(" + idType + ")";
        NGUITools.PlayGroupTween(mBtnObj, 4);

        // Both branches leave Active false; when it was already false, DoActive(false) is called
        // directly to restore the idle blink effect.
        if (!Active)
        {
            DoActive(false);
        }
        else
        {
            Active = false;
        }
        UIMessage headMessage = mBtnObj.AddComponent<UIMessage>();
        headMessage.trigger = UIMessage.Trigger.OnRelease;
        headMessage.functionLua = "CheckLoadLua('window_battleattribute');CUIBattleAttr:OnHeadLookClose(" + idType + ")";

        UISprite BattleSpriteArrow = MyGui.GetSprite("pic_h_battle" + (index + 1));
        UISprite BattleSpriteBg3 = MyGui.GetSprite("bg3_h_battle" + (index + 1));
        UISprite BattleSpriteBg = MyGui.GetSprite("bg_h_battle" + (index + 1));
        // Integer division picks the "ball" config row, for example idType 12003 reads row 12; the
        // same row supplies the icon, quality frame and attribute background.
        NGUITools.SetSprite(BattleSpriteArrow, GameProcedure.GetData("ball", idType / 1000, "icon_atlas"), GameProcedure.GetData("ball", idType / 1000, "icon"));
        NGUITools.SetSprite(BattleSpriteBg3, "main", "quality" + GameProcedure.GetData("ball", idType / 1000, "base_type"));
        NGUITools.SetSprite(BattleSpriteBg, "main", "att_" + GameProcedure.GetData("ball", idType / 1000, "base_type"));

        Transform tran2 = NGUITools.FindChild(gameObject, "bg3_e_hero");
        mSkillSprite = tran2.GetComponent<UISprite>();
        tran2 = NGUITools.FindChild(gameObject, "bg_e_hero");
        mSprite = tran2.GetComponent<UITexture>();
        tran2 = NGUITools.FindChild(gameObject, "bg2_e_hero");
        mSpriteBg = tran2.GetComponent<UITexture>();
        // Only the first friend skill's icon is shown, and only when at least one friend skill is
        // configured.
        if (CfgData.typeData.idFriendSkill.Length > 0)
        {
            SkillParam param = Singleton<MBCfg>.Instance.GetSkillData(CfgData.typeData.idFriendSkill[0]);
            MyGui.SetSprite(mSkillSprite, param.atlas, param.icon);
        }
        velocity = Vector3.zero;
        ShowIcon(false);

        // The cooldown starts at the full offensive-skill CD with the go marker hidden and the
        // counter shown.
        m_NextTurn = GetSkillModule().GetOffCD();
        mGoObj.SetActive(false);
        mTurnObjNum.SetActive(true);
        mTurnNumLabel.text = m_NextTurn.ToString();
        NGUITools.StopUITween(mTurnObjNum, true);

        tran2 = NGUITools.FindChild(gameObject, "bg4_e_hero");
        // In multiplayer the badge shows the owner's seat as seat index plus one followed by "p";
        // in single player it is hidden.
        if (MBGame.Instance().IsMultiPlayer())
        {
            UISprite spBack = tran2.GetComponent<UISprite>();
            MyGui.SetSpriteEx(spBack, "effect", "effect", (MBGame.Instance().GetPlayerPos(idUser) + 1).ToString() + "p");
            tran2.gameObject.SetActive(true);
        }
        else
        {
            tran2.gameObject.SetActive(false);
        }

        //初始化被动技能
        int nAttr = idType / 1000;
        // Every slot is zeroed before reading, so a slot whose sp_attr entry is empty or not
        // positive stays type 0 and matches none of the passive checks. Fields missing from the
        // "ballattr" row keep their zero defaults; int.Parse and float.Parse throw on text that is
        // not numeric.
        for (int i = 0; i < PlayerBall.MAX_PASSIVEATTR; ++i)
        {
            if (mVecPassiveAttr[i] == null)
            {
                mVecPassiveAttr[i] = new PASSIVEATTR();
            }
            mVecPassiveAttr[i].nType = 0;
            mVecPassiveAttr[i].nValue = 0.0f;
            mVecPassiveAttr[i].nRace = 0;
            mVecPassiveAttr[i].nTriggerType = 0;
            mVecPassiveAttr[i].fTriggerValue = 0.0f;
            mVecPassiveAttr[i].name = string.Empty;

            string strSpAttr = "sp_attr" + (i + 1).ToString();
            string strTemp = GameProcedure.GetData("ball", nAttr, strSpAttr);
            if (!string.IsNullOrEmpty(strTemp))
            {
                int nAttrID = int.Parse(strTemp);
                if (nAttrID > 0)
                {
                    strTemp = GameProcedure.GetData("ballattr", nAttrID, "type");
                    if (!string.IsNullOrEmpty(strTemp))
                    {
                        mVecPassiveAttr[i].nType = int.Parse(strTemp);
                    }
                    strTemp = GameProcedure.GetData("ballattr", nAttrID, "value");
                    if (!string.IsNullOrEmpty(strTemp))
                    {
                        mVecPassiveAttr[i].nValue = float.Parse(strTemp);
                    }
                    strTemp = GameProcedure.GetData("ballattr", nAttrID, "race");
                    if (!string.IsNullOrEmpty(strTemp))
                    {
                        mVecPassiveAttr[i].nRace = int.Parse(strTemp);
                    }
                    strTemp = GameProcedure.GetData("ballattr", nAttrID, "triggertype");
                    if (!string.IsNullOrEmpty(strTemp))
                    {
                        mVecPassiveAttr[i].nTriggerType = int.Parse(strTemp);
                    }
                    strTemp = GameProcedure.GetData("ballattr", nAttrID, "triggervalue");
                    if (!string.IsNullOrEmpty(strTemp))
                    {
                        mVecPassiveAttr[i].fTriggerValue = float.Parse(strTemp);
                    }
                    strTemp = GameProcedure.GetData("ballattr", nAttrID, "name");
                    if (!string.IsNullOrEmpty(strTemp))
                    {
                        mVecPassiveAttr[i].name = strTemp;
                    }
                }
            }
        }
        ChangeState(PlayState.stand, Random.Range(0.0f, 1.0f));
    }

    /// <summary>
    /// Clears the once-per-turn friend-skill flag and returns the ball to the stand state.
    /// </summary>
    public void OnReborn()
    {
        bFriendSkillEmit = false;
        FlagCollect = true;
        ChangeState(PlayState.stand, true);
        PlayHurtHud();
    }
    #endregion

    #region Others
    /// <summary>
    /// Branches on the _Active field rather than the argument. Becoming active swaps blink for the
    /// current-ball effect and adds a head highlight, plus a ready effect when the cooldown is 0.
    /// Becoming inactive reverses this and recycles whichever head effects exist.
    /// </summary>
    public override void DoActive(bool bActive)
    {
        if (_Active)
        {
            AddEffect("effect", "current", false);
            DelEffect("effect", "blink");
            BringToTop(true);
            mCurBattleEffect = EffectManager.Instance().AddEffectByRecycle("effect", "battle_current", Vector3.zero, mBtnObj.transform);
            mCurBattleEffect.transform.localPosition = Vector3.zero;
            if (m_NextTurn == 0)
            {
                mBattleReadyEffect = EffectManager.Instance().AddEffectByRecycle("effect", "battle_ready", Vector3.zero, mBtnObj.transform);
                mBattleReadyEffect.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            DelEffect("effect", "current");
            if (!TestEffect("effect", "blink"))
            {
                AddEffect("effect", "blink", false);
            }
            BringToTop(false);
            if (mCurBattleEffect != null)
            {
                MBGarbage.Instance.Add("battle_current", mCurBattleEffect);
            }
            if (mBattleReadyEffect != null)
            {
                MBGarbage.Instance.Add("battle_ready", mBattleReadyEffect);
            }
        }
    }

    public void ShowIcon(bool bShow)
    {
        mSkillSprite.cachedGameObject.SetActive(bShow);
    }

    public bool HasBeenShot()
    {
        return mbHasBeenShot;
    }

    /// <summary>
    /// Toggles the armed state, meaning go marker shown and counter hidden, for the local player's
    /// own ball. It does nothing once the ball is shot, while a multiplayer shot is pending, or
    /// while the cooldown is above 0.
    /// </summary>
    public void TurnGoStatus()
    {
        if (mbHasBeenShot || mbSkillLock || !IsOffSkillAvailable() || !IsMine())
        {
            return;
        }
        bool bStart = mGoObj.activeInHierarchy;
        mGoObj.SetActive(!bStart);
        mTurnObjNum.SetActive(bStart);
        GameProcedure.PlaySound("batle_ready1");
    }

    /// <summary>
    /// Always starts the half-second fade and recycling of the wall-damage HUDs. Only when the
    /// skill was armed does it disarm it and restart the cooldown from the full CD.
    /// </summary>
    public void ResetCD()
    {
        StartCoroutine(PlayDynamicHudEnd());
        if (!mGoObj.activeInHierarchy)
        {
            return;
        }
        mGoObj.SetActive(false);
        mTurnObjNum.SetActive(true);

        m_NextTurn = GetSkillModule().GetOffCD();
        mTurnNumLabel.text = m_NextTurn.ToString();
        NGUITools.StopUITween(mTurnObjNum, true);
    }

    /// <summary>
    /// The TurnType value doubles as the tween group number; OK replaces the number with the text
    /// "OK".
    /// </summary>
    public override void PlayTurnNum(int nNum, TurnType type)
    {
        mGoObj.SetActive(false);
        mTurnObjNum.SetActive(true);
        switch (type)
        {
            case TurnType.Begin:
                mTurnNumLabel.text = nNum.ToString();
                NGUITools.PlayGroupTween(mTurnObjNum, (int)type);
                break;
            case TurnType.Change:
                NGUITools.PlayGroupTween(mTurnObjNum, (int)type);
                mTurnNumLabel.text = nNum.ToString();
                break;
            case TurnType.OK:
                GameProcedure.PlaySound("battle_ok");
                NGUITools.PlayGroupTween(mTurnObjNum, (int)type);
                mTurnNumLabel.text = "OK";
                break;
        }
    }

    /// <summary>
    /// A repeated call in the same turn is ignored, so the skill module receives at most one
    /// friend-skill trigger per turn.
    /// </summary>
    public void FriendSkillEmit(float fTime)
    {
        if (bFriendSkillEmit)
        {
            return;
        }
        bFriendSkillEmit = true;
        GameProcedure.PlaySound("battle_touch");
        GetSkillModule().FriendSkillEmit(fTime);
    }
    #endregion

    #region Collision detection
    /// <summary>
    /// Flips only a component that points into a board edge the circle touches. For example, dir
    /// (-1, 0.5) touching the left wall becomes (1, 0.5), while (1, 0.5) there is left unchanged.
    /// Returns whether any component flipped.
    /// </summary>
    public static bool CalcDir(ref Vector2 dir, Vector3 pos, float cellRadius)
    {
        bool bChange = false;
        if (dir.x < 0 && MBGame.Instance().IsInLeftWall(pos, cellRadius))
        {
            dir.x = -dir.x;
            bChange = true;
        }
        if (dir.x > 0 && MBGame.Instance().IsInRightWall(pos, cellRadius))
        {
            dir.x = -dir.x;
            bChange = true;
        }
        if (dir.y > 0 && MBGame.Instance().IsInUpWall(pos, cellRadius))
        {
            dir.y = -dir.y;
            bChange = true;
        }
        if (dir.y < 0 && MBGame.Instance().IsInDownWall(pos, cellRadius))
        {
            dir.y = -dir.y;
            bChange = true;
        }
        return bChange;
    }

    /// <summary>
    /// Pushes the struck player ball with speed 5 and leaves this ball's velocity unchanged. A
    /// head-on or nearly straight contact, meaning a rounded angle of 5° or less or 175° or more
    /// between the contact offset and the velocity, pushes it along the old velocity. A glancing
    /// contact pushes it sideways at 90° to the old velocity.
    /// </summary>
    public void OnPlayerHit(MyRaycastHit2D hit)
    {
        PlayerBall other = hit.transform.GetComponent<PlayerBall>();
        lastBall = other;
        lastPlayerBall = other;
        Vector3 inPos = hit.point;
        Vector3 oldVelocity = velocity;
        //计算非完全碰撞
        //碰上反击方球完全碰撞
        //反击方球稍微偏离撞球则会产生反击方向
        Vector2 delayVel = Vector2.zero;
        float fDelayAngle = Vector2.Angle(inPos - CellPos, velocity);
        if (Mathf.RoundToInt(fDelayAngle) > 5 && Mathf.RoundToInt(fDelayAngle) < 175)
        {
            // Vector2.Angle is unsigned, so the contact offset is rotated by +angle and compared
            // with the velocity direction to find the contact side; a match gives the -90° push
            // and any other result the +90° push.
            if (velocity.normalized == (Quaternion.Euler(0.0f, 0.0f, fDelayAngle) * (inPos - CellPos)).normalized)
                delayVel = Quaternion.Euler(0.0f, 0.0f, -90.0f) * oldVelocity.normalized * 5.0f;
            else
                delayVel = Quaternion.Euler(0.0f, 0.0f, 90.0f) * oldVelocity.normalized * 5.0f;
        }
        else
        {
            delayVel = oldVelocity.normalized * 5.0f;
        }
        // With the MUL_FRIENDSPEED_ATTACK status the push is scaled by its Power and the struck ball becomes
        // BeActive, so it can deal damage through OnTriggerEnterMonster.
        MBStatus status = GetStatusModule().GetStatus(STATUS_TYPE.MUL_FRIENDSPEED_ATTACK);
        if (status != null)
        {
            delayVel *= status.Power;
            other.BeActive = true;
        }
        // Lets the struck ball register hits with objects it already overlaps on its next
        // simulated frame.
        other.mbBeginFight = true;
        // The first push of a turn also fires the struck ball's friend skill; once that has fired,
        // the push is only turned away from any board edge the struck ball touches.
        if (!other.bFriendSkillEmit)
        {
            MoveOtherByHit(other, oldVelocity, delayVel);
        }
        else
        {
            Vector2 vDir2 = delayVel;
            CalcDir(ref vDir2, other.CellPos, other.cellRadius);
            other.velocity = vDir2;
        }
    }

    /// <summary>
    /// After a frame's collisions, bounces off board edges using only the position test in CalcDir,
    /// and takes the refMinus fraction off the speed when it flips: with refMinus 0.1, speed 20
    /// becomes 18.
    /// </summary>
    public void CalcWakeUpTrigger()
    {
        Vector2 v2Dir = velocity;
        bool bChange = CalcDir(ref v2Dir, CellPos, cellRadius);
        velocity = v2Dir;
        if (bChange)
        {
            velocity *= 1.0f - MBCfg.refMinus;
            GameProcedure.PlaySound("battle_wall");
            EffectManager.Instance().AddEffectByRecycle("wallref", myTrans.position);
        }
    }

    public Ballbase GetFirstMeetBall()
    {
        return firstMeetBall;
    }

    public Ballbase GetLastHitBall()
    {
        return lastBall;
    }

    /// <summary>
    /// Credits a weak-point hit when the ball ends its move inside a monster. A through ball skips
    /// a weak point already recorded for the same direction. The damage is added first, so IsDead
    /// afterwards picks the kill sound.
    /// </summary>
    void OnThroughEnd(MyRaycastHit2D hit)
    {
        Ballbase ball = hit.transform.GetComponent<Ballbase>();
        if (ball == null)
        {
            return;
        }
        if (IsThroughBall() && ball.IsLastHitWeak(lastNormalVelocity))
        {
            return;
        }
        EffectManager.Instance().AddEffectByRecycle("foible", hit.transform.position);
        ball.SaveWeakHitInfo(lastNormalVelocity.normalized);
        ++HitNum;
        DoOffensiveSkill(OffExecuteType.HIT_WEEKPOINT);
        int nWeakDamage = MBDamageFormula.CalcWeakDamage(this, ball);
        ball.AddDamage(nWeakDamage);
        if (IsThroughBall())
        {
            GameObject obj = EffectManager.Instance().AddCellEffectByRecycle("throughhit", hit.transform.position);
            float fRot = Vector2.Angle(Vector2.right, lastNormalVelocity);
            fRot = lastNormalVelocity.y < 0 ? -fRot : fRot;
            obj.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, fRot);
            GameProcedure.PlaySound(ball.IsDead() ? "battle_cut2" : "battle_cut1");
        }
        else
        {
            EffectManager.Instance().AddCellEffectByRecycle("refhit", hit.transform.position);
            DoOffensiveSkill(OffExecuteType.EVERY_REF);
            GameProcedure.PlaySound("battle_hit3");
        }
    }

    /// <summary>
    /// Playable area in cell units is x from -1 to 10 and y from -1 to 14 inclusive.
    /// </summary>
    public static bool IsIllegalPos(Vector3 pos)
    {
        return pos.x < -1 || pos.x > 10 || pos.y < -1 || pos.y > 14;
    }

    /// <summary>
    /// First pushes the ball out of any enemy it stopped inside, then moves an out-of-range
    /// coordinate back onto the board: x 11 becomes 9, x -2 becomes 1, y 15 becomes 13.
    /// </summary>
    void CalcEndPos()
    {
        CalcEndThroughPos();
        if (IsIllegalPos(CellPos))
        {
            if (CellPos.x < -1.0f)
            {
                CellPos.x = 1.0f;
            }
            if (CellPos.x > 10.0f)
            {
                CellPos.x = 9.0f;
            }
            if (CellPos.y < -1.0f)
            {
                CellPos.y = 1.0f;
            }
            if (CellPos.y > 14.0f)
            {
                CellPos.y = 13.0f;
            }
            myTrans.position = MBMap.CellToWorld(CellPos);
        }
    }

    /// <summary>
    /// Starts a cast 10 units ahead along the last move direction and casts back toward the ball,
    /// so the first contact with the overlapped enemy is its forward face. The ball is placed just
    /// outside that face. A through ball crossing that enemy's weak collider on the way scores it
    /// through OnThroughEnd. An armed FIRSTHIT_MONSTER_STOP skill leaves the ball where it stopped.
    /// </summary>
    void CalcEndThroughPos()
    {
        Collider2D collider = MBGame.Instance().IsInEnemyRange(CellPos, cellRadius);
        if (collider == null)
        {
            return;
        }
        List<MyRaycastHit2D> raycastHit2Ds = MBGame.Instance().CircleCastAll(this, CellPos + lastNormalVelocity * 10.0f,
            cellRadius, -lastNormalVelocity, 100.0f);
        if (raycastHit2Ds == null)
        {
            return;
        }
        for (int i = 0; i < raycastHit2Ds.Count; ++i)
        {
            MyRaycastHit2D hit = raycastHit2Ds[i];
            if (IsThroughBall() && hit.transform == collider.transform && hit.collider.name == "weak")
            {
                OnThroughEnd(hit);
            }
            if (hit.collider == collider)
            {
                if (mGoObj.activeInHierarchy && GetSkillModule().GetOffSkillParam().eOffType == OffExecuteType.FIRSTHIT_MONSTER_STOP)
                {
                    break;
                }
                CellPos = GetPosByHit(hit.point, hit.normal) + hit.normal * 0.1f;
                myTrans.position = MBMap.CellToWorld(CellPos);
                break;
            }
        }
    }

    /// <summary>
    /// Reflects with the speed kept, then removes the refMinus fraction, and places the centre one
    /// radius plus 0.01 off the wall. Every damage wall overlapping the new position then applies
    /// its damage.
    /// </summary>
    public void OnTriggerEnterWall(MyRaycastHit2D hit)
    {
        Vector2 begin = hit.point;
        velocity = Vector3.Reflect(velocity, hit.normal).normalized * velocity.magnitude;
        velocity *= 1.0f - MBCfg.refMinus;
        CellPos = GetPosByHit(hit.point, hit.normal);
        GameProcedure.PlaySound("battle_wall");
        EffectManager.Instance().AddCellEffectByRecycle("wallref", begin);
        DoOffensiveSkill(OffExecuteType.EVERY_REF);
        DoOffensiveSkill(OffExecuteType.EVERYHIT_WALL);
        ++hitWallNum;
        ArrayList damageWalls = MBGame.Instance().GetDamageWallsInRange(CellPos, cellRadius);
        for (int i = 0; i < damageWalls.Count; ++i)
        {
            OnTriggerEnterDamageWall(hit, damageWalls[i] as DamageWall);
        }
    }

    /// <summary>
    /// Returns true only when an armed FIRSTHIT_MONSTER_STOP skill should end this frame's hit
    /// processing. A ball that is neither Active nor BeActive does nothing and returns false.
    /// </summary>
    public bool OnTriggerEnterMonsterWeak(MyRaycastHit2D hit)
    {
        if (!Active && !BeActive)
        {
            return false;
        }
        Ballbase ball = hit.transform.GetComponent<Ballbase>();
        if (ball == null)
        {
            return false;
        }
        if (IsThroughBall())
        {
            // A through ball that has already hit this weak point in the same direction is not
            // credited again.
            if (ball.IsLastHitWeak(velocity.normalized))
            {
                return false;
            }
        }
        ball.SaveWeakHitInfo(velocity.normalized);
        ++HitNum;
        // The first monster met in a turn is remembered and fires the FIRSTMEET_MONSTER skill
        // step; MeetNum resets in ToMyTurn.
        if (MeetNum == 0)
        {
            firstMeetBall = ball;
            DoOffensiveSkill(OffExecuteType.FIRSTMEET_MONSTER);
        }
        ++MeetNum;
        DoOffensiveSkill(OffExecuteType.HIT_WEEKPOINT);
        int nWeakDamage = MBDamageFormula.CalcWeakDamage(this, ball);
        EffectManager.Instance().AddCellEffectByRecycle("foible", hit.point);
        ball.AddDamage(nWeakDamage);
        bool bFirstStop = IsFirstHitStop();
        // The through path keeps the direction, loses the ThroughMinus fraction of speed and
        // rotates the slash effect to the heading. The sign of the unsigned angle comes from
        // velocity.y. DisableBallInMove then pauses simulation for a time that depends on speed.
        if (IsThroughBall() && !bFirstStop)
        {
            GameObject obj = EffectManager.Instance().AddCellEffectByRecycle("throughhit", hit.point);
            float fRot = Vector2.Angle(Vector2.right, velocity);
            fRot = velocity.y < 0 ? -fRot : fRot;
            obj.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, fRot);
            velocity *= 1.0f - MBCfg.ThroughMinus;
            DisableBallInMove(CellPos, velocity, true);
            if (ball.IsDead())
            {
                GameProcedure.PlaySound("battle_cut2");
            }
            else
            {
                GameProcedure.PlaySound("battle_cut1");
            }
        }
        else
        {
            // The reflect path uses the quadrant-snapped normal from GetRefNormalByMonster, keeps
            // the speed minus refMinus, and moves the ball just off the contact point.
            Vector3 argVelocity = Vector3.Reflect(velocity, GetRefNormalByMonster(ball, hit, velocity)).normalized;
            velocity = argVelocity * velocity.magnitude * (1.0f - MBCfg.refMinus);
            CellPos = GetPosByHit(hit.point, hit.normal);
            EffectManager.Instance().AddCellEffectByRecycle("refhit", hit.point);
            DoOffensiveSkill(OffExecuteType.EVERY_REF);
            DisableBallInMove(CellPos, velocity, false);
            GameProcedure.PlaySound("battle_hit3");
        }
        return bFirstStop;
    }

    public float Drag
    {
        get { return CfgData.typeData.fDrag; }
    }

    /// <summary>
    /// Removes all three gravity effects, whichever branch of OnTriggerEnterGravity added them.
    /// </summary>
    public void OnTriggerExitGravity()
    {
        DelEffect("gravitybuff1");
        DelEffect("gravitybuff2");
        DelEffect("gravitybuff3");
    }

    /// <summary>
    /// A ball with the gravity-crossing passive or the ANTI_ABSORPTION status only gets a visual
    /// effect and sound. Any other ball loses the gravityMinus fraction of its speed each time it
    /// enters.
    /// </summary>
    public void OnTriggerEnterGravity(MyRaycastHit2D hit)
    {
        MBStatus status = GetStatusModule().GetStatus(STATUS_TYPE.ANTI_ABSORPTION);
        if (IsIgnoreGravity() || status != null)
        {
            if (!TestEffect("effect", "gravitybuff1"))
            {
                AddEffect("effect", "gravitybuff1");
            }
            GameProcedure.PlaySound("battle_heavy3");
        }
        else
        {
            if (!TestEffect("effect", "gravitybuff2"))
            {
                AddEffect("effect", "gravitybuff2", false);
            }
            if (!TestEffect("effect", "gravitybuff3"))
            {
                AddEffect("effect", "gravitybuff3");
            }
            velocity = velocity * (1.0f - MBCfg.gravityMinus);
            GameProcedure.PlaySound("battle_heavy2");
        }
    }

    /// <summary>
    /// Only Active balls without the damage-wall passive take damage. hp drops by this hit alone,
    /// while the HUD for that wall collider shows the running sum: hits of 30 and then 20 show 30
    /// and then 50.
    /// </summary>
    public void OnTriggerEnterDamageWall(MyRaycastHit2D hit, DamageWall wall)
    {
        if (!Active)
        {
            return;
        }
        if (IsIgnoreDamageWall())
        {
            return;
        }
        int nDamage = MBDamageFormula.CalcDamage(wall, this);
        hp -= nDamage;
        bool bNew = false;
        if (!m_dynamicHud.ContainsKey(hit.collider))
        {
            m_dynamicHud.Add(hit.collider, SpawnHud());
            bNew = true;
        }
        MBHud hud = m_dynamicHud[hit.collider];
        if (bNew)
        {
            hud.InitPos(hit.point, wall.wallDir);
        }
        else
        {
            nDamage += hud.GetEndNumber();
        }
        hud.Show(nDamage, bNew);
        GameProcedure.PlaySound("battle_fire2");
    }

    /// <summary>
    /// Picks the absorb animation from the signed heading. Moving right (0°) plays absorbed_left,
    /// moving up plays absorbed_top, moving down absorbed_bottom and moving left absorbed_right.
    /// DoBlackHoleAction, which runs first, pauses simulation.
    /// </summary>
    public void OnTriggerEnterBlackHole(MyRaycastHit2D hit)
    {
        if (!Active)
        {
            return;
        }
        DoBlackHoleAction(hit.transform.GetComponent<DynamicObjBase>());
        float fRot = Vector3.Angle(velocity, Vector3.right);
        fRot = velocity.y < 0 ? -fRot : fRot;
        if (fRot > -45 && fRot <= 45)
        {
            ChangeState(PlayState.absorbed_left);
        }
        else if (fRot > 45 && fRot <= 135)
        {
            ChangeState(PlayState.absorbed_top);
        }
        else if (fRot > -135 && fRot <= -45)
        {
            ChangeState(PlayState.absorbed_bottom);
        }
        else if ((fRot > 135 && fRot <= 180) || (fRot > -180 && fRot <= -135))
        {
            ChangeState(PlayState.absorbed_right);
        }
    }

    /// <summary>
    /// The mine is destroyed and unregistered either way; the mine-sweeping passive only skips the
    /// explosion and the mine's attack.
    /// </summary>
    public void OnTriggerEnterLandMine(MyRaycastHit2D hit)
    {
        if (!Active)
        {
            return;
        }
        LandMine mine = hit.transform.GetComponent<DynamicObjBase>() as LandMine;
        if (IsMineSweeping())
        {
            mine.Destroy();
            MBGame.Instance().UnRegToDynamic(mine);
        }
        else
        {
            EffectManager.Instance().AddEffectByRecycle("bomb", PosEmit);
            mine.Attack(this);
            mine.Destroy();
            MBGame.Instance().UnRegToDynamic(mine);
        }
    }

    /// <summary>
    /// Reports a first contact when the direction has changed since the start of the frame;
    /// otherwise the other ball decides from the hit and the direction.
    /// </summary>
    bool IsFirstHit(Ballbase obj, MyRaycastHit2D hit)
    {
        //第一次发生碰撞，会导致多次处理碰撞行为
        if (lastNormalVelocity != velocity.normalized)
        {
            return true;
        }
        return obj.IsFirstHit(hit, velocity.normalized);
    }

    /// <summary>
    /// Takes the contact point's angle around the monster's centre and snaps it to the nearest axis
    /// normal, for example 30° gives right and 100° gives up. The snapped normal is used when
    /// reflecting with it gives a direction strictly within 90° of the hit normal's angle;
    /// otherwise the actual hit normal is returned.
    /// </summary>
    Vector2 GetRefNormalByMonster(Ballbase obj, MyRaycastHit2D hit, Vector2 speed)
    {
        Vector2 dir = hit.point - (Vector2)obj.CellPos;
        float fRot = Vector2.Angle(dir, Vector2.right);
        fRot = dir.y < 0 ? -fRot : fRot;
        Vector2 vNormal = Vector2.zero;
        //选择最近的墙法线
        if (fRot > -45 && fRot <= 45)
        {
            vNormal = Vector3.right;
        }
        else if (fRot > 45 && fRot <= 135)
        {
            vNormal = Vector3.up;
        }
        else if (fRot > -135 && fRot <= -45)
        {
            vNormal = Vector3.down;
        }
        else
        {
            vNormal = Vector3.left;
        }

        float fRotWall = Vector2.Angle(hit.normal, Vector2.right);
        fRotWall = hit.normal.y < 0 ? -fRotWall : fRotWall;
        Vector3 v3Reflect = Vector3.Reflect(speed, vNormal);
        float fRotReflect = Vector2.Angle(v3Reflect, Vector2.right);
        fRotReflect = v3Reflect.y < 0 ? -fRotReflect : fRotReflect;
        //如果重新计算的向量和墙的方向差角度大于90度则用正常法线，否则用重新计算的法线
        if (fRotReflect > fRotWall - 90 && fRotReflect < fRotWall + 90)
        {
            return vNormal;
        }
        return hit.normal;
    }

    /// <summary>
    /// True only while the skill is armed and its type is FIRSTHIT_MONSTER_STOP; the monster
    /// handlers then reflect instead of passing through and return this to stop the frame's hit
    /// loop.
    /// </summary>
    bool IsFirstHitStop()
    {
        return mGoObj.activeInHierarchy && GetSkillModule().GetOffSkillParam().eOffType == OffExecuteType.FIRSTHIT_MONSTER_STOP;
    }

    /// <summary>
    /// A ball that is neither Active nor BeActive only bounces and deals no damage. fRot is taken
    /// before velocity changes so the monster shakes in the incoming direction.
    /// </summary>
    public bool OnTriggerEnterMonster(MyRaycastHit2D hit)
    {
        if (!Active && !BeActive)
        {
            Ballbase monster = hit.transform.GetComponent<Ballbase>();
            Vector3 argVelocity = Vector3.Reflect(velocity, GetRefNormalByMonster(monster, hit, velocity)).normalized;
            velocity = argVelocity * velocity.magnitude * (1.0f - MBCfg.refMinus);
            CellPos = GetPosByHit(hit.point, hit.normal);
            return false;
        }
        float fRot = Vector3.Angle(velocity, Vector3.right);
        fRot = velocity.y < 0 ? -fRot : fRot;

        Ballbase ball = hit.transform.GetComponent<Ballbase>();
        bool bFirstStop = IsFirstHitStop();
        // A through ball that will reach a weak point deals no body damage here; the weak
        // collider, handled as its own hit, scores the damage.
        if (IsThroughBall() && ball.WillHitWeak(this) && !bFirstStop)
        {
            ball.SaveWeakHitInfo(Vector3.zero);
            MonsterBeHit(ball, fRot);
            return false;
        }
        lastBall = ball;
        lastBall.BeMeeted = true;
        lastMonsterBall = ball;
        lastMonsterBall.BeMeeted = true;
        // A contact inside the weak region is handed to OnTriggerEnterMonsterWeak, and its stop
        // flag is passed back up.
        if (ball.IsHitWeak(GetPosByHit(hit.point, hit.normal), cellRadius))
        {
            bool bRet = OnTriggerEnterMonsterWeak(hit);
            MonsterBeHit(ball, fRot);
            return bRet;
        }
        // HitNum is read before it is incremented, so only the first hit of the shot fires
        // FIRSTHIT.
        DoOffensiveSkill(HitNum == 0 ? OffExecuteType.FIRSTHIT : OffExecuteType.SECONDHIT);
        if (MeetNum == 0)
        {
            firstMeetBall = ball;
            DoOffensiveSkill(OffExecuteType.FIRSTMEET_MONSTER);
        }
        ++MeetNum;
        ++HitNum;
        int nDamage = MBDamageFormula.CalcDamage(this, ball);
        // Adds floor(damage × wall bounces × skill value). With 100 base damage, 3 wall bounces
        // and value 0.1, the damage becomes 130.
        if (mGoObj.activeInHierarchy && GetSkillModule().GetOffSkillParam().eOffType == OffExecuteType.EVERYHIT_WALL)
        {
            nDamage += Mathf.FloorToInt(nDamage * hitWallNum * GetSkillModule().GetOffSkillParam().value);
        }
        // The race, base-type and shield multipliers are applied in turn, each truncated to int,
        // so 130 × 1.5 gives 195 and then × 1.2 gives 234.
        float nTimes = 0.0f;
        //种族、魔族克制
        if (IsDevilKiller(ball.race, ref nTimes))
        {
            nDamage = (int)(nDamage * nTimes);
            ball.AddEffect("effect", "attack");
        }
        nTimes = 0.0f;
        if (IsBaseTypeKiller(ball.attrType, ref nTimes))
        {
            nDamage = (int)(nDamage * nTimes);
            ball.AddEffect("effect", "attack");
        }
        //撞击防御
        nTimes = 0.0f;
        if (ball.IsShield() && IsBreakShield(ref nTimes))
        {
            nDamage = (int)(nDamage * nTimes);
        }
        ball.AddDamage(nDamage);
        if (IsThroughBall() && !bFirstStop)
        {
            EffectManager.Instance().AddCellEffectByRecycle("throughhit", hit.point);
            velocity *= 1.0f - MBCfg.ThroughMinus;
            DisableBallInMove(CellPos, velocity, true);
            GameProcedure.PlaySound(ball.IsDead() ? "battle_cut2" : "battle_cut1");
        }
        else
        {
            Vector3 argVelocity = Vector3.Reflect(velocity, GetRefNormalByMonster(ball, hit, velocity)).normalized;
            velocity = argVelocity * velocity.magnitude * (1.0f - MBCfg.refMinus);
            CellPos = GetPosByHit(hit.point, hit.normal);
            EffectManager.Instance().AddCellEffectByRecycle("refhit", hit.point);
            DoOffensiveSkill(OffExecuteType.EVERY_REF);
            DisableBallInMove(CellPos, velocity, false);
            GameProcedure.PlaySound("battle_hit3");
        }
        MonsterBeHit(ball, fRot);
        return bFirstStop;
    }

    /// <summary>
    /// Player balls do not shake. Monsters shake toward the ball's travel direction in 90° sectors
    /// centred on right, up, down and left.
    /// </summary>
    public void MonsterBeHit(Ballbase monster, float angle)
    {
        if (monster.IsPlayer())
        {
            return;
        }
        if (angle > -45 && angle <= 45)
        {
            monster.ChangeState(PlayState.shake_right);
        }
        else if (angle > 45 && angle <= 135)
        {
            monster.ChangeState(PlayState.shake_up);
        }
        else if (angle > -135 && angle <= -45)
        {
            monster.ChangeState(PlayState.shake_down);
        }
        else if ((angle > 135 && angle <= 180) || (angle > -180 && angle <= -135))
        {
            monster.ChangeState(PlayState.shake_left);
        }
    }

    /// <summary>
    /// An inactive ball running into another inactive ball stops dead. For the active ball, the
    /// tutorial hook may consume the first player hit before any skill step or push happens.
    /// </summary>
    public void OnTriggerEnterPlayer(MyRaycastHit2D hit)
    {
        if (!Active)
        {
            PlayerBall other = hit.transform.GetComponent<PlayerBall>();
            if (!other.Active)
            {
                velocity = Vector3.zero;
            }
        }
        else
        {
            if (Singleton<Rookie>.Instance.DoBattleRookie(RookieType.FIRST_HITPLAYER, hit, false))
            {
                return;
            }
            lastBall = hit.transform.GetComponent<PlayerBall>();
            lastPlayerBall = lastBall;
            DoOffensiveSkill(OffExecuteType.ALLHIT_PLAYER);
            OnPlayerHit(hit);
        }
    }

    /// <summary>
    /// Only exact hit counts of 50, 100 and 150 show a praise effect.
    /// </summary>
    protected override void ShowHitEffect()
    {
        if (HitNum == 150)
        {
            EffectManager.Instance().AddEffectByRecycle("atlas", "excellent", Vector3.zero, MBMap.EffectRootTrans);
        }
        else if (HitNum == 100)
        {
            EffectManager.Instance().AddEffectByRecycle("atlas", "amazing", Vector3.zero, MBMap.EffectRootTrans);
        }
        else if (HitNum == 50)
        {
            EffectManager.Instance().AddEffectByRecycle("atlas", "great", Vector3.zero, MBMap.EffectRootTrans);
        }
    }

    /// <summary>
    /// Turn bookkeeping: at the start of a battle the cooldown is reset to the offensive skill CD,
    /// and later turns count it down by one, never below 0. Once it reaches 0 it stays ready and
    /// nothing is replayed; the statuses still take their turn.
    /// </summary>
    public override void ToMyTurn(bool bStart)
    {
        base.ToMyTurn(bStart);
        GetSkillModule().ToMyTurn();
        // These per-turn resets happen on every turn, including the early-return case when the
        // skill is already ready.
        BeActive = false;
        MeetNum = 0;
        bFriendSkillEmit = false;
        lastNormalVelocity = Vector3.zero;
        if (!bStart && m_NextTurn == 0)
        {
            GetStatusModule().OnMyTurn();
            return;
        }
        if (bStart)
        {
            m_NextTurn = GetSkillModule().GetOffCD();
        }
        else
        {
            m_NextTurn -= 1;
        }
        m_NextTurn = m_NextTurn < 0 ? 0 : m_NextTurn;
        if (m_NextTurn == 0)
        {
            PlayTurnNum(m_NextTurn, TurnType.OK);
        }
        else if (bStart)
        {
            PlayTurnNum(m_NextTurn, TurnType.Begin);
        }
        else
        {
            PlayTurnNum(m_NextTurn, TurnType.Change);
        }
        GetStatusModule().OnMyTurn();
    }

    /// <summary>
    /// Plays the HUD fade tween, waits half a second and then recycles the HUDs, so both steps use
    /// the same contents of m_dynamicHud.
    /// </summary>
    IEnumerator PlayDynamicHudEnd()
    {
        PlayDynamicHud();
        yield return new WaitForSeconds(0.5f);
        ClearDynamicHud();
    }

    /// <summary>
    /// Tween group 3 on each wall-damage HUD; the HUDs are not removed here.
    /// </summary>
    public override void PlayDynamicHud()
    {
        foreach (KeyValuePair<Collider2D, MBHud> dynamicHud in m_dynamicHud)
        {
            MBHud hud = dynamicHud.Value;
            NGUITools.PlayGroupTween(hud.gameObject, 3);
        }
    }

    public void ClearDynamicHud()
    {
        foreach (KeyValuePair<Collider2D, MBHud> dynamicHud in m_dynamicHud)
        {
            MBHud hud = dynamicHud.Value;
            MBGarbage.Instance.Add("bloodnum", hud.gameObject);
        }
        m_dynamicHud.Clear();
    }

    /// <summary>
    /// A negative value clamps to 0 and shows OK; any positive value replays the change animation.
    /// </summary>
    public void SetNextTurn(int nValue)
    {
        m_NextTurn = nValue;
        m_NextTurn = m_NextTurn < 0 ? 0 : m_NextTurn;
        if (m_NextTurn == 0)
        {
            PlayTurnNum(m_NextTurn, TurnType.OK);
        }
        else
        {
            PlayTurnNum(m_NextTurn, TurnType.Change);
        }
    }

    /// <summary>
    /// A ready skill (0) stays ready. A negative change is ignored under ANTI_OFF_NEG. Otherwise
    /// the result is clamped at 0, so 3 plus -5 gives 0 and shows OK.
    /// </summary>
    public void AddNextTurn(int nValue)
    {
        if (m_NextTurn == 0)
        {
            return;
        }
        if (nValue < 0)
        {
            MBStatus status = GetStatusModule().GetStatus(STATUS_TYPE.ANTI_OFF_NEG);
            if (status != null)
            {
                return;
            }
        }
        m_NextTurn += nValue;
        m_NextTurn = m_NextTurn < 0 ? 0 : m_NextTurn;
        if (m_NextTurn == 0)
        {
            PlayTurnNum(m_NextTurn, TurnType.OK);
        }
        else
        {
            PlayTurnNum(m_NextTurn, TurnType.Change);
        }
    }

    //检测球下一步会到达的位置
    public float GetWillDistance()
    {
        // Distance covered this frame under constant deceleration Drag. If the ball would stop
        // partway through, dt is cut to the stopping time. For example, v 10, Drag 20 and a 1 s
        // frame give dt 0.5 and a distance of 10 × 0.5 − 0.5 × 20 × 0.25 = 2.5.
        float a = -Drag;
        float dt = MBGame.FrameDelta;
        float v = velocity.magnitude;
        if (v + dt * a < 0.0f)
        {
            dt = -v / a;
        }
        return v * dt + 0.5f * a * dt * dt;
    }

    //获取离开某区域触发物体
    public Collider2D[] GetLeaveTrigger()
    {
        // Returns the objects overlapped at the current position that are not overlapped at the
        // position predicted for the end of this frame, compared by reference.
        float a = GetWillDistance();
        Vector3 pos = CellPos;
        ArrayList C1 = MBGame.Instance().GetObjInRange(this, pos, cellRadius);
        ArrayList C2 = MBGame.Instance().GetObjInRange(this, pos + velocity.normalized * a, cellRadius);
        ArrayList C3 = new ArrayList();
        for (int i = 0; i < C1.Count; ++i)
        {
            bool bContain = false;
            object obj = C1[i];
            for (int j = 0; j < C2.Count; ++j)
            {
                if (obj == C2[j])
                {
                    bContain = true;
                    break;
                }
            }
            if (!bContain)
            {
                C3.Add(obj);
            }
        }
        return C3.ToArray(typeof(Collider2D)) as Collider2D[];
    }

    /// <summary>
    /// True only for a wall on a side the ball is moving toward, so a wall it is moving away from
    /// gives no bounce.
    /// </summary>
    bool FilterWall(Vector3 dir, GameObject gameObject)
    {
        bool bEqual = false;
        bEqual |= dir.x < 0 && MBGame.Instance().IsLeft(gameObject);
        bEqual |= dir.x > 0 && MBGame.Instance().IsRight(gameObject);
        bEqual |= dir.y > 0 && MBGame.Instance().IsUp(gameObject);
        bEqual |= dir.y < 0 && MBGame.Instance().IsDown(gameObject);
        return bEqual;
    }

    /// <summary>
    /// Compares by reference against the objects GetObjInRange returned.
    /// </summary>
    bool ContainCollider(ArrayList objs, Collider2D collider)
    {
        for (int i = 0; i < objs.Count; ++i)
        {
            if (collider == objs[i])
                return true;
        }
        return false;
    }

    /// <summary>
    /// Builds this frame's ordered hit list from a circle cast over the frame's travel distance.
    /// Returns null when the cast hits nothing; otherwise it returns the shared s_result, which may
    /// be empty.
    /// </summary>
    public List<MyRaycastHit2D> GetEnterTrigger()
    {
        //清除重复物体
        float distance = GetWillDistance();
        Vector3 begin = CellPos;
        List<MyRaycastHit2D> all = MBGame.Instance().CircleCastAll(this, begin, cellRadius, velocity.normalized, distance);
        if (all.Count == 0)
        {
            return null;
        }
        s_result.Clear();
        ArrayList trigger = MBGame.Instance().GetObjInRange(this, begin, cellRadius);

        for (int i = 0; i < all.Count; ++i)
        {
            MyRaycastHit2D hit = all[i];
            if (hit.transform == myTrans)
            {
                continue;
            }
            // Objects already overlapped at the start count only on the first frame of a shot or
            // push. Their normal is set against the velocity, so GetPosByHit later backs the ball
            // out along its own path. A monster ends the list for reflecting balls, and a black
            // hole not ignored by passive always ends it.
            if (ContainCollider(trigger, hit.collider))
            {
                if (mbBeginFight)
                {
                    if (hit.collider.CompareTag("PLAYER") || hit.collider.CompareTag("BUFF") || hit.collider.CompareTag("MONSTER"))
                    {
                        hit.normal = (Quaternion.Euler(0.0f, 0.0f, 180.0f) * velocity).normalized;
                        hit.point = begin;
                        s_result.Add(hit);
                        if (hit.collider.CompareTag("MONSTER") && !IsThroughBall())
                        {
                            break;
                        }
                    }
                    if (hit.collider.name == "blackhole")
                    {
                        if (IsIgnoreBlackHole())
                        {
                            continue;
                        }
                        s_result.Add(hit);
                        break;
                    }
                    if (hit.collider.name == "gravity")
                    {
                        s_result.Add(hit);
                    }
                }
            }
            else
            {
                // For newly entered objects, an approaching wall, a monster met by a reflecting
                // ball or a black hole ends the list. Weak colliders are dropped for reflecting
                // balls and mines for flying balls. Everything else, such as buffs, players,
                // gravity or monsters for through balls, is appended and the scan continues.
                if (hit.collider.CompareTag("WALL"))
                {
                    if (!FilterWall(velocity, hit.collider.gameObject))
                    {
                        continue;
                    }
                    s_result.Add(hit);
                    break;
                }
                if (hit.collider.CompareTag("MONSTER") && !IsThroughBall())
                {
                    s_result.Add(hit);
                    break;
                }
                if (hit.collider.name == "weak")
                {
                    if (!IsThroughBall())
                    {
                        continue;
                    }
                }
                else if (hit.collider.name == "blackhole")
                {
                    if (IsIgnoreBlackHole())
                    {
                        continue;
                    }
                    s_result.Add(hit);
                    break;
                }
                else if (hit.collider.name == "landmine" && IsHasFly())
                {
                    continue;
                }
                s_result.Add(hit);
            }
        }
        return s_result;
    }

    bool IsInHitArray(ArrayList array, Transform trans)
    {
        for (int i = 0; i < array.Count; ++i)
        {
            if (((RaycastHit2D)array[i]).transform == trans)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Puts the centre one radius plus 0.01 along the normal from the contact point, so the ball
    /// rests just outside the surface.
    /// </summary>
    public Vector2 GetPosByHit(Vector2 hitPos, Vector2 normal)
    {
        return hitPos + normal * (cellRadius + 0.01f);
    }

    /// <summary>
    /// Uses the distance worked out from the speed at the start of the frame and moves along the
    /// starting direction. It then reduces speed by Drag × dt, or sets the velocity to zero if that
    /// would go negative.
    /// </summary>
    public void SimulateMove()
    {
        if (velocity == Vector3.zero)
        {
            return;
        }
        float distance = GetWillDistance();
        float a = -Drag;
        Vector3 lastVelocity = velocity;
        float dt = MBGame.FrameDelta;
        float v = velocity.magnitude;
        if (v + dt * a < 0.0f)
        {
            velocity = Vector3.zero;
        }
        else
        {
            velocity += velocity.normalized * a * dt;
        }
        
        CellPos += lastVelocity.normalized * distance;
    }

    public bool IsOffSkillAvailable()
    {
        return m_NextTurn == 0;
    }

    /// <summary>
    /// Skill steps run only while the skill is armed, so each call site can fire its trigger type
    /// without checking.
    /// </summary>
    public void DoOffensiveSkill(OffExecuteType type)
    {
        if (!mGoObj.activeInHierarchy)
        {
            return;
        }
        GetSkillModule().OffSkillExecute(type);
    }

    /// <summary>
    /// Skill cut-in over 0.5 s: the camera slides from the origin toward the ball while
    /// orthographic size falls from 20 by 20 per second, and the ball sprite fades. It then holds
    /// at size 10 for 1.2 s and restores camera and sprites. Only then does it fire the BEGIN skill
    /// step, recycle the window and clear isCoroutineIng.
    /// </summary>
    IEnumerator PlayOffensiveSkill()
    {
        GameObject obj = MBGarbage.Instance.Spawn("atlas", "window_skill");
        NGUITools.SetChild(GameRef.GetRef("Main Camera"), obj);
        obj.SetActive(true);
        Transform tranChild = NGUITools.FindChild(obj, "panel_bg_skill");
        NGUITools.SetLayer(tranChild.gameObject, 8);
        tranChild = NGUITools.FindChild(obj, "head_skill");
        UITexture SkillHeadSprite = tranChild.GetComponent<UITexture>();
        SkillHeadSprite.mainTexture = WWWLoader.Instance().GetResource<Texture>("effect", CfgData.typeData.strBig);
        SkillHeadSprite.width = 100;
        SkillHeadSprite.height = 100;
        DelEffect("effect", "current");
        DelEffect("effect", "blink");
        NGUITools.PlayGroupTween(obj, 0);
        MBGame.Instance().ShowObj(false, this);
        UILabel OffName = NGUITools.FindChild(obj, "Label1_skill").GetComponent<UILabel>();
        OffName.text = GetSkillModule().GetOffSkillParam().name;
        float startTime = Time.time;
        Camera objCamera = GameRef.GetRef("BattleCamera").camera;
        float aniTime = 0.5f;
        Vector3 velocityCamera = myTrans.position / aniTime;
        float velocitySize = 20.0f;
        mSpriteBg.alpha = 0.0f;
        while (Time.time - startTime < aniTime)
        {
            float delta = (Time.time - startTime);
            mSprite.alpha = 1.0f - delta;
            objCamera.transform.position = velocityCamera * delta;
            objCamera.orthographicSize = 20.0f - velocitySize * delta;
            yield return null;
        }
        objCamera.orthographicSize = 10.0f;
        mSprite.alpha = 0.0f;
        yield return new WaitForSeconds(1.2f);
        objCamera.orthographicSize = 20.0f;
        objCamera.transform.position = Vector3.zero;
        mSprite.alpha = 1.0f;
        mSpriteBg.alpha = 0.3f;
        DoOffensiveSkill(OffExecuteType.BEGIN);
        obj.SetActive(false);
        MBGarbage.Instance.Add("window_skill", obj);
        MBGame.Instance().ShowObj(true);
        Active = Active;
        isCoroutineIng = false;
        AddEffect("effect", "skill_" + attrType, false);
    }

    /// <summary>
    /// Simulation is skipped while the ball sleeps or a queued event has paused it.
    /// </summary>
    void Simulate(float fTime)
    {
        if (isSleeping || isCoroutineIng)
        {
            return;
        }
        SimulateEnter();
    }

    /// <summary>
    /// The direction is saved before moving because CalcEndThroughPos and OnThroughEnd later read
    /// it. Hits are collected at the start position, the ball moves, and the hits are then handled
    /// in list order; a monster or weak-point handler returning true stops the loop. The edge
    /// bounce is skipped when a handler queued a pause event.
    /// </summary>
    void SimulateEnter()
    {
        lastNormalVelocity = velocity.normalized;
        List<MyRaycastHit2D> hits = GetEnterTrigger();
        SimulateMove();
        if (hits != null && hits.Count != 0)
        {
            for (int i = 0; i < hits.Count; ++i)
            {
                MyRaycastHit2D hit = hits[i];
                if (hit.collider.CompareTag("MONSTER"))
                {
                    if (OnTriggerEnterMonster(hit))
                    {
                        break;
                    }
                }
                else if (hit.collider.CompareTag("PLAYER"))
                {
                    OnTriggerEnterPlayer(hit);
                }
                else if (hit.collider.CompareTag("BUFF"))
                {
                    Singleton<MBBuffMgr>.Instance.OnSimulateCollisionEnter2D(this, hit.collider.gameObject);
                }
                else if (hit.collider.CompareTag("WALL"))
                {
                    OnTriggerEnterWall(hit);
                }
                else if (hit.collider.CompareTag("OTHER"))
                {
                    if (hit.collider.name == "blackhole")
                    {
                        OnTriggerEnterBlackHole(hit);
                    }
                    else if (hit.collider.name == "gravity")
                    {
                        OnTriggerEnterGravity(hit);
                    }
                    else if (hit.collider.name == "weak")
                    {
                        if (OnTriggerEnterMonsterWeak(hit))
                        {
                            break;
                        }
                    }
                    else if (hit.collider.name == "landmine")
                    {
                        OnTriggerEnterLandMine(hit);
                    }
                }
            }

            if (!isCoroutineIng)
            {
                CalcWakeUpTrigger();
            }
        }
        mbBeginFight = false;
        myTrans.position = MBMap.CellToWorld(CellPos);
    }

    /// <summary>
    /// Aiming-preview cast up to 1000 units that ignores the given transform, buffs and players. It
    /// returns the first wall, the first black hole not ignored by passive, or, for reflecting
    /// balls only, the first monster. A monster overlapped at the start counts once, because the
    /// flag is cleared on first use. It logs an error and returns an empty hit when nothing
    /// qualifies.
    /// </summary>
    MyRaycastHit2D GetRayHit(Vector3 pos, ref Vector2 dir, Transform except)
    {
        CalcDir(ref dir, pos, cellRadius);
        List<MyRaycastHit2D> raycastHit2Ds = MBGame.Instance().CircleCastAll(this, pos, cellRadius, dir, 1000);
        ArrayList trigger = MBGame.Instance().GetObjInRange(this, pos, cellRadius);
        for (int i = 0; i < raycastHit2Ds.Count; ++i)
        {
            MyRaycastHit2D hit = raycastHit2Ds[i];
            if (hit.transform == except)
            {
                continue;
            }
            if (hit.collider.CompareTag("BUFF"))
            {
                continue;
            }
            if (hit.collider.CompareTag("PLAYER"))
            {
                continue;
            }
            if (ContainCollider(trigger, hit.collider) && mbBeginFight)
            {
                mbBeginFight = false;
                if (hit.collider.CompareTag("MONSTER") && !IsThroughBall())
                {
                    return hit;
                }
            }
            if (hit.collider.CompareTag("WALL"))
            {
                return hit;
            }
            if (hit.collider.name == "blackhole" && !IsIgnoreBlackHole())
            {
                return hit;
            }
            if (IsThroughBall())
            {
                continue;
            }
            if (hit.collider.CompareTag("MONSTER"))
            {
                return hit;
            }
        }
        Debug.LogError("GetRayHitPos Failed!");
        return new MyRaycastHit2D();
    }

    /// <summary>
    /// Preview for GUILD: casts to the first blocker, reflects once using the same normal
    /// rule as real monster hits, then casts again, giving a three-point line.
    /// </summary>
    void SimRay(Vector2 dir)
    {
        Vector3 pos0 = CellPos;
        mbBeginFight = true;
        MyRaycastHit2D hit = GetRayHit(pos0, ref dir, myTrans);
        Vector2 pos1 = GetPosByHit(hit.point, hit.normal);
        MonsterBall monster = hit.transform.GetComponent<MonsterBall>();
        // Monsters use the same snapped normal as real collisions; any other blocker uses its
        // surface normal.
        dir = Vector3.Reflect(dir, monster == null ? hit.normal : GetRefNormalByMonster(monster, hit, dir)).normalized;


        hit = GetRayHit(pos1, ref dir, myTrans);
        Vector2 pos2 = GetPosByHit(hit.point, hit.normal);
        MBLineRender.Instance().SetPos(MBMap.CellToWorld(pos0), MBMap.CellToWorld(pos1), MBMap.CellToWorld(pos2));
        MBLineRender.Instance().Show(true);
    }

    /// <summary>
    /// Ends this ball's turn by timeout: deactivates it, hides the countdown, arrow and preview
    /// line, and shows the turn counter instead of the go marker.
    /// </summary>
    public void TimeOut()
    {
        Active = false;
        HideMultiTimeStart();
        CancelRotateArrow();
        MBLineRender.Instance().Show(false);
        mGoObj.SetActive(false);
        mTurnObjNum.SetActive(true);
    }

    /// <summary>
    /// Starts an 18-second window; the label stays blank until UpdateMultiTime finds 15 seconds or
    /// fewer left.
    /// </summary>
    public void SetMultiTimeStart()
    {
        m_endTime = RealTime.time + 18;
        mMultiTime.text = string.Empty;
        mMultiTime.gameObject.SetActive(true);
    }

    public void HideMultiTimeStart()
    {
        mMultiTime.gameObject.SetActive(false);
    }

    public void UpdateMultiTime()
    {
        if (!MBGame.Instance().IsMultiPlayer())
        {
            return;
        }
        // Remaining seconds are clamped to 0–100 and truncated, so 12.7 s left shows "12" and
        // anything above 15 shows nothing.
        int nSec = (int)Mathf.Clamp(m_endTime - RealTime.time, 0, 100);
        mMultiTime.text = nSec > 15 ? string.Empty : nSec.ToString();
        if (IsLocalTimeOut())
        {
            CancelRotateArrow();
        }
    }

    /// <summary>
    /// Single player never times out; in multiplayer the deadline is m_endTime from
    /// SetMultiTimeStart.
    /// </summary>
    public bool IsLocalTimeOut()
    {
        if (!MBGame.Instance().IsMultiPlayer())
        {
            return false;
        }
        return m_endTime - RealTime.time < 0;
    }

    /// <summary>
    /// An inactive ball only strips gravity effects once it comes to rest. While the owner aims in
    /// multiplayer, the arrow angle is sent every frame and nothing else runs.
    /// </summary>
    public void UpdateEx()
    {
        if (!Active)
        {
            if (isSleeping && isMoving)
            {
                DelEffect("gravitybuff1");
                DelEffect("gravitybuff2");
                DelEffect("gravitybuff3");
                isMoving = false;
            }
            return;
        }
        if (!mbHasBeenShot && m_bHittest && IsMine() && MBGame.Instance().IsMultiPlayer())
        {
            msg.MsgBattle msgBattle = new msg.MsgBattle();
            msgBattle.CreateSubPlayer((int)MSG_BATTLE_SUB_TYPE.ROTATE, (ushort)myArrowTrans.eulerAngles.z);
            msgBattle.SendMsg();
            return;
        }
        // After a shot, once the ball sleeps with no pause pending, an armed skill keeps the round
        // open while it fires or still has follow-up steps. Then round-end statuses, the final
        // position fix and the stand state are applied. mbHasBeenShot and Active are cleared only
        // when no game action is in progress.
        if (mbHasBeenShot && !isCoroutineIng && isSleeping)
        {
            if (mGoObj.activeInHierarchy)
            {
                if (GetSkillModule().IsFireIng())
                {
                    return;
                }
                if (!GetSkillModule().IsOffSkillNextStart())
                {
                    GetSkillModule().DoNextOff();
                    return;
                }
            }
            isMoving = false;
            DelEffect("gravitybuff1");
            DelEffect("gravitybuff2");
            DelEffect("gravitybuff3");
            DelEffect("skill_" + attrType);
            GetStatusModule().OnRoundEnd();
            CalcEndPos();
            ChangeState(PlayState.stand);

            if (!MBGame.Instance().IsActionIng())
            {
                mbHasBeenShot = false;
                Active = false;
            }
        }
    }

    /// <summary>
    /// rotateZ is in degrees from the +x axis, so 90 gives velocity (0, speed). An armed skill
    /// starts with its BEGIN step and effect instead of calling Shoot, and only the non-skill path
    /// does an immediate edge bounce. A second call after the shot is ignored.
    /// </summary>
    public void BeginFight(ushort rotateZ, bool bOffSkill)
    {
        if (mbHasBeenShot)
        {
            return;
        }
        mbSkillLock = false;
        lastBall = null;
        lastPlayerBall = null;
        lastMonsterBall = null;

        HideMultiTimeStart();
        myArrowTrans.eulerAngles = new Vector3(0, 0, rotateZ);
        Vector3 argVelocity = Quaternion.Euler(new Vector3(0, 0, rotateZ)) * Vector3.right;
        velocity = argVelocity.normalized * this.speed;
        mbHasBeenShot = true;
        mbBeginFight = true;
        HitNum = 0;
        hitWallNum = 0;
        myArrowTrans.localScale = new Vector3(0, 20, 1);
        if (bOffSkill)
        {
            mGoObj.SetActive(true);
            DoOffensiveSkill(OffExecuteType.BEGIN);
            AddEffect("effect", "skill_" + attrType, false);
        }
        else
        {
            Shoot();
            CalcWakeUpTrigger();
        }
        GetStatusModule().OnRoundBegin();
        MBGame.Instance().ResetSyncFlag();
    }

    /// <summary>
    /// Compares the owner with the logged-in user id; in multiplayer only the owner's ball accepts
    /// input and sends messages.
    /// </summary>
    public bool IsMine()
    {
        return idUser == HtttpManager.Instance().idUser;
    }

    /// <summary>
    /// Shows the synced aiming arrow at a fixed length of 50 for balls owned by other players only;
    /// the local owner's arrow is driven by OnDrag.
    /// </summary>
    public void RotateArrow(ushort usRotateZ)
    {
        if (IsMine())
        {
            return;
        }
        myArrowTrans.position = myTrans.position;
        myArrowTrans.localScale = new Vector3(50, 20, 1);
        myArrowTrans.eulerAngles = new Vector3(0, 0, usRotateZ);
    }

    public void CancelRotateArrow()
    {
        myArrowTrans.localScale = new Vector3(0, 20, 1);
        MBGame.ShowPlayerSkillIcon(false);
    }

    /// <summary>
    /// The arrow points away from the drag, slingshot style. Dragging right (0°) gives 180°,
    /// dragging up gives 270° and dragging down gives 90°. Drags shorter than 4 units hide it;
    /// longer ones scale it by 10.
    /// </summary>
    public void OnDrag()
    {
        if (mbHasBeenShot)
        {
            return;
        }
        if (!m_bHittest)
        {
            return;
        }
        if (!IsMine() || IsLocalTimeOut())
        {
            return;
        }
        Vector3 posEnd = MBMap.ScreenToWorld(Input.mousePosition);
        Vector3 dir = posEnd - m_posBegin;
        float fDistance = Vector3.Distance(posEnd, m_posBegin);
        float lastLen = myArrowTrans.localScale.x;
        myArrowTrans.position = myTrans.position;
        myArrowTrans.localScale = new Vector3((fDistance < 4) ? 0 : fDistance * 10, 20, 1);
        // The unsigned angle is truncated to whole degrees by the ushort cast.
        ushort rotateZ = (ushort)Vector3.Angle(dir, Vector3.right);
        Vector3 beginRotate = myArrowTrans.eulerAngles; 
        myArrowTrans.eulerAngles = new Vector3(0, 0, dir.y < 0 ? (180 - rotateZ) : (180 + rotateZ));

        // With the GUILD status and a long enough drag, the bounce preview line is drawn along the
        // arrow's heading.
        if ((fDistance >= 4) && GetStatusModule().TestStatus(STATUS_TYPE.GUILD))
        {
            Vector2 xDir = (Quaternion.Euler(new Vector3(0, 0, (ushort)myArrowTrans.eulerAngles.z)) * Vector3.right).normalized;
            SimRay(xDir);
        }
        else
        {
            MBLineRender.Instance().Show(false);
        }

        if (fDistance >= 4)
        {
            if (IsShapedCharge())
            {
                MBUIBattle.Instance.StartCharged();
            }
            float nTimes = 0.0f;
            if (IsBreakShield(ref nTimes))
            {
                MBGame.Instance().OnShieldShowTarget(true);
            }
        }
        else
        {
            if (IsShapedCharge())
            {
                MBUIBattle.Instance.HideChargedBar();
            }
            float nTimes = 0.0f;
            if (IsBreakShield(ref nTimes))
            {
                MBGame.Instance().OnShieldShowTarget(false);
            }
        }

        // Multiplayer angle updates are rate-limited by the 1-second sync timer.
        if (MBGame.Instance().IsMultiPlayer() && mTimerSync.IsActive() && mTimerSync.ToNextTime())
        {
            msg.MsgBattle msgBattle = new msg.MsgBattle();
            msgBattle.CreateSubPlayer((int)MSG_BATTLE_SUB_TYPE.ROTATE, (ushort)myArrowTrans.eulerAngles.z);
            msgBattle.SendMsg();
        }
        // The sound plays when the arrow first appears, and afterwards only on turns of more than
        // 3° when the 0.15 s sound timer allows.
        if (lastLen == 0 && myArrowTrans.localScale.x > 0)
        {
            MBGame.ShowPlayerSkillIcon(true);
            GameProcedure.PlaySound("battle_arrow");
        }
        else
        {
            float rot = Mathf.Abs(beginRotate.z - myArrowTrans.eulerAngles.z);
            if (rot > 3)
            {
                if (myArrowTrans.localScale.x > 0 && mTimerArrowSound.IsActive() && mTimerArrowSound.ToNextTime())
                {
                    GameProcedure.PlaySound("battle_arrow");
                }
            }
        }
    }

    public void OnPressed()
    {
        if (mbHasBeenShot)
        {
            return;
        }
        if (!IsMine())
        {
            return;
        }
        if (!MBMap.HitTest(Input.mousePosition))
        {
            return;
        }
        m_bHittest = true;
        m_posBegin = MBMap.ScreenToWorld(Input.mousePosition);
        ChangeState(PlayState.drag);
        mTimerArrowSound.StartUp(0.15f);
        if (MBGame.Instance().IsMultiPlayer())
        {
            mTimerSync.StartUp(1.0f);
        }
    }

    /// <summary>
    /// Release fires only for a drag of at least 4 units; shorter drags cancel back to stand, and
    /// in multiplayer send UNDRAG. The charge bar's result is written into mfShapedCharged before
    /// firing. In multiplayer the angle, armed flag and charge are sent and the skill is locked
    /// until BeginFight; otherwise BeginFight runs at once.
    /// </summary>
    public void OnUnPressed()
    {
        if (mbHasBeenShot)
        {
            return;
        }
        if (!m_bHittest)
        {
            return;
        }
        if (!IsMine() || IsLocalTimeOut())
        {
            return;
        }
        float nTimes = 0.0f;
        if (IsBreakShield(ref nTimes))
        {
            MBGame.Instance().OnShieldShowTarget(false);
        }
        m_bHittest = false;
        mTimerArrowSound.Clear();
        mTimerSync.Clear();
        Vector3 posEnd = MBMap.ScreenToWorld(Input.mousePosition);
        float fDistance = Mathf.Min(Vector3.Distance(posEnd, m_posBegin), 10.0f);
        MBGame.ShowPlayerSkillIcon(false);
        if (fDistance >= 4)
        {
            if (IsShapedCharge())
            {
                float fShapedCharged = 0.0f;
                string strName = string.Empty;
                GetShapedChargeValue(ref fShapedCharged, ref strName);
                mfShapedCharged = 0.0f;
                MBUIBattle.Instance.StopCharged(ref mfShapedCharged, fShapedCharged, strName);
            }
            if (IsMine() && MBGame.Instance().IsMultiPlayer())
            {
                mbSkillLock = true;
                msg.MsgBattle msgBattle = new msg.MsgBattle();
                msgBattle.CreateSubPlayer((int)MSG_BATTLE_SUB_TYPE.SHOOT, (ushort)myArrowTrans.eulerAngles.z, mGoObj.activeInHierarchy ? (byte)1 : (byte)0, mfShapedCharged);
                msgBattle.SendMsg();
            }
            else
            {
                BeginFight((ushort)myArrowTrans.eulerAngles.z, mGoObj.activeInHierarchy);
            }
        }
        else
        {
            ChangeState(PlayState.stand);
            if (IsMine() && MBGame.Instance().IsMultiPlayer())
            {
                msg.MsgBattle msgBattle = new msg.MsgBattle();
                msgBattle.CreateSubAction((int)MSG_BATTLE_SUB_TYPE.UNDRAG);
                msgBattle.SendMsg();
            }
        }
        MBLineRender.Instance().Show(false);
        myArrowTrans.localScale = new Vector3(0, 20, 1);
    }

    public override void onDestroy()
    {
        base.onDestroy();
        ClearDynamicHud();
    }

    #endregion

    #region Private Method
    /// <summary>
    /// Fires the struck ball's friend skill at the current game time, then gives it the push
    /// velocity.
    /// </summary>
    void MoveOtherByHit(PlayerBall other, Vector2 oldVelocity, Vector2 delayVel)
    {
        other.FriendSkillEmit(MBGame.CurTime);
        other.velocity = delayVel;
    }

    /// <summary>
    /// Queues a timed event whose length comes from the Lua function GLGetBallTime, given the speed
    /// truncated to int and whether the hit was a pass-through. Setting isCoroutineIng stops
    /// Simulate until something clears it.
    /// </summary>
    void DisableBallInMove(Vector3 pos, Vector2 inVelocity, bool bThrough)
    {
        isCoroutineIng = true;
        mEventParam.Clear();
        mEventParam.Add("name", "DisableBallInMove");
        mEventParam.Add("start", MBGame.PerEndFrame);
        int last = LuaSystem.Instance().CallFunction_II_RetI("GLGetBallTime", (int)velocity.magnitude, bThrough ? 1 : 0);
        mEventParam.Add("last", last);
        mEventParam.Add("pos", pos);
        mEventParam.Add("speed", inVelocity);
        mListEvent.Add(mEventParam);
    }

    /// <summary>
    /// Adds the gravity effects and queues a black-hole event of length 15 for the given object;
    /// isCoroutineIng pauses simulation meanwhile.
    /// </summary>
    void DoBlackHoleAction(DynamicObjBase blackHole)
    {
        if (!TestEffect("effect", "gravitybuff2"))
        {
            AddEffect("effect", "gravitybuff2", false);
        }
        if (!TestEffect("effect", "gravitybuff3"))
        {
            AddEffect("effect", "gravitybuff3", false);
        }
        isCoroutineIng = true;
        mEventParam.Clear();
        mEventParam.Add("name", "DoBlackHoleAction");
        mEventParam.Add("start", MBGame.PerEndFrame);
        mEventParam.Add("last", 15);
        mEventParam.Add("dyobj", blackHole);
        mListEvent.Add(mEventParam);
        GameProcedure.PlaySound("battle_hole1");
    }
    #endregion

    #region Public Method
    /// <summary>
    /// Editor context-menu action that syncs CellPos from the transform's current world position.
    /// </summary>
    [ContextMenu("Play")]
    public void StartPlay()
    {
        CellPos = MBMap.WorldToCell(myTrans.position);
    }

    public override float GetArrowRotate()
    {
        return myArrowTrans.localEulerAngles.z;
    }

    public override string GetName()
    {
        return mData.strName;
    }

    /// <summary>
    /// Base update first, then end-of-shot and input-sync handling, then one physics step.
    /// </summary>
    public override void Run(float fTime)
    {
        base.Run(fTime);
        UpdateEx();
        Simulate(fTime);
    }

    /// <summary>
    /// Re-points the ball at another owner and reloads that owner's battle data; the seat badge is
    /// refreshed only in multiplayer.
    /// </summary>
    public override void ResetIDUser(long _idUser)
    {
        idUser = _idUser;
        mData = MBGame.Instance().GetPlayerData(_idUser);
        if (MBGame.Instance().IsMultiPlayer())
        {
            Transform tran2 = NGUITools.FindChild(gameObject, "bg4_e_hero");
            UISprite spBack = tran2.GetComponent<UISprite>();
            MyGui.SetSpriteEx(spBack, "effect", "effect", (MBGame.Instance().GetPlayerPos(idUser) + 1).ToString() + "p");
        }
    }
    #endregion
}
