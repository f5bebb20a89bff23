// Stand-in for the Unity engine's serializer: what loading a scene or prefab does to a script's
// fields, and the copy that Instantiate makes. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    static class Serializer
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsCustom(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string)
            && t.GetCustomAttribute<SerializableAttribute>() != null
            && (t.Namespace == null || !t.Namespace.StartsWith("System"));

        static bool IsSerializableType(Type t, bool element = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), true);
            if (IsList(t)) return !element && IsSerializableType(t.GetGenericArguments()[0], true);
            return IsCustom(t);
        }

        static bool IsSerialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
            && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && IsSerializableType(f.FieldType);

        /// <summary>The fields a script's serializer writes, from the script down to MonoBehaviour.</summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (IsSerialized(f)) yield return f;
        }

        static object New(Type t) => t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);

        /// <summary>
        /// Gives every serialized field that is null its empty value: "" for strings, empty lists
        /// and arrays, and new instances of serializable classes, filled in turn.
        /// </summary>
        internal static void Fill(object target)
        {
            if (target.GetType().Assembly == engine) return;
            FillFields(target, target.GetType(), 0);
        }

        static void FillFields(object target, Type type, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                object value = f.GetValue(target), filled = FillValue(value, f.FieldType, depth);
                if (!ReferenceEquals(value, filled) || f.FieldType.IsValueType) f.SetValue(target, filled);
            }
        }

        static object FillValue(object value, Type t, int depth)
        {
            if (depth > 7 || t.IsPrimitive || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return value;
            if (t == typeof(string)) return value ?? "";
            if (t.IsArray)
            {
                Array array = (Array)value ?? Array.CreateInstance(t.GetElementType(), 0);
                for (int i = 0; i < array.Length; i++) array.SetValue(FillValue(array.GetValue(i), t.GetElementType(), depth + 1), i);
                return array;
            }
            if (IsList(t))
            {
                IList list = (IList)value ?? (IList)Activator.CreateInstance(t);
                Type element = t.GetGenericArguments()[0];
                for (int i = 0; i < list.Count; i++) list[i] = FillValue(list[i], element, depth + 1);
                return list;
            }
            if (!IsCustom(t)) return value;
            value ??= New(t);
            FillFields(value, t, depth + 1);
            return value;
        }

        /// <summary>Copies a component's fields; references inside the copied hierarchy are remapped.</summary>
        internal static void CopyComponent(Component source, Component copy, Dictionary<Object, Object> map)
        {
            // Engine types keep all their own state; scripts keep what the serializer writes.
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (t.Assembly == engine ? !f.IsStatic && !f.IsNotSerialized && !f.IsInitOnly : IsSerialized(f))
                        f.SetValue(copy, CopyValue(f.GetValue(source), map, 0));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value is null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (IsList(t))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (!IsCustom(t) || depth > 7) return value;
            object result = t.IsValueType ? value : New(t);
            foreach (FieldInfo f in SerializedFields(t))
                f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1));
            return result;
        }
    }
}
