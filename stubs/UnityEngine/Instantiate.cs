// Stand-in for Unity's Instantiate copy of a prefab (its tree and serialized values) and SerializeField.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Marks a non-public field that Instantiate copies, as in Unity.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    // Instantiate's copy: new GameObjects and fresh components; the values a layout sets are copied (public and
    // [SerializeField] fields of value type or string), other fields keep the fresh component's own.
    internal static class Cloner
    {
        public static GameObject Clone(GameObject original)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(original, null, pairs);
            root.m_name = original.m_name + "(Clone)";
            root.transform.localPosition = original.transform.position;
            root.transform.localRotation = original.transform.rotation;
            foreach (var p in pairs)
                for (Type type = p.Key.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsSerialized(f)) f.SetValue(p.Value, f.GetValue(p.Key));
            foreach (var p in pairs) if (p.Value is MonoBehaviour mb) EngineHost.RegisterBehaviour(mb);
            EngineHost.AwakeTree(root);
            return root;
        }

        static GameObject CopyTree(GameObject src, Transform parent, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.m_name) { tag = src.tag, layer = src.layer, m_activeSelf = src.m_activeSelf };
            Transform t = dst.transform, st = src.transform;
            t.m_localPosition = st.m_localPosition;
            t.m_localRotation = st.m_localRotation;
            t.m_localScale = st.m_localScale;
            if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_gameObject = dst;
                dst.m_components.Add(n);
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in st.m_children) CopyTree(child.m_gameObject, t, pairs);
            return dst;
        }

        static bool IsSerialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && (f.FieldType.IsValueType || f.FieldType == typeof(string));
        }
    }
}
