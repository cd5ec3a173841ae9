using UnityEngine;
using System.Collections.Generic;
using MB;

/// <summary>
/// A bullet of a skill: it moves in cells at its speed, spins at its angular speed, and hits the
/// other side (a player's bullet the live monsters, a monster's bullet the team) through
/// MBDamageFormula. A plain bullet ends at its first hit, a through bullet goes on; every bullet
/// ends off the field or after LIFE seconds.
/// </summary>
public class MBBullet : MonoBehaviour
{
    public const float RADIUS = 0.3f;
    public const float LIFE = 3.0f;

    public Vector3 CellPos;
    protected Ballbase m_Owner;
    protected MBSkill m_Skill;
    protected Vector3 m_Speed;
    protected Vector3 m_Angular;
    protected float m_fAge;
    protected float m_fRotate;
    protected bool m_bThrough;
    protected List<Ballbase> m_Hits = new List<Ballbase>();

    public void Init(Ballbase owner, MBSkill skill, Vector3 speed, Vector3 angular, Vector3 cellPos)
    {
        m_Owner = owner;
        m_Skill = skill;
        m_Speed = speed;
        m_Angular = angular;
        CellPos = cellPos;
        m_fRotate = transform.eulerAngles.z;
        transform.position = MBMap.CellToWorld(CellPos);
        skill.AddBullet(this);
    }

    /// <summary>
    /// One frame of dt seconds.
    /// </summary>
    public virtual void Run(float dt)
    {
        m_fAge += dt;
        CellPos = CellPos + m_Speed * dt;
        m_fRotate += m_Angular.z * dt;
        transform.position = MBMap.CellToWorld(CellPos);
        transform.eulerAngles = new Vector3(0, 0, m_fRotate);
        List<Ballbase> targets = MBGame.Instance().GetTargets(m_Owner);
        for (int i = 0; i < targets.Count; ++i)
        {
            Ballbase target = targets[i];
            if (m_Hits.Contains(target) || Vector3.Distance(CellPos, target.CellPos) >= RADIUS + target.cellRadius)
            {
                continue;
            }
            Hit(target);
            if (!m_bThrough)
            {
                End();
                return;
            }
        }
        if (m_fAge >= LIFE || PlayerBall.IsIllegalPos(CellPos))
        {
            End();
        }
    }

    protected void Hit(Ballbase target)
    {
        m_Hits.Add(target);
        target.AddDamage(MBDamageFormula.CalcBulletDamage(m_Owner, target, m_Skill.m_skillParam.damage));
        m_Skill.OnHit(target);
    }

    public void End()
    {
        m_Skill.RemoveBullet(this);
        Object.Destroy(gameObject);
    }
}
