// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Transform):
// only the members that the game's scripts call, with the engine behaviours that they rely on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_name;
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists.m_destroyed;
        }

        // The live objects of type T on active game objects, the game objects included.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject gameObject in GameObject.All.FindAll(candidate => candidate.activeInHierarchy))
            {
                if (gameObject is T match)
                {
                    found.Add(match);
                }
                found.AddRange(gameObject.Components.FindAll(component => component is T).ConvertAll(component => (T)(Object)component));
            }
            return found.ToArray();
        }

        /// <summary>
        /// Destruction happens at once here: components get OnDisable and OnDestroy, children go,
        /// and the object is marked destroyed before the call returns, whereas Unity defers the
        /// destroy to the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj)
            {
                return;
            }
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                // The object's own components go first, so that they can still move children away.
                foreach (Component component in gameObject.Components.ToArray())
                {
                    Destroy(component);
                }
                foreach (Transform child in gameObject.transform.Children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                gameObject.transform.SetParent(null);
                GameObject.All.Remove(gameObject);
            }
            else
            {
                Component component = (Component)obj;
                if (component.m_awake)
                {
                    if (component.gameObject.activeInHierarchy)
                    {
                        GameObject.Invoke(component, "OnDisable");
                    }
                    GameObject.Invoke(component, "OnDestroy");
                }
                component.gameObject.Components.Remove(component);
            }
            obj.m_destroyed = true;
        }
    }

    public class Component : Object
    {
        internal bool m_awake;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        // This object's component, else the nearest parent's.
        public T GetComponentInParent<T>()
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                T found = current.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        // The components of this object and of its children, on active objects only.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (gameObject.activeInHierarchy)
            {
                found.AddRange(gameObject.Components.OfType<T>());
                foreach (Transform child in transform.Children)
                {
                    found.AddRange(child.GetComponentsInChildren<T>());
                }
            }
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        private bool m_active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            All.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return m_active; }
        }

        internal bool activeInHierarchy
        {
            get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            Components.Add(component);
            if (activeInHierarchy)
            {
                Wake(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in Components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Only this object's own components get OnDisable or are woken, whatever the parent's
        /// state; Unity also notifies active children and sends nothing to components that an
        /// inactive parent keeps inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            if (value == m_active)
            {
                return;
            }
            m_active = value;
            foreach (Component component in Components.ToArray())
            {
                if (!value)
                {
                    Invoke(component, "OnDisable");
                }
                else
                {
                    Wake(component);
                }
            }
        }

        // As the engine does, an inactive object gets no message.
        public void SendMessage(string methodName)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            // A component without the method is passed over silently, whereas Unity's SendMessage
            // by default logs an error when no component receives the message.
            foreach (Component component in Components.ToArray())
            {
                Invoke(component, methodName);
            }
        }

        // As the engine does, a component of an inactive object wakes only when the object is activated.
        private static void Wake(Component component)
        {
            if (!component.m_awake)
            {
                component.m_awake = true;
                Invoke(component, "Awake");
            }
            Invoke(component, "OnEnable");
        }

        internal static void Invoke(Component component, string methodName)
        {
            for (Type type = component.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 position { get; set; }

        public Transform parent { get; private set; }

        public int childCount
        {
            get { return Children.Count; }
        }

        public void SetParent(Transform newParent)
        {
            if (parent != null)
            {
                parent.Children.Remove(this);
            }
            parent = newParent;
            if (parent != null)
            {
                parent.Children.Add(this);
            }
        }

        public void SetAsFirstSibling()
        {
            if (parent != null)
            {
                parent.Children.Remove(this);
                parent.Children.Insert(0, this);
            }
        }
    }
}
