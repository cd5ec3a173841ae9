using UnityEngine;
using MB;

/// <summary>
/// Damage of a hit. A ball's attack is its table attack plus the BattleSoldier bonus
/// (Ballbase.attack); its ATTACK_BUFF status adds Power percent to its bullets. A weak-point hit does WEAK_TIMES
/// the body damage. Field hazards take a share of the team's maximum HP; IGNORE_ALL takes none.
/// </summary>
public class MBDamageFormula
{
    public const float WEAK_TIMES = 2.0f;

    public static int CalcDamage(Ballbase attacker, Ballbase target)
    {
        return attacker.attack < 1 ? 1 : attacker.attack;
    }

    public static int CalcWeakDamage(Ballbase attacker, Ballbase target)
    {
        return Mathf.FloorToInt(CalcDamage(attacker, target) * WEAK_TIMES);
    }

    /// <summary>
    /// A damage wall takes a twentieth of the team's maximum HP.
    /// </summary>
    public static int CalcDamage(DamageWall wall, Ballbase target)
    {
        int nDamage = MBGame.Instance().maxHp / 20;
        return Ignores(target) ? 0 : nDamage < 1 ? 1 : nDamage;
    }

    /// <summary>
    /// A land mine takes a tenth of the team's maximum HP.
    /// </summary>
    public static int CalcDamage(LandMine mine, Ballbase target)
    {
        int nDamage = MBGame.Instance().maxHp / 10;
        return Ignores(target) ? 0 : nDamage < 1 ? 1 : nDamage;
    }

    static bool Ignores(Ballbase target)
    {
        return target.GetStatusModule().TestStatus(STATUS_TYPE.IGNORE_ALL);
    }

    /// <summary>
    /// A skill's bullet hits with the skill's table damage, or its owner's attack where the table
    /// gives none, raised by the owner's ATTACK_BUFF; IGNORE_ALLBULLET takes none.
    /// </summary>
    public static int CalcBulletDamage(Ballbase owner, Ballbase target, int nSkillDamage)
    {
        if (target.GetStatusModule().TestStatus(STATUS_TYPE.IGNORE_ALLBULLET))
        {
            return 0;
        }
        float damage = nSkillDamage > 0 ? nSkillDamage : owner.attack;
        MBStatus buff = owner.GetStatusModule().GetStatus(STATUS_TYPE.ATTACK_BUFF);
        if (buff != null)
        {
            damage += damage * buff.Power / 100.0f;
        }
        int nDamage = Mathf.FloorToInt(damage);
        return nDamage < 1 ? 1 : nDamage;
    }
}
