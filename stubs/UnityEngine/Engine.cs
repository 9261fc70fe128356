// Stand-in for the engine's player loop (UnityEngine): the host's side of the engine. It keeps the
// scene, runs frames (Awake, Start, Update, coroutines, LateUpdate, OnGUI), runs each frame's calls
// and the host's taps under a single-thread task scheduler so that task continuations run on the
// loop in a later frame, and takes the input that the host feeds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        internal static readonly List<string> labels = new List<string>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly LoopScheduler scheduler = new LoopScheduler();

        /// <summary>The folder that keeps what outlives a launch.</summary>
        public static string SaveFolder { get; private set; }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>What GUI.Label drew in the last frame.</summary>
        public static IList<string> Labels { get { return labels; } }

        public static void Start(string saveFolder, RuntimePlatform platform)
        {
            SaveFolder = Path.GetFullPath(saveFolder);
            Directory.CreateDirectory(SaveFolder);
            Application.platform = platform;
            scheduler.loopThread = Thread.CurrentThread;
            PlayerPrefs.Load();
        }

        /// <summary>Takes an object out of the scene, so that it is only a template for Instantiate.</summary>
        public static void Prefab(GameObject go) { roots.Remove(go); }

        public static void LoadShader(string name) { Shader.loaded[name] = new Shader { name = name }; }

        /// <summary>Every object of the scene, active or not, parents before their children.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<Transform>(roots.Select(g => g.transform).Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        /// <summary>Puts one finger on the screen (the mouse follows it), or lifts it with null.</summary>
        public static void Touch(TouchPhase? phase, Vector2 position)
        {
            Input.touchPhase = phase;
            if (phase.HasValue) Input.mouse = position;
        }

        public static void Key(KeyCode key, bool held)
        {
            if (held && Input.held.Add(key)) Input.down.Add(key);
            if (!held) Input.held.Remove(key);
        }

        /// <summary>Runs the action on the loop, as a tap or a frame's call is run.</summary>
        public static void Run(Action action)
        {
            var task = new Task(action);
            task.RunSynchronously(scheduler);
            Report(task);
        }

        public static void Frame()
        {
            Time.Advance();
            scheduler.RunQueued();
            Run(RunFrame);
            Input.down.Clear();
        }

        /// <summary>The engine saves the player prefs when the program ends.</summary>
        public static void Stop() { PlayerPrefs.Save(); }

        static void RunFrame()
        {
            List<Component> components = SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).ToList();
            foreach (Component c in components)
                if (Live(c) && awoken.Add(c)) Call(c, "Awake");
            foreach (Component c in components)
                if (Live(c) && Enabled(c) && started.Add(c)) Call(c, "Start");
            Call(components, "Update");
            StepCoroutines();
            Call(components, "LateUpdate");
            labels.Clear();
            Call(components, "OnGUI");
        }

        /// <summary>Calls the method on each started component that is still live and enabled.</summary>
        static void Call(List<Component> components, string name)
        {
            foreach (Component c in components)
                if (Live(c) && Enabled(c) && started.Contains(c)) Call(c, name);
        }

        static bool Live(Component c) { return !c.destroyed && c.gameObject.activeInHierarchy; }
        static bool Enabled(Component c) { return !(c is Behaviour b) || b.enabled; }

        static void StepCoroutines()
        {
            foreach (var pair in coroutines.ToList())
            {
                if (!pair.Key || !pair.Key.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(pair);
                    continue;
                }
                if (pair.Value.Current is WWW www && !www.isDone) continue;
                try
                {
                    if (!pair.Value.MoveNext()) coroutines.Remove(pair);
                }
                catch (Exception e)
                {
                    coroutines.Remove(pair);
                    Debug.LogError(e);
                }
            }
        }

        static void Call(Component c, string name)
        {
            Type type = c.GetType();
            string key = type.FullName + "." + name;
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        static void Report(Task task)
        {
            if (task.IsFaulted) Debug.LogError(task.Exception.InnerException);
        }

        /// <summary>Runs tasks on the loop's thread only: those queued before a frame run at its start.</summary>
        sealed class LoopScheduler : TaskScheduler
        {
            readonly Queue<Task> queue = new Queue<Task>();
            internal Thread loopThread;

            protected override void QueueTask(Task task)
            {
                lock (queue) queue.Enqueue(task);
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return Thread.CurrentThread == loopThread && !taskWasPreviouslyQueued && TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                lock (queue) return queue.ToArray();
            }

            internal void RunQueued()
            {
                int count;
                lock (queue) count = queue.Count;
                for (int i = 0; i < count; i++)
                {
                    Task task;
                    lock (queue) task = queue.Dequeue();
                    TryExecuteTask(task);
                    Report(task);
                }
            }
        }
    }
}
