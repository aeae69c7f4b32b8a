// Stand-in for the Unity engine's serializer: new empty values for null serialized fields, and field copies for Instantiate (engine host, not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        const int MaxDepth = 10;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, List<FieldInfo>> s_Cache = new Dictionary<Type, List<FieldInfo>>();

        static readonly HashSet<Type> s_CoreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform),
            typeof(RectTransform), typeof(GameObject), typeof(ScriptableObject)
        };

        // The fields Unity serializes: public or [SerializeField], of a serializable type (the engine's own stand-ins keep all their state).
        static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> list;
            if (s_Cache.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !s_CoreTypes.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool declared = f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Assembly == s_EngineAssembly;
                    if (declared && IsSerializable(f.FieldType, true)) list.Add(f);
                }
            }
            s_Cache[type] = list;
            return list;
        }

        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            bool marked = t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsValueType ? t.Assembly == s_EngineAssembly || marked : marked;
        }

        static bool IsEmptyValueKind(Type t)
        {
            if (t.IsArray || t == typeof(string)) return true;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return true;
            return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
        }

        // Gives null strings, lists, arrays and [Serializable] classes a new empty value, as Unity does for a new component or asset.
        internal static void ApplyDefaults(object target) { ApplyDefaults(target, 0); }

        static void ApplyDefaults(object target, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (!IsEmptyValueKind(f.FieldType)) continue;
                object value = f.GetValue(target);
                if (value == null)
                {
                    value = f.FieldType == typeof(string) ? string.Empty : f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType);
                    f.SetValue(target, value);
                }
                if (!(value is IList) && !(value is string)) ApplyDefaults(value, depth + 1);
            }
        }

        // Copies the serialized fields of one object onto another, pointing references found in the map at their copies.
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map) { CopyFields(source, target, map, 0); }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field value stays null in the copy, unlike Unity, whose serializer turns a
            // null string, array, list or serializable class field into an empty value on
            // Instantiate.
            if (value == null) return null;
            Type t = value.GetType();
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map != null && map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Assembly == s_EngineAssembly)) return value;
            if (depth >= MaxDepth) return null;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            // The clone is of the value's runtime type with that type's fields, so a derived
            // object held in a field declared as its base stays derived; Unity's serializer,
            // without SerializeReference, keeps only the declared type.
            object clone = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }

        // A copy of an asset (material, mesh, scriptable object ...) with its serialized fields.
        internal static Object CloneAsset(Object original)
        {
            Type t = original.GetType();
            Object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? (Object)Activator.CreateInstance(t, true)
                : (Object)RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(original, copy, null);
            return copy;
        }
    }
}
