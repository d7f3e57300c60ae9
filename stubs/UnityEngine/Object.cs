// A plain stand-in for the Unity engine, which can't run here: game objects, their components and the messages
// that the engine sends its scripts. Only the members that the game's scripts and the host call.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Everything here is managed memory, so there is nothing for the engine to free.
        public static void Destroy(Object obj)
        {
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        // As in Unity, the new component wakes at once.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T)
                {
                    return (T) component;
                }
            }
            return null;
        }

        // Calls the method of that name, private or not, on every component that has one, as the engine does.
        public void SendMessage(string methodName)
        {
            foreach (Component component in components)
            {
                Call(component, methodName);
            }
        }

        static void Call(Component component, string methodName)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[0], null);
            if (method != null)
            {
                method.Invoke(component, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }
        public Camera camera { get { return gameObject.GetComponent<Camera>(); } }
        public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Camera : Component
    {
        public bool orthographic = false;
        public float orthographicSize = 5.0f;
        public float fieldOfView = 60.0f;
        public float nearClipPlane = 0.3f;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Material : Object
    {
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }
    }
}
