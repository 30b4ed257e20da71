// Stand-in for the Unity engine: only the members that the game's scripts call, and EngineHost, which
// plays the host's part (loads a scene, runs frames, sends Unity's messages). Nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) =>
            a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T FindObjectOfType<T>() where T : Component =>
            EngineHost.Objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().FirstOrDefault();

        /// <summary>
        /// Components are copied field by field, so a field pointing at another object keeps the
        /// original's target. Unity instead redirects references within the copied hierarchy to the
        /// copies.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = Copy(original, parent);
            copy.name = original.name + "(Clone)";
            copy.SetActive(original.activeSelf);
            return copy;
        }
        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = false };
            copy.transform.SetParent(parent);
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.rotation = original.transform.rotation;
            foreach (var component in original.components.Skip(1))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform).activeSelf = child.gameObject.activeSelf;
            }
            return copy;
        }

        /// <summary>
        /// Unity defers destruction to the end of the frame; here the object counts as null at
        /// once. Destroying a GameObject only marks it, with no OnDestroy for its components or
        /// children.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                if (component is MonoBehaviour behaviour && behaviour.awake)
                {
                    behaviour.Send("OnDestroy");
                }
            }
            obj.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform => (Transform)components[0];

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            EngineHost.Objects.Add(this);
        }
        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (activeSelf && !EngineHost.loading)
            {
                (component as MonoBehaviour)?.Enable();
            }
            return component;
        }
        /// <summary>
        /// Unlike Unity, deactivating sends no OnDisable, and a parent's active state is never
        /// consulted, here or in FindObjectOfType and Frame.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            if (value && !EngineHost.loading) Wake();
        }
        internal void Wake()
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Enable();
            }
        }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            EngineHost.Objects.FirstOrDefault(o => o.activeSelf && o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        /// <summary>
        /// position and localScale are plain fields, so moving or scaling a parent leaves its
        /// children in place. In Unity, position is in world space and follows the parent.
        /// </summary>
        public Vector3 position, localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// The transform joins the new parent without leaving the old one, and null changes
        /// nothing; Unity moves it, and null detaches it.
        /// </summary>
        public void SetParent(Transform parent) => parent?.children.Add(this);
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        internal void Enable()
        {
            if (!awake)
            {
                awake = true;
                Send("Awake");
            }
            Send("OnEnable");
        }
        // Unity's messages are found by name, private ones included.
        internal void Send(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);

        public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, Time.time + time));
        public void CancelInvoke(string methodName) =>
            EngineHost.invokes.RemoveAll(i => i.target == this && i.method == methodName);
        public void StartCoroutine(IEnumerator routine) => EngineHost.Resume(this, routine);
    }

    /// <summary>
    /// The host's part: loads a scene, then runs frames of frameTime (1/60 s unless set): Start and Update,
    /// due Invokes, coroutines, and 2D contacts between circle colliders.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static bool loading;
        public static float frameTime = 1f / 60;
        internal static readonly List<(MonoBehaviour target, string method, float at)> invokes =
            new List<(MonoBehaviour, string, float)>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float at)> coroutines =
            new List<(MonoBehaviour, IEnumerator, float)>();
        static HashSet<(CircleCollider2D, CircleCollider2D)> contacts = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        /// <summary>
        /// Unloads the scene before (OnDestroy on each behaviour), builds the new one, then wakes its
        /// active objects, as Unity does once a scene is in memory.
        /// </summary>
        public static void Load(Action build)
        {
            foreach (var obj in Objects)
            {
                foreach (var component in obj.components.ToArray()) Object.Destroy(component);
                obj.destroyed = true;
            }
            Objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            contacts.Clear();
            Input.mouseHeld = false;
            Input.touches = new Touch[0];
            loading = true;
            build();
            loading = false;
            foreach (var obj in Objects.ToArray())
            {
                if (obj.activeSelf) obj.Wake();
            }
        }

        public static void Run(float seconds)
        {
            for (int frame = (int)Math.Round(seconds / frameTime); frame > 0; frame--) Frame();
        }

        /// <summary>
        /// Unity runs physics and its collision messages before Update. Here contacts are checked
        /// last, after Update, Invokes and coroutines.
        /// </summary>
        public static void Frame()
        {
            Time.deltaTime = frameTime;
            Time.time += Time.deltaTime;
            var behaviours = Objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
            foreach (var behaviour in behaviours)
            {
                if (!behaviour.gameObject.activeSelf || behaviour.destroyed) continue;
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
                behaviour.Send("Update");
            }
            foreach (var invoke in invokes.ToArray())
            {
                if (invoke.at <= Time.time && invokes.Remove(invoke)) invoke.target.Send(invoke.method);
            }
            // A coroutine stops with its object, as in Unity.
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.at <= Time.time && coroutines.Remove(coroutine) && coroutine.owner.gameObject.activeSelf)
                {
                    Resume(coroutine.owner, coroutine.routine);
                }
            }
            var colliders = Objects.Where(o => o.activeSelf).Select(o => o.GetComponent<CircleCollider2D>())
                .Where(c => c != null).ToArray();
            var touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var pair = (colliders[i], colliders[j]);
                    if (colliders[i].Touches(colliders[j]) && touching.Add(pair) && !contacts.Contains(pair))
                    {
                        Contact(colliders[i], colliders[j]);
                        Contact(colliders[j], colliders[i]);
                    }
                }
            }
            contacts = touching;
            Input.EndFrame();
        }

        static void Contact(CircleCollider2D self, CircleCollider2D other)
        {
            foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Send("OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject });
            }
        }

        // Runs the routine up to its next yield; WaitForSeconds holds it that long, anything else a frame.
        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class Application
    {
        public static bool isEditor = true;
    }

    /// <summary>The mouse button and the touches, as the host sets them for the coming frame.</summary>
    public static class Input
    {
        public static bool mouseHeld;
        static bool mouseWasHeld;
        public static Touch[] touches = new Touch[0];

        /// <summary>
        /// Both ignore the button asked for; Unity tracks each button separately.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => mouseHeld && !mouseWasHeld;
        public static bool GetMouseButtonUp(int button) => !mouseHeld && mouseWasHeld;
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        internal static void EndFrame() => mouseWasHeld = mouseHeld;
    }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
    }

    public enum TouchPhase { Began, Ended }

    /// <summary>An orthographic camera.</summary>
    public class Camera : Component
    {
        public float orthographicSize = 5;
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 point) => new Vector3(
            transform.position.x + (point.x / Screen.width * 2 - 1) * orthographicSize * Screen.width / Screen.height,
            transform.position.y + (point.y / Screen.height * 2 - 1) * orthographicSize,
            transform.position.z + point.z);
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public bool flipY;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        /// <summary>
        /// Logs the clip's name where Unity would play it.
        /// </summary>
        public void Play() => Debug.Log("sound: " + clip.name);
    }

    public class CircleCollider2D : Component
    {
        public float radius = 0.5f;

        internal bool Touches(CircleCollider2D other)
        {
            float dx = transform.position.x - other.transform.position.x;
            float dy = transform.position.y - other.transform.position.y;
            // Only the x scale sizes the circle, whereas Unity uses the larger of the x and y
            // scales.
            float reach = radius * Mathf.Abs(transform.localScale.x) + other.radius * Mathf.Abs(other.transform.localScale.x);
            return dx * dx + dy * dy < reach * reach;
        }
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        public static Vector3 zero => new Vector3(0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1);
        public static Vector3 left => new Vector3(-1, 0);
        public static Vector3 right => new Vector3(1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1 };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
        public static Color white => new Color(1, 1, 1);
        public static Color green => new Color(0, 1, 0);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();
        public static int Range(int min, int max) => generator.Next(min, max);
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
        public static float value => (float)generator.NextDouble();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        // Set by the host while the pointer is over a UI element.
        public bool pointerOverUI;

        void OnEnable() => current = this;
        public bool IsPointerOverGameObject() => pointerOverUI;
        public bool IsPointerOverGameObject(int pointerId) => pointerOverUI;
    }
}
