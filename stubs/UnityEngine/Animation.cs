// Stand-in for Unity's Animator (a state machine given by the host as a RuntimeAnimatorController:
// states with a length, looping and clip events; triggers lead to states), the legacy Animation
// component and ParticleSystem (plays for main.duration unless main.loop). Clip events call their
// named method with their int on every MonoBehaviour of the object, as Unity's animation events do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class AnimatorState
    {
        public string name;
        public float length = 1;
        public bool loop;
        /// <summary>The state entered when a non-looping state ends (null: it stays).</summary>
        public string next;
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    public class AnimatorTransition
    {
        public string trigger;
        /// <summary>The state it leaves from; null for any state.</summary>
        public string from;
        public string to;
    }

    /// <summary>An asset: the states (the first is the default) and the trigger transitions.</summary>
    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorState> states = new List<AnimatorState>();
        public List<AnimatorTransition> transitions = new List<AnimatorTransition>();
        internal AnimatorState Get(string name) { return states.Find(s => s.name == name); }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) { return stateName == name; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        /// <summary>Host side: told the name of every state entered.</summary>
        public event Action<string> onStateEntered;

        AnimatorState current;
        float stateTime;
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) { triggers.Add(name); }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            if (runtimeAnimatorController == null) return;
            var s = runtimeAnimatorController.Get(stateName);
            if (s == null) return;
            Enter(s, normalizedTime * s.length);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Ensure();
            return new AnimatorStateInfo { stateName = current != null ? current.name : null };
        }

        void Ensure()
        {
            if (current == null && runtimeAnimatorController != null && runtimeAnimatorController.states.Count > 0)
                Enter(runtimeAnimatorController.states[0], 0);
        }

        void Enter(AnimatorState s, float time)
        {
            current = s;
            stateTime = time;
            if (onStateEntered != null) onStateEntered(s.name);
        }

        /// <summary>Enabling rebinds the animator: default state, no triggers left.</summary>
        internal override void EngineEnable()
        {
            current = null;
            triggers.Clear();
        }

        internal override void EngineUpdate(float dt)
        {
            if (!enabled || runtimeAnimatorController == null) return;
            Ensure();
            if (current == null) return;
            foreach (var tr in runtimeAnimatorController.transitions)
            {
                if (!triggers.Contains(tr.trigger) || (tr.from != null && tr.from != current.name)) continue;
                var to = runtimeAnimatorController.Get(tr.to);
                if (to == null) continue;
                triggers.Remove(tr.trigger);
                Enter(to, 0);
                break;
            }
            var state = current;
            float from = stateTime, to_ = stateTime + dt * speed;
            stateTime = to_;
            FireEvents(state, from, to_);
            if (current != state) return;
            if (state.length > 0 && stateTime >= state.length)
            {
                if (state.loop) stateTime %= state.length;
                else if (state.next != null) Enter(runtimeAnimatorController.Get(state.next), 0);
                else stateTime = state.length;
            }
        }

        /// <summary>Events whose time falls in (from, to], once per loop crossed.</summary>
        void FireEvents(AnimatorState state, float from, float to)
        {
            if (state.length <= 0 || state.events.Count == 0) return;
            if (!state.loop) { from = Math.Min(from, state.length); to = Math.Min(to, state.length); }
            int first = (int)Math.Floor(from / state.length);
            int last = (int)Math.Floor(to / state.length);
            for (int loop = first; loop <= last; loop++)
                foreach (var e in state.events)
                {
                    float t = loop * state.length + e.time;
                    if ((t > from || (from == 0 && t == 0)) && t <= to && current == state && gameObject.activeInHierarchy)
                        SendEvent(e);
                }
        }

        void SendEvent(AnimationEvent e)
        {
            foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
                Lifecycle.Send(mb, e.functionName, e.intParameter);
        }
    }

    public class Animation : Behaviour
    {
        public WrapMode wrapMode;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play always returns true and isPlaying stays true until Stop, since no clip ever runs or
        /// ends and wrapMode has no effect; Unity returns false when there is no clip to play and
        /// clears isPlaying when a clip that does not loop finishes.
        /// </summary>
        public bool Play() { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] internal bool m_Loop;
        [SerializeField] internal float m_Duration = 5;
        [SerializeField] bool m_PlayOnAwake = true;
        bool playing;
        float elapsed;

        /// <summary>Writes through to its system, as Unity's modules do.</summary>
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isPlaying { get { return playing; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) { ps.playing = true; ps.elapsed = 0; }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) ps.playing = false;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        internal override void EngineEnable() { if (m_PlayOnAwake) { playing = true; elapsed = 0; } }
        internal override void EngineDisable() { playing = false; }
        internal override void EngineUpdate(float dt)
        {
            if (!playing) return;
            elapsed += dt;
            if (!m_Loop && elapsed >= m_Duration) playing = false;
        }
    }
}
