// Stand-in for Unity's object model: Object (implicit bool, Destroy, Instantiate), Component, Behaviour and GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string m_name = "";
        internal bool m_destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() => m_name;
        internal virtual void SetName(string value) { m_name = value; }

        // False once destroyed or when null; a destroyed object compares equal to null, as in Unity.
        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && !exists.m_destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (!a || !b) return !a && !b && (ReferenceEquals(a, null) || ReferenceEquals(b, null) || ReferenceEquals(a, b));
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destroy marks the object at once here, whereas Unity destroys it only after the current
        /// frame's update.
        /// </summary>
        public static void Destroy(Object obj) { if (obj) obj.DestroyNow(); }
        internal virtual void DestroyNow() { m_destroyed = true; }

        // A copy of a GameObject prefab with Awake on the copies.
        public static Object Instantiate(Object original) { return Cloner.Clone((GameObject)original); }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject == null ? null : m_gameObject.transform;
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        internal override string GetName() => m_gameObject == null ? m_name : m_gameObject.name;
        internal override void SetName(string value) { if (m_gameObject == null) m_name = value; else m_gameObject.name = value; }

        public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);
        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }

        internal override void DestroyNow()
        {
            if (this is Transform) return; // destroy the GameObject instead, as in Unity
            if (m_gameObject != null) m_gameObject.m_components.Remove(this);
            m_destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_enabled = true;
        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAsset;

        public int layer;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws for a tag that is not
        /// defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, false) { }

        // An asset (prefab) is not in the scene: no Awake/Update, not found by Find, until Instantiate'd.
        internal GameObject(string name, bool asset)
        {
            m_name = name;
            m_isAsset = asset;
            m_transform = new Transform { m_gameObject = this };
            m_components.Add(m_transform);
            if (!asset) EngineHost.RegisterObject(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_transform;
        public Camera camera => GetComponent<Camera>();
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy
        {
            get { return !m_destroyed && m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            if (value && activeInHierarchy) EngineHost.AwakeTree(this);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in m_components) if (c is T t) return t;
            return null;
        }

        // As in Unity 4: only objects active in the hierarchy are searched, this one first.
        public T GetComponentInChildren<T>() where T : Component
        {
            if (!activeInHierarchy) return null;
            T found = GetComponent<T>();
            foreach (Transform child in m_transform.m_children)
            {
                if (found != null) break;
                found = child.m_gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            List<T> list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive) where T : Component
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_components) if (c is T t) list.Add(t);
            foreach (Transform child in m_transform.m_children) child.m_gameObject.Collect(list, includeInactive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (!m_isAsset && c is MonoBehaviour mb)
            {
                EngineHost.RegisterBehaviour(mb);
                if (activeInHierarchy) EngineHost.CallAwake(mb);
            }
            return c;
        }

        // Calls the named method (no parameter, or one taking value) on every MonoBehaviour here; only when active.
        public void SendMessage(string methodName, object value = null)
        {
            // A missing method is skipped silently here, while Unity's SendMessage logs an error
            // by default when nothing receives it.
            if (!activeInHierarchy) return;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_destroyed) mb.CallMessage(methodName, value);
        }

        // A live object active in the hierarchy, by name.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.Objects())
                if (go.activeInHierarchy && go.m_name == name) return go;
            return null;
        }

        internal override void DestroyNow()
        {
            if (m_transform.m_parent != null) m_transform.m_parent.m_children.Remove(m_transform);
            m_transform.m_parent = null;
            DestroyTree();
        }

        void DestroyTree()
        {
            m_destroyed = true;
            foreach (Component c in m_components) c.m_destroyed = true;
            foreach (Transform child in m_transform.m_children.ToArray()) child.m_gameObject.DestroyTree();
        }
    }
}
