// Stands in for the Unity engine's Component, Behaviour and MonoBehaviour (messages, coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken, enabledCalled, started;
        internal virtual bool isOn => true;

        public Component() { }
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public override string name { get => gameObject?.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool on = true;
        internal override bool isOn => on;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (awoken && gameObject.activeInHierarchy) PlayerLoop.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => PlayerLoop.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => PlayerLoop.StopCoroutines(this, c => c.routine == routine);
        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => PlayerLoop.CancelInvokes(this, methodName);
        public bool IsInvoking(string methodName) => PlayerLoop.IsInvoking(this, methodName);
    }

    public class YieldInstruction { }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, atEndOfFrame;
        internal object waitOn;
        internal int waitFrame;
        internal float waitUntil;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Yielding one waits until isDone. Scene loads and web requests derive from it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        volatile bool finished;
        public virtual bool isDone => finished;
        public virtual float progress { get; protected set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }
        Action<AsyncOperation> onCompleted;

        /// <summary>For the code that drives the operation (any thread): marks it done.</summary>
        protected internal void MarkDone() { progress = 1; finished = true; }
        /// <summary>For the code that drives the operation (main thread): raises completed once.</summary>
        protected internal void RaiseCompleted()
        {
            var handlers = onCompleted; onCompleted = null;
            handlers?.Invoke(this);
        }
        internal void Finish() { MarkDone(); RaiseCompleted(); }
        internal void SetProgress(float p) => progress = p;
    }
}
