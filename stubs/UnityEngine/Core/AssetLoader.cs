// Stand-in for Unity's asset deserialization: reads the JSON asset files that Resources.Load and
// AssetBundle return. THE ASSET FILE FORMAT (the one place it is written down):
//
// 1. One JSON object per asset. "$type" names its class, by simple name ("GameConfig", "Sprite") or full
//    name ("Modules.Board.BoardModuleConfig"), searched in every loaded assembly. "name" is the asset's
//    name (default: the file name, or the key in a bundle).
// 2. ScriptableObjects and other objects (Sprite, Texture2D, AudioClip, Font, Material, ...):
//      {"$type": "GameConfig", "<field>": <value>, ...}
//    Fields follow Unity's serialization rules (Serialization.cs): public or [SerializeField], no
//    properties, no dictionaries. A field absent from the file keeps its initial value. A
//    [FormerlySerializedAs] name is accepted too. Values: numbers, strings, booleans; enums by name or
//    number; engine structs as an object of their fields ({"x":1,"y":2}) or an array in field order
//    ([1,2]); [Serializable] classes as objects; arrays and List<T> as arrays. Placeholder art is just
//    {"$type": "Sprite"}. The stand-in's own classes (UI components, Animator, ...) also accept their
//    settable properties by name ("text", "sprite", "color", "isOn", ...) and "enabled" for any Behaviour.
// 3. A prefab is a GameObject tree:
//      {"$type": "GameObject", "name": "LoadingScreen", "active": true, "layer": 5, "tag": "Untagged",
//       "components": [
//         {"$type": "RectTransform", "anchoredPosition": [0, 0]},   (optional: configures the transform;
//                                                                    "localPosition", "localScale", ...)
//         {"$type": "LoadingScreen", "animator": {"$ref": "Panel", "$component": "Animator"}}],
//       "children": [{"name": "Panel", "components": [...], "children": [...]}]}
//    Children need no "$type"; "active" defaults to true.
// 4. A field holding a UnityEngine.Object (also inside [Serializable] classes and lists, e.g. a Button's
//    onClick persistent listener target) takes:
//      {"$ref": "Panel/Label"}             an object of the same prefab by its path from the prefab root
//                                           ("" = the root); the field's type picks the GameObject, its
//                                           Transform or the component of that type
//      {"$ref": "Panel", "$component": "Image"}   the component of that class (when the field type is wider)
//      "Spinner" or {"$asset": "Spinner"}   another asset by name: the same bundle first, then the other
//                                           loaded bundles, then Resources (path without extension)
//      {"$asset": "Hero", "$ref": "Body", "$component": "Animator"}   an object inside another prefab asset
//      {"$type": "Sprite", "name": "icon"}  an inline placeholder (or inline object of any class)
//      null                                 no object
// 5. Text assets: under Resources, a .txt, .bytes, .csv, .xml or .json file without "$type" is a TextAsset
//    whose text is the file. Anywhere: {"$type": "TextAsset", "text": "..."}.
// 6. An asset bundle is one JSON file: {"$bundle": {"<asset name>": <asset>, ...}}. LoadAsset(name) matches
//    the key exactly, then ignoring case, then by its last path segment without extension. A manifest
//    bundle holds {"AssetBundleManifest": {"$type": "AssetBundleManifest", "bundles": ["a", "b"],
//    "dependencies": [{"bundle": "a", "dependsOn": ["b"]}]}}.
// 7. An animator controller: {"$type": "RuntimeAnimatorController", ...}, fields described in Animator.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Serialization;

namespace UnityEngine
{
    /// <summary>Where "$asset" references are looked up.</summary>
    internal interface IAssetSource
    {
        Object FindAsset(string name);
    }

    internal static class AssetLoader
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>A class by full or simple name; UnityEngine.Object classes win over others of the same simple name.</summary>
        internal static Type FindType(string name)
        {
            Type found;
            if (types.TryGetValue(name, out found) && found != null)
            {
                return found;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try
                {
                    all = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    all = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type t in all)
                {
                    if (t.FullName == name)
                    {
                        types[name] = t;
                        return t;
                    }
                    if (t.Name == name && (found == null || (!typeof(Object).IsAssignableFrom(found) && typeof(Object).IsAssignableFrom(t))))
                    {
                        found = t;
                    }
                }
            }
            if (found != null)
            {
                types[name] = found;
            }
            return found;
        }

        /// <summary>Reads one asset (any kind) from its JSON.</summary>
        internal static Object Load(JObject json, string defaultName, IAssetSource source)
        {
            Context ctx = new Context { Source = source };
            Object asset = ReadAsset(json, defaultName, ctx);
            ctx.Finish();
            return asset;
        }

        private sealed class Context
        {
            public IAssetSource Source;
            public bool Quiet;
            public GameObject Root;
            public readonly List<KeyValuePair<Component, JObject>> Components = new List<KeyValuePair<Component, JObject>>();
            public readonly List<ScriptableObject> Created = new List<ScriptableObject>();

            public void Finish()
            {
                foreach (ScriptableObject so in Created)
                {
                    so.SendCreated();
                }
            }
        }

        private static Object ReadAsset(JObject json, string defaultName, Context ctx)
        {
            string typeName = (string)json["$type"];
            string name = json["name"] != null && json["name"].Type == JTokenType.String ? (string)json["name"] : defaultName;
            if (typeName == null || typeName == "GameObject" || json["components"] != null || json["children"] != null)
            {
                return ReadPrefab(json, name, ctx);
            }
            Type type = FindType(typeName);
            if (type == null || !typeof(Object).IsAssignableFrom(type))
            {
                Debug.LogError("Asset '" + name + "': unknown class " + typeName);
                return null;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject holder = ReadPrefab(new JObject { ["name"] = name, ["components"] = new JArray(json) }, name, ctx);
                return holder.GetComponent(type);
            }
            Object obj = (Object)SerializationRules.Create(type);
            obj.name = name ?? "";
            FillObject(obj, json, ctx);
            if (obj is ScriptableObject)
            {
                ctx.Created.Add((ScriptableObject)obj);
            }
            return obj;
        }

        private static GameObject ReadPrefab(JObject json, string name, Context ctx)
        {
            Context inner = new Context { Source = ctx.Source };
            GameObject root = BuildTree(json, name, inner);
            inner.Root = root;
            foreach (KeyValuePair<Component, JObject> pair in inner.Components)
            {
                FillObject(pair.Key, pair.Value, inner);
            }
            ctx.Created.AddRange(inner.Created);
            return root;
        }

        private static GameObject BuildTree(JObject json, string name, Context ctx)
        {
            JArray components = json["components"] as JArray;
            Type transformType = typeof(Transform);
            if (components != null)
            {
                foreach (JToken c in components)
                {
                    if ((string)c["$type"] == "RectTransform")
                    {
                        transformType = typeof(RectTransform);
                    }
                }
            }
            GameObject go = new GameObject(json["name"] != null ? (string)json["name"] : name ?? "GameObject", true, transformType);
            if (json["active"] != null)
            {
                go.SetActiveSilently((bool)json["active"]);
            }
            if (json["layer"] != null)
            {
                go.layer = (int)json["layer"];
            }
            if (json["tag"] != null)
            {
                go.tag = (string)json["tag"];
            }
            if (components != null)
            {
                foreach (JObject c in components)
                {
                    string typeName = (string)c["$type"];
                    Type type = typeName == null ? null : FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("Prefab '" + go.name + "': unknown component " + typeName);
                        continue;
                    }
                    Component component;
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        component = go.transform;
                    }
                    else
                    {
                        component = (Component)SerializationRules.Create(type);
                        go.AttachComponent(component);
                    }
                    ctx.Components.Add(new KeyValuePair<Component, JObject>(component, c));
                }
            }
            JArray children = json["children"] as JArray;
            if (children != null)
            {
                foreach (JObject c in children)
                {
                    GameObject child = BuildTree(c, "GameObject", ctx);
                    child.transform.parentValue = go.transform;
                    go.transform.ChildList.Add(child.transform);
                }
            }
            return go;
        }

        // ---- fields ----

        /// <summary>JsonUtility: fills the fields of an object from JSON, extra keys ignored.</summary>
        internal static void FillPlain(object target, JObject json)
        {
            Context ctx = new Context();
            ctx.Quiet = true;
            FillObject(target, json, ctx);
            ctx.Finish();
        }

        private static void FillObject(object target, JObject json, Context ctx)
        {
            Type type = target.GetType();
            HashSet<string> used = new HashSet<string> { "$type" };
            if (target is Object)
            {
                used.Add("name");
            }
            foreach (FieldInfo f in SerializationRules.Fields(type))
            {
                JToken value;
                string key = KeyFor(f, json, out value);
                if (key == null)
                {
                    continue;
                }
                used.Add(key);
                object current = f.GetValue(target);
                f.SetValue(target, ReadValue(f.FieldType, value, current, ctx, 0));
            }
            if (!ctx.Quiet)
            {
                SerializationRules.FillEmpty(target, 0);
            }
            foreach (JProperty p in json.Properties())
            {
                if (used.Contains(p.Name))
                {
                    continue;
                }
                if (p.Name == "enabled" && target is Behaviour)
                {
                    ((Behaviour)target).SetEnabledSilently((bool)p.Value);
                    continue;
                }
                PropertyInfo property = SerializationRules.IsStandIn(type) ? FindProperty(type, p.Name) : null;
                if (property != null)
                {
                    property.SetValue(target, ReadValue(property.PropertyType, p.Value, null, ctx, 0));
                }
                else if (!p.Name.StartsWith("$") && !ctx.Quiet)
                {
                    Debug.LogWarning("Asset field " + type.Name + "." + p.Name + " is not serialized; ignored.");
                }
            }
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (p.Name == name && p.CanWrite && p.GetIndexParameters().Length == 0)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>The JSON key that holds a field: its name, a former name, or (stand-in fields) a friendlier name.</summary>
        private static string KeyFor(FieldInfo f, JObject json, out JToken value)
        {
            List<string> names = new List<string> { f.Name };
            foreach (FormerlySerializedAsAttribute a in f.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
            {
                names.Add(a.oldName);
            }
            if (SerializationRules.IsStandIn(f.DeclaringType))
            {
                string n = f.Name;
                if (n.StartsWith("<") && n.Contains(">"))
                {
                    n = n.Substring(1, n.IndexOf('>') - 1);
                }
                else if (n.StartsWith("m_"))
                {
                    n = n.Substring(2);
                }
                names.Add(n);
                if (n.Length > 0)
                {
                    names.Add(char.ToLowerInvariant(n[0]) + n.Substring(1));
                }
            }
            foreach (string n in names)
            {
                if (json.TryGetValue(n, out value))
                {
                    return n;
                }
            }
            value = null;
            return null;
        }

        private static object ReadValue(Type t, JToken tok, object current, Context ctx, int depth)
        {
            if (tok == null || tok.Type == JTokenType.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return ResolveReference(t, tok, ctx);
            }
            if (t.IsEnum)
            {
                if (tok.Type == JTokenType.String)
                {
                    return Enum.Parse(t, ((string)tok).Replace('|', ','), true);
                }
                return Enum.ToObject(t, (long)tok);
            }
            if (t.IsPrimitive || t == typeof(string) || t == typeof(decimal))
            {
                return tok.ToObject(t);
            }
            if (t.IsArray || SerializationRules.IsList(t))
            {
                Type element = SerializationRules.ElementType(t);
                JArray items = tok as JArray ?? new JArray(tok);
                IList list = t.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = ReadValue(element, items[i], null, ctx, depth + 1);
                    if (t.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
            if (SerializationRules.IsSerializableType(t) && depth < 12)
            {
                object obj = current != null && !t.IsValueType ? current : SerializationRules.Create(t);
                if (tok is JArray)
                {
                    JArray values = (JArray)tok;
                    List<FieldInfo> fields = SerializationRules.Fields(t);
                    for (int i = 0; i < values.Count && i < fields.Count; i++)
                    {
                        fields[i].SetValue(obj, ReadValue(fields[i].FieldType, values[i], null, ctx, depth + 1));
                    }
                    return obj;
                }
                if (tok is JObject)
                {
                    JObject json = (JObject)tok;
                    foreach (FieldInfo f in SerializationRules.Fields(t))
                    {
                        JToken value;
                        if (KeyFor(f, json, out value) != null)
                        {
                            f.SetValue(obj, ReadValue(f.FieldType, value, f.GetValue(obj), ctx, depth + 1));
                        }
                    }
                    return obj;
                }
            }
            return tok.ToObject(t);
        }

        // ---- references ----

        private static Object ResolveReference(Type fieldType, JToken tok, Context ctx)
        {
            if (tok.Type == JTokenType.String)
            {
                return Pick(FindAsset((string)tok, ctx), fieldType, null);
            }
            JObject json = tok as JObject;
            if (json == null)
            {
                return null;
            }
            string assetName = (string)json["$asset"];
            string path = (string)json["$ref"];
            string component = (string)json["$component"];
            if (assetName == null && path == null)
            {
                if (json["instanceID"] != null)
                {
                    return null;
                }
                Object inline = ReadAsset(json, (string)json["name"] ?? "", ctx);
                return Pick(inline, fieldType, null);
            }
            Object target;
            if (assetName != null)
            {
                target = FindAsset(assetName, ctx);
                if (path != null && target != null)
                {
                    target = FindPath(target as GameObject, path);
                }
            }
            else
            {
                target = FindPath(ctx.Root, path);
            }
            if (target == null)
            {
                Debug.LogWarning("Asset reference not found: " + tok.ToString(Newtonsoft.Json.Formatting.None));
            }
            return Pick(target, fieldType, component);
        }

        private static Object FindAsset(string name, Context ctx)
        {
            Object found = ctx.Source == null ? null : ctx.Source.FindAsset(name);
            if (ctx.Quiet)
            {
                return found;
            }
            if (found == null)
            {
                found = Resources.Load(name);
            }
            if (found == null)
            {
                Debug.LogWarning("Asset not found: " + name);
            }
            return found;
        }

        private static GameObject FindPath(GameObject root, string path)
        {
            if (root == null)
            {
                return null;
            }
            if (path == "" || path == ".")
            {
                return root;
            }
            Transform t = root.transform.Find(path);
            return t == null ? null : t.gameObject;
        }

        /// <summary>The object of the field's type: the target itself, its GameObject, or one of its components.</summary>
        private static Object Pick(Object target, Type fieldType, string componentName)
        {
            if (target == null)
            {
                return null;
            }
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (componentName != null && go != null)
            {
                Type componentType = FindType(componentName);
                Component c = componentType == null ? null : go.GetComponent(componentType);
                return c != null && fieldType.IsInstanceOfType(c) ? c : null;
            }
            if (fieldType.IsInstanceOfType(target))
            {
                return target;
            }
            if (go != null)
            {
                if (fieldType == typeof(GameObject))
                {
                    return go;
                }
                if (typeof(Component).IsAssignableFrom(fieldType))
                {
                    return go.GetComponent(fieldType);
                }
            }
            return null;
        }
    }
}
