// Stand-in for the Unity engine (headless): Application, Debug and the inspector attributes.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get { return Engine.PersistentDataPath; } }

        /// <summary>
        /// Only prints the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("url: " + url);
        }

        /// <summary>
        /// Only prints; a Unity player would exit.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("quit");
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(Text(message));
        }

        public static void LogError(object message)
        {
            Console.WriteLine("error: " + Text(message));
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
