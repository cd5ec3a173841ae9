// Stand-in for Unity's Resources: prefabs built from plain layout files under res/, blank textures for missing art.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        // The folder holding the layout files: res beside the program.
        static readonly string s_root = Path.Combine(AppContext.BaseDirectory, "res");

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // GameObject: the prefab of res/<path>.txt, else a blank placeholder named after the last part of the path;
        // Texture: a blank 128 x 128 texture.
        public static Object Load(string path, Type type)
        {
            bool isGo = type == typeof(GameObject);
            string key = (isGo ? "GameObject" : type.FullName) + ":" + path;
            if (s_cache.TryGetValue(key, out Object asset)) return asset;
            string shortName = path.Substring(path.LastIndexOf('/') + 1), file = Path.Combine(s_root, path + ".txt");
            // A missing prefab gives a blank placeholder here; Unity's Resources.Load returns null
            // for a path it cannot find.
            if (isGo) asset = File.Exists(file) ? BuildPrefab(shortName, file) : new GameObject(shortName, true);
            else asset = new Texture { width = 128, height = 128 };
            asset.name = shortName;
            return s_cache[key] = asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var kv in new List<KeyValuePair<string, Object>>(s_cache))
                if (ReferenceEquals(kv.Value, assetToUnload)) s_cache.Remove(kv.Key);
        }

        /// <summary>
        /// Nothing is unloaded here, while Unity's UnloadUnusedAssets frees unreferenced assets and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
        internal static void ClearCache() { s_cache.Clear(); }

        // One line per object: path TAB components(,) TAB member=value(;). Lines starting with '#' are comments.
        // Members: the GameObject key active, else the first listed component with that public field or property.
        static GameObject BuildPrefab(string rootName, string file)
        {
            GameObject root = new GameObject(rootName, true);
            string[] lines = File.ReadAllLines(file);
            for (int n = 0; n < lines.Length; ++n)
            {
                string line = lines[n].TrimEnd('\r'), where = file + ":" + (n + 1) + ": ";
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                string[] fields = line.Split('\t');
                GameObject go = GetOrCreate(root, fields[0].Trim());
                List<Component> added = new List<Component>();
                if (fields.Length > 1)
                    foreach (string typeName in fields[1].Split(','))
                        if (typeName.Trim().Length > 0) added.Add(go.AddComponent(FindType(typeName.Trim(), where)));
                if (fields.Length < 3) continue;
                foreach (string a in fields[2].Split(';')) Assign(go, added, a, where);
            }
            return root;
        }

        static GameObject GetOrCreate(GameObject root, string path)
        {
            if (path == "." || path.Length == 0) return root;
            Transform t = root.transform;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.Find(part);
                if (next == null)
                {
                    next = new GameObject(part, true).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t.gameObject;
        }

        static Type FindType(string name, string where)
        {
            if (s_types.TryGetValue(name, out Type found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) return s_types[name] = t;
            }
            throw new InvalidDataException(where + "no component " + name);
        }

        static MemberInfo FindMember(Type type, string name)
        {
            FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
            if (f != null) return f;
            PropertyInfo p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            return p != null && p.CanWrite ? p : null;
        }

        static void Assign(GameObject go, List<Component> components, string assignment, string where)
        {
            int eq = assignment.IndexOf('=');
            string member = assignment.Substring(0, eq).Trim(), value = assignment.Substring(eq + 1);
            if (member == "active") { go.SetActive(bool.Parse(value.Trim())); return; }
            foreach (Component c in components)
            {
                MemberInfo m = FindMember(c.GetType(), member);
                if (m is FieldInfo f) { f.SetValue(c, Convert(value, f.FieldType)); return; }
                if (m is PropertyInfo p) { p.SetValue(c, Convert(value, p.PropertyType)); return; }
            }
            throw new InvalidDataException(where + "no member " + member);
        }

        static object Convert(string value, Type type)
        {
            return type == typeof(string) ? value : System.Convert.ChangeType(value.Trim(), type, CultureInfo.InvariantCulture);
        }
    }
}
