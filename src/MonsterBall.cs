using UnityEngine;
using MB;

/// <summary>
/// A monster: HP, attack, radius, weak point, boss flag, race and attribute from the monster
/// table, and its skills (EmitParam list) that count down on the monsters' turn.
/// </summary>
public class MonsterBall : Ballbase
{
    MonsterCfg mCfg;

    /// <summary>
    /// The object gets its body collider (tag MONSTER) and, when the monster has one, its weak
    /// point; cellPos is where it stands on the field.
    /// </summary>
    public void Init(int _id, int idMonster, Vector3 cellPos, int nIndex)
    {
        mCfg = Singleton<MBCfg>.Instance.GetMonster(idMonster);
        Init(_id, idMonster, default(BallObjDef), 1, nIndex);
        mBaseHp = mCfg.hp;
        mHp = mBaseHp;
        mBaseAttack = mCfg.attack;
        cellRadius = mCfg.radius;
        race = mCfg.race;
        attrType = mCfg.attrType;
        CellPos = cellPos;
        // The boss bar reads the attribute through CfgData, as for a player ball.
        CfgData = new BallCfgData();
        CfgData.typeData = new BallTypeData();
        CfgData.typeData.name = mCfg.name;
        CfgData.typeData.attrType = mCfg.attrType;
        gameObject.tag = "MONSTER";
        myTrans.position = MBMap.CellToWorld(CellPos);
        myCollider = gameObject.AddComponent<Collider2D>();
        if (mCfg.hasWeak)
        {
            CreateWeak(mCfg.weakAngle);
        }
        GetSkillModule().InitMonsterSkill(mCfg.skills);
        ChangeState(PlayState.stand);
    }

    public bool IsBoss()
    {
        return mCfg != null && mCfg.isBoss;
    }

    public override string GetName()
    {
        return mCfg.name;
    }

    /// <summary>
    /// The monsters' turn: its skills count down (a due skill makes it Active) and its statuses
    /// tick.
    /// </summary>
    public override void ToMyTurn(bool bStart)
    {
        base.ToMyTurn(bStart);
        GetSkillModule().ToMyTurn();
        GetStatusModule().OnMyTurn();
    }
}
