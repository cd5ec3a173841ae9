/*
 * Screw skill: each repetition spreads nEmitNum bullets evenly around a full circle and turns the
 * whole ring by fRotateInterval per repetition. Each bullet moves outward along its own facing at
 * fLinearSpeed and spins at angularVelocity. Execute loads the prefab once and reuses it for every
 * repetition.
 */
using UnityEngine;
using MB;
namespace MB
{
    class MBSkillScrew : MBSkill
    {
        public override string GetSpriteName()
        {
            // An attrType of -1 means the sprite follows the owner's attribute type.
            if (m_skillParam.attrType != -1)
            {
                return m_skillParam.prefix + m_skillParam.attrType;
            }
            else
            {
                return m_skillParam.prefix + m_Owner.attrType;
            }
        }
        protected override void Execute(string strAsset, string strPrefab, GameObject prefab, int nTimes)
        {


            SkillParam data = m_skillParam;
            for (int i = 0; i < data.nEmitNum; ++i)
            {
                GameObject copy = InstantiatePrefab(strAsset, strPrefab, MBMap.EffectRoot, prefab, PosEmit);
                // With 4 bullets, fRotate 0, an interval of 10 and repetition 1, the angles are
                // 10, 100, 190 and 280. When nEmitNum is 0 the loop does not run, so there is no
                // division by zero.
                Quaternion rotat = Quaternion.Euler(0, 0, nTimes * data.fRotateInterval + data.fRotate + i * 360f / data.nEmitNum);
                Vector3 emitPos = (rotat * Vector3.right);
                copy.transform.localRotation = rotat;

                // The velocity points along the bullet's rotated right axis, so each bullet flies
                // in the direction it faces.
                Vector3 emitFireSpeed = emitPos.normalized * data.fLinearSpeed;
                Vector3 emitAngular = new Vector3(0, 0, data.angularVelocity);
                

                MBBullet b = copy.AddMissingComponent<MBBullet>();
                b.Init(m_Owner,this,emitFireSpeed, emitAngular, CellPosEmit);
               
            }
        }
        protected override void Execute()
        {
            GameObject prefab = WWWLoader.Instance().GetResource<GameObject>("effect", m_skillParam.prefab);
            for (int i = 0; i < m_skillParam.nTimes; ++i)
            {
                Execute("effect", m_skillParam.prefab, prefab, i);
            }
        }
    }

}
