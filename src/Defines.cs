/// <summary>
/// Whom a status is for; no member is named by the code.
/// </summary>
public enum TargetType
{
}

/// <summary>
/// The buff types, 0 to 10 (the index of the drop tables). A normal buff upgrades to the next type
/// every third turn; 0 to 3 have no buff class.
/// </summary>
public enum BUFF_TYPE
{
    ATTACK_BIG = 4,
    SPEED_NORMAL = 5,
    SPEED_BIG = 6,
    TIME_NORMAL = 7,
    TIME_BIG = 8,
    GUILD_NORMAL = 9,
    GUILD_BIG = 10,
}

/// <summary>
/// What a replay step records: a shot (nData1 the arrow angle, nData2 the off-skill flag, strData1
/// the shooter's name).
/// </summary>
public enum ReplayAction
{
    Shoot,
}

/// <summary>
/// The kind of a ball; 0 is not a player (MonsterBall passes the default).
/// </summary>
public enum BallObjDef
{
    Player = 1,
}

public enum TurnType
{
    Begin,
    Change,
    OK,
}

public enum PlayState
{
    stand,
    drag,
    absorbed_left,
    absorbed_top,
    absorbed_bottom,
    absorbed_right,
    shake_right,
    shake_up,
    shake_down,
    shake_left,
}

/// <summary>
/// The sub type of a battle message: a player's aim, shot and undrag, the buff roll, or a sync
/// message carrying a ClientCmdType.
/// </summary>
public enum MSG_BATTLE_SUB_TYPE
{
    ROTATE,
    SHOOT,
    UNDRAG,
    BUFF,
    SYNC,
}

public enum ClientCmdType
{
    SYNC_MONSTER_SKILL_PARAM,
}
