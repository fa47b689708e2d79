// Stands in for Unity's Instantiate: copies a hierarchy and the serialized fields of its components, references inside it pointing at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    static class Cloner {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// The fields Unity serializes, base classes first: public or [SerializeField], not static, readonly,
        /// [NonSerialized] or delegates.
        /// </summary>
        internal static FieldInfo[] Fields(Type type) {
            if (!fieldCache.TryGetValue(type, out FieldInfo[] fields)) {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                            && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                fieldCache[type] = fields = list.ToArray();
            }
            return fields;
        }

        internal static bool IsSerializable(Type type) =>
            type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? string.Empty).StartsWith("System");

        internal static object Create(Type type) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);

        internal static T Clone<T>(T original, Transform parent) where T : Object {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null) {
                var copy = (Object)Create(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            GameObject root = Make(source, map);
            foreach (KeyValuePair<object, object> pair in map.ToArray())
                if (pair.Key is Component component) CopyFields(component, pair.Value, map, 0);
            root.name = source.name + "(Clone)";
            Transform rootTransform = root.transform;
            if (!(parent is null)) {
                rootTransform.parentTransform = parent;
                parent.children.Add(rootTransform);
            } else {
                rootTransform.localPosition = source.transform.position;
                rootTransform.localRotation = source.transform.rotation;
            }
            if (root.activeInHierarchy && !root.isPrefab) Host.Activated(root);
            return original is GameObject ? (T)(object)root : (T)map[original];
        }

        static GameObject Make(GameObject source, Dictionary<object, object> map) {
            GameObject copy = GameObject.Bare(source.name);
            copy.tag = source.tag;
            copy.activeSelfFlag = source.activeSelfFlag;
            map[source] = copy;
            foreach (Component component in source.components) {
                var twin = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(twin);
                map[component] = twin;
                Host.Added(twin, false);
            }
            foreach (Transform child in source.transform.children) {
                Transform childCopy = Make(child.gameObject, map).transform;
                childCopy.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth) {
            foreach (FieldInfo field in Fields(from.GetType()))
                if (Map(field.GetValue(from), map, depth, out object value)) field.SetValue(to, value);
        }

        /// <summary>
        /// The copy of a serialized value: objects of the copied hierarchy become their copies, containers and
        /// [Serializable] values are copied. False when Unity would not serialize it (the copy keeps its own).
        /// </summary>
        static bool Map(object value, Dictionary<object, object> map, int depth, out object result) {
            result = value;
            if (value == null || value is string) return true;
            if (value is Object obj) {
                if (map.TryGetValue(obj, out object copy)) result = copy;
                return true;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return true;
            if (depth > 10) return false;
            if (value is Array array) {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (Map(array.GetValue(i), map, depth + 1, out object item)) copy.SetValue(item, i);
                result = copy;
                return true;
            }
            if (value is IList list && type.IsGenericType) {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object element in list) copy.Add(Map(element, map, depth + 1, out object item) ? item : null);
                result = copy;
                return true;
            }
            // Dictionaries are copied here, but Unity does not serialize them. After a real
            // Instantiate the copy keeps the dictionary its own constructor made.
            if (value is IDictionary dictionary) {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                    if (Map(entry.Key, map, depth + 1, out object key) && Map(entry.Value, map, depth + 1, out object item)) copy[key] = item;
                result = copy;
                return true;
            }
            if (type.IsValueType) {
                if (IsSerializable(type)) CopyFields(value, value, map, depth + 1);
                return true;
            }
            if (!IsSerializable(type)) return false;
            result = Create(type);
            CopyFields(value, result, map, depth + 1);
            return true;
        }
    }
}
