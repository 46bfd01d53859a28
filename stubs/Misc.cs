// Stand-in for the rest of the Unity engine that src/ calls (UnityEngine): Debug, Application, JsonUtility, settings, input, assets and attributes.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => LogError(exception);

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Application
    {
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");

        public static void Quit() => Engine.Quit();
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json)
        {
            object obj = RuntimeHelpers.GetUninitializedObject(typeof(T));
            foreach (JsonProperty p in JsonDocument.Parse(json).RootElement.EnumerateObject())
            {
                FieldInfo f = typeof(T).GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
                f?.SetValue(obj, p.Value.Deserialize(f.FieldType, options));
            }
            return (T)obj;
        }
    }

    public static class QualitySettings
    {
        static int level = 2;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
        public static int GetQualityLevel() => level;
    }

    public class Material : Object
    {
        public Color color;
    }

    public class Texture2D : Object
    {
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1920 in this stub, unlike Unity, where it is the actual width of the window or
        /// screen.
        /// </summary>
        public static int width = 1920;
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public class DisallowMultipleComponent : Attribute
    {
    }

    namespace Serialization
    {
        public class FormerlySerializedAsAttribute : Attribute
        {
            public FormerlySerializedAsAttribute(string oldName)
            {
            }
        }
    }
}
