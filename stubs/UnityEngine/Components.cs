// Stand-in for Unity's Camera (orthographic), Collider2D, RaycastHit2D, Animator, Texture, Material and ContextMenu.
using System;

namespace UnityEngine
{
    // Orthographic camera: world half-height = orthographicSize, half-width = size * width / height; screen origin
    // bottom-left; the screen point's z is the distance in front of the camera.
    public class Camera : Behaviour
    {
        public float orthographicSize = 1f;
        public bool orthographic = true;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.Objects())
                {
                    if (!go.m_destroyed && go.activeInHierarchy && go.CompareTag("MainCamera"))
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled)
                        {
                            return c;
                        }
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = Screen.height / 2f;
            float halfW = Screen.width / 2f;
            Vector3 local = new Vector3((position.x - halfW) / halfH * orthographicSize,
                (position.y - halfH) / halfH * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float halfH = Screen.height / 2f;
            float halfW = Screen.width / 2f;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / orthographicSize * halfH + halfW, local.y / orthographicSize * halfH + halfH, local.z);
        }
    }

    // No physics: a collider only marks an object (name/tag/transform from its GameObject).
    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;
        public Collider2D collider;
        Transform m_transform;

        // The collider's transform unless set.
        public Transform transform
        {
            get { return m_transform != null ? m_transform : (collider != null ? collider.transform : null); }
            set { m_transform = value; }
        }
    }

    public class Animator : Behaviour
    {
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenuAttribute : Attribute
    {
        public ContextMenuAttribute(string name)
        {
            menuItem = name;
        }

        public string menuItem { get; private set; }
    }
}
