using UnityEngine;

namespace MB
{
    /// <summary>
    /// One hit of a circle cast (MBMap.CircleCast, MBGame.CircleCastAll): the contact point on the
    /// surface, its outward normal, the collider and transform hit, and how far along the cast the
    /// hit came (0 for what overlaps at the start).
    /// </summary>
    public class MyRaycastHit2D
    {
        public Transform transform;
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
    }
}
