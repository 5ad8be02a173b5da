// Stand-in for Unity's player loop and runtime services: coroutines and their yield instructions,
// Time, Screen, Application, Debug and the attributes the scripts use. EngineHost is the stand-in's
// own API for the host program (example/) and tests: it advances frames of simulated game time,
// registers assets, loads a built scene and taps UI objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly List<Action> posted = new List<Action>();
        static readonly List<Action> tickers = new List<Action>();
        internal static string resourcesRoot = "Resources";
        internal static string streamingAssetsPath = "StreamingAssets";
        internal static string persistentDataPath = "PersistentData";

        /// <summary>Exceptions thrown by scripts during messages and coroutines (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void SetPaths(string resources, string streamingAssets, string persistentData)
        {
            resourcesRoot = resources;
            streamingAssetsPath = streamingAssets;
            persistentDataPath = persistentData;
        }

        /// <summary>Makes an asset loadable by Resources.Load at resourcesPath (e.g. "Prefabs/h1").</summary>
        public static void RegisterAsset(string resourcesPath, Object asset)
        {
            assets[resourcesPath] = asset;
        }

        /// <summary>Takes a root out of the scene: it becomes a prefab asset.</summary>
        public static void MakeAsset(GameObject root)
        {
            roots.Remove(root);
            root.m_IsAssetRoot = true;
        }

        /// <summary>Activates built scene roots as a scene load does: all are active before any Awake runs.</summary>
        public static void LoadScene(params GameObject[] sceneRoots)
        {
            foreach (var r in sceneRoots) r.m_Active = true;
            foreach (var r in sceneRoots) Lifecycle.Activate(r);
        }

        public static void Post(Action action)
        {
            lock (posted) posted.Add(action);
        }

        static int pendingWork;
        /// <summary>Stand-ins doing background I/O mark it, so that it lands on the next frame whatever the wall clock.</summary>
        internal static void BeginWork() { System.Threading.Interlocked.Increment(ref pendingWork); }
        internal static void EndWork() { System.Threading.Interlocked.Decrement(ref pendingWork); }

        public static void AddTicker(Action ticker) { tickers.Add(ticker); }

        /// <summary>A finger taps the object: PointerDown, PointerUp and PointerClick to its handlers.</summary>
        public static bool Tap(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            var data = new EventSystems.PointerEventData();
            foreach (var h in go.GetComponents<EventSystems.IPointerDownHandler>()) Guard(() => h.OnPointerDown(data));
            foreach (var h in go.GetComponents<EventSystems.IPointerUpHandler>()) Guard(() => h.OnPointerUp(data));
            foreach (var h in go.GetComponents<EventSystems.IPointerClickHandler>()) Guard(() => h.OnPointerClick(data));
            return true;
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { ReportException(e); }
        }

        /// <summary>Every scene object, parents before children, inactive ones included.</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i].transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t.gameObject.m_Destroyed) continue;
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        static List<Behaviour> ActiveBehaviours()
        {
            var lst = new List<Behaviour>();
            foreach (var go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is Behaviour && ((Behaviour)c).enabled) lst.Add((Behaviour)c);
            return lst;
        }

        /// <summary>One frame of dt seconds of game time.</summary>
        public static void Step(float dt)
        {
            // Each call runs one frame with no fixed-timestep phase, so scripts never get
            // FixedUpdate here, unlike Unity's player loop, which runs FixedUpdate at a fixed
            // timestep before Update.
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            var waitUntil = DateTime.UtcNow.AddSeconds(10);
            while (System.Threading.Volatile.Read(ref pendingWork) > 0 && DateTime.UtcNow < waitUntil)
                System.Threading.Thread.Sleep(1);
            Action[] todo;
            lock (posted) { todo = posted.ToArray(); posted.Clear(); }
            foreach (var a in todo) Guard(a);

            foreach (var b in ActiveBehaviours())
                if (!b.started && b.isActiveAndEnabled) { b.started = true; Lifecycle.Send(b, "Start"); }
            foreach (var b in ActiveBehaviours())
                if (b.started && b.isActiveAndEnabled) Lifecycle.Send(b, "Update");
            foreach (var t in tickers.ToArray()) Guard(t);

            foreach (var b in ActiveBehaviours())
            {
                var mb = b as MonoBehaviour;
                if (mb == null) continue;
                foreach (var co in mb.coroutines.ToArray())
                    if (co.Ready(false)) co.Advance();
            }

            foreach (var go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray()) c.EngineUpdate(Time.deltaTime);

            foreach (var b in ActiveBehaviours())
                if (b.started && b.isActiveAndEnabled) Lifecycle.Send(b, "LateUpdate");

            EngineHostPhase.inEndOfFrame = true;
            foreach (var b in ActiveBehaviours())
            {
                var mb = b as MonoBehaviour;
                if (mb == null) continue;
                foreach (var co in mb.coroutines.ToArray())
                    if (co.Ready(true)) co.Advance();
            }
            EngineHostPhase.inEndOfFrame = false;
            ProcessDestroy();
        }

        /// <summary>Sends OnApplicationPause(paused) to every active script, as the player does.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var b in ActiveBehaviours()) Lifecycle.Send(b, "OnApplicationPause", paused);
        }

        static void ProcessDestroy()
        {
            var items = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in items) DestroyNow(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            var go = o as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Lifecycle.Deactivate(go, true);
                if (go.transform.m_Parent != null) go.transform.m_Parent.children.Remove(go.transform);
                roots.Remove(go);
                MarkDestroyed(go);
                return;
            }
            var c = o as Component;
            if (c != null && !(c is Transform))
            {
                var b = c as Behaviour;
                if (b != null && b.awoken && b.enabled && c.gameObject.activeInHierarchy) Lifecycle.Send(c, "OnDisable");
                if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
                Lifecycle.Send(c, "OnDestroy");
                c.gameObject.components.Remove(c);
            }
            o.m_Destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var c in go.components)
            {
                Lifecycle.Send(c, "OnDestroy");
                if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
                c.m_Destroyed = true;
            }
            foreach (var ch in go.transform.children) MarkDestroyed(ch.gameObject);
            go.m_Destroyed = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Coroutine.Ready has no case for this type, so a coroutine yielding it resumes on the next
    /// frame as if it had yielded null, whereas Unity resumes it after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int doneFrame;
        /// <summary>
        /// Completes exactly one Step after creation and progress jumps straight from 0 to 1,
        /// unlike Unity, where progress rises while the operation runs and completion takes as long
        /// as the work does.
        /// </summary>
        internal AsyncOperation() { doneFrame = Time.frameCount + 1; }
        public bool isDone { get { return Time.frameCount >= doneFrame; } }
        public float progress { get { return isDone ? 1 : 0; } }
    }

    /// <summary>A running coroutine: an enumerator stack and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int waitFrame;
        float waitStart;
        internal bool done;
        internal string methodName;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (wait is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= waitFrame;
            if (endOfFrame || Time.frameCount <= waitFrame) return false;
            if (wait is WaitForSeconds) return Time.time - waitStart >= ((WaitForSeconds)wait).seconds - 1e-4f;
            if (wait is CustomYieldInstruction) return !((CustomYieldInstruction)wait).keepWaiting;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            return true;
        }

        internal void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Stop(); EngineHost.ReportException(e); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction)) { stack.Push((IEnumerator)y); continue; }
                wait = y;
                waitFrame = y is WaitForEndOfFrame && !EngineHostPhase.inEndOfFrame ? Time.frameCount : Time.frameCount + (y is WaitForEndOfFrame ? 1 : 0);
                waitStart = Time.time;
                return;
            }
        }
    }

    internal static class EngineHostPhase
    {
        internal static bool inEndOfFrame;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// Starts at a fixed 1280 by 720, unlike Unity, which reports the actual screen or window
        /// size.
        /// </summary>
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        /// <summary>
        /// Applies the new size at once and ignores fullscreen, whereas Unity switches resolution
        /// only when the current frame has finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Returns whatever SetPaths last set, a relative folder name by default, unlike Unity,
        /// which gives a platform-specific absolute path.
        /// </summary>
        public static string persistentDataPath { get { return EngineHost.persistentDataPath; } }
        public static string streamingAssetsPath { get { return EngineHost.streamingAssetsPath; } }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        class Logger : ILogger { public bool logEnabled { get; set; } = true; }
        public static ILogger unityLogger { get; } = new Logger();
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
        /// <summary>
        /// Writes a level prefix and the message to standard error, where Unity sends log entries
        /// to its console and player log.
        /// </summary>
        static void Write(string level, object message)
        {
            if (unityLogger.logEnabled) Console.Error.WriteLine(level + message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes are built by the host; there is no scene switching here.</summary>
    public static class SceneManager { }
}
