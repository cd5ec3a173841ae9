using UnityEngine;
using MB;

/// <summary>
/// A buff lying on the field: its type, cell, radius and collider (tag BUFF). Picking it up runs
/// the subclass's effect; the normal ones upgrade every third turn.
/// BUFF_TYPE numbers and classes: 4 attack (big), 5 speed, 6 speed (big), 7 time, 8 time (big),
/// 9 guidance, 10 guidance (big); 0 to 3 have no class.
/// </summary>
public class MBBuff : MonoBehaviour
{
    public const float RADIUS = 0.5f;

    protected int meType;
    public Vector3 CellPos;
    public float cellRadius = RADIUS;
    public Collider2D myCollider;
    public Transform myTrans;

    public int BuffType
    {
        get { return meType; }
    }

    /// <summary>
    /// Makes the buff of type eType at cell pos under the effect root; null for a type with no
    /// class.
    /// </summary>
    public static MBBuff CreateBuff(int eType, Vector3 pos)
    {
        GameObject go = new GameObject("buff" + eType);
        MBBuff buff = null;
        switch (eType)
        {
            case 4:
                buff = go.AddComponent<MBBuffAttack_Big>();
                break;
            case 5:
                buff = go.AddComponent<MBBuffSpeed_Normal>();
                break;
            case 6:
                buff = go.AddComponent<MBBuffSpeed_Big>();
                break;
            case 7:
                buff = go.AddComponent<MBBuffTime_Normal>();
                break;
            case 8:
                buff = go.AddComponent<MBBuffTime_Big>();
                break;
            case 9:
                buff = go.AddComponent<MBBuffGuild_Normal>();
                break;
            case 10:
                buff = go.AddComponent<MBBuffGuild_Big>();
                break;
        }
        if (buff == null)
        {
            Object.Destroy(go);
            return null;
        }
        go.tag = "BUFF";
        go.transform.parent = MBMap.EffectRootTrans;
        buff.meType = eType;
        buff.myTrans = go.transform;
        buff.CellPos = new Vector3(pos.x, pos.y, 0);
        buff.myTrans.position = MBMap.CellToWorld(buff.CellPos);
        buff.myCollider = go.AddComponent<Collider2D>();
        return buff;
    }

    public bool IsInRange(Vector3 pos, float radius)
    {
        return Vector3.Distance(pos, CellPos) < radius + cellRadius;
    }

    public virtual void OnNewTurn(int subRound)
    {
    }

    public virtual void OnSimulateCollisionEnter2D(PlayerBall player)
    {
    }
}
