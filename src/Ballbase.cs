using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MB;

/// <summary>
/// The state every ball shares, player or monster: position and speed in cells, hit points,
/// statuses and skills, the timed events PlayerBall queues (a pause while passing or bouncing off
/// a monster, the pull of a black hole), the weak point of a monster (a second collider named
/// "weak"), and effects as placeholder child objects named after the effect.
/// </summary>
public class Ballbase : MonoBehaviour
{
    protected const float CELLPIXEL = 128.0f;
    public const float BALL_RADIUS = 0.5f;
    // The weak point is a circle of WEAK_RADIUS times the body radius, its centre WEAK_OFFSET
    // times the body radius from the body centre, at the monster's weak angle.
    const float WEAK_OFFSET = 0.8f;
    const float WEAK_RADIUS = 0.4f;

    public int id;
    public int index;
    public int idType;
    public long idUser;
    public int race;
    public int attrType;
    protected int mHp;
    protected int mBaseHp;
    protected int mBaseAttack;
    protected float mBaseSpeed;
    public int nAppedLuckValue;
    public int nAppedLifeValue;
    public int nAppedAttackValue;
    public int nAppedSpeedValue;

    protected bool _Active;
    public bool BeActive;
    public bool BeMeeted;
    public bool FlagCollect;
    public bool isCoroutineIng;
    public bool isMoving;
    public int HitNum;
    public int MeetNum;

    public Vector3 CellPos;
    public float cellRadius = BALL_RADIUS;
    public Vector3 velocity;
    public Vector3 lastNormalVelocity;
    public Transform myTrans;
    public Collider2D myCollider;
    public BallCfgData CfgData;

    protected Hashtable mEventParam = new Hashtable();
    protected ArrayList mListEvent = new ArrayList();

    MBStatusModule mStatusModule = new MBStatusModule();
    MBSkillModel mSkillModel = new MBSkillModel();
    protected Collider2D mWeakCollider;
    protected float mWeakAngle;
    Vector3 mLastWeakDir;
    Vector3 mLastHitDir;
    int mLastHitNum;

    protected void Awake()
    {
        myTrans = transform;
        mStatusModule.Init(this);
        mSkillModel.Init(this);
    }

    #region State
    public int hp
    {
        get { return IsPlayer() ? MBGame.Instance().hp : mHp; }
        set
        {
            if (IsPlayer())
            {
                MBGame.Instance().hp = value;
            }
            else
            {
                mHp = value < 0 ? 0 : (value > maxHp ? maxHp : value);
            }
        }
    }

    public int maxHp
    {
        get { return mBaseHp + nAppedLifeValue; }
    }

    public int attack
    {
        get { return mBaseAttack + nAppedAttackValue; }
    }

    public float speed
    {
        get { return mBaseSpeed + nAppedSpeedValue; }
    }

    public bool Active
    {
        get { return _Active; }
        set
        {
            _Active = value;
            DoActive(value);
        }
    }

    public bool isSleeping
    {
        get { return velocity == Vector3.zero; }
    }

    protected Vector3 PosEmit
    {
        get { return myTrans.position; }
    }

    public MBStatusModule GetStatusModule()
    {
        return mStatusModule;
    }

    public MBSkillModel GetSkillModule()
    {
        return mSkillModel;
    }

    public bool IsMonster()
    {
        return this is MonsterBall;
    }

    public bool IsPlayer()
    {
        return this is PlayerBall;
    }

    public bool IsDead()
    {
        return hp <= 0;
    }

    public bool IsShield()
    {
        return mStatusModule.TestStatus(STATUS_TYPE.INVINCIBLE);
    }
    #endregion

    #region Init
    /// <summary>
    /// A player ball takes its base HP, attack, speed, race and attribute from the ball table row
    /// idType / 1000 (MBCfg.GetBallCfg); a monster sets them itself (MonsterBall.Init).
    /// </summary>
    protected void Init(int _id, int _idType, BallObjDef def, int a, int nIndex)
    {
        id = _id;
        idType = _idType;
        index = nIndex;
        velocity = Vector3.zero;
        if (IsPlayer())
        {
            CfgData = Singleton<MBCfg>.Instance.GetBallCfg(idType);
            mBaseHp = CfgData.typeData.hp;
            mBaseAttack = CfgData.typeData.attack;
            mBaseSpeed = CfgData.typeData.speed;
            race = CfgData.typeData.race;
            attrType = CfgData.typeData.attrType;
            cellRadius = BALL_RADIUS;
        }
    }

    #endregion

    #region Effects
    public bool TestEffect(string bundle, string name)
    {
        return myTrans.Find(name) != null;
    }

    public void AddEffect(string bundle, string name)
    {
        AddEffect(bundle, name, true);
    }

    /// <summary>
    /// The effect is a placeholder child object named after it; adding one already there only shows
    /// it again.
    /// </summary>
    public void AddEffect(string bundle, string name, bool b)
    {
        Transform old = myTrans.Find(name);
        if (old != null)
        {
            old.gameObject.SetActive(true);
            return;
        }
        GameObject go = new GameObject(name);
        go.transform.parent = myTrans;
        go.transform.localPosition = Vector3.zero;
    }

    public void DelEffect(string name)
    {
        Transform old = myTrans.Find(name);
        while (old != null)
        {
            old.parent = null;
            Object.Destroy(old.gameObject);
            old = myTrans.Find(name);
        }
    }

    public void DelEffect(string bundle, string name)
    {
        DelEffect(name);
    }

    public void BringToTop(bool b)
    {
        Vector3 pos = myTrans.localPosition;
        myTrans.localPosition = new Vector3(pos.x, pos.y, b ? -1.0f : 0.0f);
    }

    /// <summary>
    /// The state picks the ball's animation; there is no art to play.
    /// </summary>
    public void ChangeState(PlayState state)
    {
    }

    /// <summary>
    /// f is where the state's animation starts (no animation here).
    /// </summary>
    public void ChangeState(PlayState state, float f)
    {
    }

    public void ChangeState(PlayState state, bool b)
    {
    }

    /// <summary>
    /// The hurt animation; there is no art to play.
    /// </summary>
    public void PlayHurtHud()
    {
    }

    public MBHud SpawnHud()
    {
        GameObject go = MBGarbage.Instance.Spawn("atlas", "bloodnum");
        go.transform.parent = MBMap.EffectRootTrans;
        go.SetActive(true);
        return go.AddMissingComponent<MBHud>();
    }
    #endregion

    #region Fight
    public void Shoot()
    {
        isMoving = true;
    }

    /// <summary>
    /// IGNORE_ALL takes no damage. A monster at 0 HP dies: it is hidden and stays in
    /// its stage, where a Revive skill can bring it back.
    /// </summary>
    public void AddDamage(int damage)
    {
        if (damage <= 0 || IsDead())
        {
            return;
        }
        if (mStatusModule.TestStatus(STATUS_TYPE.IGNORE_ALL))
        {
            return;
        }
        hp -= damage;
        if (IsMonster())
        {
            MonsterBall monster = (MonsterBall)this;
            if (monster.IsBoss())
            {
                MBUIBattle.SetBossHp(hp, maxHp);
            }
            if (IsDead())
            {
                OnDead();
            }
        }
    }

    protected virtual void OnDead()
    {
        _Active = false;
        velocity = Vector3.zero;
        gameObject.SetActive(false);
    }

    public void Revive()
    {
        mHp = maxHp;
        mLastWeakDir = Vector3.zero;
        gameObject.SetActive(true);
        ChangeState(PlayState.stand);
    }
    #endregion

    #region Weak point
    public Collider2D WeakCollider
    {
        get { return mWeakCollider; }
    }

    public Vector3 WeakCellPos
    {
        get
        {
            float rad = mWeakAngle * (float)System.Math.PI / 180.0f;
            float len = cellRadius * WEAK_OFFSET;
            return CellPos + new Vector3((float)System.Math.Cos(rad) * len, (float)System.Math.Sin(rad) * len, 0);
        }
    }

    public float WeakRadius
    {
        get { return cellRadius * WEAK_RADIUS; }
    }

    /// <summary>
    /// Adds the weak point: a child named "weak" with its own collider (tag OTHER) at weakAngle.
    /// </summary>
    protected void CreateWeak(float weakAngle)
    {
        mWeakAngle = weakAngle;
        GameObject go = new GameObject("weak");
        go.tag = "OTHER";
        go.transform.parent = myTrans;
        Vector3 offset = WeakCellPos - CellPos;
        go.transform.localPosition = offset * MBMap.CELL_WORLD;
        mWeakCollider = go.AddComponent<Collider2D>();
    }

    public bool IsLastHitWeak(Vector3 dir)
    {
        return mLastWeakDir != Vector3.zero && mLastWeakDir == dir;
    }

    public void SaveWeakHitInfo(Vector3 dir)
    {
        mLastWeakDir = dir;
    }

    /// <summary>
    /// True the first time a contact comes from this direction.
    /// </summary>
    public bool IsFirstHit(MyRaycastHit2D hit, Vector3 dir)
    {
        bool bFirst = mLastHitDir != dir;
        mLastHitDir = dir;
        return bFirst;
    }

    /// <summary>
    /// True when the ball's path, followed on through this monster, crosses the weak point.
    /// </summary>
    public bool WillHitWeak(Ballbase ball)
    {
        if (mWeakCollider == null)
        {
            return false;
        }
        List<MyRaycastHit2D> hits = new List<MyRaycastHit2D>();
        float distance = Vector3.Distance(ball.CellPos, CellPos) + 2 * (cellRadius + ball.cellRadius);
        MBMap.CircleCast(hits, ball.CellPos, ball.cellRadius, ball.velocity, distance, WeakCellPos, WeakRadius, mWeakCollider, myTrans);
        return hits.Count > 0;
    }

    /// <summary>
    /// True when a ball of radius at pos touches the weak point.
    /// </summary>
    public bool IsHitWeak(Vector3 pos, float radius)
    {
        if (mWeakCollider == null)
        {
            return false;
        }
        return Vector3.Distance(pos, WeakCellPos) < radius + WeakRadius + 0.05f;
    }
    #endregion

    #region Turn and frame
    public virtual bool IsThroughBall()
    {
        return false;
    }

    public virtual void DoActive(bool bActive)
    {
    }

    public virtual void PlayTurnNum(int nNum, TurnType type)
    {
    }

    /// <summary>
    /// Called when HitNum has changed during the frame.
    /// </summary>
    protected virtual void ShowHitEffect()
    {
    }

    public virtual void ToMyTurn(bool bStart)
    {
    }

    public virtual void PlayDynamicHud()
    {
    }

    public virtual void onDestroy()
    {
        mSkillModel.Destroy();
        Object.Destroy(gameObject);
    }

    public virtual float GetArrowRotate()
    {
        return 0.0f;
    }

    public virtual string GetName()
    {
        return gameObject.name;
    }

    public virtual void ResetIDUser(long _idUser)
    {
        idUser = _idUser;
    }

    /// <summary>
    /// One frame: the timed events, the skills and their bullets, the hit callouts.
    /// </summary>
    public virtual void Run(float fTime)
    {
        RunEvents();
        mSkillModel.Run(fTime);
        if (HitNum != mLastHitNum)
        {
            mLastHitNum = HitNum;
            ShowHitEffect();
        }
    }

    /// <summary>
    /// PlayerBall reuses one Hashtable for its events, so an event may sit in the list more than
    /// once; each is run once a frame and all its entries go when it ends. Simulation resumes
    /// (isCoroutineIng false) when the last event ends.
    /// </summary>
    void RunEvents()
    {
        if (mListEvent.Count == 0)
        {
            return;
        }
        ArrayList done = new ArrayList();
        ArrayList seen = new ArrayList();
        for (int i = 0; i < mListEvent.Count; ++i)
        {
            Hashtable ev = mListEvent[i] as Hashtable;
            if (seen.Contains(ev))
            {
                continue;
            }
            seen.Add(ev);
            if (RunEvent(ev))
            {
                done.Add(ev);
            }
        }
        for (int i = 0; i < done.Count; ++i)
        {
            while (mListEvent.Contains(done[i]))
            {
                mListEvent.Remove(done[i]);
            }
        }
        if (done.Count > 0 && mListEvent.Count == 0)
        {
            isCoroutineIng = false;
        }
    }

    /// <summary>
    /// DisableBallInMove: the ball waits "last" frames, then goes on with the saved speed.
    /// DoBlackHoleAction: the ball is pulled to the hole's centre over "last" frames and stops
    /// there. Returns true when the event has ended.
    /// </summary>
    bool RunEvent(Hashtable ev)
    {
        string name = ev["name"] as string;
        int elapsed = MBGame.PerEndFrame - (int)ev["start"];
        int last = (int)ev["last"];
        if (name == "DisableBallInMove")
        {
            if (elapsed < last)
            {
                return false;
            }
            velocity = (Vector2)ev["speed"];
            return true;
        }
        if (name == "DoBlackHoleAction")
        {
            velocity = Vector3.zero;
            DynamicObjBase hole = ev["dyobj"] as DynamicObjBase;
            if (hole != null)
            {
                if (elapsed >= last)
                {
                    CellPos = hole.CellPos;
                }
                else
                {
                    CellPos = CellPos + (hole.CellPos - CellPos) * (1.0f / (last - elapsed + 1));
                }
                myTrans.position = MBMap.CellToWorld(CellPos);
            }
            return elapsed >= last;
        }
        return true;
    }
    #endregion
}
