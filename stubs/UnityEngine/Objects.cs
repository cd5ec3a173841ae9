// Stand-in for Unity's object model: Object (implicit bool, Destroy, Instantiate), Component, Behaviour and GameObject.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value; }

        // False once destroyed or when null, as in Unity.
        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists.m_destroyed;
        }

        // Unity compares a destroyed object equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull && (ReferenceEquals(a, null) || ReferenceEquals(b, null) || ReferenceEquals(a, b));
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj)
        {
            if (!obj)
            {
                return;
            }
            obj.DestroyNow(true);
        }

        public static void Destroy(Object obj, float t)
        {
            EngineHost.DestroyLater(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Destroy(obj);
        }

        internal virtual void DestroyNow(bool notify)
        {
            m_destroyed = true;
        }

        // A deep copy of a GameObject (or of the GameObject a component is on) with Awake on the copies.
        public static Object Instantiate(Object original)
        {
            if (original is GameObject go)
            {
                return Cloner.Clone(go);
            }
            if (original is Component c)
            {
                return Cloner.Clone(c.gameObject, c);
            }
            Object copy = (Object)original.MemberwiseClone();
            copy.m_destroyed = false;
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject go ? go.transform : (copy as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        internal override string GetName() { return m_gameObject == null ? m_name : m_gameObject.name; }

        internal override void SetName(string value)
        {
            if (m_gameObject == null)
            {
                m_name = value;
            }
            else
            {
                m_gameObject.name = value;
            }
        }

        public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }
        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal override void DestroyNow(bool notify)
        {
            if (this is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'; destroy the GameObject instead.");
                return;
            }
            if (m_gameObject != null)
            {
                m_gameObject.m_components.Remove(this);
            }
            if (notify && this is MonoBehaviour mb && mb.m_awoken)
            {
                mb.CallMessage("OnDestroy");
            }
            m_destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        string m_tag = "Untagged";

        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        // An asset (prefab) is not in the scene: no Awake/Update, not found by Find, until Instantiate'd.
        internal GameObject(string name, bool asset)
        {
            m_name = name;
            m_isAsset = asset;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!asset)
            {
                EngineHost.RegisterObject(this);
            }
        }

        public string tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_transform; } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf)
                {
                    return false;
                }
                Transform p = m_transform.m_parent;
                return p == null || p.m_gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            m_activeSelf = value;
            if (value && activeInHierarchy)
            {
                EngineHost.AwakeTree(this);
            }
        }

        public bool CompareTag(string tag) { return m_tag == tag; }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in m_components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return null;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        // As in Unity 4: only objects active in the hierarchy are searched, this one first.
        public T GetComponentInChildren<T>() where T : Component
        {
            if (!activeInHierarchy)
            {
                return null;
            }
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in m_transform.m_children)
            {
                T found = child.m_gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive) where T : Component
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            list.AddRange(GetComponents<T>());
            foreach (Transform child in m_transform.m_children)
            {
                child.m_gameObject.CollectInChildren(list, includeInactive);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
            {
                return m_transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (!m_isAsset && c is MonoBehaviour mb)
            {
                EngineHost.RegisterBehaviour(mb);
                if (activeInHierarchy)
                {
                    EngineHost.CallAwake(mb);
                }
            }
            return c;
        }

        // Calls the named method (no parameter, or one taking value) on every MonoBehaviour here; only when active.
        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_destroyed)
                {
                    mb.CallMessage(methodName, value);
                }
            }
        }

        // A live object active in the hierarchy, by name or by path "a/b" ("/a/b" from a root).
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in EngineHost.Objects())
            {
                if (go.m_destroyed || !go.activeInHierarchy || go.m_name != parts[parts.Length - 1])
                {
                    continue;
                }
                Transform t = go.m_transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; --i)
                {
                    t = t.m_parent;
                    match = t != null && t.m_gameObject.m_name == parts[i];
                }
                if (match && name.StartsWith("/") && t.m_parent != null)
                {
                    match = false;
                }
                if (match)
                {
                    return go;
                }
            }
            return null;
        }

        internal override void DestroyNow(bool notify)
        {
            if (m_transform.m_parent != null)
            {
                m_transform.m_parent.m_children.Remove(m_transform);
                m_transform.m_parent = null;
            }
            DestroyTree(notify);
        }

        void DestroyTree(bool notify)
        {
            m_destroyed = true;
            foreach (Component c in m_components.ToArray())
            {
                if (notify && c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed)
                {
                    mb.CallMessage("OnDestroy");
                }
                c.m_destroyed = true;
            }
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                child.m_gameObject.DestroyTree(notify);
            }
        }
    }

    // Marks a non-public field that Instantiate copies, as in Unity.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    // Instantiate's deep copy: new GameObjects and fresh components, serialized fields copied as in Unity
    // (public fields, [SerializeField] fields and public auto-properties), references into the copied tree remapped.
    internal static class Cloner
    {
        public static Object Clone(GameObject original, Component wanted = null)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(original, null, map, pairs);
            root.m_name = original.m_name + "(Clone)";
            root.transform.localPosition = original.transform.position;
            root.transform.localRotation = original.transform.rotation;
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                CopyFields(p.Key, p.Value, map);
            }
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                if (p.Value is MonoBehaviour mb)
                {
                    EngineHost.RegisterBehaviour(mb);
                }
            }
            if (root.activeInHierarchy)
            {
                EngineHost.AwakeTree(root);
            }
            return wanted == null ? root : (Object)map[wanted];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.m_name);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.m_activeSelf = src.m_activeSelf;
            Transform t = dst.transform;
            t.m_localPosition = src.transform.m_localPosition;
            t.m_localRotation = src.transform.m_localRotation;
            t.m_localScale = src.transform.m_localScale;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
            }
            map[src] = dst;
            map[src.transform] = t;
            foreach (Component c in src.m_components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_gameObject = dst;
                dst.m_components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in src.transform.m_children)
            {
                CopyTree(child.m_gameObject, t, map, pairs);
            }
            return dst;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type type = src.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                foreach (FieldInfo f in fields)
                {
                    if (IsSerialized(f))
                    {
                        f.SetValue(dst, Remap(f.GetValue(src), map));
                    }
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            bool visible = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || IsPublicAutoProperty(f);
            Type ft = f.FieldType;
            if (!visible || typeof(Delegate).IsAssignableFrom(ft) || ft.IsInterface)
            {
                return false;
            }
            return !ft.IsGenericType || ft.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsPublicAutoProperty(FieldInfo f)
        {
            if (!f.Name.StartsWith("<") || !f.Name.EndsWith(">k__BackingField"))
            {
                return false;
            }
            string prop = f.Name.Substring(1, f.Name.IndexOf('>') - 1);
            PropertyInfo p = f.DeclaringType.GetProperty(prop, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            return p != null;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object && map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; ++i)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            Type vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                System.Collections.IList src = (System.Collections.IList)value;
                System.Collections.IList copy = (System.Collections.IList)Activator.CreateInstance(vt);
                foreach (object item in src)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }
    }
}
