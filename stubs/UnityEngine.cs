// Stand-in for the Unity engine, which can't be had here: only the members that src/ calls, plus what a host
// needs to build a scene and run its frames (Engine.Frame). No rendering, physics or sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => MathF.Sqrt(sqrMagnitude);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Normalize(Vector3 value) => value.magnitude > 1e-5f ? value * (1 / value.magnitude) : new Vector3();
    }

    public static class Mathf
    {
        public static float MoveTowards(float current, float target, float maxDelta) =>
            MathF.Abs(target - current) <= maxDelta ? target : current + MathF.Sign(target - current) * maxDelta;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public class GameObject
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool unloaded;

        public string name;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        internal bool activeInHierarchy => activeSelf && !unloaded;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        /// <summary>
        /// In this stub this only sets the flag: no OnEnable or OnDisable is sent, and coroutines
        /// are kept and go on once the object is active again, while Unity stops them on
        /// deactivation.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        // Awake runs as the component is added.
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => scene.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

        /// <summary>
        /// Inactive objects get the message too in this stub, and a missing receiver is passed
        /// over, while Unity skips inactive objects and by default logs an error for a missing
        /// receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Send(behaviour, methodName, value);
            }
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(child => child.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// This is a plain field here, so a child keeps its own position when its parent moves,
        /// unlike Unity's world position.
        /// </summary>
        public Vector3 position;
        internal Transform parent;

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class Animator : Component
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Camera : Component { }
    public class Collider : Component { }
    public class CapsuleCollider : Collider { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine
    {
        readonly IEnumerator routine;
        float resumeAt;

        internal Coroutine(IEnumerator routine) => this.routine = routine;

        // Runs the routine to its next yield once its wait is over; false when it has ended.
        internal bool Step()
        {
            if (Time.time < resumeAt)
            {
                return true;
            }
            if (!routine.MoveNext())
            {
                return false;
            }
            resumeAt = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
            return true;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            if (coroutine.Step())
            {
                coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopAllCoroutines() => coroutines.Clear();
    }

    // The engine's loop, which the host (the start or a test) runs in Unity's place.
    public static class Engine
    {
        // Start once on scripts of active objects that have not started, Update on active objects, then the
        // coroutines whose wait is over.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = GameObject.scene.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started && b.gameObject.activeInHierarchy))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.started && b.gameObject.activeInHierarchy))
            {
                Send(behaviour, "Update");
            }
            foreach (var behaviour in behaviours.Where(b => b.started && b.gameObject.activeInHierarchy))
            {
                behaviour.coroutines.RemoveAll(coroutine => !coroutine.Step());
            }
        }

        // Unity finds script messages by name, private ones too.
        internal static void Send(object target, string methodName, params object[] args)
        {
            var method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
        }
    }
}
