// Stand-in for the Unity engine (not Unity's code): application, screen, logging and JSON.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Quit goes to Engine.Quit even when isEditor is true, unlike Unity, whose Application.Quit is
    /// ignored in the editor.
    /// </summary>
    public static class Application
    {
        /// <summary>
        /// Both paths are set by the host.
        /// </summary>
        public static string persistentDataPath = "";
        public static string dataPath = "";
        public static int targetFrameRate = -1;
        /// <summary>
        /// Stays true unless the host changes it, where Unity reports false in edit mode.
        /// </summary>
        public static bool isPlaying = true;
        public static bool isEditor = false;

        public static void Quit()
        {
            Engine.Quit();
        }
    }

    public struct RefreshRate
    {
        public double value;
    }

    public struct DisplayInfo
    {
        public int width;
        public int height;
        public RefreshRate refreshRate;
    }

    public static class Screen
    {
        public static int width = 800;
        public static int height = 600;
        public static bool fullScreen = false;
        /// <summary>
        /// A fixed 1920 by 1080 display at 60 Hz, where Unity reports the real main display.
        /// </summary>
        public static DisplayInfo mainWindowDisplayInfo = new DisplayInfo { width = 1920, height = 1080, refreshRate = new RefreshRate { value = 60 } };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        public static RenderPipelineAsset renderPipeline;
        public static int vSyncCount;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    /// <summary>
    /// Handed on to Json.NET with Unity's rules: public and [SerializeField] fields, not
    /// [NonSerialized] ones, no properties; fields missing from the JSON keep their values.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        /// <summary>
        /// Json.NET here also reads top-level arrays and dictionaries, which Unity's JsonUtility
        /// does not support.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }

        sealed class FieldResolver : DefaultContractResolver
        {
            public FieldResolver()
            {
                IgnoreSerializableInterface = true;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                List<MemberInfo> fields = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized));
                }
                return fields;
            }

            /// <summary>
            /// Like Unity, a class without a parameterless constructor is made without calling one.
            /// </summary>
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType && objectType.GetConstructor(Type.EmptyTypes) == null)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                }
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                return property;
            }
        }
    }
}
