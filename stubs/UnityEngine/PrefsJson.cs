// Stands in for Unity's PlayerPrefs (one JSON file under Application.persistentDataPath) and JsonUtility (Newtonsoft.Json, fields only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine {
    /// <summary>Kept in PlayerPrefs.json, read when first used or when the folder changed, written at each change.</summary>
    public static class PlayerPrefs {
        class Store {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store;
        static string storeFolder;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data {
            get {
                if (store == null || storeFolder != Application.persistentDataPath) {
                    storeFolder = Application.persistentDataPath;
                    try {
                        store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : null;
                    } catch (Exception e) {
                        Debug.LogWarning("PlayerPrefs unreadable, starting empty: " + e.Message);
                        store = null;
                    }
                    store = store ?? new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int value) ? value : defaultValue;
        public static float GetFloat(string key, float defaultValue) => Data.floats.TryGetValue(key, out float value) ? value : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out string value) ? value : defaultValue;

        public static void SetInt(string key, int value) => Set(Data.ints, key, value);
        public static void SetFloat(string key, float value) => Set(Data.floats, key, value);
        public static void SetString(string key, string value) => Set(Data.strings, key, value);

        /// <summary>A key holds one type at a time.</summary>
        static void Set<T>(Dictionary<string, T> values, string key, T value) {
            Forget(key);
            values[key] = value;
            // Each Set writes the file at once; Unity keeps changes in memory until Save is called
            // or the application quits.
            Save();
        }

        static void Forget(string key) {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void DeleteAll() {
            store = new Store();
            storeFolder = Application.persistentDataPath;
            Save();
        }

        public static void Save() {
            Store data = Data;
            Directory.CreateDirectory(storeFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(data, Formatting.Indented));
        }
    }

    /// <summary>
    /// Fields only (public and [SerializeField], not [NonSerialized]), enums as numbers. After reading, the
    /// lists, arrays and [Serializable] fields that the text left out are empty or new, not null.
    /// </summary>
    public static class JsonUtility {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj, bool prettyPrint = false) {
            if (obj == null) return string.Empty;
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(settings).Serialize(writer, obj);
            return text.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>A malformed text throws an ArgumentException, as Unity does.</summary>
        public static object FromJson(string json, Type type) {
            if (string.IsNullOrEmpty(json)) return null;
            object result;
            try {
                result = JsonConvert.DeserializeObject(json, type, settings);
            } catch (JsonException e) {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            return Fill(result, 0);
        }

        static object Fill(object obj, int depth) {
            if (obj == null || depth > 10) return obj;
            Type type = obj.GetType();
            if (obj is IList list) {
                for (int i = 0; i < list.Count; i++) list[i] = Fill(list[i], depth + 1);
                return obj;
            }
            if (type.IsPrimitive || type.IsEnum || obj is string || depth > 0 && !Cloner.IsSerializable(type)) return obj;
            foreach (FieldInfo field in Cloner.Fields(type)) {
                object value = field.GetValue(obj);
                Type fieldType = field.FieldType;
                if (value == null) {
                    if (fieldType.IsArray) value = Array.CreateInstance(fieldType.GetElementType(), 0);
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(fieldType);
                    else if (fieldType.IsClass && !typeof(Object).IsAssignableFrom(fieldType) && Cloner.IsSerializable(fieldType)) value = Cloner.Create(fieldType);
                    else continue;
                }
                field.SetValue(obj, Fill(value, depth + 1));
            }
            return obj;
        }

        class FieldResolver : DefaultContractResolver {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) => Cloner.Fields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                property.Ignored = false;
                return property;
            }
        }
    }
}
