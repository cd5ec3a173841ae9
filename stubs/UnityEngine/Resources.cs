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
        static readonly Dictionary<string, Type> s_componentTypes = new Dictionary<string, Type>();

        // Host side: the folder holding the layout files (default: res beside the program).
        public static string RootPath = Path.Combine(AppContext.BaseDirectory, "res");

        public static Object Load(string path)
        {
            return Load(path, typeof(GameObject));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // GameObject (or Object): the prefab of res/<path>.txt, else a blank placeholder named after the last part
        // of the path; Texture: a blank 128 x 128 texture; a Component type: that component of the prefab.
        public static Object Load(string path, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = (GameObject)Load(path, typeof(GameObject));
                return prefab.GetComponent(type);
            }
            string kind = type.IsAssignableFrom(typeof(GameObject)) ? "GameObject" : type.FullName;
            string key = kind + ":" + path;
            if (s_cache.TryGetValue(key, out Object cached))
            {
                return cached;
            }
            string shortName = path.Substring(path.LastIndexOf('/') + 1);
            Object asset;
            if (kind == "GameObject")
            {
                string file = Path.Combine(RootPath, path + ".txt");
                asset = File.Exists(file) ? BuildPrefab(shortName, file) : new GameObject(shortName, true);
            }
            else if (typeof(Texture).IsAssignableFrom(type))
            {
                asset = new Texture2D(128, 128);
            }
            else if (type.GetConstructor(Type.EmptyTypes) != null)
            {
                asset = (Object)Activator.CreateInstance(type);
            }
            else
            {
                return null;
            }
            asset.name = shortName;
            s_cache[key] = asset;
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_cache))
            {
                if (ReferenceEquals(kv.Value, assetToUnload))
                {
                    s_cache.Remove(kv.Key);
                }
            }
        }

        public static void UnloadUnusedAssets()
        {
        }

        internal static void ClearCache()
        {
            s_cache.Clear();
        }

        // One line per object: path TAB components(,) TAB member=value(;). Lines starting with '#' are comments.
        static GameObject BuildPrefab(string rootName, string file)
        {
            GameObject root = new GameObject(rootName, true);
            string[] lines = File.ReadAllLines(file);
            for (int n = 0; n < lines.Length; ++n)
            {
                string line = lines[n].TrimEnd('\r');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                string[] fields = line.Split('\t');
                string where = file + ":" + (n + 1);
                GameObject go = GetOrCreate(root, fields[0].Trim());
                List<Component> added = new List<Component>();
                if (fields.Length > 1)
                {
                    foreach (string typeName in fields[1].Split(','))
                    {
                        if (typeName.Trim().Length > 0)
                        {
                            added.Add(go.AddComponent(FindComponentType(typeName.Trim(), where)));
                        }
                    }
                }
                if (fields.Length > 2)
                {
                    added.Add(go.transform);
                    foreach (string assignment in SplitAssignments(fields[2], added))
                    {
                        Assign(go, added, assignment, where);
                    }
                }
            }
            return root;
        }

        static GameObject GetOrCreate(GameObject root, string path)
        {
            if (path == "." || path.Length == 0)
            {
                return root;
            }
            Transform t = root.transform;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.Find(part);
                if (next == null)
                {
                    GameObject child = new GameObject(part, true);
                    child.transform.SetParent(t, false);
                    next = child.transform;
                }
                t = next;
            }
            return t.gameObject;
        }

        static Type FindComponentType(string name, string where)
        {
            if (s_componentTypes.TryGetValue(name, out Type found))
            {
                return found;
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                    {
                        s_componentTypes[name] = t;
                        return t;
                    }
                }
            }
            throw new InvalidDataException(where + ": no component type named '" + name + "'");
        }

        // Splits "a=1;b=x;y" on ';', keeping a piece that does not start with "member=" (a key or a public member
        // of these components) with the one before, so Lua such as "SaveRookie();GuideClick()" stays one value.
        static List<string> SplitAssignments(string text, List<Component> components)
        {
            List<string> result = new List<string>();
            foreach (string piece in text.Split(';'))
            {
                int eq = piece.IndexOf('=');
                bool starts = eq > 0 && IsMember(piece.Substring(0, eq).Trim(), components);
                if (!starts && result.Count > 0)
                {
                    result[result.Count - 1] += ";" + piece;
                }
                else if (piece.Trim().Length > 0)
                {
                    result.Add(piece);
                }
            }
            return result;
        }

        static bool IsMember(string name, List<Component> components)
        {
            if (name == "active" || name == "tag" || name == "layer")
            {
                return true;
            }
            foreach (Component c in components)
            {
                if (FindMember(c.GetType(), name) != null)
                {
                    return true;
                }
            }
            return false;
        }

        static MemberInfo FindMember(Type type, string name)
        {
            FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
            if (f != null)
            {
                return f;
            }
            PropertyInfo p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            return p != null && p.CanWrite ? p : null;
        }

        // GameObject keys active/tag/layer, else the first listed component with that public field or property;
        // the Transform is listed last (e.g. localPosition=0,100,0).
        static void Assign(GameObject go, List<Component> components, string assignment, string where)
        {
            int eq = assignment.IndexOf('=');
            if (eq <= 0)
            {
                throw new InvalidDataException(where + ": expected member=value, got '" + assignment + "'");
            }
            string member = assignment.Substring(0, eq).Trim();
            string value = assignment.Substring(eq + 1);
            switch (member)
            {
                case "active":
                    go.SetActive(bool.Parse(value.Trim()));
                    return;
                case "tag":
                    go.tag = value.Trim();
                    return;
                case "layer":
                    go.layer = int.Parse(value.Trim(), CultureInfo.InvariantCulture);
                    return;
            }
            foreach (Component c in components)
            {
                MemberInfo m = FindMember(c.GetType(), member);
                if (m is FieldInfo f)
                {
                    f.SetValue(c, Convert(value, f.FieldType, where));
                    return;
                }
                if (m is PropertyInfo p)
                {
                    p.SetValue(c, Convert(value, p.PropertyType, where));
                    return;
                }
            }
            throw new InvalidDataException(where + ": no component on this line has a public member '" + member + "'");
        }

        static object Convert(string value, Type type, string where)
        {
            if (type == typeof(string))
            {
                return value;
            }
            string v = value.Trim();
            if (type.IsEnum)
            {
                return Enum.Parse(type, v, true);
            }
            if (type == typeof(Vector3) || type == typeof(Vector2))
            {
                string[] p = v.Split(',');
                float[] f = new float[3];
                for (int i = 0; i < p.Length && i < 3; ++i)
                {
                    f[i] = float.Parse(p[i].Trim(), CultureInfo.InvariantCulture);
                }
                Vector3 vec = new Vector3(f[0], f[1], f[2]);
                return type == typeof(Vector3) ? (object)vec : (object)(Vector2)vec;
            }
            try
            {
                return System.Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new InvalidDataException(where + ": cannot convert '" + v + "' to " + type.Name, e);
            }
        }
    }
}
