// A plain stand-in for the Unity engine, so that the scripts in src/ run outside it: only what src/ and the
// example call. The host builds the scene and calls Engine.Step each frame. No rendering or collisions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public struct Color
    {
        public static readonly Color red, green;
    }

    public record struct Ray(Vector3 origin, Vector3 direction);

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public struct LayerMask
    {
        // The layer-name table, filled by the scene.
        public static string[] names = { };
        private int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public static float Round(float f) => MathF.Round(f);
        public static float Floor(float f) => MathF.Floor(f);
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 0.02 s a frame, where Unity's deltaTime is the measured time of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public static class Application
    {
        public static bool quitAsked;
        public static void Quit() => quitAsked = true;
    }

    public enum KeyCode { A, P, Q, Escape }

    // The host holds and releases keys and buttons; Down and Up last one frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        internal static readonly HashSet<string> held = new(), heldBefore = new();

        public static void Hold(string name) => held.Add(name);
        public static void Release(string name) => held.Remove(name);
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => held.Contains(buttonName) && !heldBefore.Contains(buttonName);
        public static bool GetKey(KeyCode key) => GetButton(key.ToString());
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static bool GetKeyUp(KeyCode key) => !GetKey(key) && heldBefore.Contains(key.ToString());
    }

    public class GameObject
    {
        public string name;
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);
        /// <summary>
        /// Sets the flag only; Unity also calls OnEnable or OnDisable on the object's behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public bool enabled = true;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public static T FindObjectOfType<T>() => Engine.Active<T>().FirstOrDefault();

        /// <summary>
        /// Copies components shallowly with MemberwiseClone, ignores rotation and leaves children
        /// behind, whereas Unity clones the whole hierarchy with its serialized values.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var copy = new GameObject(original.name + "(Clone)") { layer = original.layer };
            copy.transform.position = position;
            copy.transform.SetParent(parent);
            foreach (var component in original.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return copy;
        }

        /// <summary>
        /// Takes effect at once and calls no OnDestroy; Unity delays destruction until after the
        /// current Update loop.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.SetActive(false);
            obj.transform.SetParent(null);
            Engine.objects.Remove(obj);
        }
    }

    public class Transform : Component, IEnumerable
    {
        /// <summary>
        /// A child's position does not follow its parent here, unlike Unity's world position.
        /// </summary>
        public Vector3 position;
        public Transform parent { get; private set; }
        private readonly List<Transform> children = new();

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        // A copy, so that children can be destroyed while they are walked.
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);

        internal void Send(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public record WaitForSeconds(float seconds);

    // An axis-aligned box of the given size around the object's position.
    public class Collider : Component
    {
        public Vector3 size = new(1f, 1f, 1f);
        internal Vector3 min => transform.position + size * -0.5f;
        internal Vector3 max => transform.position + size * 0.5f;
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Moves by the full motion through anything; Unity's CharacterController stops and slides
        /// against colliders.
        /// </summary>
        public void Move(Vector3 motion) => transform.position += motion;
    }

    public static class Physics
    {
        private static IEnumerable<Collider> Colliders(int layerMask) =>
            Engine.Active<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Any(c =>
            {
                float dx = Math.Clamp(position.x, c.min.x, c.max.x) - position.x;
                float dy = Math.Clamp(position.y, c.min.y, c.max.y) - position.y;
                float dz = Math.Clamp(position.z, c.min.z, c.max.z) - position.z;
                return dx * dx + dy * dy + dz * dz <= radius * radius;
            });

        // The nearest box that the ray enters within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (var c in Colliders(layerMask))
            {
                // near starts at 0, so a ray that starts inside a box hits it at distance 0;
                // Unity's Raycast ignores colliders that contain its origin.
                float near = 0f, far = maxDistance;
                if (Slab(ray.origin.x, ray.direction.x, c.min.x, c.max.x, ref near, ref far)
                    && Slab(ray.origin.y, ray.direction.y, c.min.y, c.max.y, ref near, ref far)
                    && Slab(ray.origin.z, ray.direction.z, c.min.z, c.max.z, ref near, ref far))
                {
                    maxDistance = near;
                    hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * near };
                }
            }
            return hitInfo.collider != null;
        }

        private static bool Slab(float origin, float direction, float low, float high, ref float near, ref float far)
        {
            if (direction == 0f)
                return origin >= low && origin <= high;
            float a = (low - origin) / direction, b = (high - origin) / direction;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
            return near <= far;
        }
    }

    // Looks straight down: screen x and y are world x and z.
    public class Camera : Component
    {
        public static Camera main => FindObjectOfType<Camera>();

        public Ray ScreenPointToRay(Vector3 position) =>
            new(new(position.x, transform.position.y, position.y), new(0f, -1f, 0f));
    }

    // Keeps its bools and triggers so that they can be read back.
    public class Animator : Component
    {
        private readonly Dictionary<string, bool> values = new();

        public void SetBool(string name, bool value) => values[name] = value;
        /// <summary>
        /// A trigger stays true once set; Unity resets a trigger when a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => values[name] = true;
        public bool GetBool(string name) => values.GetValueOrDefault(name);
    }

    public class AudioSource : Component
    {
        public void Play() { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    // The host's loop: the scene's objects, the coroutines, and one frame in Unity's order.
    public static class Engine
    {
        public static readonly List<GameObject> objects = new();
        private static readonly List<(MonoBehaviour owner, IEnumerator routine, float due)> routines = new();
        private static float time;

        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            time = 0f;
            Input.held.Clear();
            Input.heldBefore.Clear();
            Application.quitAsked = false;
        }

        public static void Step()
        {
            foreach (var b in Live(b => !b.awoken))
            {
                b.awoken = true;
                b.Send("Awake");
            }
            foreach (var b in Live(b => b.enabled && !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in Live(b => b.enabled))
                b.Send("Update");
            // OnMouseOver is sent after Update here, where Unity sends mouse events before Update.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hit, Mathf.Infinity, ~0))
                foreach (var b in hit.collider.gameObject.components.OfType<MonoBehaviour>().ToList())
                    b.Send("OnMouseOver");
            foreach (var r in routines.Where(r => r.due <= time).ToList())
            {
                routines.Remove(r);
                // A coroutine stops with its object.
                if (r.owner.gameObject.activeInHierarchy)
                    Resume(r.owner, r.routine);
            }
            time += Time.deltaTime;
            Input.heldBefore.Clear();
            Input.heldBefore.UnionWith(Input.held);
        }

        internal static IEnumerable<T> Active<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>());

        // The behaviours of the objects active at the start of the phase, while they stay active.
        private static IEnumerable<MonoBehaviour> Live(Func<MonoBehaviour, bool> due) =>
            Active<MonoBehaviour>().ToList().Where(b => b.gameObject.activeInHierarchy && due(b));

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public float fillAmount;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
