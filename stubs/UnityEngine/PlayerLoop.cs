// Stands in for the Unity engine's player loop: one call runs one frame (messages, coroutines, Invoke, await continuations, Destroy).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static event Action BeforeUpdate;
        internal static event Action EndOfFrame;

        internal static readonly List<Component> live = new List<Component>();
        static readonly List<Component> starting = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static MainThreadContext context = new MainThreadContext();
        static float fixedClock;

        class Timer { public MonoBehaviour owner; public string method; public float due, repeat; }

        /// <summary>Runs one frame of the game, deltaTime seconds after the last one.</summary>
        public static void RunFrame(float deltaTime)
        {
            InstallContext();
            SceneManager.Step();
            // Advance uses the delta as given and never clamps a long frame; Unity caps deltaTime
            // at Time.maximumDeltaTime.
            Time.Advance(deltaTime);
            context.Pump();
            RunStarts();
            fixedClock += Time.deltaTime;
            // At most ten FixedUpdate steps run in one frame, and any fixed time left over carries
            // into the next frame; Unity limits this catch-up through Time.maximumDeltaTime rather
            // than by counting steps.
            for (int steps = 0; fixedClock >= Time.fixedDeltaTime && steps < 10; steps++)
            {
                fixedClock -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Time.inFixedStep = false;
            }
            BeforeUpdate?.Invoke();
            RunStarts();
            Broadcast("Update");
            RunCoroutines(false);
            RunTimers();
            Broadcast("LateUpdate");
            RunCoroutines(true);
            EndOfFrame?.Invoke();
            foreach (var o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            SceneManager.Step();
        }

        /// <summary>Destroys every object (also the kept and the prefabs) and clears all engine state; for tests between runs.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            GameObject.all.Clear(); live.Clear(); starting.Clear(); coroutines.Clear(); timers.Clear(); destroyQueue.Clear();
            fixedClock = 0;
            context = new MainThreadContext();
            InstallContext();
            Time.Reset();
            SceneManager.Reset();
            Application.Reset();
        }

        static void InstallContext()
        {
            context.mainThread = Thread.CurrentThread;
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo Find(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
            return methods[(type, name, argCount)] = m;
        }

        /// <summary>Calls a message or method by name (private too); exceptions are logged as Unity does.</summary>
        internal static object Call(Component c, string name, params object[] args)
        {
            var m = Find(c.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        static void Broadcast(string message, params object[] args)
        {
            foreach (var c in live.ToArray())
                if (c.started && c.enabledCalled && !c.destroyed && Find(c.GetType(), message, args.Length) != null) Call(c, message, args);
        }

        internal static void Awaken(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            if (c.isOn && !c.enabledCalled && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.enabledCalled = true;
                Call(c, "OnEnable");
                if (!c.started) starting.Add(c);
            }
        }

        static void Disable(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Call(c, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled) Awaken(b); else Disable(b);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now) Activate(go);
            else if (wasActive && !now) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (go.activeInHierarchy) Awaken(c);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        static void RunStarts()
        {
            for (int round = 0; starting.Count > 0 && round < 100; round++)
            {
                var batch = starting.ToArray();
                starting.Clear();
                foreach (var c in batch)
                {
                    if (c.started || c.destroyed || !c.enabledCalled) continue;
                    c.started = true;
                    if (Find(c.GetType(), "OnApplicationPause", 1) != null) Call(c, "OnApplicationPause", false);
                    if (Call(c, "Start") is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
                }
            }
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.transform.Detach();
                go.destroyed = true;
                GameObject.all.Remove(go);
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Disable(c);
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            live.Remove(c);
            if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); CancelInvokes(mb, null); }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"{owner.name} is not active: its coroutine does not start");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner && which(c)).ToArray()) { co.done = true; coroutines.Remove(co); }
        }

        static void Step(Coroutine co)
        {
            if (co.done) return;
            bool more = false;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); }
            if (!more || co.done)
            {
                co.done = true;
                coroutines.Remove(co);
                foreach (var waiting in coroutines.Where(c => c.waitOn == co).ToArray()) Step(waiting);
                return;
            }
            object y = co.routine.Current;
            co.waitOn = null; co.waitUntil = 0; co.atEndOfFrame = false; co.waitFrame = Time.frameCount;
            // Only the yield types matched below change the wait. Any other value,
            // WaitForFixedUpdate included, resumes on the next frame after Update; Unity resumes a
            // WaitForFixedUpdate after the next FixedUpdate.
            switch (y)
            {
                case WaitForSeconds w: co.waitUntil = Time.time + w.seconds; break;
                case WaitForEndOfFrame _: co.atEndOfFrame = true; break;
                case Coroutine c: co.waitOn = c; break;
                case AsyncOperation op: co.waitOn = op; break;
                case IEnumerator nested: co.waitOn = StartCoroutine(co.owner, nested); break;
            }
        }

        static bool Ready(Coroutine co) => co.waitOn switch
        {
            Coroutine c => c.done,
            AsyncOperation op => op.isDone,
            _ => Time.frameCount > co.waitFrame && Time.time >= co.waitUntil,
        };

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.atEndOfFrame != endOfFrame || (!endOfFrame && !Ready(co))) continue;
                co.atEndOfFrame = false;
                Step(co);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            timers.Add(new Timer { owner = owner, method = method, due = Time.time + time, repeat = repeat });

        internal static void CancelInvokes(MonoBehaviour owner, string method) =>
            timers.RemoveAll(t => t.owner == owner && t.method == method);

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            timers.Any(t => t.owner == owner && t.method == method);

        static void RunTimers()
        {
            foreach (var t in timers.ToArray())
            {
                if (t.due > Time.time || !timers.Contains(t)) continue;
                if (t.repeat > 0) t.due += t.repeat; else timers.Remove(t);
                // When the method cannot be found, Call returns null and nothing is reported;
                // Unity logs an error for an Invoke whose method cannot be called.
                if (t.owner) Call(t.owner, t.method);
            }
        }

        /// <summary>The main thread's SynchronizationContext: awaits resume here, run once a frame.</summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            internal Thread mainThread;

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == mainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
            public override SynchronizationContext CreateCopy() => this;

            internal void Pump()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var work); n--)
                {
                    try { work.Item1(work.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get => inFixedStep ? fixedDeltaTime : scaledDelta; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        /// <summary>
        /// Inside FixedUpdate this still gives the frame's clock; Unity returns Time.fixedTime
        /// there.
        /// </summary>
        public static float time => (float)clock;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;

        static float scaledDelta;
        static double clock;
        internal static bool inFixedStep;

        internal static void Advance(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            scaledDelta = delta * timeScale;
            smoothDeltaTime = frameCount == 1 ? scaledDelta : smoothDeltaTime + (scaledDelta - smoothDeltaTime) * 0.2f;
            clock += scaledDelta;
        }

        internal static void Reset()
        {
            frameCount = 0; unscaledDeltaTime = scaledDelta = smoothDeltaTime = 0; clock = 0;
            timeScale = 1; fixedDeltaTime = 0.02f; inFixedStep = false;
        }
    }
}
