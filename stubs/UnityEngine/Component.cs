// Stand-in for the Unity engine (headless): Component, Behaviour, MonoBehaviour, coroutines and message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] internal static GameObject constructing;

        [NonSerialized] private readonly GameObject _gameObject;
        [NonSerialized] internal bool awoken;

        protected Component()
        {
            _gameObject = constructing;
        }

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal void Activate()
        {
            if (destroyed)
            {
                return;
            }
            if (!awoken)
            {
                awoken = true;
                Messages.Send(this, "Awake");
            }
            var behaviour = this as Behaviour;
            if (behaviour != null && behaviour.enabledField && !behaviour.live && _gameObject.activeInHierarchy)
            {
                behaviour.SetLive(true);
            }
        }

        internal void Deactivate()
        {
            var behaviour = this as Behaviour;
            if (behaviour != null && behaviour.live)
            {
                behaviour.SetLive(false);
            }
            Engine.StopCoroutines(this);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledField = true;
        [NonSerialized] internal bool live;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                enabledField = value;
                if (awoken && !destroyed && value != live && (!value || gameObject.activeInHierarchy))
                {
                    SetLive(value);
                }
            }
        }

        internal void SetLive(bool value)
        {
            live = value;
            OnLiveChanged();
            Messages.Send(this, value ? "OnEnable" : "OnDisable");
        }

        internal virtual void OnLiveChanged()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        /// <summary>
        /// The routine runs to its first yield at once, as in Unity, but it also starts on an
        /// inactive object, where Unity logs an error and starts nothing.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object waitFor;
        internal int yieldFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo[]> Cache = new Dictionary<(Type, string), MethodInfo[]>();

        private static MethodInfo[] Find(Type type, string name)
        {
            MethodInfo[] found;
            if (Cache.TryGetValue((type, name), out found))
            {
                return found;
            }
            found = new MethodInfo[2];
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                foreach (var method in t.GetMethods(flags))
                {
                    int count = method.GetParameters().Length;
                    if (method.Name == name && count <= 1 && found[count] == null && !method.ContainsGenericParameters)
                    {
                        found[count] = method;
                    }
                }
            }
            Cache[(type, name)] = found;
            return found;
        }

        public static bool Send(Component target, string name, object arg = null, bool withArg = false)
        {
            if (!(target is MonoBehaviour))
            {
                return false;
            }
            var found = Find(target.GetType(), name);
            MethodInfo method = found[withArg ? 1 : 0];
            object[] args = null;
            if (withArg && found[1] != null)
            {
                var parameterType = found[1].GetParameters()[0].ParameterType;
                if (arg == null ? found[0] != null : !parameterType.IsInstanceOfType(arg))
                {
                    method = found[0];
                }
                else
                {
                    args = new[] { arg ?? (parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null) };
                }
            }
            else if (withArg)
            {
                method = found[0];
            }
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("error: " + e.InnerException);
            }
            return true;
        }
    }
}
