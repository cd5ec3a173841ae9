using UnityEngine;
using MB;

/// <summary>
/// A missile that sets off DELAY seconds after the one before it (nTimes) towards the nearest
/// target, at the skill's linear speed (SPEED when the table has none), and passes through
/// everything on its way.
/// </summary>
public class MBBulletThoughMissile : MBBullet
{
    public const float DELAY = 0.2f;
    public const float SPEED = 10.0f;

    float m_fWait;

    public void Init(Ballbase owner, MBSkill skill, Vector3 cellPos, int nTimes)
    {
        float speed = skill.m_skillParam.fLinearSpeed > 0 ? skill.m_skillParam.fLinearSpeed : SPEED;
        Ballbase target = MBGame.GetTargetByNearestDis(owner, false);
        Vector3 dir = target != null ? (target.CellPos - cellPos).normalized : Vector3.up;
        Init(owner, skill, dir * speed, Vector3.zero, cellPos);
        m_bThrough = true;
        m_fWait = nTimes * DELAY;
    }

    public override void Run(float dt)
    {
        if (m_fWait > 0)
        {
            m_fWait -= dt;
            return;
        }
        base.Run(dt);
    }
}
