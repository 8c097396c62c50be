// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Transform):
// only the members that the game's scripts call, with the engine behaviours that they rely on.
using System;
using System.Collections.Generic;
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

        public static void Destroy(Object obj)
        {
            if (!obj)
            {
                return;
            }
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                foreach (Transform child in gameObject.transform.Children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                foreach (Component component in gameObject.Components.ToArray())
                {
                    Destroy(component);
                }
                gameObject.transform.SetParent(null);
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
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool m_active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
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

        public void SendMessage(string methodName)
        {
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
