// Stand-in for the Unity engine's core (UnityEngine): objects, components, messages, the player loop and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static Object Live(Object o)
        {
            return o is null || o.destroyed ? null : o;
        }

        public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Live(o) != null;
        public override string ToString() => name;

        public static void Destroy(Object o)
        {
            Engine.destroyQueue.Add(o);
        }

        public static void DontDestroyOnLoad(Object o)
        {
            ((o as Component)?.gameObject ?? (GameObject)o).transform.root.gameObject.kept = true;
        }

        /// <summary>
        /// Only components are searched in this stub, so a T such as GameObject gives an empty
        /// array, unlike Unity, which returns the active loaded objects of that type.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(g => g.inPlay && !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        /// <summary>
        /// The copy keeps the original's name in this stub, unlike Unity, which adds "(Clone)" to
        /// the name of the copy's root.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            return Engine.Copy(original, original.transform.position, original.transform.rotation);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Engine.Copy(original, position, rotation);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, inPlay;
        bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.Refresh(this);
        }

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = Attach(new T());
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(g => g.inPlay && !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            foreach (Transform t in transform.Hierarchy())
            {
                if (t.gameObject.activeInHierarchy && t.GetComponent<T>() is T c)
                {
                    return c;
                }
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.GetComponent<T>() is T c)
                {
                    return c;
                }
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        bool enabledSelf = true;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                enabledSelf = value;
                Engine.Refresh(gameObject);
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine, frame = Engine.frame };
            if (Engine.Step(c))
            {
                Engine.coroutines.Add(c);
            }
            return c;
        }

        public void StopAllCoroutines()
        {
            Engine.coroutines.RemoveAll(c => ReferenceEquals(c.owner, this));
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class WaitWhile
    {
        internal readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        internal string scene;
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is always 0.02 seconds in this stub, unlike Unity, where it is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
        public static float time { get; internal set; }
    }

    namespace SceneManagement
    {
        public static class SceneManager
        {
            public static void LoadScene(string sceneName)
            {
                Engine.pendingScene = sceneName;
            }

            public static AsyncOperation LoadSceneAsync(string sceneName)
            {
                var op = new AsyncOperation { scene = sceneName };
                Engine.loads.Add(op);
                return op;
            }

            public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
            {
                return LoadSceneAsync(Engine.scenes.Keys.ElementAt(sceneBuildIndex));
            }
        }
    }

    /// <summary>The host's side of the engine: scenes it registers, the frames it runs.</summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string sceneName { get; private set; }
        public static bool quitting { get; internal set; }
        internal static int frame;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static string pendingScene;
        static readonly LoopContext context = new LoopContext();

        /// <summary>Forgets every object, scene and pending work: a new start of the game.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                Kill(g);
            }
            objects.Clear();
            scenes.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            loads.Clear();
            pendingScene = sceneName = null;
            quitting = false;
            InputSystem.InputSystem.Reset();
        }

        /// <summary>Removes a prefab from play: it is copied by Instantiate, never run itself.</summary>
        public static GameObject Prefab(GameObject root)
        {
            foreach (Transform t in root.transform.Hierarchy())
            {
                objects.Remove(t.gameObject);
            }
            return root;
        }

        public static void Load(string scene)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            destroyQueue.AddRange(objects.Where(g => g.transform.parent == null && !g.kept));
            Flush();
            sceneName = scene;
            scenes[scene]();
            foreach (GameObject g in objects.Where(g => !g.inPlay).ToList())
            {
                g.inPlay = true;
            }
            foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList())
            {
                Refresh(g);
            }
        }

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            frame++;
            InputSystem.InputSystem.Update();
            foreach (MonoBehaviour b in Running())
            {
                if (!b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            SendAll("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                }
                else if (c.frame < frame && !(c.routine.Current is WaitWhile w && w.predicate()) && !Step(c))
                {
                    coroutines.Remove(c);
                }
            }
            foreach (var i in invokes.ToList())
            {
                if (i.time <= Time.time + FrameTime / 2)
                {
                    invokes.Remove(i);
                    if (!i.owner.destroyed)
                    {
                        Send(i.owner, i.method);
                    }
                }
            }
            context.Run();
            SendAll("LateUpdate");
            // FixedUpdate and the physics step run once a frame after LateUpdate in this stub,
            // unlike Unity, which runs them before Update as many times per frame as fixed steps
            // are due.
            SendAll("FixedUpdate");
            Physics.Step();
            Time.time += FrameTime;
            foreach (AsyncOperation op in loads.ToList())
            {
                if (op.progress >= 0.9f)
                {
                    loads.Remove(op);
                    Load(op.scene);
                    op.progress = 1;
                    op.isDone = true;
                }
                else
                {
                    // Progress climbs 0.3 a frame in this stub, and the scene loads on the frame
                    // after progress reaches 0.9, unlike Unity, where progress follows the real
                    // loading work.
                    op.progress += 0.3f;
                }
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }
            Flush();
            InputSystem.Mouse.current.delta.value = Vector2.zero;
        }

        internal static void Quit()
        {
            SendAll("OnApplicationQuit");
            quitting = true;
        }

        static void Flush()
        {
            foreach (Object o in destroyQueue.ToList())
            {
                if (o is GameObject g)
                {
                    g.transform.parent?.children.Remove(g.transform);
                    foreach (Transform t in g.transform.Hierarchy().ToList())
                    {
                        Kill(t.gameObject);
                        objects.Remove(t.gameObject);
                    }
                }
                else if (o is Component c && !c.destroyed)
                {
                    c.gameObject.components.Remove(c);
                    Switch(c, false);
                    c.destroyed = true;
                }
            }
            destroyQueue.Clear();
        }

        static void Kill(GameObject g)
        {
            foreach (Component c in g.components)
            {
                Switch(c, false);
                if (c is MonoBehaviour b && b.awoken)
                {
                    Send(b, "OnDestroy");
                }
                c.destroyed = true;
            }
            g.destroyed = true;
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            return objects.ToList().Where(g => g.inPlay && !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).Where(b => b.enabled && !b.destroyed);
        }

        static void SendAll(string message)
        {
            foreach (MonoBehaviour b in Running().Where(b => b.started))
            {
                Send(b, message);
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static void Send(MonoBehaviour b, string message)
        {
            if (!methods.TryGetValue((b.GetType(), message), out MethodInfo m))
            {
                for (Type t = b.GetType(); m == null && t != null; t = t.BaseType)
                {
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                methods[(b.GetType(), message)] = m;
            }
            try
            {
                m?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static bool Step(Coroutine c)
        {
            try
            {
                return c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>Sends Awake, OnEnable and OnDisable to the behaviours of a hierarchy whose state changed.</summary>
        internal static void Refresh(GameObject root)
        {
            foreach (Transform t in root.transform.Hierarchy().ToList())
            {
                if (!t.gameObject.inPlay || t.gameObject.destroyed)
                {
                    continue;
                }
                foreach (MonoBehaviour b in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    bool on = t.gameObject.activeInHierarchy;
                    if (on && !b.awoken)
                    {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
                    Switch(b, on && b.enabled && !b.destroyed);
                }
            }
        }

        static void Switch(Component c, bool on)
        {
            if (c is MonoBehaviour b && b.live != on)
            {
                b.live = on;
                Send(b, on ? "OnEnable" : "OnDisable");
            }
        }

        internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(original.transform, map).gameObject;
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    if (t == typeof(MonoBehaviour))
                    {
                        continue;
                    }
                    // Every instance field of the component's own classes is copied here, private
                    // and unserialized ones included, unlike Unity, which copies only serialized
                    // fields into the clone.
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(pair.Value, Map(f.GetValue(pair.Key), map));
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Transform t in copy.transform.Hierarchy())
            {
                t.gameObject.inPlay = true;
            }
            Refresh(copy);
            return copy;
        }

        static Transform Clone(Transform t, Dictionary<Object, Object> map)
        {
            var g = new GameObject(t.gameObject.name) { tag = t.gameObject.tag, layer = t.gameObject.layer };
            g.SetActive(t.gameObject.activeSelf);
            g.transform.localPosition = t.localPosition;
            g.transform.localRotation = t.localRotation;
            g.transform.localScale = t.localScale;
            map[t.gameObject] = g;
            map[t] = g.transform;
            foreach (Component c in t.gameObject.components.Where(c => !(c is Transform)))
            {
                map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType()));
            }
            foreach (Transform child in t.children)
            {
                Clone(child, map).SetParent(g.transform);
            }
            return g.transform;
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            if (value is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(Map(a.GetValue(i), map), i);
                }
                return copy;
            }
            return value;
        }

        /// <summary>Runs the continuations of async methods on the loop, as Unity's context does, logging what they throw.</summary>
        class LoopContext : SynchronizationContext
        {
            readonly List<(SendOrPostCallback, object)> queue = new List<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue)
                {
                    queue.Add((d, state));
                }
            }

            internal void Run()
            {
                List<(SendOrPostCallback d, object state)> work;
                lock (queue)
                {
                    work = queue.ToList();
                    queue.Clear();
                }
                foreach (var w in work)
                {
                    try
                    {
                        w.d(w.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
