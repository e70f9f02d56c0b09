// Stand-in for the Unity engine (headless): UnityEngine.Object (null semantics, deferred Destroy, Instantiate by cloning).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;

        [NonSerialized] private readonly int _id = ++_nextId;
        [NonSerialized] private string _name;
        [NonSerialized] internal bool destroyed;

        public string name
        {
            get
            {
                var component = this as Component;
                return component != null && component.gameObject != null ? component.gameObject.name : _name;
            }
            set
            {
                var component = this as Component;
                if (component != null)
                {
                    component.gameObject.name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public int GetInstanceID()
        {
            return _id;
        }

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.ScheduleDestroy(obj);
            }
        }

        /// <summary>
        /// Only a GameObject can be cloned here: passing a component or any other Object throws
        /// InvalidCastException, whereas Unity clones the component's whole GameObject and returns
        /// the matching component.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            return Cloner.Clone((GameObject)original);
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return _id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }

    internal static class Cloner
    {
        public static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(original, null, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
                }
            }
            root.SetActive(original.activeSelf);
            return root;
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, parent != null && source.activeSelf);
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyLocal(source.transform, parent);
            foreach (var component in source.components)
            {
                if (!(component is Transform))
                {
                    map[component] = copy.AddComponent(component.GetType());
                }
            }
            foreach (var child in source.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        private static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            var behaviour = source as Behaviour;
            if (behaviour != null)
            {
                ((Behaviour)copy).enabledField = behaviour.enabledField;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags))
                {
                    // Every instance field is copied, private ones without SerializeField
                    // included, unless it is NonSerialized or a delegate; Unity copies only
                    // serialized fields. An object that is not a UnityEngine.Object,
                    // one-dimensional array or List<T> is shared by reference, where Unity copies
                    // a serializable class by value.
                    if (!field.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(copy, Map(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object Map(object value, Dictionary<Object, Object> map)
        {
            var obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object copy;
                return map.TryGetValue(obj, out copy) ? copy : obj;
            }
            var array = value as Array;
            if (array != null && array.Rank == 1)
            {
                var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    newArray.SetValue(Map(array.GetValue(i), map), i);
                }
                return newArray;
            }
            if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var newList = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in (IList)value)
                {
                    newList.Add(Map(item, map));
                }
                return newList;
            }
            return value;
        }
    }
}
