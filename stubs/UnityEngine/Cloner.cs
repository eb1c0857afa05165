// Stand-in for the Unity engine (UnityEngine): Instantiate's tree copy and the serializer's field rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 7;
        const BindingFlags DeclaredFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        // Copies the whole tree of a GameObject (or of a component's object); the copy is not parented.
        // Engine components copy their state, scripts their serialized fields; Awake follows at once.
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component component = original as Component;
            GameObject source = original as GameObject ?? component?.gameObject;
            if (source == null)
            {
                return original.CloneAsset();
            }
            Dictionary<object, Object> map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            Engine.DeferAwake(true);
            try
            {
                clone = CloneTree(source, null, map);
                clone.name = source.name + "(Clone)";
                if (position.HasValue)
                {
                    clone.transform.position = position.Value;
                    clone.transform.rotation = rotation.Value;
                }
                foreach (KeyValuePair<object, Object> pair in map)
                {
                    if (pair.Key is MonoBehaviour script)
                    {
                        ((Behaviour)pair.Value).SetEnabledFlag(script.enabled);
                        CopyFields(script, pair.Value, script.GetType(), map, 0);
                    }
                    else if (pair.Key is Component c && !(c is Transform))
                    {
                        ((Component)pair.Value).CopyFrom(c);
                    }
                }
            }
            finally
            {
                Engine.DeferAwake(false);
            }
            Engine.AwakeTree(clone);
            return component == null ? clone : map[component];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActiveFlag(source.activeSelf);
            copy.transform.CopyLocalFrom(source.transform, parent);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.ToArray())
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    map[c] = Engine.AddComponent(copy, c.GetType(), false);
                }
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Type type, Dictionary<object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
            }
        }

        // Object references inside the copied tree point at the copies; [Serializable] classes, lists
        // and arrays are copied deeply.
        static object CopyValue(object value, Type type, Dictionary<object, Object> map, int depth)
        {
            if (value == null || type.IsValueType || type == typeof(string))
            {
                return value;
            }
            if (value is Object unityObject)
            {
                return map.TryGetValue(unityObject, out Object mapped) ? mapped : unityObject;
            }
            if (type.IsArray || IsList(type))
            {
                Type element = ElementType(type);
                IList from = (IList)value;
                IList to = type.IsArray ? Array.CreateInstance(element, from.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < from.Count; i++)
                {
                    object item = CopyValue(from[i], element, map, depth);
                    if (type.IsArray)
                    {
                        to[i] = item;
                    }
                    else
                    {
                        to.Add(item);
                    }
                }
                return to;
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            object copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, type, map, depth + 1);
            return copy;
        }

        // The serializer before the first Awake: null [Serializable] class fields get an instance and null
        // lists and arrays an empty one, recursively (also in the elements of lists and arrays).
        internal static void FillSerializedFields(object target, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type type = f.FieldType;
                bool collection = type.IsArray || IsList(type);
                if (!(collection || IsSerializableClass(type)) || depth >= MaxDepth)
                {
                    continue;
                }
                object value = f.GetValue(target);
                if (value == null)
                {
                    value = type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type, true);
                    f.SetValue(target, value);
                }
                if (value != null && !collection)
                {
                    FillSerializedFields(value, depth + 1);
                }
                else if (value != null && IsSerializableClass(ElementType(type)))
                {
                    IList list = (IList)value;
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i] = list[i] ?? Activator.CreateInstance(ElementType(type), true);
                        FillSerializedFields(list[i], depth + 1);
                    }
                }
            }
        }

        // Public or [SerializeField] instance fields, not readonly or [NonSerialized], of a type Unity
        // serializes, declared in script classes (not in the engine's own classes).
        static FieldInfo[] SerializedFields(Type type)
        {
            if (serializedFields.TryGetValue(type, out FieldInfo[] result))
            {
                return result;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(DeclaredFields))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, true))
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            serializedFields[type] = result;
            return result;
        }

        static bool IsSerializable(Type type, bool allowCollection)
        {
            if (type.IsArray || IsList(type))
            {
                return allowCollection && (!type.IsArray || type.GetArrayRank() == 1) && IsSerializable(ElementType(type), false);
            }
            // Only these engine value types count here. Unity also serializes others, such as
            // Rect, Vector4, Color32 and custom [Serializable] structs. Fields of those types are
            // not copied by Instantiate in this stub.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Vector2) || type == typeof(Vector3)
                || type == typeof(Quaternion) || type == typeof(Color) || type == typeof(LayerMask)
                || typeof(Object).IsAssignableFrom(type) || IsSerializableClass(type);
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericType && !typeof(Object).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        static Type ElementType(Type type) => type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
    }
}
