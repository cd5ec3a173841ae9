using UnityEngine;
using System.Collections.Generic;

namespace MB
{
    /// <summary>
    /// The battle field: 10 x 14 cells, cell (0, 0) its bottom-left corner, centred on the world
    /// origin that the battle camera looks at. Cells, world and screen convert through the camera
    /// named "BattleCamera".
    /// </summary>
    public static class MBMap
    {
        public const float WIDTH = 10.0f;
        public const float HEIGHT = 14.0f;
        // World length of one cell; the 14 cells of the field fit the 40 world units of the camera.
        public const float CELL_WORLD = 2.5f;

        static GameObject s_EffectRoot;
        static Camera s_Camera;

        public static float cellLocalLen
        {
            get { return CELL_WORLD; }
        }

        /// <summary>
        /// Parent of the balls, bullets and effects: the scene object "EffectRoot".
        /// </summary>
        public static GameObject EffectRoot
        {
            get
            {
                if (!s_EffectRoot)
                {
                    s_EffectRoot = GameObject.Find("EffectRoot");
                }
                return s_EffectRoot;
            }
        }

        public static Transform EffectRootTrans
        {
            get { return EffectRoot.transform; }
        }

        static Camera BattleCamera
        {
            get
            {
                if (!s_Camera)
                {
                    s_Camera = GameObject.Find("BattleCamera").GetComponent<Camera>();
                }
                return s_Camera;
            }
        }

        /// <summary>
        /// Screen rectangle of the field (pixels, origin bottom-left).
        /// </summary>
        public static Rect gameScreenSize
        {
            get
            {
                Vector3 min = WorldToScreen(CellToWorld(Vector3.zero));
                Vector3 max = WorldToScreen(CellToWorld(new Vector3(WIDTH, HEIGHT, 0)));
                return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
            }
        }

        public static float xMin
        {
            get { return gameScreenSize.xMin; }
        }

        public static float yMin
        {
            get { return gameScreenSize.yMin; }
        }

        public static float xMax
        {
            get { return gameScreenSize.xMax; }
        }

        public static Vector3 CellToWorld(Vector3 cellPos)
        {
            return new Vector3((cellPos.x - WIDTH / 2) * CELL_WORLD, (cellPos.y - HEIGHT / 2) * CELL_WORLD, 0);
        }

        public static Vector3 WorldToCell(Vector3 worldPos)
        {
            return new Vector3(worldPos.x / CELL_WORLD + WIDTH / 2, worldPos.y / CELL_WORLD + HEIGHT / 2, 0);
        }

        public static Vector3 ScreenToWorld(Vector3 screenPos)
        {
            Vector3 pos = BattleCamera.ScreenToWorldPoint(screenPos);
            pos.z = 0;
            return pos;
        }

        public static Vector3 WorldToScreen(Vector3 worldPos)
        {
            return BattleCamera.WorldToScreenPoint(worldPos);
        }

        public static Vector3 ScreenToCell(Vector3 screenPos)
        {
            return WorldToCell(ScreenToWorld(screenPos));
        }

        /// <summary>
        /// True when the screen point lies on the field.
        /// </summary>
        public static bool HitTest(Vector3 screenPos)
        {
            Rect rect = gameScreenSize;
            return screenPos.x >= rect.xMin && screenPos.x <= rect.xMax && screenPos.y >= rect.yMin && screenPos.y <= rect.yMax;
        }

        /// <summary>
        /// Sweeps a circle (origin, radius) along direction for distance against the circle
        /// (cellPos, cellRadius). A hit is inserted into list in order of distance; a circle that
        /// already overlaps at the start is a hit at distance 0, its normal pointing from the
        /// target's centre to the origin.
        /// </summary>
        public static void CircleCast(List<MyRaycastHit2D> list, Vector3 origin, float radius, Vector3 direction, float distance,
            Vector3 cellPos, float cellRadius, Collider2D collider, Transform trans)
        {
            float dLen = (float)System.Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            float dx = dLen > 0 ? direction.x / dLen : 0;
            float dy = dLen > 0 ? direction.y / dLen : 0;
            float ox = origin.x - cellPos.x;
            float oy = origin.y - cellPos.y;
            float sum = radius + cellRadius;
            float oo = ox * ox + oy * oy;
            float t = 0.0f;
            if (oo >= sum * sum)
            {
                // |o + d t| = sum:  t^2 + 2 (o.d) t + |o|^2 - sum^2 = 0, the smaller root.
                float b = ox * dx + oy * dy;
                float disc = b * b - (oo - sum * sum);
                if (dLen == 0 || b >= 0 || disc < 0)
                {
                    return;
                }
                t = -b - (float)System.Math.Sqrt(disc);
                if (t > distance)
                {
                    return;
                }
            }
            float nx = ox + dx * t;
            float ny = oy + dy * t;
            float nLen = (float)System.Math.Sqrt(nx * nx + ny * ny);
            if (nLen > 0)
            {
                nx /= nLen;
                ny /= nLen;
            }
            else
            {
                nx = -dx;
                ny = -dy;
            }
            MyRaycastHit2D hit = new MyRaycastHit2D();
            hit.transform = trans;
            hit.collider = collider;
            hit.normal = new Vector2(nx, ny);
            hit.point = new Vector2(cellPos.x + nx * cellRadius, cellPos.y + ny * cellRadius);
            hit.distance = t;
            Insert(list, hit);
        }

        /// <summary>
        /// Inserts a hit after every hit of the same or a shorter distance.
        /// </summary>
        public static void Insert(List<MyRaycastHit2D> list, MyRaycastHit2D hit)
        {
            int i = list.Count;
            while (i > 0 && list[i - 1].distance > hit.distance)
            {
                --i;
            }
            list.Insert(i, hit);
        }
    }
}
