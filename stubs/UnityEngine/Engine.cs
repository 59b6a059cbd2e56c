// Stand-in for the Unity player itself (no Unity API): the build's scene list, the frame loop that calls the
// lifecycle messages, resumes coroutines and runs Invoke, the destroy queue and scene loading. `Player` and the tests
// drive it: Engine.AddScene(...), then Engine.LoadScene(0) and Engine.Run(frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // one frame of game time; Time.deltaTime is this times Time.timeScale
        public const float FrameStep = 1f / 30f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static readonly HashSet<string> failures = new HashSet<string>();
        static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        public static string ActiveSceneName { get; private set; } = "";

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        // The build settings: scene `name` is made by `build` (which creates the scene's root objects).
        public static void AddScene(string name, Action build)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        // A prefab that Resources.Load finds at `path`: an object outside the scene (never active, never updated) that
        // Instantiate copies, carrying `scripts`, in its plainest form (see AddViewChildren). Further children are
        // parented to it before their components are added, so that they do not wake (a prefab wakes in its copies).
        public static GameObject AddPrefab(string path, params Type[] scripts)
        {
            var prefab = new GameObject(System.IO.Path.GetFileName(path)) { asset = true };
            foreach (Type script in scripts)
                prefab.AddComponent(script);
            AddViewChildren(prefab, 0);
            Prefabs[path] = prefab;
            return prefab;
        }

        // The plainest form of a view: for each object that its scripts' serialized fields point at and that is not
        // there, one child object named after the field, carrying that component (itself made so, three levels deep).
        public static void AddViewChildren(GameObject go, int depth)
        {
            if (depth >= 3)
                return;
            foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>().ToArray())
                for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Type ft = f.FieldType;
                        bool component = typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract;
                        if (!(component || ft == typeof(GameObject)) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)
                            || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || (Object)f.GetValue(script) != null)
                            continue;
                        var child = new GameObject(f.Name);
                        child.transform.SetParent(go.transform, false);
                        if (ft == typeof(GameObject))
                        {
                            f.SetValue(script, child);
                            continue;
                        }
                        Component c = ft == typeof(Transform) ? child.transform : child.GetComponent(ft) ?? child.AddComponent(ft);
                        f.SetValue(script, c);
                        AddViewChildren(child, depth + 1);
                    }
        }

        // Back to an empty world with no scenes, time at zero (for a fresh start in the same process).
        public static void Reset()
        {
            // what the old world's OnDisable/OnDestroy make while it goes (a singleton asked for again) goes too
            GameObject[] roots;
            for (int round = 0; round < 10 && (roots = Objects.Where(g => g.transform.parent == null && !g.destroyed).ToArray()).Length > 0; round++)
                foreach (GameObject go in roots)
                    DestroyNow(go);
            Objects.Clear();
            scenes.Clear();
            Prefabs.Clear();
            coroutines.Clear();
            invocations.Clear();
            destroyQueue.Clear();
            pendingLoads.Clear();
            mouseDownOn = null;
            ActiveSceneName = "";
            Time.Reset();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
                Step();
        }

        /// <summary>
        /// No FixedUpdate or OnGUI is ever sent here, and each frame lasts exactly FrameStep,
        /// whereas Unity runs FixedUpdate on its own fixed steps, calls OnGUI and measures the real
        /// frame time.
        /// </summary>
        public static void Step()
        {
            Time.Advance(FrameStep);
            foreach (AsyncOperation op in pendingLoads.ToArray())
                if (op.allowSceneActivation)
                {
                    pendingLoads.Remove(op);
                    LoadNow(op.sceneIndex);
                    op.Finish();
                }
            // children start before their parents, so a parent that hides itself in its Start (a chamber) leaves its
            // panels started, as the game's scenes had them in Unity (whose order among a frame's Starts is its own)
            foreach (MonoBehaviour mb in Behaviours().Where(b => !b.started).OrderByDescending(b => { int depth = 0; for (Transform t = b.transform.parent; t != null; t = t.parent) depth++; return depth; }))
                if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    SendMessage(mb, "Start");
                }
            SendMouseEvents();
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                    SendMessage(mb, "Update");
            RunInvocations();
            ResumeCoroutines(false);
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                    SendMessage(mb, "LateUpdate");
            ResumeCoroutines(true);
            foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
                if (d.Value <= Time.time)
                {
                    destroyQueue.Remove(d);
                    if (!d.Key.destroyed)
                        DestroyNow(d.Key);
                }
        }

        // Unity's mouse messages, before Update: OnMouseDown to the scripts of the 2D collider under the mouse when the
        // left button goes down, OnMouseUp to them when it goes up, and OnMouseUpAsButton if it is still over that collider.
        static GameObject mouseDownOn;

        /// <summary>
        /// Returns the first active 2D collider that overlaps the mouse, in object order, trying
        /// each enabled camera in turn, whereas Unity finds the object by casting a ray from the
        /// camera.
        /// </summary>
        static GameObject ColliderUnderMouse()
        {
            foreach (Camera cam in Objects.SelectMany(g => g.components).OfType<Camera>().Where(c => c.isActiveAndEnabled).ToList())
            {
                Vector3 p = cam.ScreenToWorldPoint(Input.mousePosition);
                foreach (Collider2D c in Objects.SelectMany(g => g.components).OfType<Collider2D>().ToList())
                    if (c.isActiveAndEnabled && c.OverlapPoint(p))
                        return c.gameObject;
            }
            return null;
        }

        static void SendMouseEvents()
        {
            if (Input.MouseButtonsDown[0])
            {
                mouseDownOn = ColliderUnderMouse();
                if (mouseDownOn != null)
                    foreach (MonoBehaviour mb in mouseDownOn.components.OfType<MonoBehaviour>().ToList())
                        SendMessage(mb, "OnMouseDown");
            }
            if (Input.MouseButtonsUp[0] && mouseDownOn != null)
            {
                GameObject on = mouseDownOn;
                mouseDownOn = null;
                bool over = ColliderUnderMouse() == on;
                foreach (MonoBehaviour mb in on.components.OfType<MonoBehaviour>().ToList())
                {
                    SendMessage(mb, "OnMouseUp");
                    if (over)
                        SendMessage(mb, "OnMouseUpAsButton");
                }
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
        }

        // Calls a message method (Awake, Start, Update, ...) by name, private ones too, as Unity does; a coroutine
        // returned by it is started. An exception is logged and the frame goes on.
        public static void SendMessage(object target, string method)
        {
            MethodInfo m = FindMessage(target.GetType(), method);
            if (m == null)
                return;
            try
            {
                object result = m.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                    StartCoroutine(mb, routine, method);
            }
            catch (TargetInvocationException e)
            {
                // the same failure again in the same message is told in one line
                string failure = target.GetType().Name + "." + method + ": " + e.InnerException.GetType().Name;
                if (failures.Add(failure))
                    Debug.LogException(e.InnerException);
                else
                    Debug.LogError(failure + " (again)");
            }
        }

        // A message with one argument (GameObject.SendMessage(name, value)): the first method of that name taking one
        // parameter that the value fits.
        public static void SendMessage(object target, string method, object value)
        {
            // A target with no matching method is passed over without any message, whereas Unity's
            // GameObject.SendMessage by default logs an error when no component receives the
            // message.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name != method || ps.Length != 1 || !(value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        continue;
                    try
                    {
                        m.Invoke(target, new[] { value });
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                    return;
                }
        }

        static MethodInfo FindMessage(Type type, string method)
        {
            string key = type.FullName + ":" + method;
            if (messages.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messages[key] = found;
            return found;
        }

        // As Unity's serializer leaves them on a new component: a serialized string, array or list field (public or
        // [SerializeField]) is empty rather than null, and a [Serializable] class field holds a new instance.
        internal static void InitSerializedFields(object target, int depth)
        {
            // Nested [Serializable] instances stop being created at depth 7 here, where Unity's
            // serializer goes as deep as its limit of 10.
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(target) != null)
                        continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string))
                        f.SetValue(target, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1)
                        f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(target, Activator.CreateInstance(ft));
                    else if (depth < 7 && ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false)
                        && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object value = Activator.CreateInstance(ft);
                        InitSerializedFields(value, depth + 1);
                        f.SetValue(target, value);
                    }
                }
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                SendMessage(mb, "Awake");
            }
            if (mb.enabled && mb.go.activeInHierarchy && !mb.destroyed)
                SendEnabled(mb, true);
        }

        // OnEnable or OnDisable, each only when the behaviour changes between enabled and disabled (a hierarchy woken while
        // one of its scripts' Awake adds to it does not enable the new parts twice)
        internal static void SendEnabled(MonoBehaviour mb, bool enabled)
        {
            if (mb.enableSent == enabled)
                return;
            mb.enableSent = enabled;
            SendMessage(mb, enabled ? "OnEnable" : "OnDisable");
        }

        // Awake and OnEnable for a hierarchy that has just become active (or was just made by Instantiate).
        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                Awaken(mb);
            foreach (Transform child in go.transform.children.ToArray())
                Wake(child.gameObject);
        }

        static void Sleep(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Sleep(child.gameObject);
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                StopCoroutines(c => c.owner == mb);
                if (mb.awoken && mb.enabled)
                    SendEnabled(mb, false);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            if (active && !wasActive)
                Wake(go);
            else if (wasActive && !active)
                Sleep(go);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        /// <summary>
        /// Destroys at once, sending the messages Unity sends; Unity's Destroy itself takes effect
        /// only after the current Update loop, which QueueDestroy with a zero delay gives here.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    Sleep(go);
                DestroyTree(go);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(r => r.owner == mb);
                    if (mb.awoken && mb.enabled && mb.go.activeInHierarchy)
                        SendEnabled(mb, false);
                    if (mb.awoken)
                        SendMessage(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else if (!(obj is Component))
            {
                SendMessage(obj, "OnDestroy");
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken)
                    SendMessage(mb, "OnDestroy");
                c.destroyed = true;
            }
            invocations.RemoveAll(i => i.owner.go == go);
            go.destroyed = true;
            Objects.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(which).ToArray())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        // Runs a coroutine up to its next yield and notes what it waits for.
        static void Advance(Coroutine co)
        {
            co.frame = Time.frameCount;
            co.wait = null;
            co.resumeAt = 0f;
            co.endOfFrame = false;
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    moved = false;
                    co.stack.Clear();
                    break;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds w)
                    co.resumeAt = Time.time + w.seconds;
                else if (current is WaitForEndOfFrame)
                    co.endOfFrame = true;
                else if (current is Coroutine || current is AsyncOperation || current is CustomYieldInstruction)
                    co.wait = current;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        static bool Waiting(object wait)
        {
            if (wait is Coroutine c)
                return !c.done;
            if (wait is AsyncOperation op)
                return !op.isDone;
            if (wait is CustomYieldInstruction y)
                return y.keepWaiting;
            return false;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed || !co.owner.go.activeInHierarchy || co.endOfFrame != endOfFrame)
                    continue;
                if (!endOfFrame && (co.frame == Time.frameCount || Time.time < co.resumeAt || Waiting(co.wait)))
                    continue;
                Advance(co);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invocations.RemoveAll(i => i.owner == owner && i.method == method);
        }

        static void RunInvocations()
        {
            foreach (Invocation i in invocations.Where(i => i.time <= Time.time).ToArray())
            {
                if (i.repeat > 0f)
                    i.time += i.repeat;
                else
                    invocations.Remove(i);
                if (!i.owner.destroyed && i.owner.go.activeInHierarchy)
                    SendMessage(i.owner, i.method);
            }
        }

        internal static int SceneIndex(string name)
        {
            return scenes.FindIndex(s => s.Key == name);
        }

        // A scene load asked for during a frame takes place at the start of the next one, as in Unity.
        internal static AsyncOperation RequestLoad(int index, string asked)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene '" + asked + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation { sceneIndex = index };
            pendingLoads.Add(op);
            return op;
        }

        public static void LoadScene(int index)
        {
            if (index >= 0 && index < scenes.Count)
                LoadNow(index);
            else
                RequestLoad(index, index.ToString());
        }

        static void LoadNow(int index)
        {
            foreach (GameObject go in Objects.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad && !g.asset).ToArray())
                DestroyNow(go);
            ActiveSceneName = scenes[index].Key;
            Time.LevelLoaded();
            Debug.Log("Loaded scene " + index + " '" + ActiveSceneName + "'");
            scenes[index].Value();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal bool endOfFrame;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex = -1;

        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Finish()
        {
            isDone = true;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            // Uses a fixed step scaled by timeScale, whereas Unity's deltaTime is the measured
            // frame time, capped by maximumDeltaTime.
            deltaTime = step * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            unscaledDeltaTime = step;
            unscaledTime += step;
            // Advances by the fixed step like the other clocks, not by wall-clock time as Unity's
            // realtimeSinceStartup does.
            realtimeSinceStartup += step;
        }

        internal static void LevelLoaded()
        {
            timeSinceLevelLoad = 0f;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
