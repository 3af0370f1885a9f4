// Stand-in for UnityEngine.Resources: data assets from JSON/text files under EngineLoop.ResourcesRoot, prefabs from the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public sealed class Resources
    {
        private static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        internal static void Reset()
        {
            loaded.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>
        /// ScriptableObject: filled from "path.json" (null if missing); TextAsset: the file's text (null if missing);
        /// GameObject (or untyped): the registered prefab, else null; a component: that component of the prefab (null without one);
        /// anything else: a blank placeholder with that name. The same path gives the same object each time.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            if (loaded.TryGetValue((path, type), out Object cached) && cached != null)
            {
                return cached;
            }
            Object result = LoadUncached(path, type);
            if (result != null)
            {
                loaded[(path, type)] = result;
            }
            return result;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        private static Object LoadUncached(string path, Type type)
        {
            string assetName = Path.GetFileName(path);
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                return EngineLoop.GetPrefab(path);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = EngineLoop.GetPrefab(path);
                return prefab == null ? null : prefab.GetComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                // Assets are read from a JSON file next to the path in this stub, whereas Unity
                // loads the asset that its editor imported from the project.
                string file = FindFile(path, ".json");
                if (file == null)
                {
                    return null;
                }
                ScriptableObject asset = ScriptableObject.CreateInstance(type);
                asset.name = assetName;
                Populate(asset, File.ReadAllText(file));
                return asset;
            }
            if (type == typeof(TextAsset))
            {
                string file = FindFile(path, null);
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = assetName };
            }
            if (type.IsAbstract)
            {
                return null;
            }
            // Any other non-abstract type that is not found still gives a new blank object named
            // after the path in this stub, unlike Unity, where Resources.Load returns null when
            // nothing is found at the path.
            Object placeholder = Cloner.NewObject(type);
            placeholder.name = assetName;
            return placeholder;
        }

        /// <summary>Fills an object's serialized fields from JSON, as the engine fills an asset from its file.</summary>
        internal static void Populate(object target, string json)
        {
            JsonSerializer.Create(Settings).Populate(new StringReader(json), target);
        }

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new SerializedFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new ObjectReferenceConverter() },
        };

        // "<root>/<path><extension>", else the same name in any letter case; any extension when extension is null.
        private static string FindFile(string path, string extension)
        {
            string full = Path.Combine(EngineLoop.ResourcesRoot, path.Replace('\\', '/'));
            if (extension != null && File.Exists(full + extension))
            {
                return full + extension;
            }
            string directory = Path.GetDirectoryName(full);
            string fileName = Path.GetFileName(full);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            foreach (string candidate in Directory.GetFiles(directory))
            {
                bool nameMatches = string.Equals(Path.GetFileNameWithoutExtension(candidate), fileName, StringComparison.OrdinalIgnoreCase);
                bool extensionMatches = extension == null
                    ? !candidate.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
                    : string.Equals(Path.GetExtension(candidate), extension, StringComparison.OrdinalIgnoreCase);
                if (nameMatches && extensionMatches)
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>Public fields and [SerializeField] non-public fields, as the engine serializes them.</summary>
        private sealed class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                HashSet<string> names = new HashSet<string>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                        if (serialized && !field.IsDefined(typeof(NonSerializedAttribute), false) && names.Add(field.Name))
                        {
                            members.Add(field);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                // Readonly fields are made writable here and so get filled from the data, while
                // Unity does not serialize readonly fields.
                property.Writable = true;
                return property;
            }
        }

        /// <summary>An engine object in data: a string is a Resources path, an object an inline ScriptableObject.</summary>
        private sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type == JTokenType.String)
                {
                    return Load((string)token, objectType);
                }
                if (token.Type == JTokenType.Object && typeof(ScriptableObject).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                {
                    ScriptableObject inline = ScriptableObject.CreateInstance(objectType);
                    serializer.Populate(token.CreateReader(), inline);
                    return inline;
                }
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                Object o = value as Object;
                if (o == null)
                {
                    writer.WriteNull();
                }
                else
                {
                    writer.WriteValue(o.name);
                }
            }
        }
    }
}
