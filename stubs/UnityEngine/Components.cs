// Stand-in for Unity's Camera (orthographic), Collider2D, RaycastHit2D, Animator, Texture, Material and ContextMenu.
using System;

namespace UnityEngine
{
    // Orthographic camera: world half-height = orthographicSize, half-width = size * width / height; screen origin
    // bottom-left; the screen point's z is the distance in front of the camera.
    public class Camera : Behaviour
    {
        public float orthographicSize = 1f;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = Screen.height / 2f, halfW = Screen.width / 2f;
            Vector3 local = new Vector3((position.x - halfW) / halfH * orthographicSize, (position.y - halfH) / halfH * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float halfH = Screen.height / 2f, halfW = Screen.width / 2f;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / orthographicSize * halfH + halfW, local.y / orthographicSize * halfH + halfH, local.z);
        }
    }

    // No physics: a collider only marks an object (name/tag/transform from its GameObject).
    public class Collider2D : Behaviour { }
    public struct RaycastHit2D { public Transform transform; }
    public class Animator : Behaviour { }
    public class Texture : Object { public int width { get; set; } public int height { get; set; } }
    public class Material : Object { public Texture mainTexture; }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenuAttribute : Attribute { public ContextMenuAttribute(string name) { } }
}
