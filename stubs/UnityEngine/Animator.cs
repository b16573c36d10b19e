// Stand-in for the Unity engine's Animator: parameters and a small state machine given by the host, advancing with the frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>One state: how long it plays, and whether it loops or moves on to another state when it ends.</summary>
    public class AnimatorControllerState
    {
        public string name;
        public float length = 1f;
        public bool loop;
        public string next;
    }

    /// <summary>
    /// Leads from a state (null: from any other state) to another when a parameter holds a value:
    /// a bool equal to value, a float above value, or a trigger that is set (value null; it is consumed).
    /// </summary>
    public class AnimatorControllerTransition
    {
        public string from;
        public string parameter;
        public object value;
        public string to;
    }

    /// <summary>The state machine that the host gives an Animator (Animator.runtimeAnimatorController); one layer.</summary>
    public class RuntimeAnimatorController : Object
    {
        public string defaultState;
        public List<AnimatorControllerState> states = new List<AnimatorControllerState>();
        public List<AnimatorControllerTransition> transitions = new List<AnimatorControllerTransition>();

        public RuntimeAnimatorController(string defaultState) { this.defaultState = defaultState; }

        public RuntimeAnimatorController State(string name, float length, bool loop = false, string next = null)
        {
            states.Add(new AnimatorControllerState { name = name, length = length, loop = loop, next = next });
            return this;
        }

        public RuntimeAnimatorController Transition(string from, string parameter, object value, string to)
        {
            transitions.Add(new AnimatorControllerTransition { from = from, parameter = parameter, value = value, to = to });
            return this;
        }

        internal AnimatorControllerState Find(string name)
        {
            return states.FirstOrDefault(s => s.name == name) ?? new AnimatorControllerState { name = name, loop = true };
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return this.name == name; }
    }

    /// <summary>
    /// Advances once a frame (before Update) while enabled on an active object: a transition whose
    /// condition holds enters its state at time 0; otherwise the state's time grows by deltaTime
    /// and a non-looping state with a next state moves on once it has played through. normalizedTime = time / length, not clamped.
    /// Without a controller the state is "Default" and only its time advances.
    /// </summary>
    public class Animator : Behaviour
    {
        static Animator() { PlayerLoop.BeforeUpdate += TickAll; }

        [SerializeField] RuntimeAnimatorController m_Controller;
        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; current = null; } }

        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<string> triggers = new HashSet<string>();
        AnimatorControllerState current;
        float time;

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetTrigger(string name) { triggers.Add(name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorControllerState s = State;
            return new AnimatorStateInfo { name = s.name, normalizedTime = time / Math.Max(s.length, 0.001f) };
        }

        AnimatorControllerState State
        {
            get { return current ??= m_Controller != null ? m_Controller.Find(m_Controller.defaultState) : new AnimatorControllerState { name = "Default", loop = true }; }
        }

        void Enter(string name)
        {
            current = m_Controller.Find(name);
            time = 0;
        }

        static void TickAll()
        {
            foreach (Animator a in FindObjectsOfType<Animator>())
                if (a.enabled) a.Tick(Time.deltaTime);
        }

        void Tick(float dt)
        {
            AnimatorControllerState s = State;
            var t = m_Controller?.transitions.FirstOrDefault(x => (x.from == null ? x.to != s.name : x.from == s.name) && Holds(x));
            if (t != null)
            {
                if (t.value == null) triggers.Remove(t.parameter);
                Enter(t.to);
                return;
            }
            time += dt;
            if (!s.loop && s.next != null && time >= s.length) Enter(s.next);
        }

        bool Holds(AnimatorControllerTransition t)
        {
            if (t.value == null) return triggers.Contains(t.parameter);
            parameters.TryGetValue(t.parameter, out object v);
            if (t.value is bool b) return (v is bool vb && vb) == b;
            return (v is float vf ? vf : 0f) > Convert.ToSingle(t.value);
        }
    }
}
