using UnityEngine;
using System.Collections.Generic;
using MB;

/// <summary>
/// A beam along the bullet object's rotation from its cell: on its first frame it hits every
/// target the beam crosses, and it ends after TIME seconds.
/// </summary>
public class MBBulletRay : MBBullet
{
    public const float LENGTH = 30.0f;
    public const float TIME = 0.3f;

    public override void Run(float dt)
    {
        if (m_fAge == 0.0f)
        {
            Vector3 dir = Quaternion.Euler(0, 0, m_fRotate) * Vector3.right;
            List<Ballbase> targets = MBGame.Instance().GetTargets(m_Owner);
            for (int i = 0; i < targets.Count; ++i)
            {
                Ballbase target = targets[i];
                List<MyRaycastHit2D> hits = new List<MyRaycastHit2D>();
                MBMap.CircleCast(hits, CellPos, RADIUS, dir, LENGTH, target.CellPos, target.cellRadius, target.myCollider, target.myTrans);
                if (hits.Count > 0)
                {
                    Hit(target);
                }
            }
        }
        m_fAge += dt;
        if (m_fAge >= TIME)
        {
            End();
        }
    }
}
