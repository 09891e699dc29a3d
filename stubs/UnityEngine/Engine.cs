// Stand-in for the Unity engine (not Unity itself): the frame loop that the host drives, time, the mouse,
// the camera and ray casts, as LaserChess and its console host call them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        // Destroys every object of the scene, as loading another scene does.
        public static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
                Object.Destroy(go);
        }

        // One frame: time moves on, the mouse button is pressed in it or not, then the active behaviours
        // get Start (the first time) and LateUpdate.
        public static void Frame(float deltaTime, bool mousePressed)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.mousePressed = mousePressed;
            List<MonoBehaviour> behaviours = objects.Where(go => go.activeSelf).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours)
                if (started.Add(behaviour))
                    Send(behaviour, "Start");
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour != null)
                    Send(behaviour, "LateUpdate");
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        Mouse0
    }

    public static class Input
    {
        internal static bool mousePressed;
        // Screen point of the mouse, set by the host.
        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Mouse0 && mousePressed;
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }

    // The stand-in's camera looks straight down: screen (x, y) is world (x, z).
    public class Camera : Component
    {
        public static Camera main { get; private set; }

        public Camera()
        {
            main = this;
        }

        public Ray ScreenPointToRay(Vector3 screen) => new Ray(new Vector3(screen.x, transform.position.y, screen.y), -Vector3.up);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public class Collider : Component
    {
    }

    // An axis-aligned box of size (in world units) around its transform's position.
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal float Hit(Ray ray)
        {
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float low = transform.position[i] - size[i] / 2, high = transform.position[i] + size[i] / 2;
                if (ray.direction[i] == 0)
                {
                    if (ray.origin[i] < low || ray.origin[i] > high)
                        return float.MaxValue;
                    continue;
                }
                float t1 = (low - ray.origin[i]) / ray.direction[i], t2 = (high - ray.origin[i]) / ray.direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : float.MaxValue;
        }
    }

    public static class Physics
    {
        // The nearest box collider of an active object that the ray hits within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            float nearest = maxDistance;
            foreach (BoxCollider box in Engine.objects.Where(go => go.activeSelf).SelectMany(go => go.components.OfType<BoxCollider>()))
            {
                float distance = box.Hit(ray);
                if (distance <= nearest)
                {
                    nearest = distance;
                    hit.collider = box;
                }
            }
            return hit.collider != null;
        }
    }
}
