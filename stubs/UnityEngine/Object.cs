// Stand-in for the Unity engine (not Unity itself): its objects, the hierarchy and the components that LaserChess calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(a, b) || (IsNull(a) && IsNull(b));
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        // Copies the object with its children and their components; references inside the copy point at the copy.
        public static GameObject Instantiate(GameObject original)
        {
            var copies = new Dictionary<object, object>();
            // Unity names the copy after the original with "(Clone)" added. Here the copy keeps
            // the original's name unchanged.
            GameObject copy = original.Copy(copies);
            foreach (Component component in copies.Values.OfType<Component>())
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(component);
                        if (value is Array array)
                        {
                            array = (Array)array.Clone();
                            for (int i = 0; i < array.Length; i++)
                                if (array.GetValue(i) != null && copies.TryGetValue(array.GetValue(i), out object item))
                                    array.SetValue(item, i);
                            field.SetValue(component, array);
                        }
                        else if (value != null && copies.TryGetValue(value, out object inside))
                            field.SetValue(component, inside);
                    }
            return copy;
        }

        // Destroys the object; a GameObject goes with its components and children.
        public static void Destroy(Object obj)
        {
            // This takes effect at once, whereas Unity defers Destroy until after the current
            // frame's update loop.
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                Engine.objects.Remove(go);
                go.transform.SetParent(null);
                foreach (Component component in go.components)
                    component.destroyed = true;
                foreach (Transform child in go.transform.children.ToArray())
                    Destroy(child.gameObject);
            }
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public Transform transform => (Transform)components[0];

        public void SetActive(bool value)
        {
            // Only activeSelf changes here. Unity would also call OnEnable or OnDisable and stop
            // frames reaching the children, but the frame loop here checks each object's own
            // activeSelf.
            activeSelf = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity sends Awake, and OnEnable on an active object, as a component is added. This
            // stub sends neither, so Start from the frame loop is the first message a behaviour
            // gets.
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal GameObject Copy(Dictionary<object, object> copies)
        {
            GameObject go = (GameObject)MemberwiseClone();
            copies[this] = go;
            go.components = components.Select(c => c.Copy(go, copies)).ToList();
            go.transform.parent = null;
            go.transform.children = new List<Transform>();
            foreach (Transform child in transform.children)
                child.gameObject.Copy(copies).transform.SetParent(go.transform);
            Engine.objects.Add(go);
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy(GameObject go, Dictionary<object, object> copies)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = go;
            copies[this] = copy;
            return copy;
        }
    }

    // Positions are world positions: a parent does not carry its children along.
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class ScriptableObject : Object
    {
        // Calls OnEnable, as loading an asset does.
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            T asset = new T();
            typeof(T).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(asset, null);
            return asset;
        }
    }

    // Editor markers: they change nothing at run time.
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    public class HideInInspectorAttribute : Attribute
    {
    }
}
