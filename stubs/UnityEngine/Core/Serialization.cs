// Stand-in for Unity's serialization rules, shared by Instantiate (copying), the asset loader and
// JsonUtility: a field is serialized when it is public or [SerializeField], not static, const, readonly or
// [NonSerialized], and of a serializable type (primitive, string, enum, UnityEngine.Object reference,
// a [Serializable] class or struct, an engine struct such as Vector3, or an array / List<T> of those; no
// dictionaries, interfaces, delegates or properties). Fields declared by the stand-in's own classes
// (UI components, Animator, ...) are taken whatever their access, by the same rules otherwise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializationRules
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();

        internal static bool IsStandIn(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        /// <summary>The serialized fields of a type, base class fields first, in declaration order.</summary>
        internal static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> fields;
            if (cache.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            fields = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (IsSerialized(f))
                    {
                        fields.Add(f);
                    }
                }
            }
            cache[type] = fields;
            return fields;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
            {
                return false;
            }
            if (f.IsInitOnly)
            {
                return false;
            }
            if (IsStandIn(f.DeclaringType))
            {
                return IsSerializableType(f.FieldType);
            }
            // A [SerializeReference] field still has to pass IsSerializableType, so interface and
            // abstract field types are rejected here, while Unity accepts them for such fields.
            bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(SerializeReference), false);
            return marked && IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || t == typeof(decimal))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableElement(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer)
            {
                return false;
            }
            if (IsStandIn(t))
            {
                return true;
            }
            if (t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System")))
            {
                return false;
            }
            return t.IsSerializable;
        }

        private static bool IsSerializableElement(Type t)
        {
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                return false;
            }
            return IsSerializableType(t);
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }

        /// <summary>A new instance: the parameterless constructor if any (field initializers run), else the shortest one with default arguments.</summary>
        internal static object Create(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (t.GetConstructor(flags, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            ConstructorInfo[] constructors = t.GetConstructors(flags);
            if (constructors.Length > 0)
            {
                Array.Sort(constructors, (a, b) => a.GetParameters().Length.CompareTo(b.GetParameters().Length));
                ParameterInfo[] ps = constructors[0].GetParameters();
                object[] args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
                }
                try
                {
                    return constructors[0].Invoke(args);
                }
                catch (TargetInvocationException)
                {
                }
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>
        /// As Unity's serializer leaves them in an asset: a serialized string, array, list or
        /// [Serializable] class field is never null (object references may be), down to depth 10.
        /// </summary>
        internal static void FillEmpty(object target, int depth)
        {
            if (depth > 10)
            {
                return;
            }
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum)
                {
                    continue;
                }
                object value = f.GetValue(target);
                if (value == null)
                {
                    // A null [SerializeReference] field of a class type also gets a new instance
                    // here; Unity leaves such fields null.
                    value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Create(t);
                    f.SetValue(target, value);
                }
                if (value is IList)
                {
                    foreach (object item in (IList)value)
                    {
                        if (item != null && !(item is Object) && !(item is string) && !item.GetType().IsPrimitive)
                        {
                            FillEmpty(item, depth + 1);
                        }
                    }
                }
                else if (!(value is string))
                {
                    FillEmpty(value, depth + 1);
                    if (t.IsValueType)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>Deep copy of a serialized value; UnityEngine.Object references are re-pointed through map.</summary>
        internal static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object obj = value as Object;
            if (obj != null || value is Object)
            {
                Object mapped;
                if (obj != null && map != null && map.TryGetValue(obj, out mapped))
                {
                    return mapped;
                }
                return value;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (depth > 10)
            {
                return null;
            }
            if (t.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (IsList(t))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in source)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            if (!IsSerializableType(t))
            {
                return value;
            }
            // Copies keep the value's runtime type; Unity's serializer stores a plain
            // [Serializable] field by its declared type, so a derived instance comes back as the
            // declared type unless the field is [SerializeReference].
            object result = Create(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
            }
        }
    }

    /// <summary>Instantiate: copies of GameObject trees, components and other objects.</summary>
    internal static class ObjectCopier
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go == null && component != null)
            {
                go = component.gameObject;
            }
            if (go == null)
            {
                Object copy = (Object)SerializationRules.Create(original.GetType());
                SerializationRules.CopyFields(original, copy, null, 0);
                copy.name = original.name + "(Clone)";
                ScriptableObject so = copy as ScriptableObject;
                if (so != null)
                {
                    so.SendCreated();
                }
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> sources = new List<Component>();
            GameObject root = CloneTree(go, map, sources);
            foreach (Component source in sources)
            {
                SerializationRules.CopyFields(source, map[source], map, 0);
            }
            root.name = go.name + "(Clone)";
            if (parent != null)
            {
                root.transform.SetParent(parent, worldPositionStays);
            }
            if (root.activeInHierarchy)
            {
                Lifecycle.Activate(root);
            }
            return component != null ? map[component] : root;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject clone = new GameObject(source.name, false, source.transform.GetType());
            clone.SetActiveSilently(source.activeSelf);
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            foreach (Component c in source.ComponentList)
            {
                if (c.destroyed)
                {
                    continue;
                }
                Component copy;
                if (c is Transform)
                {
                    copy = clone.transform;
                }
                else
                {
                    copy = (Component)SerializationRules.Create(c.GetType());
                    clone.AttachComponent(copy);
                    Behaviour b = c as Behaviour;
                    if (b != null)
                    {
                        ((Behaviour)copy).SetEnabledSilently(b.enabled);
                    }
                }
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in source.transform.ChildList)
            {
                if (child.gameObject.destroyed)
                {
                    continue;
                }
                GameObject childClone = CloneTree(child.gameObject, map, sources);
                childClone.transform.parentValue = clone.transform;
                clone.transform.ChildList.Add(childClone.transform);
            }
            return clone;
        }

        internal static void Place(Object copy, Vector3 position, Quaternion rotation)
        {
            GameObject go = copy as GameObject;
            Component c = copy as Component;
            Transform t = go != null ? go.transform : (c != null ? c.transform : null);
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
        }
    }
}
