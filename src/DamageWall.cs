using UnityEngine;
using MB;

/// <summary>
/// A burning stretch of wall: a ball that bounces off the wall within its range loses team HP.
/// It sits on the field edge nearest to its map cell; wallDir points into the field.
/// </summary>
public class DamageWall : DynamicObjBase
{
    public Vector2 wallDir;

    public override void Init(string name, Vector3 cellPos, float radius)
    {
        float left = cellPos.x;
        float right = MBMap.WIDTH - cellPos.x;
        float down = cellPos.y;
        float up = MBMap.HEIGHT - cellPos.y;
        float min = Mathf.Min(Mathf.Min(left, right), Mathf.Min(down, up));
        if (min == left)
        {
            cellPos.x = 0;
            wallDir = new Vector2(1, 0);
        }
        else if (min == right)
        {
            cellPos.x = MBMap.WIDTH;
            wallDir = new Vector2(-1, 0);
        }
        else if (min == down)
        {
            cellPos.y = 0;
            wallDir = new Vector2(0, 1);
        }
        else
        {
            cellPos.y = MBMap.HEIGHT;
            wallDir = new Vector2(0, -1);
        }
        base.Init(name, cellPos, radius);
    }
}
