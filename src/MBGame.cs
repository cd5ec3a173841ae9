/*
 * Runs one battle as a state machine driven by Update. Each unpaused frame adds FrameDelta to the
 * static clock, runs every ball, and then moves the battle along this cycle: PlayerTurn,
 * PlayerShot, then OnShotSettled, then MonsterSync, MonsterFire, and BuffSync, which leads back to
 * PlayerTurn; a won or lost battle stops in End. Awake sets the static s_Instance, which
 * Instance() returns, and balls and bullets reach the battle through it. In multiplayer,
 * OnBattleMsg receives the server's relayed messages and stores them in the buff manager and the
 * monsters' skill modules. MonsterSync and BuffSync wait on those modules' sync flags. Field
 * queries work in cell coordinates from 0 to MBMap.WIDTH and 0 to MBMap.HEIGHT, and return hits
 * sorted by distance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MB;

/// <summary>
/// The battle. StartBattle makes the four player balls, the battle window and the map's first
/// stage. Each frame (unless paused) the mouse goes to the active player's ball, every ball runs
/// one FrameDelta, and the turns go round: a player's turn (aim and shot), the shot settled
/// (ResetCD, buff roll, next stage when every monster is dead, win after the last stage, loss at
/// team HP 0), the monsters' turn (count down, fire, cool down), then the next player. The field
/// queries the balls use (walls, casts, ranges) are here too.
/// </summary>
public class MBGame : MonoBehaviour
{
    /// <summary>
    /// The values are numbered explicitly, so each name keeps its integer even if the names are
    /// reordered.
    /// </summary>
    public enum eBroadCastAnim
    {
        SHOW_CHARGED = 0,
        HIDE_CHARGED = 1,
        SHOW_CHARGE_GOOD = 2,
        SHOW_CHARGE_FANSTNSTIC = 3,
    }

    /// <summary>
    /// Update returns at once in None and End. Ending has no case in Update's switch, so the battle
    /// stays still in that state until something calls Win or Lose.
    /// </summary>
    enum eState
    {
        None,
        PlayerTurn,
        PlayerShot,
        MonsterSync,
        MonsterFire,
        BuffSync,
        Ending,
        End,
    }

    /// <summary>
    /// Sets both the size of m_bPlayed and the number of balls StartBattle makes, so idTypes must
    /// hold at least this many entries.
    /// </summary>
    const int PLAYER_NUM = 4;
    // Ball types (ball id * 1000 + level) when StartBattle is given none.
    static readonly int[] DEFAULT_BALLS = { 1001, 2001, 3001, 4001 };

    /// <summary>
    /// Grows by FrameDelta on each unpaused frame rather than by real elapsed time. For example, 30
    /// frames add exactly 1.0, however long they take to draw.
    /// </summary>
    public static float CurTime;
    public static float FrameDelta = 1.0f / 30.0f;
    /// <summary>
    /// Counts the unpaused frames since StartBattle reset it to 0.
    /// </summary>
    public static int PerEndFrame;
    /// <summary>
    /// Set in Awake, so Instance() returns null until a battle object has woken.
    /// </summary>
    static MBGame s_Instance;
    /// <summary>
    /// Static, so Pause and Resume act on the battle through the class, and Update,
    /// IsWaitingForShot and StartBattle all read this one flag.
    /// </summary>
    static bool s_bPaused;

    public int idMap;
    /// <summary>
    /// The sum of the four player balls' maxHp, computed in StartBattle. The field hazards' damage
    /// in MBDamageFormula is a share of this value.
    /// </summary>
    public int maxHp;
    public int money;
    public int itemnum;
    public int eggnum;
    public int normaleggnum;
    /// <summary>
    /// The zero-based index of the current stage. The logs show Round + 1.
    /// </summary>
    public int Round;
    public bool isPlayerTurn;
    public PlayerBall CurActivePlayer;
    public bool IsOver;
    public bool IsWin;
    public event System.Action<string> OnTurnLog;

    /// <summary>
    /// Changed only through the hp setter, which keeps it between 0 and maxHp.
    /// </summary>
    int m_hp;
    bool m_bMulti;
    eState m_eState = eState.None;
    MapCfg m_Map;
    /// <summary>
    /// In single player, every ball uses entry 0. IsRoomOwner also compares the local user with
    /// entry 0.
    /// </summary>
    List<msg.BattleSoldier> m_Soldiers = new List<msg.BattleSoldier>();
    List<PlayerBall> m_Players = new List<PlayerBall>();
    List<MonsterBall> m_Monsters = new List<MonsterBall>();
    /// <summary>
    /// Damage walls are kept apart from this list, so CircleCastAll and GetObjInRange never report
    /// them; only GetDamageWallsInRange does.
    /// </summary>
    List<DynamicObjBase> m_Dynamics = new List<DynamicObjBase>();
    List<DamageWall> m_DamageWalls = new List<DamageWall>();
    /// <summary>
    /// Indexed left, right, up, down (0 to 3). IsLeft through IsDown and AddWallHit depend on this
    /// order.
    /// </summary>
    GameObject[] m_Walls = new GameObject[4];
    Transform m_ThroughArrow;
    Transform m_ReflectArrow;
    /// <summary>
    /// Cycles through the players modulo their count in NextPlayer.
    /// </summary>
    int m_nCurPlayer;
    /// <summary>
    /// Goes up by one at each BeginPlayerTurn. It counts player turns over all players, and the log
    /// lines use it.
    /// </summary>
    int m_nTurn;
    /// <summary>
    /// Never reset in StartBattle, so monster ids keep rising across stages and battles on this
    /// instance. OnMonsterSkillParam matches server messages by these ids.
    /// </summary>
    int m_nMonsterId;
    /// <summary>
    /// A player's first turn skips ToMyTurn(false), because StartBattle has already called
    /// ToMyTurn(true) on every ball.
    /// </summary>
    bool[] m_bPlayed = new bool[PLAYER_NUM];
    /// <summary>
    /// The clock time at which the slowest monster's firing ends. MonsterFire waits for it.
    /// </summary>
    float m_fFireEnd;
    // Monster HP at the start of the shot, for the turn log.
    Dictionary<MonsterBall, int> m_HpBefore = new Dictionary<MonsterBall, int>();
    /// <summary>
    /// Each skill appears here at most once. TakeSkillLog empties the list.
    /// </summary>
    List<MBSkill> m_FiredSkills = new List<MBSkill>();
    /// <summary>
    /// A snapshot of BuffList's strings. LogBuffs compares the current field against it.
    /// </summary>
    List<string> m_Buffs = new List<string>();

    public static MBGame Instance()
    {
        return s_Instance;
    }

    void Awake()
    {
        s_Instance = this;
    }

    /// <summary>
    /// The team's HP; a change shows on the battle window's bar.
    /// </summary>
    public int hp
    {
        get { return m_hp; }
        set
        {
            int old = m_hp;
            // Clamps to the range 0 to maxHp. With maxHp 1000, a value of -50 stores 0 and 1200
            // stores 1000. The bar's third argument is true only when HP rose.
            m_hp = value < 0 ? 0 : (value > maxHp ? maxHp : value);
            MBUIBattle.SetMyHp(m_hp, maxHp, m_hp > old);
        }
    }

    #region Start and end
    /// <summary>
    /// Starts a battle on map idMap with the ball types idTypes (one per player, id * 1000 +
    /// level; DEFAULT_BALLS when none). Single player: the four balls are the first soldier's.
    /// Multiplayer: ball i is soldier i's.
    /// </summary>
    public void StartBattle(int idMap, List<msg.BattleSoldier> soldiers, bool bMulti, int[] idTypes = null)
    {
        if (idTypes == null)
        {
            idTypes = DEFAULT_BALLS;
        }
        // Any earlier battle is torn down first, so its balls, stage and window do not stay alive
        // alongside the new one.
        EndBattle();
        this.idMap = idMap;
        m_bMulti = bMulti;
        m_Soldiers = soldiers;
        m_Map = Singleton<MBCfg>.Instance.GetMap(idMap);
        CurTime = 0;
        PerEndFrame = 0;
        s_bPaused = false;
        Round = 0;
        money = 0;
        itemnum = 0;
        eggnum = 0;
        normaleggnum = 0;
        IsOver = false;
        IsWin = false;
        m_nTurn = 0;
        m_nCurPlayer = 0;
        m_bPlayed = new bool[PLAYER_NUM];
        m_FiredSkills.Clear();
        MBReplay.Instance.Clear(idMap);
        // An assignment, so this handler replaces whatever GameServer.Receive held before.
        GameServer.Receive = OnBattleMsg;
        if (!bMulti)
        {
            // In single player, the local user id is taken from the only soldier.
            HtttpManager.Instance().idUser = soldiers[0].iduser;
        }

        // CreateWalls keeps the walls that already exist, so repeated battles reuse them.
        CreateWalls();
        MBBuffMgr buffMgr = Singleton<MBBuffMgr>.Instance;
        buffMgr.Clear();
        // Stores a pending roll with bBorn false, the same call a server BUFF message makes in
        // OnBuffBorn.
        buffMgr.SavePreBornBuf(false, 0, Vector3.zero);
        buffMgr.mDropRate = m_Map.dropRate;
        buffMgr.mDropRate1 = m_Map.dropRate1;
        // A map table shorter than vecBuffTypeRate leaves the remaining types at 0. For example, a
        // buffRate of length 3 gives types 3 and up a rate of 0.
        for (int i = 0; i < buffMgr.vecBuffTypeRate.Length; ++i)
        {
            buffMgr.SetBuffRate((BUFF_TYPE)i, i < m_Map.buffRate.Length ? m_Map.buffRate[i] : 0);
            buffMgr.SetBuffRate1((BUFF_TYPE)i, i < m_Map.buffRate1.Length ? m_Map.buffRate1[i] : 0);
        }

        MBUIBattle.Instance.Init();
        MBUIBattle.Open();
        MBUIBattle.InitBossUI();

        GameObject prefab = WWWLoader.Instance().GetResource<GameObject>("atlas", "ball_player");
        // Reset before the loop, because it is rebuilt as the sum of each new ball's maxHp.
        maxHp = 0;
        for (int i = 0; i < PLAYER_NUM; ++i)
        {
            GameObject go = Object.Instantiate(prefab) as GameObject;
            go.name = "player" + (i + 1);
            go.transform.parent = MBMap.EffectRootTrans;
            PlayerBall player = go.AddComponent<PlayerBall>();
            player.myCollider = go.AddComponent<Collider2D>();
            // Balls start one row up, two cells apart: (2,2), (4,2), (6,2) and (8,2).
            player.CellPos = new Vector3(2 + 2 * i, 2, 0);
            go.transform.position = MBMap.CellToWorld(player.CellPos);
            m_Players.Add(player);
            // Picks soldier i only in multiplayer and only when that soldier exists; otherwise it
            // uses soldier 0. With two soldiers in multiplayer, balls 0 and 1 get soldiers 0 and
            // 1, and balls 2 and 3 get soldier 0.
            player.Init(i, idTypes[i], soldiers[bMulti && i < soldiers.Count ? i : 0], i);
            maxHp += player.maxHp;
        }
        // Set only after maxHp is known, because the setter clamps to maxHp.
        hp = maxHp;
        MBUIBattle.Instance.InitMulti();
        LoadStage(0);
        // Every ball receives its first-turn call here. BeginPlayerTurn uses m_bPlayed so it does
        // not call ToMyTurn again on each player's first turn.
        for (int i = 0; i < m_Players.Count; ++i)
        {
            m_Players[i].ToMyTurn(true);
        }
        BeginPlayerTurn();
    }

    /// <summary>
    /// Removes what a battle made and closes its window.
    /// </summary>
    public void EndBattle()
    {
        // Unity's bool test on a destroyed object is false. The window is therefore closed only
        // when a live ball from an earlier battle exists, and the first StartBattle does not close
        // it.
        bool bOpen = m_Players.Count > 0 && m_Players[0];
        ClearStage();
        for (int i = 0; i < m_Players.Count; ++i)
        {
            if (m_Players[i])
            {
                m_Players[i].onDestroy();
            }
        }
        m_Players.Clear();
        CurActivePlayer = null;
        // None makes Update return at once, so nothing runs until the next BeginPlayerTurn sets a
        // state.
        m_eState = eState.None;
        if (bOpen)
        {
            MBUIBattle.Close();
        }
    }

    public static void Pause()
    {
        s_bPaused = true;
    }

    public static void Resume()
    {
        s_bPaused = false;
    }

    /// <summary>
    /// True while the active player may aim and shoot.
    /// </summary>
    public bool IsWaitingForShot()
    {
        // The state test comes first and short-circuits, so CurActivePlayer is read only in
        // PlayerTurn, after BeginPlayerTurn has set it.
        return m_eState == eState.PlayerTurn && !s_bPaused && !CurActivePlayer.HasBeenShot();
    }

    public void Win()
    {
        IsOver = true;
        IsWin = true;
        // End makes Update return at once, so the balls stop running and no further turn begins.
        m_eState = eState.End;
        Log("WIN after " + m_nTurn + " turns");
        SaveReplay();
    }

    public void Lose()
    {
        IsOver = true;
        IsWin = false;
        m_eState = eState.End;
        Log("LOSS after " + m_nTurn + " turns");
        SaveReplay();
    }

    void SaveReplay()
    {
        MBReplay.Instance.SaveXml(idMap);
        // The logged path is built here from DataMgr.DataFolder and the map id, separately from
        // SaveXml.
        Log("replay saved to " + System.IO.Path.Combine(DataMgr.DataFolder, "replay" + idMap + ".xml"));
    }

    void Log(string line)
    {
        // With no subscriber, log lines are dropped.
        if (OnTurnLog != null)
        {
            OnTurnLog(line);
        }
    }

    /// <summary>
    /// Four walls on the field's edges (tag WALL): left, right, up, down.
    /// </summary>
    void CreateWalls()
    {
        // The names follow the index order that IsLeft through IsDown and AddWallHit rely on.
        string[] names = { "wall_left", "wall_right", "wall_up", "wall_down" };
        for (int i = 0; i < 4; ++i)
        {
            // Wall hits are computed by CastWalls from MBMap.WIDTH and HEIGHT. These objects only
            // supply the collider and transform that each hit reports.
            if (m_Walls[i])
            {
                continue;
            }
            m_Walls[i] = new GameObject(names[i]);
            m_Walls[i].tag = "WALL";
            m_Walls[i].transform.parent = MBMap.EffectRootTrans;
            m_Walls[i].AddComponent<Collider2D>();
        }
    }

    /// <summary>
    /// The stage's monsters and field objects from the map table; the buffs of the stage before go.
    /// </summary>
    void LoadStage(int nStage)
    {
        ClearStage();
        Round = nStage;
        // nStage must be below stages.Count. OnShotSettled checks Round + 1 before loading the
        // next stage.
        List<MapObj> objs = m_Map.stages[nStage];
        for (int i = 0; i < objs.Count; ++i)
        {
            MapObj obj = objs[i];
            if (obj.kind == "monster")
            {
                GameObject go = new GameObject("monster" + obj.id);
                go.transform.parent = MBMap.EffectRootTrans;
                MonsterBall monster = go.AddComponent<MonsterBall>();
                // The pre-increment gives the first monster ever made id 1. The last argument is
                // the monster's index in m_Monsters.
                monster.Init(++m_nMonsterId, obj.id, obj.cellPos, m_Monsters.Count);
                m_Monsters.Add(monster);
            }
            else
            {
                // A kind that Create does not know gives null and is skipped. Damage walls go to
                // their own list, apart from the other field objects.
                DynamicObjBase dyn = DynamicObjBase.Create(obj.kind, obj.cellPos);
                if (dyn is DamageWall)
                {
                    m_DamageWalls.Add((DamageWall)dyn);
                }
                else if (dyn != null)
                {
                    m_Dynamics.Add(dyn);
                }
            }
        }
        Singleton<MBBuffMgr>.Instance.OnNewRound(Round);
        // GetBoss ignores dead monsters, so the boss bar shows only while a live boss is on the
        // stage.
        MonsterBall boss = GetBoss();
        MBUIBattle.ShowBossHp(boss != null);
        MyGui.GetCtrl("bossbg_battle").SetActive(boss != null);
        if (boss != null)
        {
            MBUIBattle.PlayBossHp();
            MBUIBattle.SetBossHp(boss.hp, boss.maxHp);
            MBUIBattle.Instance.UpdateBossAttr();
        }
        MBUIBattle.Instance.Update();
        Log("stage " + (Round + 1) + "/" + m_Map.stages.Count + ": " + m_Monsters.Count + " monsters");
    }

    void ClearStage()
    {
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            // Unity's bool test skips monsters already destroyed elsewhere, so onDestroy runs only
            // on live objects.
            if (m_Monsters[i])
            {
                m_Monsters[i].onDestroy();
            }
        }
        m_Monsters.Clear();
        for (int i = 0; i < m_Dynamics.Count; ++i)
        {
            if (m_Dynamics[i])
            {
                Object.Destroy(m_Dynamics[i].gameObject);
            }
        }
        m_Dynamics.Clear();
        for (int i = 0; i < m_DamageWalls.Count; ++i)
        {
            if (m_DamageWalls[i])
            {
                Object.Destroy(m_DamageWalls[i].gameObject);
            }
        }
        m_DamageWalls.Clear();
    }
    #endregion

    #region Frame and turns
    void Update()
    {
        // While paused, CurTime and PerEndFrame stop as well, so the fire timer in MonsterFire
        // does not run out during a pause.
        if (m_eState == eState.None || m_eState == eState.End || s_bPaused)
        {
            return;
        }
        CurTime += FrameDelta;
        PerEndFrame++;
        // Mouse input reaches the ball only during a player's turn, not while shots or monsters
        // run.
        if (m_eState == eState.PlayerTurn)
        {
            RouteMouse();
        }
        for (int i = 0; i < m_Players.Count; ++i)
        {
            if (m_Players[i].isMoving)
            {
                // For moving balls, leaving a collider named gravity is handled before Run, so the
                // ball runs this frame already free of that pull.
                foreach (Collider2D col in m_Players[i].GetLeaveTrigger())
                {
                    if (col.name == "gravity")
                    {
                        m_Players[i].OnTriggerExitGravity();
                    }
                }
            }
            // Players run before monsters, and all of them get the same CurTime for this frame.
            m_Players[i].Run(CurTime);
        }
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            m_Monsters[i].Run(CurTime);
        }
        // The state changes after every ball has run, so each decision sees this frame's positions
        // and flags.
        switch (m_eState)
        {
            case eState.PlayerTurn:
                if (CurActivePlayer.HasBeenShot())
                {
                    m_eState = eState.PlayerShot;
                    MBUIBattle.EnableMenu(false);
                    // The replay stores the aim rounded to whole degrees, and 1 or 0 depending on
                    // whether this player's go_battle control is active.
                    MBReplay.Instance.SaveReplayNode(idMap, new ReplayData(ReplayAction.Shoot, Round, m_nTurn, Mathf.RoundToInt(CurActivePlayer.GetArrowRotate()),
                        MyGui.GetCtrl("go_battle" + (m_nCurPlayer + 1)).activeInHierarchy ? 1 : 0, CurActivePlayer.GetName()));
                }
                else if (m_bMulti)
                {
                    CurActivePlayer.UpdateMultiTime();
                    // A time-out skips PlayerShot and OnShotSettled. There is no ResetCD and no
                    // stage check; the monsters' turn starts straight away.
                    if (CurActivePlayer.IsLocalTimeOut())
                    {
                        CurActivePlayer.TimeOut();
                        Log("turn " + m_nTurn + ": player " + (m_nCurPlayer + 1) + " timed out");
                        // Clearing the sync flags first makes IsMonsterSynced and BuffSync wait
                        // for fresh server data.
                        ResetSyncFlag();
                        RollBuff();
                        StartMonsterTurn();
                    }
                }
                break;
            case eState.PlayerShot:
                // Waits until the shot has ended and IsActionIng reports nothing moving or firing,
                // so damage and deaths are settled before they are counted.
                if (!CurActivePlayer.HasBeenShot() && !IsActionIng())
                {
                    OnShotSettled();
                }
                break;
            case eState.MonsterSync:
                if (IsMonsterSynced())
                {
                    FireMonsters();
                }
                break;
            case eState.MonsterFire:
                // Both conditions must hold, so a skill that is still firing keeps the turn open
                // past its planned end time.
                if (CurTime >= m_fFireEnd && !IsActionIng())
                {
                    EndMonsterTurn();
                }
                break;
            case eState.BuffSync:
                // In single player this waits only if the buff manager's flag is not yet set.
                if (Singleton<MBBuffMgr>.Instance.syncFlag)
                {
                    BeginPlayerTurn();
                }
                break;
        }
    }

    /// <summary>
    /// Button down presses the active ball, held drags it, up releases it.
    /// </summary>
    void RouteMouse()
    {
        // Down and held are exclusive, but up is tested separately, so a press and a release in
        // the same frame both reach the ball.
        if (Input.GetMouseButtonDown(0))
        {
            CurActivePlayer.OnPressed();
        }
        else if (Input.GetMouseButton(0))
        {
            CurActivePlayer.OnDrag();
        }
        if (Input.GetMouseButtonUp(0))
        {
            CurActivePlayer.OnUnPressed();
        }
    }

    void BeginPlayerTurn()
    {
        m_nTurn++;
        isPlayerTurn = true;
        CurActivePlayer = m_Players[m_nCurPlayer];
        for (int i = 0; i < m_Players.Count; ++i)
        {
            // Cleared for every ball each turn, not only for the active one.
            m_Players[i].bFriendSkillEmit = false;
        }
        if (m_bPlayed[m_nCurPlayer])
        {
            CurActivePlayer.ToMyTurn(false);
        }
        m_bPlayed[m_nCurPlayer] = true;
        // Taken before OnNewTurn, so the LogBuffs call just after reports what OnNewTurn spawned
        // or upgraded.
        m_Buffs = BuffList();
        Singleton<MBBuffMgr>.Instance.OnNewTurn(m_nTurn);
        LogBuffs();
        // A fresh HP snapshot of every monster, dead ones included. OnShotSettled subtracts the
        // current HP from it.
        m_HpBefore.Clear();
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            m_HpBefore[m_Monsters[i]] = m_Monsters[i].hp;
        }
        CurActivePlayer.Active = true;
        if (m_bMulti)
        {
            CurActivePlayer.SetMultiTimeStart();
        }
        m_eState = eState.PlayerTurn;
        MBUIBattle.Instance.Update();
        MBUIBattle.PlayMyHp();
        MBUIBattle.Instance.UpdateAllName();
        Singleton<Rookie>.Instance.DoBattle();
    }

    /// <summary>
    /// The shot has ended and nothing moves: the buff roll for the next turn, the cooldown, then
    /// the next stage, the win, the loss or the monsters' turn.
    /// </summary>
    void OnShotSettled()
    {
        int nAngle = Mathf.RoundToInt(CurActivePlayer.GetArrowRotate());
        CurActivePlayer.ResetCD();
        MBUIBattle.EnableMenu(true);
        MBUIBattle.Instance.HideChargedBar();
        int nHit = 0;
        int nDamage = 0;
        // A destroyed monster counts as HP 0. For example, 500 before and 320 now adds one hit and
        // 180 damage. A monster that healed gives a negative loss and is not counted.
        foreach (KeyValuePair<MonsterBall, int> pair in m_HpBefore)
        {
            int lost = pair.Value - (pair.Key ? pair.Key.hp : 0);
            if (lost > 0)
            {
                ++nHit;
                nDamage += lost;
            }
        }
        // The off cd figure is read from the active ball's label text. TakeSkillLog also empties
        // the fired-skill list.
        Log("turn " + m_nTurn + ": player " + (m_nCurPlayer + 1) + " (" + CurActivePlayer.GetName() + ") angle "
            + nAngle + ", monsters hit " + nHit + ", damage " + nDamage
            + ", team hp " + hp + "/" + maxHp + ", monsters left " + GetLiveMonsterCount() + ", stage " + (Round + 1) + "/" + m_Map.stages.Count
            + ", off cd " + MyGui.GetLabel("Label_h_battle" + (CurActivePlayer.index + 1)).text + TakeSkillLog());
        LogBuffs();
        // A cleared stage that is not the last loads the next stage, rolls buffs and passes to the
        // next player; the monsters get no turn.
        if (GetLiveMonsterCount() == 0)
        {
            if (Round + 1 < m_Map.stages.Count)
            {
                MBUIBattle.Instance._MoveMap(false);
                MBUIBattle.PlayWall(true);
                LoadStage(Round + 1);
                RollBuff();
                NextPlayer();
                return;
            }
            // If the rookie flow does not take over, Win runs at once. Otherwise the battle stays
            // in Ending, which Update does not advance.
            m_eState = eState.Ending;
            if (!Singleton<Rookie>.Instance.DoBattleRookie(RookieType.BOSSDIE, null, false))
            {
                Win();
            }
            return;
        }
        // Tested after the stage check, so clearing the last stage wins even when the team's HP is
        // 0.
        if (hp <= 0)
        {
            Lose();
            return;
        }
        RollBuff();
        StartMonsterTurn();
    }

    /// <summary>
    /// The spawn roll for the next turn: the second table on the last stage.
    /// </summary>
    void RollBuff()
    {
        // The last stage is index Count - 1. With three stages, Round 2 rolls from the second
        // table.
        if (Round == m_Map.stages.Count - 1)
        {
            Singleton<MBBuffMgr>.Instance.PreBornBuf1();
        }
        else
        {
            Singleton<MBBuffMgr>.Instance.PreBornBuf();
        }
    }

    List<string> BuffList()
    {
        ArrayList cols = new ArrayList();
        // A radius of 99 around the origin is used to gather every buff on the field.
        Singleton<MBBuffMgr>.Instance.GetBufByRange(cols, Vector3.zero, 99f);
        List<string> list = new List<string>();
        foreach (Collider2D col in cols)
        {
            MBBuff buff = col.GetComponent<MBBuff>();
            // Each string is "TYPE at (x, y)". LogBuffs and Cell depend on the " at" that
            // separates the type from the cell.
            list.Add((BUFF_TYPE)buff.BuffType + " at (" + buff.CellPos.x + ", " + buff.CellPos.y + ")");
        }
        return list;
    }

    /// <summary>
    /// Logs the buffs spawned, upgraded (a new type at the same cell) and picked up since m_Buffs.
    /// </summary>
    void LogBuffs()
    {
        List<string> now = BuffList();
        foreach (string s in m_Buffs)
        {
            // A buff counts as picked up when no buff remains on its cell. It is credited to the
            // current player.
            if (!now.Exists(n => Cell(n) == Cell(s)))
            {
                Log("turn " + m_nTurn + ": buff " + s + " picked up by player " + (m_nCurPlayer + 1));
            }
        }
        foreach (string s in now)
        {
            if (!m_Buffs.Contains(s))
            {
                // A string that is new but whose cell held a buff before counts as upgraded. For
                // example, type A and then type B at (3, 4) logs an upgrade of B.
                Log("turn " + m_nTurn + ": buff " + s + (m_Buffs.Exists(b => Cell(b) == Cell(s)) ? " upgraded" : " spawned"));
            }
        }
        m_Buffs = now;
    }

    static string Cell(string buff)
    {
        // Every BuffList string contains " at", so IndexOf never returns -1 for them.
        return buff.Substring(buff.IndexOf(" at"));
    }

    /// <summary>
    /// The monsters' turn begins with the random angles of the skills due now (in multiplayer they
    /// come back from the server before the monsters fire).
    /// </summary>
    void StartMonsterTurn()
    {
        isPlayerTurn = false;
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            // Only live monsters whose skill module needs syncing roll their random angles now.
            if (!m_Monsters[i].IsDead() && m_Monsters[i].GetSkillModule().IsNeedToSync())
            {
                m_Monsters[i].GetSkillModule().PreBorn();
            }
        }
        m_eState = eState.MonsterSync;
    }

    bool IsMonsterSynced()
    {
        // In single player there is nothing to wait for, so the monsters fire on the next frame's
        // MonsterSync check.
        if (!m_bMulti)
        {
            return true;
        }
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            if (!m_Monsters[i].IsDead() && !m_Monsters[i].GetSkillModule().IsMonsterSynced())
            {
                return false;
            }
        }
        // The buff manager's flag must be set as well, because the buff roll from RollBuff is
        // synced alongside the monster data.
        return Singleton<MBBuffMgr>.Instance.syncFlag;
    }

    void FireMonsters()
    {
        float fWait = 0;
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            MonsterBall monster = m_Monsters[i];
            if (monster.IsDead())
            {
                continue;
            }
            monster.ToMyTurn(false);
            monster.GetSkillModule().MonsterFire(CurTime);
            // The longest firing time decides the wait. For example, CurTime 12 with firing times
            // 1.5 and 2.0 gives m_fFireEnd 14.0.
            fWait = Mathf.Max(fWait, monster.GetSkillModule().GetMonsterFireTime());
        }
        m_fFireEnd = CurTime + fWait;
        m_eState = eState.MonsterFire;
    }

    void EndMonsterTurn()
    {
        int nFired = 0;
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            MonsterBall monster = m_Monsters[i];
            // The loop skips no monster, so every monster is counted if Active, gets its cooldown
            // and status round end, and is left inactive.
            if (monster.Active)
            {
                ++nFired;
            }
            monster.GetSkillModule().MonsterCoolDown();
            monster.GetStatusModule().OnRoundEnd();
            monster.Active = false;
        }
        Log("turn " + m_nTurn + ": monsters attack (" + nFired + " fired), team hp " + hp + "/" + maxHp + TakeSkillLog());
        // Checked after the monsters' attacks, so a team brought to 0 loses before the next
        // player's turn.
        if (hp <= 0)
        {
            Lose();
            return;
        }
        NextPlayer();
    }

    void NextPlayer()
    {
        // With four players, index 3 wraps round to 0.
        m_nCurPlayer = (m_nCurPlayer + 1) % m_Players.Count;
        m_eState = eState.BuffSync;
        // If the buff manager's flag is already set, the next turn starts this frame; otherwise
        // Update waits in BuffSync.
        if (Singleton<MBBuffMgr>.Instance.syncFlag)
        {
            BeginPlayerTurn();
        }
    }

    int GetLiveMonsterCount()
    {
        int n = 0;
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            if (!m_Monsters[i].IsDead())
            {
                ++n;
            }
        }
        return n;
    }

    /// <summary>
    /// A ball still moves, is paused by an event or the cut-in, or a skill still fires.
    /// </summary>
    public bool IsActionIng()
    {
        for (int i = 0; i < m_Players.Count; ++i)
        {
            PlayerBall player = m_Players[i];
            // Players count as busy when awake, in a coroutine or firing. Monsters count only
            // while firing.
            if (!player.isSleeping || player.isCoroutineIng || player.GetSkillModule().IsFireIng())
            {
                return true;
            }
        }
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            if (m_Monsters[i].GetSkillModule().IsFireIng())
            {
                return true;
            }
        }
        return false;
    }

    public void OnSkillFire(MBSkill skill)
    {
        if (!m_FiredSkills.Contains(skill))
        {
            m_FiredSkills.Add(skill);
        }
    }

    /// <summary>
    /// ", skills: name>hits; ..." for the skills fired since the last turn line.
    /// </summary>
    string TakeSkillLog()
    {
        string text = string.Empty;
        for (int i = 0; i < m_FiredSkills.Count; ++i)
        {
            // With two fired skills this gives ", skills: A; B". With none it is empty, and the
            // list is cleared either way.
            text += (i == 0 ? ", skills: " : "; ") + m_FiredSkills[i].TakeLogText();
        }
        m_FiredSkills.Clear();
        return text;
    }

    public void ResetSyncFlag()
    {
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            // Applied to every monster, dead or alive, then to the buff manager.
            m_Monsters[i].GetSkillModule().ResetSyncFlag();
        }
        Singleton<MBBuffMgr>.Instance.ResetSyncFlag();
    }
    #endregion

    #region Multiplayer messages back from the server
    /// <summary>
    /// A battle message the server relays to the room (msg.MsgBattle) goes to its handler below.
    /// </summary>
    void OnBattleMsg(object o)
    {
        // listParam layouts: ROTATE is [angle]; SHOOT is [angle, off skill 0 or 1]; BUFF is [born,
        // type, x, y]; SYNC is [monster id, index, params...]. For example, a SYNC of [7, 0, 30,
        // 45] gives monster 7 the params [30, 45] at index 0.
        msg.MsgBattle m = (msg.MsgBattle)o;
        List<int> p = m.listParam;
        switch (m.eSubType)
        {
            case MSG_BATTLE_SUB_TYPE.ROTATE:
                OnPlayerRotate(m.idUser, (ushort)p[0]);
                break;
            case MSG_BATTLE_SUB_TYPE.SHOOT:
                OnPlayerShoot(m.idUser, (ushort)p[0], p[1] != 0, m.fCharged);
                break;
            case MSG_BATTLE_SUB_TYPE.UNDRAG:
                OnPlayerUndrag(m.idUser);
                break;
            case MSG_BATTLE_SUB_TYPE.BUFF:
                OnBuffBorn(p[0] != 0, p[1], (ushort)p[2], (ushort)p[3]);
                break;
            case MSG_BATTLE_SUB_TYPE.SYNC:
                OnMonsterSkillParam(p[0], p[1], p.GetRange(2, p.Count - 2).ToArray());
                break;
        }
    }

    /// <summary>
    /// The active player's aim, sent while aiming (PlayerBall ignores its own).
    /// </summary>
    void OnPlayerRotate(long idUser, ushort rotateZ)
    {
        // A message is applied only when it comes from the user whose ball is active; any other
        // user's message is ignored.
        if (CurActivePlayer != null && CurActivePlayer.idUser == idUser)
        {
            CurActivePlayer.RotateArrow(rotateZ);
        }
    }

    void OnPlayerShoot(long idUser, ushort rotateZ, bool bOffSkill, float fCharged)
    {
        if (CurActivePlayer != null && CurActivePlayer.idUser == idUser)
        {
            // The charge is set before BeginFight, so the shot starts with the sender's charge.
            CurActivePlayer.ShapedCharged = fCharged;
            CurActivePlayer.BeginFight(rotateZ, bOffSkill);
        }
    }

    void OnPlayerUndrag(long idUser)
    {
        if (CurActivePlayer != null && CurActivePlayer.idUser == idUser)
        {
            CurActivePlayer.CancelRotateArrow();
            CurActivePlayer.ChangeState(PlayState.stand);
        }
    }

    void OnBuffBorn(bool bBorn, int type, ushort x, ushort y)
    {
        // The ushort coordinates become a cell vector with z 0.
        Singleton<MBBuffMgr>.Instance.SavePreBornBuf(bBorn, type, new Vector3(x, y, 0));
    }

    void OnMonsterSkillParam(int idMonster, int index, int[] param)
    {
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            // The loop does not stop at a match, so every monster with this id gets the params.
            if (m_Monsters[i].id == idMonster)
            {
                m_Monsters[i].GetSkillModule().SavePreBorn(index, param);
            }
        }
    }
    #endregion

    #region Players and monsters
    public bool IsMultiPlayer()
    {
        return m_bMulti;
    }

    public bool IsRoomOwner()
    {
        // Single player always counts as owner. In multiplayer, only the user of soldier 0 does.
        return !m_bMulti || HtttpManager.Instance().idUser == m_Soldiers[0].iduser;
    }

    public int GetPlayerCount()
    {
        return m_Players.Count;
    }

    public Ballbase GetPlayerByIndex(int index)
    {
        // An index out of range gives null rather than throwing.
        return index >= 0 && index < m_Players.Count ? m_Players[index] : null;
    }

    public msg.BattleSoldier GetPlayerData(long idUser)
    {
        int pos = GetPlayerPos(idUser);
        return pos < 0 ? null : m_Soldiers[pos];
    }

    public int GetPlayerPos(long idUser)
    {
        for (int i = 0; i < m_Soldiers.Count; ++i)
        {
            if (m_Soldiers[i].iduser == idUser)
            {
                return i;
            }
        }
        return -1;
    }

    public List<MonsterBall> GetMonsters()
    {
        // Returns the live list itself, dead monsters included, so callers see later changes to
        // it.
        return m_Monsters;
    }

    public List<DynamicObjBase> GetDynamicObjs()
    {
        return m_Dynamics;
    }

    /// <summary>
    /// The live boss of the stage, or null.
    /// </summary>
    public MonsterBall GetBoss()
    {
        // Returns the first live boss in m_Monsters order.
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            if (m_Monsters[i].IsBoss() && !m_Monsters[i].IsDead())
            {
                return m_Monsters[i];
            }
        }
        return null;
    }

    /// <summary>
    /// What a ball's bullets hit: for a player's, the live monsters; for a monster's, the players.
    /// </summary>
    public List<Ballbase> GetTargets(Ballbase owner)
    {
        List<Ballbase> targets = new List<Ballbase>();
        // A new list on each call. The player side drops dead monsters, while the monster side
        // lists every player.
        if (owner.IsPlayer())
        {
            for (int i = 0; i < m_Monsters.Count; ++i)
            {
                if (!m_Monsters[i].IsDead())
                {
                    targets.Add(m_Monsters[i]);
                }
            }
        }
        else
        {
            for (int i = 0; i < m_Players.Count; ++i)
            {
                targets.Add(m_Players[i]);
            }
        }
        return targets;
    }

    /// <summary>
    /// The nearest of the ball's targets (GetTargets), or null.
    /// </summary>
    public static Ballbase GetTargetByNearestDis(Ballbase ball, bool b)
    {
        // Ties keep the earlier target, because the comparison is strict. With no targets the
        // result is null.
        List<Ballbase> targets = Instance().GetTargets(ball);
        Ballbase nearest = null;
        float fMin = float.MaxValue;
        for (int i = 0; i < targets.Count; ++i)
        {
            float dis = Vector3.Distance(ball.CellPos, targets[i].CellPos);
            if (dis < fMin)
            {
                fMin = dis;
                nearest = targets[i];
            }
        }
        return nearest;
    }

    /// <summary>
    /// The dead monsters of the stage.
    /// </summary>
    public ArrayList GetAllCanBeReviveMonsters()
    {
        // Dead monsters stay in m_Monsters until the stage is cleared, which is why they can still
        // be collected here.
        ArrayList list = new ArrayList();
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            if (m_Monsters[i].IsDead())
            {
                list.Add(m_Monsters[i]);
            }
        }
        return list;
    }
    #endregion

    #region Field queries
    public bool IsInLeftWall(Vector3 pos, float radius)
    {
        // The field spans 0 to WIDTH and 0 to HEIGHT in cells. For example, x 0.3 with radius 0.5
        // gives -0.2, which is inside the left wall.
        return pos.x - radius < 0;
    }

    public bool IsInRightWall(Vector3 pos, float radius)
    {
        return pos.x + radius > MBMap.WIDTH;
    }

    public bool IsInUpWall(Vector3 pos, float radius)
    {
        return pos.y + radius > MBMap.HEIGHT;
    }

    public bool IsInDownWall(Vector3 pos, float radius)
    {
        return pos.y - radius < 0;
    }

    public bool IsLeft(GameObject obj)
    {
        // Identity test against m_Walls, so only the four objects CreateWalls made match.
        return obj == m_Walls[0];
    }

    public bool IsRight(GameObject obj)
    {
        return obj == m_Walls[1];
    }

    public bool IsUp(GameObject obj)
    {
        return obj == m_Walls[2];
    }

    public bool IsDown(GameObject obj)
    {
        return obj == m_Walls[3];
    }

    /// <summary>
    /// The body collider of a live monster the circle overlaps, or null.
    /// </summary>
    public Collider2D IsInEnemyRange(Vector3 pos, float radius)
    {
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            MonsterBall monster = m_Monsters[i];
            // Tests only the body circle, not the weak point, and returns the first match in
            // m_Monsters order.
            if (!monster.IsDead() && Vector3.Distance(pos, monster.CellPos) < radius + monster.cellRadius)
            {
                return monster.myCollider;
            }
        }
        return null;
    }

    /// <summary>
    /// Everything a circle meets moving from origin along direction for distance: the walls it
    /// moves towards, the live monsters and their weak points, the other players, the buffs and
    /// the field objects; sorted by distance, what overlaps at the start first (distance 0).
    /// </summary>
    public List<MyRaycastHit2D> CircleCastAll(Ballbase ball, Vector3 origin, float radius, Vector3 direction, float distance)
    {
        List<MyRaycastHit2D> list = new List<MyRaycastHit2D>();
        // Every source adds into the same list. The order comes from distance, not from the order
        // of the calls.
        CastWalls(list, origin, radius, direction, distance);
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            MonsterBall monster = m_Monsters[i];
            if (monster.IsDead())
            {
                continue;
            }
            MBMap.CircleCast(list, origin, radius, direction, distance, monster.CellPos, monster.cellRadius, monster.myCollider, monster.myTrans);
            if (monster.WeakCollider != null)
            {
                // A weak-point hit reports the weak collider together with the monster's own
                // transform.
                MBMap.CircleCast(list, origin, radius, direction, distance, monster.WeakCellPos, monster.WeakRadius, monster.WeakCollider, monster.myTrans);
            }
        }
        for (int i = 0; i < m_Players.Count; ++i)
        {
            PlayerBall player = m_Players[i];
            // The casting ball is skipped, so it never meets itself.
            if (player != ball)
            {
                MBMap.CircleCast(list, origin, radius, direction, distance, player.CellPos, player.cellRadius, player.myCollider, player.myTrans);
            }
        }
        Singleton<MBBuffMgr>.Instance.CircleCast(list, ball, origin, radius, direction, distance);
        for (int i = 0; i < m_Dynamics.Count; ++i)
        {
            DynamicObjBase dyn = m_Dynamics[i];
            // A ball a black hole has pulled to its centre leaves it on its next shot.
            if (dyn is MBBlackHole && dyn.CellPos == origin)
            {
                continue;
            }
            MBMap.CircleCast(list, origin, radius, direction, distance, dyn.CellPos, dyn.cellRadius, dyn.myCollider, dyn.myTrans);
        }
        return list;
    }

    /// <summary>
    /// A wall is met only when the circle moves towards it; one it already overlaps is met at
    /// distance 0.
    /// </summary>
    void CastWalls(List<MyRaycastHit2D> list, Vector3 origin, float radius, Vector3 direction, float distance)
    {
        // Only x and y count, so a direction with z alone has length 0 and meets no wall.
        float len = (float)System.Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
        if (len == 0)
        {
            return;
        }
        float dx = direction.x / len;
        float dy = direction.y / len;
        // Left, right, up, down: the wall line, and t where the circle reaches it.
        if (dx < 0)
        {
            // The circle's edge reaches x = 0 when the centre has moved (origin.x - radius) / -dx.
            // For example, origin.x 3, radius 0.5 and direction (-1, 0) give t = 2.5. A diagonal
            // direction can add two wall hits.
            AddWallHit(list, 0, (origin.x - radius) / -dx, origin, dx, dy, distance);
        }
        if (dx > 0)
        {
            AddWallHit(list, 1, (MBMap.WIDTH - radius - origin.x) / dx, origin, dx, dy, distance);
        }
        if (dy > 0)
        {
            AddWallHit(list, 2, (MBMap.HEIGHT - radius - origin.y) / dy, origin, dx, dy, distance);
        }
        if (dy < 0)
        {
            AddWallHit(list, 3, (origin.y - radius) / -dy, origin, dx, dy, distance);
        }
    }

    /// <summary>
    /// The hit's point is on the wall line level with the circle's centre at t, so
    /// PlayerBall.GetPosByHit puts the ball just off the wall even from an overlap.
    /// </summary>
    void AddWallHit(List<MyRaycastHit2D> list, int wall, float t, Vector3 origin, float dx, float dy, float distance)
    {
        // A circle that already overlaps the wall gets a negative t, which is clamped to 0. A wall
        // farther than distance adds no hit.
        t = t < 0 ? 0 : t;
        if (t > distance)
        {
            return;
        }
        // The circle's centre at t. The wall point keeps the coordinate that runs along the wall,
        // so it sits level with that centre.
        float x = origin.x + dx * t;
        float y = origin.y + dy * t;
        MyRaycastHit2D hit = new MyRaycastHit2D();
        hit.collider = m_Walls[wall].GetComponent<Collider2D>();
        hit.transform = m_Walls[wall].transform;
        switch (wall)
        {
            case 0:
                hit.normal = new Vector2(1, 0);
                hit.point = new Vector2(0, y);
                break;
            case 1:
                hit.normal = new Vector2(-1, 0);
                hit.point = new Vector2(MBMap.WIDTH, y);
                break;
            case 2:
                hit.normal = new Vector2(0, -1);
                hit.point = new Vector2(x, MBMap.HEIGHT);
                break;
            default:
                hit.normal = new Vector2(0, 1);
                hit.point = new Vector2(x, 0);
                break;
        }
        // t is the distance along the normalised direction, so it compares directly with the
        // cast's other hits.
        hit.distance = t;
        MBMap.Insert(list, hit);
    }

    /// <summary>
    /// The colliders a circle at pos overlaps (not walls, not the ball's own).
    /// </summary>
    public ArrayList GetObjInRange(Ballbase ball, Vector3 pos, float radius)
    {
        // A monster can add both its body and its weak collider. Damage walls and the four edge
        // walls never appear here.
        ArrayList list = new ArrayList();
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            MonsterBall monster = m_Monsters[i];
            if (monster.IsDead())
            {
                continue;
            }
            if (Vector3.Distance(pos, monster.CellPos) < radius + monster.cellRadius)
            {
                list.Add(monster.myCollider);
            }
            if (monster.WeakCollider != null && Vector3.Distance(pos, monster.WeakCellPos) < radius + monster.WeakRadius)
            {
                list.Add(monster.WeakCollider);
            }
        }
        for (int i = 0; i < m_Players.Count; ++i)
        {
            PlayerBall player = m_Players[i];
            if (player != ball && Vector3.Distance(pos, player.CellPos) < radius + player.cellRadius)
            {
                list.Add(player.myCollider);
            }
        }
        // Buffs are added by the buff manager into the same list.
        Singleton<MBBuffMgr>.Instance.GetBufByRange(list, pos, radius);
        for (int i = 0; i < m_Dynamics.Count; ++i)
        {
            if (m_Dynamics[i].IsInRange(pos, radius))
            {
                list.Add(m_Dynamics[i].myCollider);
            }
        }
        return list;
    }

    public ArrayList GetDamageWallsInRange(Vector3 pos, float radius)
    {
        ArrayList list = new ArrayList();
        for (int i = 0; i < m_DamageWalls.Count; ++i)
        {
            if (m_DamageWalls[i].IsInRange(pos, radius))
            {
                list.Add(m_DamageWalls[i]);
            }
        }
        return list;
    }

    public void UnRegToDynamic(DynamicObjBase obj)
    {
        // Only removes the object from the casts and range checks; it does not destroy it.
        m_Dynamics.Remove(obj);
    }
    #endregion

    #region Views
    public static Transform ThroughArrow()
    {
        // The field is passed by reference, so the arrow is created once and kept for later calls.
        return Instance().GetArrow(ref Instance().m_ThroughArrow, "arrow_through");
    }

    public static Transform ReflectArrow()
    {
        return Instance().GetArrow(ref Instance().m_ReflectArrow, "arrow_reflect");
    }

    Transform GetArrow(ref Transform arrow, string name)
    {
        if (!arrow)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = MBMap.EffectRootTrans;
            // New arrows start with an x scale of 0 and a y scale of 20.
            go.transform.localScale = new Vector3(0, 20, 1);
            arrow = go.transform;
        }
        return arrow;
    }

    /// <summary>
    /// Shows or hides every ball (the dead monsters stay hidden).
    /// </summary>
    public void ShowObj(bool bShow)
    {
        ShowObj(bShow, null);
    }

    public void ShowObj(bool bShow, Ballbase except)
    {
        for (int i = 0; i < m_Players.Count; ++i)
        {
            if (m_Players[i] != except)
            {
                m_Players[i].gameObject.SetActive(bShow);
            }
        }
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            // Dead monsters are skipped, so showing the balls does not bring them back.
            if (m_Monsters[i] != except && !m_Monsters[i].IsDead())
            {
                m_Monsters[i].gameObject.SetActive(bShow);
            }
        }
    }

    /// <summary>
    /// The friend-skill icons of the other players, shown while the active one aims.
    /// </summary>
    public static void ShowPlayerSkillIcon(bool bShow)
    {
        MBGame game = Instance();
        for (int i = 0; i < game.m_Players.Count; ++i)
        {
            // The active ball's own icon is left as it is.
            if (game.m_Players[i] != game.CurActivePlayer)
            {
                game.m_Players[i].ShowIcon(bShow);
            }
        }
    }

    /// <summary>
    /// Marks the shielded monsters while a shield-breaking ball aims.
    /// </summary>
    public void OnShieldShowTarget(bool bShow)
    {
        for (int i = 0; i < m_Monsters.Count; ++i)
        {
            MonsterBall monster = m_Monsters[i];
            if (monster.IsDead() || !monster.IsShield())
            {
                continue;
            }
            if (bShow)
            {
                // The same key, shieldtarget, is used to add and to remove the mark.
                monster.AddEffect("effect", "shieldtarget", false);
            }
            else
            {
                monster.DelEffect("shieldtarget");
            }
        }
    }
    #endregion
}
