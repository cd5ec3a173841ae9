/*
 * Missile skill: each Execute call spawns exactly one missile bullet at the emit point, passes it
 * the repetition index and plays all of its particles. The sprite name is the configured prefix
 * plus the attack type name.
 */
using UnityEngine;
using MB;

namespace MB
{
    class MBSkillThoughMissile : MBSkill
    {
        public override string GetSpriteName()
        {
            return m_skillParam.prefix + GetAttTypeName();
        }

        protected override void Execute(string strAsset, string strPrefab, GameObject prefab, int nTimes)
        {
            for (int i = 0; i < 1; ++i)
            {
                GameObject copy = InstantiatePrefab(strAsset, strPrefab, MBMap.EffectRoot, prefab, PosEmit);
                MBBulletThoughMissile b = copy.AddMissingComponent<MBBulletThoughMissile>();
                b.Init(m_Owner, this, CellPosEmit, nTimes);
                copy.PlayAllParticle();
            }
        }
    }
}
