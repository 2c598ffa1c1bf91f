// Stand-in for the Unity engine's player loop, scene loading, Time, Application and Debug. The part
// named Engine is host-facing: it registers scene builders and runs fixed 1/60 s frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<Action> sceneOperations = new List<Action>();
        internal static readonly List<Scene> loadedScenes = new List<Scene>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
        internal static Scene building;
        internal static int frameCount;

        /// <summary>Exceptions that game code threw in a callback; they are printed, and the frame goes on as in Unity.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        /// <summary>Every live GameObject of a loaded scene, in creation order.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToList(); } }

        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

        /// <summary>Runs a builder outside any scene, so that what it makes is an asset (a prefab).</summary>
        public static T Asset<T>(Func<T> make)
        {
            Scene saved = building;
            building = null;
            try
            {
                return make();
            }
            finally
            {
                building = saved;
            }
        }

        /// <summary>Forgets every object, scene, routine, tween and input, as a fresh start of the program.</summary>
        public static void Reset()
        {
            objects.Clear();
            components.Clear();
            destroyQueue.Clear();
            sceneOperations.Clear();
            loadedScenes.Clear();
            routines.Clear();
            exceptions.Clear();
            builders.Clear();
            frameCount = 0;
            Time.clock = 0;
            LeanTween.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Cursor.current = null;
            Random.InitState(1);
        }

        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.deltaTime);
            for (int i = 0; i < frames; i++)
                Frame();
        }

        public static void Frame()
        {
            foreach (Action op in sceneOperations.ToList())
            {
                sceneOperations.Remove(op);
                op();
            }
            Input.MouseEvents();
            foreach (MonoBehaviour m in Live())
            {
                if (m.awoken && !m.started && m.isActiveAndEnabled)
                {
                    m.started = true;
                    Call(m, "Start");
                }
            }
            foreach (MonoBehaviour m in Live())
            {
                if (m.started && m.isActiveAndEnabled && !m.destroyed)
                    Call(m, "Update");
            }
            RunRoutines(false);
            LeanTween.Step();
            foreach (AI.NavMeshAgent agent in components.OfType<AI.NavMeshAgent>().ToList())
                agent.Step();
            RunRoutines(true);
            foreach (Object o in destroyQueue.ToList())
                Object.DestroyImmediate(o);
            destroyQueue.Clear();
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            Input.EndFrame();
            frameCount++;
            Time.clock += 1.0 / 60.0;
        }

        static List<MonoBehaviour> Live() { return components.OfType<MonoBehaviour>().Where(m => !m.destroyed).ToList(); }

        /// <summary>Calls a message method found by name, as Unity does; an exception is printed and kept.</summary>
        internal static void Call(Component c, string method)
        {
            var key = Tuple.Create(c.GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m != null)
                Guard(() => m.Invoke(c, null));
        }

        internal static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                exceptions.Add(inner);
                Console.WriteLine("Exception: " + inner.GetType().Name + ": " + inner.Message + Environment.NewLine + inner.StackTrace);
            }
        }

        /// <summary>
        /// Awake for each component of an active object of a loaded scene that has not had it; inside a
        /// scene builder it waits until the builder has finished.
        /// </summary>
        internal static void AwakeTree(GameObject root)
        {
            if (building != null || root.scene == null || !root.activeInHierarchy)
                return;
            AwakeAll(root.GetComponentsInChildren<MonoBehaviour>().ToList());
        }

        static void AwakeAll(List<MonoBehaviour> list)
        {
            foreach (MonoBehaviour m in list)
            {
                if (!m.awoken && !m.destroyed && m.gameObject.activeInHierarchy)
                {
                    m.awoken = true;
                    Call(m, "Awake");
                }
            }
        }

        internal static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene s in loadedScenes.ToList())
                    Unload(s);
            }
            var scene = new Scene(name);
            loadedScenes.Add(scene);
            building = scene;
            try
            {
                builders[name]();
            }
            finally
            {
                building = null;
            }
            AwakeAll(components.OfType<MonoBehaviour>().Where(m => m.gameObject.scene == scene).ToList());
        }

        internal static void Unload(Scene scene)
        {
            foreach (GameObject go in objects.Where(o => o.scene == scene && o.transform.parent == null).ToList())
                go.DestroyTree();
            loadedScenes.Remove(scene);
            scene.isLoaded = false;
        }

        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object waiting;
            public int resumeFrame;
            public float resumeTime;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            Advance(r);
            return new Coroutine();
        }

        static void Advance(Routine r)
        {
            bool more = false;
            Guard(() => more = r.body.MoveNext());
            routines.Remove(r);
            if (!more)
                return;
            r.waiting = r.body.Current;
            r.resumeFrame = frameCount + 1;
            r.resumeTime = Time.time + (r.waiting is WaitForSeconds w ? w.seconds : 0f);
            routines.Add(r);
        }

        /// <summary>Resumes the routines that are due; a routine whose owner is gone or inactive ends.</summary>
        static void RunRoutines(bool endOfFrame)
        {
            routines.RemoveAll(r => r.owner == null || !r.owner.gameObject.activeInHierarchy);
            foreach (Routine r in routines.ToList())
            {
                if (r.waiting is WaitForEndOfFrame != endOfFrame)
                    continue;
                if (endOfFrame || (r.waiting is WaitForSeconds ? Time.time >= r.resumeTime - 1e-4f : frameCount >= r.resumeFrame))
                    Advance(r);
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 s for every frame, so RunSeconds(1) rounds 1 / (1/60) to 60 frames,
        /// whereas Unity's deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        internal static double clock;

        public static float time { get { return (float)clock; } }
    }

    public static class Application
    {
        /// <summary>
        /// Only stored: frames run when the host calls Frame, so this value paces nothing, unlike
        /// Unity, where it caps the frame rate.
        /// </summary>
        public static int targetFrameRate = -1;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>
    /// A class compared by reference here, where Unity's Scene is a struct, and GetSceneByName
    /// gives a new unloaded Scene for an unknown name where Unity gives an invalid one.
    /// </summary>
    public class Scene
    {
        public string name { get; }
        public bool isLoaded { get; internal set; } = true;

        internal Scene(string name) { this.name = name; }
    }

    /// <summary>
    /// Has no isDone, progress or completed event, unlike Unity's AsyncOperation, so callers cannot
    /// wait on it.
    /// </summary>
    public class AsyncOperation
    {
    }

    /// <summary>Loads and unloads run at the start of the next frame, in the order asked.</summary>
    public static class SceneManager
    {
        internal static Scene activeScene { get { return Engine.loadedScenes.FirstOrDefault(); } }

        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.sceneOperations.Add(() => Engine.Load(name, mode));
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            Engine.sceneOperations.Add(() =>
            {
                Scene s = Engine.loadedScenes.FirstOrDefault(x => x.name == name);
                if (s != null)
                    Engine.Unload(s);
            });
            return new AsyncOperation();
        }

        public static Scene GetSceneByName(string name)
        {
            return Engine.loadedScenes.FirstOrDefault(x => x.name == name) ?? new Scene(name) { isLoaded = false };
        }
    }
}
