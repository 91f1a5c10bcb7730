// Stand-in for the Unity engine (not Unity's code): the player loop, messages, coroutines, scene
// loading and Instantiate. A host program builds the scenes' objects and calls Engine.Frame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// What the host program uses in place of the Unity editor and player.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int buildingPrefab;
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<(string name, AsyncOperation op)> sceneLoads = new List<(string, AsyncOperation)>();
        static readonly LoopContext context = new LoopContext();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Whether the pointer is over UI, as EventSystem.IsPointerOverGameObject reports it.
        /// </summary>
        public static bool pointerOverUI;

        /// <summary>
        /// Forgets every object, scene builder and pending operation, and makes the calling thread
        /// the game loop's thread.
        /// </summary>
        public static void Reset()
        {
            all.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            sceneBuilders.Clear();
            sceneLoads.Clear();
            context.Clear();
            pointerOverUI = false;
            Time.deltaTime = 0;
            Time.timeAsDouble = 0;
            Time.frameCount = 0;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>
        /// Builds objects as prefab assets: outside the scene, without messages, not found by Find.
        /// </summary>
        public static T Prefab<T>(Func<T> build)
        {
            buildingPrefab++;
            try
            {
                return build();
            }
            finally
            {
                buildingPrefab--;
            }
        }

        /// <summary>
        /// The scene named name is built by build when it is loaded.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        /// <summary>
        /// Advances one frame of dt seconds.
        /// </summary>
        public static void Frame(float dt = 1.0f / 60.0f)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.deltaTime = dt;
            Time.timeAsDouble += dt;
            Time.frameCount++;

            foreach (Component c in LiveBehaviours().Where(c => !c.started && c.enabledState).ToList())
            {
                c.started = true;
                Send(c, "Start");
            }
            // Each frame sends only Start, Update, OnGUI and OnPostRender. Unity also sends
            // FixedUpdate and LateUpdate, which components here never receive.
            Broadcast("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                c.Step();
            }
            context.Drain();
            // OnGUI is sent once a frame here, while Unity calls it several times a frame, once
            // for layout and once for each GUI event, including repaint.
            Broadcast("OnGUI");
            foreach (Camera cam in LiveBehaviours().OfType<Camera>().Where(c => c.enabledState).ToList())
            {
                foreach (MonoBehaviour b in cam.gameObject.components.OfType<MonoBehaviour>().Where(b => b.enabledState).ToList())
                {
                    Send(b, "OnPostRender");
                }
            }
            DestroyQueued();
            // A LoadSceneAsync request made at any point in this frame is finished at the frame's
            // end, so a coroutine waiting on it resumes on the next frame. Unity spreads an
            // asynchronous load over later frames.
            LoadScenes();
        }

        /// <summary>
        /// Sends OnApplicationQuit to every object, then destroys them all.
        /// </summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", false);
            foreach (GameObject go in all.Where(go => go.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return all.Where(go => go.live).ToList();
        }

        static IEnumerable<Behaviour> LiveBehaviours()
        {
            return LiveObjects().SelectMany(go => go.components).OfType<Behaviour>().Where(c => !c.destroyed).ToList();
        }

        static void Broadcast(string message, bool onlyStarted = true)
        {
            foreach (Behaviour b in LiveBehaviours().Where(b => b.enabledState && (b.started || !onlyStarted)))
            {
                Send(b, message);
            }
        }

        /// <summary>
        /// Calls the message on the component when its class declares it; an exception is logged
        /// and the loop goes on, as in Unity.
        /// </summary>
        internal static void Send(Component c, string message, object arg = null)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                }
                methods[(type, message)] = method;
            }
            if (method == null || c.destroyed)
            {
                return;
            }
            try
            {
                method.Invoke(c, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>
        /// Brings the messages of go and all below it up to date with their active and enabled
        /// state: Awake once, then OnEnable or OnDisable.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (go == null || go.isPrefab)
            {
                return;
            }
            foreach (Transform t in go.transform.Walk())
            {
                foreach (Component c in t.gameObject.components.ToList())
                {
                    if (c.destroyed || !(c is MonoBehaviour b))
                    {
                        if (c is Behaviour behaviour)
                        {
                            behaviour.enabledState = behaviour.gameObject.live && behaviour.enabled;
                        }
                        continue;
                    }
                    bool live = b.gameObject.live;
                    if (live && !b.awoken)
                    {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
                    bool shouldBeEnabled = live && b.enabled && !b.destroyed;
                    if (shouldBeEnabled && !b.enabledState)
                    {
                        b.enabledState = true;
                        Send(b, "OnEnable");
                    }
                    else if (!shouldBeEnabled && b.enabledState)
                    {
                        b.enabledState = false;
                        Send(b, "OnDisable");
                    }
                }
            }
        }

        static void DestroyQueued()
        {
            List<Object> queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (Object o in queue)
            {
                DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                foreach (Transform t in go.transform.Walk().Reverse())
                {
                    foreach (Component c in t.gameObject.components.ToList())
                    {
                        DestroyComponent(c);
                    }
                    t.gameObject.destroyed = true;
                    all.Remove(t.gameObject);
                }
                go.transform.Detach();
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.enabledState && c is MonoBehaviour)
            {
                c.enabledState = false;
                Send(c, "OnDisable");
            }
            if (c.awoken)
            {
                Send(c, "OnDestroy");
            }
            c.destroyed = true;
            coroutines.RemoveAll(r => r.owner == c);
        }

        internal static AsyncOperation LoadScene(string name)
        {
            AsyncOperation op = new AsyncOperation();
            sceneLoads.Add((name, op));
            return op;
        }

        /// <summary>
        /// Replaces the scene: all objects but those kept by DontDestroyOnLoad are destroyed, then
        /// the registered builder makes the new scene's objects.
        /// </summary>
        static void LoadScenes()
        {
            foreach ((string name, AsyncOperation op) in sceneLoads.ToList())
            {
                sceneLoads.RemoveAt(0);
                foreach (GameObject go in all.Where(go => !go.isPrefab && !go.keepOnLoad && go.transform.parent == null).ToList())
                {
                    DestroyNow(go);
                }
                if (sceneBuilders.TryGetValue(name, out Action build))
                {
                    build();
                }
                else
                {
                    Debug.LogError("Scene '" + name + "' couldn't be loaded: it has no builder");
                }
                op.isDone = true;
            }
        }

        /// <summary>
        /// Clones original's whole hierarchy: each component is copied field by field, and
        /// references into the original hierarchy point at the clones.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            root.SetActiveQuiet(false);
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
            }
            root.transform.SetParent(parent, false);
            if (place)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            root.SetActiveQuiet(source.activeSelf);
            Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            Transform transform = (Transform)Activator.CreateInstance(source.transform.GetType());
            transform.CopyFrom(source.transform);
            GameObject go = new GameObject(source.name, buildingPrefab > 0, transform);
            go.tag = source.tag;
            go.SetActiveQuiet(source.activeSelf);
            map[source] = go;
            map[source.transform] = transform;
            transform.SetParent(parent, false);
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, transform, map);
            }
            return go;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly;
                    if (serialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) && CopyValue(f.GetValue(from), map, out object value))
                    {
                        f.SetValue(to, value);
                    }
                }
            }
        }

        /// <summary>
        /// What Unity would serialize is copied: values, strings, object references, lists,
        /// arrays and [Serializable] classes; anything else keeps its constructor value.
        /// </summary>
        static bool CopyValue(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            switch (value)
            {
                case null:
                case string _:
                    return true;
                case Object o:
                    copy = map.TryGetValue(o, out Object mapped) ? mapped : o;
                    return true;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        CopyValue(array.GetValue(i), map, out object item);
                        newArray.SetValue(item, i);
                    }
                    copy = newArray;
                    return true;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        CopyValue(item, map, out object itemCopy);
                        newList.Add(itemCopy);
                    }
                    copy = newList;
                    return true;
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                return true;
            }
            if ((type.Attributes & TypeAttributes.Serializable) != 0 && !type.Namespace.StartsWith("System") && type.GetConstructor(Type.EmptyTypes) != null)
            {
                copy = Activator.CreateInstance(type);
                CopyFields(value, copy, type, map);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the continuations of await on the game loop, as Unity's synchronization context
        /// does.
        /// </summary>
        sealed class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Enqueue((d, state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            internal void Drain()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out (SendOrPostCallback d, object state) item); n--)
                {
                    try
                    {
                        item.d(item.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            internal void Clear()
            {
                queue.Clear();
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        int lastFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        static bool Ready(object w)
        {
            switch (w)
            {
                case WaitUntil u:
                    return u.predicate();
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine c:
                    return c.done;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Runs the routine to its next yield, at most once a frame, once what it waits for is
        /// ready; yielded routines run nested.
        /// </summary>
        internal void Step()
        {
            if (done || lastFrame == Time.frameCount || !Ready(waitingFor))
            {
                return;
            }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Engine.coroutines.Remove(this);
                return;
            }
            lastFrame = Time.frameCount;
            waitingFor = null;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = top.Current;
                return;
            }
            done = true;
            Engine.coroutines.Remove(this);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static double timeAsDouble { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// An unregistered name still returns an operation here. The error is logged, and isDone is
        /// set, only when the frame ends. Unity instead logs the error at once and returns null for
        /// a scene that isn't in the build.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.LoadScene(sceneName);
        }
    }
}
