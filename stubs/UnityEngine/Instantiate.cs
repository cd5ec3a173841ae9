// Stand-in for Unity's Instantiate copy (serialized fields, references into the copied tree remapped) and SerializeField.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Marks a non-public field that Instantiate copies, as in Unity.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    // Instantiate's deep copy: new GameObjects and fresh components, serialized fields copied as in Unity
    // (public fields, [SerializeField] fields and public auto-properties), references into the copied tree remapped.
    internal static class Cloner
    {
        public static Object Clone(GameObject original, Component wanted = null)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(original, null, map, pairs);
            root.m_name = original.m_name + "(Clone)";
            root.transform.localPosition = original.transform.position;
            root.transform.localRotation = original.transform.rotation;
            foreach (var p in pairs)
                for (Type type = p.Key.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsSerialized(f)) f.SetValue(p.Value, Remap(f.GetValue(p.Key), map));
            foreach (var p in pairs) if (p.Value is MonoBehaviour mb) EngineHost.RegisterBehaviour(mb);
            EngineHost.AwakeTree(root);
            return wanted == null ? root : (Object)map[wanted];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.m_name) { tag = src.tag, layer = src.layer, m_activeSelf = src.m_activeSelf };
            Transform t = dst.transform, st = src.transform;
            t.m_localPosition = st.m_localPosition;
            t.m_localRotation = st.m_localRotation;
            t.m_localScale = st.m_localScale;
            if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
            map[src] = dst;
            map[st] = t;
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_gameObject = dst;
                dst.m_components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in st.m_children) CopyTree(child.m_gameObject, t, map, pairs);
            return dst;
        }

        static bool IsSerialized(FieldInfo f)
        {
            Type ft = f.FieldType;
            bool visible = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || IsPublicAutoProperty(f);
            return visible && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(ft)
                && !ft.IsInterface && (!ft.IsGenericType || ft.GetGenericTypeDefinition() == typeof(List<>));
        }

        static bool IsPublicAutoProperty(FieldInfo f)
        {
            if (!f.Name.StartsWith("<") || !f.Name.EndsWith(">k__BackingField")) return false;
            string prop = f.Name.Substring(1, f.Name.IndexOf('>') - 1);
            return f.DeclaringType.GetProperty(prop, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly) != null;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object && map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; ++i) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            Type vt = value.GetType();
            if (!vt.IsGenericType || vt.GetGenericTypeDefinition() != typeof(List<>)) return value;
            IList list = (IList)Activator.CreateInstance(vt);
            foreach (object item in (IList)value) list.Add(Remap(item, map));
            return list;
        }
    }
}
