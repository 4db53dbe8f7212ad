// Stand-in for the Unity engine: objects, components and game objects, only what the plug-in calls.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _lastId;
        private readonly int _id = ++_lastId;

        public virtual string name { get; set; }

        public int GetInstanceID() => _id;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T[] GetComponents<T>() => gameObject.Components.OfType<T>().ToArray();
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        /// <summary>
        /// Setting parent here only stores the reference, while Unity also moves the transform into
        /// the parent's children.
        /// </summary>
        public Transform parent { get; set; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        // As the engine does, calls the new component's Awake.
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            // Only Awake runs here, while Unity also calls OnEnable right after on an enabled
            // component.
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, null);
            return component;
        }
    }
}
