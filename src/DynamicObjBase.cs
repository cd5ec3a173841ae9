using UnityEngine;
using MB;

/// <summary>
/// A field object of a stage: a circle on the field with a collider named after its kind (tag
/// OTHER), which PlayerBall tells apart by that name: "blackhole", "gravity", "landmine".
/// </summary>
public class DynamicObjBase : MonoBehaviour
{
    public Vector3 CellPos;
    public float cellRadius;
    public Collider2D myCollider;
    public Transform myTrans;

    /// <summary>
    /// Makes the object for a map entry kind (blackhole, gravity, mine, damagewall) at cellPos
    /// under the effect root; null for an unknown kind.
    /// </summary>
    public static DynamicObjBase Create(string kind, Vector3 cellPos)
    {
        GameObject go = new GameObject(kind);
        go.transform.parent = MBMap.EffectRootTrans;
        DynamicObjBase obj = null;
        if (kind == "blackhole")
        {
            obj = go.AddComponent<MBBlackHole>();
            obj.Init("blackhole", cellPos, 1.0f);
        }
        else if (kind == "gravity")
        {
            obj = go.AddComponent<MBGravity>();
            obj.Init("gravity", cellPos, 2.0f);
        }
        else if (kind == "mine")
        {
            obj = go.AddComponent<LandMine>();
            obj.Init("landmine", cellPos, 0.4f);
        }
        else if (kind == "damagewall")
        {
            obj = go.AddComponent<DamageWall>();
            obj.Init("damagewall", cellPos, 1.5f);
        }
        else
        {
            Object.Destroy(go);
        }
        return obj;
    }

    public virtual void Init(string name, Vector3 cellPos, float radius)
    {
        myTrans = transform;
        gameObject.name = name;
        gameObject.tag = "OTHER";
        CellPos = cellPos;
        cellRadius = radius;
        myTrans.position = MBMap.CellToWorld(CellPos);
        myCollider = gameObject.AddComponent<Collider2D>();
    }

    public bool IsInRange(Vector3 pos, float radius)
    {
        return Vector3.Distance(pos, CellPos) < radius + cellRadius;
    }
}

/// <summary>
/// A black hole: a ball that enters is pulled into it (PlayerBall.DoBlackHoleAction) and stops.
/// </summary>
public class MBBlackHole : DynamicObjBase
{
}

/// <summary>
/// A gravity zone: a ball that enters loses MBCfg.gravityMinus of its speed.
/// </summary>
public class MBGravity : DynamicObjBase
{
}

/// <summary>
/// A land mine: it explodes on the ball that enters and takes team HP, or is swept away by a
/// mine-sweeping ball; either way it is gone.
/// </summary>
public class LandMine : DynamicObjBase
{
    public void Attack(Ballbase target)
    {
        target.hp -= MBDamageFormula.CalcDamage(this, target);
    }

    public void Destroy()
    {
        Object.Destroy(gameObject);
    }
}
