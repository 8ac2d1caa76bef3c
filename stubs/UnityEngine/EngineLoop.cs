// Stand-in for the Unity player loop (frames, life cycle, coroutines, Invoke, Time, scenes and SceneManager): the host drives it with EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal const int DontDestroyHandle = -1;
        enum Phase { Other, Start, Fixed, Update, Normal, Late, End }

        sealed class InvokeEntry { public MonoBehaviour Owner; public string Name; public double At; public float Repeat; }

        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        static readonly Queue<KeyValuePair<string, AsyncOperation>> s_AsyncLoads = new Queue<KeyValuePair<string, AsyncOperation>>();
        static string s_PendingScene;
        static int s_NextHandle = 1, s_Defer;
        static Phase s_Phase;
        internal static Scene s_Active;
        internal static bool Building;
        internal static readonly List<Component> s_ToFill = new List<Component>();

        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        public static void Start(string firstScene) => LoadNow(firstScene);

        public static GameObject CreatePlaceholder(string name) => new GameObject(name) { m_Placeholder = true };

        public static void RunFrame()
        {
            long start = Stopwatch.GetTimestamp();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Phase = Phase.Start;
            RunStarts();
            // Each frame runs FixedUpdate and one Physics2D step exactly once while timeScale is
            // above zero. Unity differs: it runs as many fixed steps as the scaled elapsed time
            // calls for, which can be none or several in one frame.
            if (Time.timeScale > 0f)
            {
                s_Phase = Phase.Fixed;
                CallStarted(mb => mb.Msgs.FixedUpdate);
                try { Physics2D.StepFrame(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            s_Phase = Phase.Update;
            CallStarted(mb => mb.Msgs.Update);
            s_Phase = Phase.Normal;
            RunCoroutines(Phase.Normal);
            RunInvokes();
            s_Phase = Phase.Late;
            CallStarted(mb => mb.Msgs.LateUpdate);
            s_Phase = Phase.End;
            RunCoroutines(Phase.End);
            RunDestroys();
            s_Phase = Phase.Other;
            RunSceneLoads();
            Time.Advance();
            // while a web request is on the way a frame lasts its real step, so the game's network time-outs keep real time
            if (UnityEngine.Networking.UnityWebRequest.s_InFlight > 0)
            {
                TimeSpan rest = TimeSpan.FromSeconds(Time.Step) - Stopwatch.GetElapsedTime(start);
                if (rest > TimeSpan.Zero) System.Threading.Thread.Sleep(rest);
            }
        }

        // calls a frame message on every started, enabled behaviour
        static void CallStarted(Func<MonoBehaviour, MethodInfo> message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.m_OnEnableCalled && !mb.m_Destroyed) mb.Call(message(mb));
        }

        public static int RunUntil(Func<bool> done, int maxFrames, double maxSeconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            int n = 0;
            while (n < maxFrames && sw.Elapsed.TotalSeconds < maxSeconds && !done()) { RunFrame(); n++; }
            return n;
        }

        public static void Reset()
        {
            s_Defer++;
            foreach (GameObject g in s_Roots.ToArray()) DestroyNow(g);
            s_Defer--;
            s_Roots.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear(); s_AsyncLoads.Clear(); s_ToFill.Clear();
            s_PendingScene = null;
            s_Active = default;
            s_Defer = 0;
            Building = false;
            QuitRequested = false;
            Time.Reset();
            Resources.s_Cache.Clear();
            PlayerPrefs.s_Data = null;
        }

        // ---- registry ----
        internal static int CurrentSceneHandle => s_Active.m_Handle;
        internal static void AddRoot(GameObject g, int scene) { g.m_Scene = scene; s_Roots.Add(g); }
        internal static void RemoveRoot(GameObject g) => s_Roots.Remove(g);
        internal static GameObject[] Roots() => s_Roots.ToArray();

        internal static IEnumerable<Object> FindAll(Type t)
        {
            foreach (GameObject root in s_Roots.ToArray())
                foreach (GameObject g in GameObject.Walk(root))
                {
                    if (!g.activeInHierarchy) continue;
                    if (t.IsInstanceOfType(g)) yield return g;
                    foreach (Component c in g.m_Components.ToArray())
                        if (!c.m_Destroyed && t.IsInstanceOfType(c)) yield return c;
                }
        }

        // ---- life cycle ----
        internal static void Register(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
            if (s_Defer == 0 && mb.gameObject.activeInHierarchy) AwakeEnable(mb);
        }

        static void AwakeEnable(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.m_Awoken) { mb.m_Awoken = true; mb.Call(mb.Msgs.Awake); }
            if (mb.enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                mb.Call(mb.Msgs.OnEnable);
            }
        }

        internal static void ActivationChanged(GameObject go, bool on)
        {
            if (s_Defer == 0) ActivateTree(go, on, true);
        }

        internal static void ActivateTree(GameObject g, bool on, bool top)
        {
            if (!top && !g.m_Active || g.m_Destroyed) return;
            if (on && !g.activeInHierarchy) return;
            foreach (Component c in g.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                if (on) AwakeEnable(mb);
                else
                {
                    if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; mb.Call(mb.Msgs.OnDisable); }
                    StopRoutines(mb, c2 => true);
                }
            }
            foreach (Transform t in g.m_Transform.m_Children.ToArray()) ActivateTree(t.m_GameObject, on, false);
        }

        internal static void BeginDefer() => s_Defer++;
        internal static void EndDefer(GameObject root)
        {
            s_Defer--;
            if (s_Defer == 0 && root != null && root.activeInHierarchy) ActivateTree(root, true, true);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_OnEnableCalled || mb.m_Destroyed) continue;
                    mb.m_Started = true;
                    any = true;
                    mb.Call(mb.Msgs.Start);
                }
                if (!any) break;
            }
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t) =>
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, t <= 0f ? double.MinValue : Time.s_Time + t));

        static void RunDestroys()
        {
            for (int i = 0; i < s_Destroys.Count; i++)
            {
                if (s_Destroys[i].Value > Time.s_Time + 1e-9) continue;
                Object o = s_Destroys[i].Key;
                s_Destroys.RemoveAt(i--);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>(GameObject.Walk(g));
                foreach (GameObject x in all)
                    foreach (Component c in x.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; mb.Call(mb.Msgs.OnDisable); }
                foreach (GameObject x in all)
                    foreach (Component c in x.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken) { mb.m_Awoken = false; mb.Call(mb.Msgs.OnDestroy); }
                Transform p = g.m_Transform.m_Parent;
                if (p != null) p.m_Children.Remove(g.m_Transform);
                else s_Roots.Remove(g);
                foreach (GameObject x in all)
                {
                    x.m_Destroyed = true;
                    foreach (Component c in x.m_Components)
                    {
                        c.m_Destroyed = true;
                        if (c is MonoBehaviour mb) Forget(mb);
                    }
                }
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; mb.Call(mb.Msgs.OnDisable); }
                    if (mb.m_Awoken) { mb.m_Awoken = false; mb.Call(mb.Msgs.OnDestroy); }
                    Forget(mb);
                }
                c.m_Destroyed = true;
                c.gameObject?.m_Components.Remove(c);
            }
            else o.m_Destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            StopRoutines(mb, c => true);
            s_Invokes.RemoveAll(e => e.Owner == (object)mb);
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = name };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == (object)owner && !c.m_Done && match(c)) c.m_Done = true;
        }

        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { c.m_Done = true; Debug.LogException(e); break; }
                if (c.m_Done) break;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator e2) { c.m_Stack.Push(e2); continue; }
                c.m_Wait = y;
                c.m_Frame = Time.s_Frame;
                c.m_Phase = (int)s_Phase;
                if (y is WaitForSeconds w) c.m_Until = Time.s_Time + w.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, Phase p)
        {
            bool later = c.m_Frame < Time.s_Frame || c.m_Phase == (int)Phase.Other;
            switch (c.m_Wait)
            {
                case WaitForEndOfFrame _: return p == Phase.End && (later || c.m_Phase < (int)Phase.End);
                case WaitForSeconds _: return p == Phase.Normal && later && Time.s_Time + 1e-9 >= c.m_Until;
                case Coroutine other: return p == Phase.Normal && other.m_Done;
                case AsyncOperation op: return p == Phase.Normal && op.isDone;
                default: return p == Phase.Normal && later;
            }
        }

        static void RunCoroutines(Phase p)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.m_Done && Ready(c, p)) Step(c);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat) =>
            s_Invokes.Add(new InvokeEntry { Owner = owner, Name = name, At = Time.s_Time + time, Repeat = repeat });

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || e.At > Time.s_Time + 1e-9) continue;
                if (e.Repeat > 0f) e.At += e.Repeat;
                else s_Invokes.Remove(e);
                if (e.Owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                MethodInfo m = Messages.Find(e.Owner.GetType(), e.Name, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Name + " couldn't be called.");
                else e.Owner.Call(m);
            }
        }

        // ---- scenes ----

        internal static bool RequestLoad(string name)
        {
            if (name == null || !s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            s_PendingScene = name;
            return true;
        }

        internal static AsyncOperation RequestLoadAsync(string name)
        {
            if (name == null || !s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            s_AsyncLoads.Enqueue(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        static void RunSceneLoads()
        {
            if (s_PendingScene != null)
            {
                string n = s_PendingScene;
                s_PendingScene = null;
                LoadNow(n);
            }
            else if (s_AsyncLoads.Count > 0)
            {
                AsyncOperation op = s_AsyncLoads.Peek().Value;
                // An async load here gains 0.3 progress per frame up to 0.9. It then loads whole
                // in one frame once allowSceneActivation is true, and queued loads run strictly
                // one after another. In Unity, progress follows the real loading work.
                if (op.m_Progress < 0.9f) op.m_Progress = Math.Min(0.9f, op.m_Progress + 0.3f);
                else if (op.allowSceneActivation)
                {
                    LoadNow(s_AsyncLoads.Dequeue().Key);
                    op.Complete();
                }
            }
        }

        static void LoadNow(string name)
        {
            if (!s_Scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Debug.Log("[EngineLoop] Load scene " + name + (s_Active.m_Name != null ? " (unloading " + s_Active.m_Name + ")" : ""));
            int old = s_Active.m_Handle;
            foreach (GameObject g in s_Roots.ToArray())
                if (g.m_Scene == old && old != 0) DestroyNow(g);
            var kept = new HashSet<GameObject>(s_Roots);
            s_Active = new Scene { m_Handle = s_NextHandle++, m_Name = name };
            Building = true;
            s_Defer++;
            try
            {
                build?.Invoke();
                Building = false;
                foreach (Component c in s_ToFill.ToArray())
                    if (c) Placeholders.Fill(c, c.gameObject);
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { Building = false; s_ToFill.Clear(); s_Defer--; }
            foreach (GameObject g in s_Roots.ToArray())
                if (!kept.Contains(g) && s_Defer == 0) ActivateTree(g, true, true);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame advances time by exactly this 1/60 s (times timeScale), however much real
        /// time passed. Unity differs: its deltaTime and time follow the measured length of each
        /// frame.
        /// </summary>
        internal const float Step = 1f / 60f;
        internal static double s_Time, s_Unscaled;
        internal static int s_Frame;
        static float s_Scale = 1f;

        public static float timeScale { get => s_Scale; set => s_Scale = Math.Max(0f, value); }
        public static float deltaTime => Step * s_Scale;
        public static float unscaledDeltaTime => Step;
        /// <summary>
        /// fixedDeltaTime is fixed at 1/60 here and has no setter. Unity's defaults to 0.02 and can
        /// be set.
        /// </summary>
        public static float fixedDeltaTime => Step;
        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_Unscaled;
        public static int frameCount => s_Frame;

        internal static void Advance()
        {
            s_Time += Step * s_Scale;
            s_Unscaled += Step;
            s_Frame++;
        }
        internal static void Reset()
        {
            s_Time = s_Unscaled = 0;
            s_Frame = 0;
            s_Scale = 1f;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal string m_MethodName;
        internal object m_Wait;
        internal int m_Frame, m_Phase;
        internal double m_Until;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        public virtual bool isDone => m_Done;
        public virtual float progress => m_Progress;
        public bool allowSceneActivation { get; set; } = true;
        internal void Complete()
        {
            m_Done = true;
            m_Progress = 1f;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int m_Handle;
        internal string m_Name;
        public string name => m_Name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => EngineLoop.s_Active;
        public static void LoadScene(string sceneName) => EngineLoop.RequestLoad(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineLoop.RequestLoadAsync(sceneName);
    }
}
