/*
 * Revive skill: each repetition plays a summon effect at the owner's cell, then revives every
 * monster that MBGame lists as revivable and plays an appear effect at each monster's cell.
 * Execute repeats this m_skillParam.nTimes times and passes no prefab.
 */
using UnityEngine;
using System.Collections;
using MB;
namespace MB
{
    class MBSkillRevive : MBSkill
    {
        protected override void Execute(string strAsset, string strPrefab, GameObject prefab,int nTimes)
        {
            EffectManager.Instance().AddCellEffectByRecycle("summon", GetOwner().CellPos);
            ArrayList revivable = MBGame.Instance().GetAllCanBeReviveMonsters();
            // The summon effect plays even when no monster can be revived.
            if (revivable.Count <= 0)
                return;
            for (int i = 0; i < revivable.Count; ++i)
            {
                Ballbase monster = (Ballbase)revivable[i];
                EffectManager.Instance().AddCellEffectByRecycle("appear", monster.CellPos);
                monster.Revive();
            }
        }
        protected override void Execute()
        {
            for (int i = 0; i < m_skillParam.nTimes; ++i)
            {
                Execute("effect", m_skillParam.prefab, null, i);
            }
        }
    }
}
