// Stand-in for Unity's UnityEngine.Animator and its controller asset: no pose is animated; the state
// machine runs so that triggers, state lengths, animation events and StateMachineBehaviours happen as
// the game expects. With no controller, nothing happens (as in Unity).
//
// Controller asset (see AssetLoader.cs for the file format):
//   {"$type": "RuntimeAnimatorController", "name": "LoadingScreen",
//    "defaultState": "Hidden",                               (default: the first state)
//    "states": [
//      {"name": "Hidden", "length": 1, "loop": true},
//      {"name": "Intro", "length": 0.5, "next": "Idle",      ("next": the state entered when the clip ends)
//       "events": [{"time": 0.5, "functionName": "TriggerEvent", "stringParameter": "IntroDone"}],
//       "behaviours": [{"$type": "CameraShakeCaller", ...}]},   (StateMachineBehaviours, inline)
//      {"name": "Idle", "length": 1, "loop": true},
//      {"name": "Outro", "length": 0.5, "next": "Hidden",
//       "events": [{"time": 0.5, "functionName": "TriggerEvent", "stringParameter": "OutroDone"}]}],
//    "transitions": [{"trigger": "Intro", "to": "Intro"},    (from any state)
//                    {"from": "Idle", "trigger": "Outro", "to": "Outro"}],
//    "parameters": [{"name": "Speed", "type": "Float"}]}     (optional: triggers of the transitions are added)
// An event fires when the state's time passes its "time" (clamped to the length); it is sent, as
// SendMessage does, to every component of the Animator's GameObject that has a method of that name, with
// the argument its parameter type asks for (string, int, float, Object or AnimationEvent) or none.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }

    [Serializable]
    public class AnimatorControllerParameter
    {
        public string m_Name = "";
        public AnimatorControllerParameterType m_Type = AnimatorControllerParameterType.Trigger;
        public float m_DefaultFloat;
        public int m_DefaultInt;
        public bool m_DefaultBool;

        public string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public int nameHash
        {
            get { return Animator.StringToHash(m_Name); }
        }

        public AnimatorControllerParameterType type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public float defaultFloat
        {
            get { return m_DefaultFloat; }
            set { m_DefaultFloat = value; }
        }

        public int defaultInt
        {
            get { return m_DefaultInt; }
            set { m_DefaultInt = value; }
        }

        public bool defaultBool
        {
            get { return m_DefaultBool; }
            set { m_DefaultBool = value; }
        }
    }

    [Serializable]
    public sealed class AnimationEvent
    {
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public string functionName = "";
        public float time;
        public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;

        public AnimatorStateInfo animatorStateInfo { get; internal set; }
    }

    /// <summary>A state of the controller asset: a clip length, its events and its behaviours.</summary>
    [Serializable]
    public class AnimatorControllerState
    {
        public string name = "";
        public string tag = "";
        public float length = 1f;
        public float speed = 1f;
        public bool loop;
        public string next = "";
        public AnimationEvent[] events = new AnimationEvent[0];
        public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
    }

    /// <summary>A transition of the controller asset: its trigger moves "from" (empty: any state) "to".</summary>
    [Serializable]
    public class AnimatorControllerTransition
    {
        public string from = "";
        public string trigger = "";
        public string to = "";
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] internal string defaultState = "";
        [SerializeField] internal AnimatorControllerState[] states = new AnimatorControllerState[0];
        [SerializeField] internal AnimatorControllerTransition[] transitions = new AnimatorControllerTransition[0];
        [SerializeField] internal AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];

        protected RuntimeAnimatorController()
        {
        }

        internal AnimatorControllerState FindState(string stateName)
        {
            foreach (AnimatorControllerState s in states)
            {
                if (s.name == stateName || Animator.StringToHash(s.name) == Animator.StringToHash(stateName ?? ""))
                {
                    return s;
                }
            }
            return null;
        }

        internal AnimatorControllerState FindState(int hash)
        {
            foreach (AnimatorControllerState s in states)
            {
                if (Animator.StringToHash(s.name) == hash)
                {
                    return s;
                }
            }
            return null;
        }

        internal AnimatorControllerState DefaultState
        {
            get
            {
                AnimatorControllerState s = FindState(defaultState);
                return s ?? (states.Length > 0 ? states[0] : null);
            }
        }

        /// <summary>The declared parameters, plus a Trigger parameter for each transition trigger not declared.</summary>
        internal List<AnimatorControllerParameter> AllParameters()
        {
            List<AnimatorControllerParameter> all = new List<AnimatorControllerParameter>(parameters);
            foreach (AnimatorControllerTransition t in transitions)
            {
                if (!string.IsNullOrEmpty(t.trigger) && !all.Exists(p => p.name == t.trigger))
                {
                    all.Add(new AnimatorControllerParameter { name = t.trigger, type = AnimatorControllerParameterType.Trigger });
                }
            }
            return all;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal string stateTag;
        internal float stateLength;
        internal float stateTime;
        internal float stateSpeed;
        internal bool stateLoop;

        public float length
        {
            get { return stateLength; }
        }

        /// <summary>
        /// Looping states wrap stateTime back below the length in Advance, so this stays below 1
        /// for them, unlike Unity, whose integer part counts the completed loops.
        /// </summary>
        public float normalizedTime
        {
            get { return stateLength > 0f ? stateTime / stateLength : 1f; }
        }

        public float speed
        {
            get { return stateSpeed; }
        }

        /// <summary>
        /// Always 1 in this stub, unlike Unity, which reports the value of the state's speed
        /// multiplier parameter.
        /// </summary>
        public float speedMultiplier
        {
            get { return 1f; }
        }

        public bool loop
        {
            get { return stateLoop; }
        }

        public int shortNameHash
        {
            get { return Animator.StringToHash(stateName ?? ""); }
        }

        public int fullPathHash
        {
            get { return Animator.StringToHash("Base Layer." + (stateName ?? "")); }
        }

        public int nameHash
        {
            get { return fullPathHash; }
        }

        public int tagHash
        {
            get { return Animator.StringToHash(stateTag ?? ""); }
        }

        public bool IsName(string name)
        {
            return name == stateName || name == "Base Layer." + stateName;
        }

        public bool IsTag(string tag)
        {
            return tag == stateTag;
        }
    }

    public struct AnimatorClipInfo
    {
        public float weight
        {
            get { return 1f; }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        /// <summary>
        /// OnStateMove and OnStateIK are never called by this stub, unlike Unity, which calls them
        /// during root motion and IK passes; OnStateMachineEnter and OnStateMachineExit are never
        /// called either.
        /// </summary>
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public class Animator : Behaviour
    {
        private static readonly List<Animator> playing = new List<Animator>();

        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;
        [SerializeField] private AnimatorUpdateMode m_UpdateMode = AnimatorUpdateMode.Normal;
        [SerializeField] private AnimatorCullingMode m_CullingMode = AnimatorCullingMode.AlwaysAnimate;
        [SerializeField] private bool m_ApplyRootMotion;

        [NonSerialized] private AnimatorControllerState current;
        [NonSerialized] private float stateTime;
        [NonSerialized] private string pendingPlay;
        [NonSerialized] private float pendingPlayTime;
        [NonSerialized] private Dictionary<string, object> values = new Dictionary<string, object>();
        [NonSerialized] private Dictionary<AnimatorControllerState, StateMachineBehaviour[]> behaviourCopies = new Dictionary<AnimatorControllerState, StateMachineBehaviour[]>();

        static Animator()
        {
            EngineLoop.AnimationStep += StepAll;
            EngineLoop.Resetting += () => playing.Clear();
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                Rebind();
            }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        /// <summary>
        /// AnimatePhysics is treated like Normal and stepped with Time.deltaTime in the animation
        /// step, unlike Unity, which updates such Animators in the physics loop.
        /// </summary>
        public AnimatorUpdateMode updateMode
        {
            get { return m_UpdateMode; }
            set { m_UpdateMode = value; }
        }

        /// <summary>
        /// Stored only: StepAll steps every enabled Animator whatever its culling mode, unlike
        /// Unity, where CullCompletely stops updates while the renderers are not visible.
        /// </summary>
        public AnimatorCullingMode cullingMode
        {
            get { return m_CullingMode; }
            set { m_CullingMode = value; }
        }

        public bool applyRootMotion
        {
            get { return m_ApplyRootMotion; }
            set { m_ApplyRootMotion = value; }
        }

        public bool keepAnimatorControllerStateOnDisable { get; set; }

        public bool isInitialized
        {
            get { return m_Controller != null && current != null; }
        }

        public bool hasBoundPlayables
        {
            get { return m_Controller != null; }
        }

        public int layerCount
        {
            get { return m_Controller == null ? 0 : 1; }
        }

        private void OnEnable()
        {
            if (!playing.Contains(this))
            {
                playing.Add(this);
            }
        }

        private void OnDisable()
        {
            playing.Remove(this);
            if (!keepAnimatorControllerStateOnDisable)
            {
                Rebind();
            }
        }

        private void OnDestroy()
        {
            playing.Remove(this);
        }

        /// <summary>Back to the default state with the parameters at their defaults.</summary>
        public void Rebind()
        {
            current = null;
            stateTime = 0f;
            pendingPlay = null;
            values.Clear();
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (char ch in name)
            {
                crc ^= (byte)ch;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return (int)~crc;
        }

        // ---- parameters ----

        public AnimatorControllerParameter[] parameters
        {
            get { return m_Controller == null ? new AnimatorControllerParameter[0] : m_Controller.AllParameters().ToArray(); }
        }

        public int parameterCount
        {
            get { return parameters.Length; }
        }

        public AnimatorControllerParameter GetParameter(int index)
        {
            return parameters[index];
        }

        private AnimatorControllerParameter FindParameter(string name)
        {
            if (m_Controller == null)
            {
                return null;
            }
            return m_Controller.AllParameters().Find(p => p.name == name);
        }

        private AnimatorControllerParameter FindParameter(int hash)
        {
            if (m_Controller == null)
            {
                return null;
            }
            return m_Controller.AllParameters().Find(p => p.nameHash == hash);
        }

        private object Get(AnimatorControllerParameter p)
        {
            if (p == null)
            {
                return null;
            }
            object v;
            if (values.TryGetValue(p.name, out v))
            {
                return v;
            }
            switch (p.type)
            {
                case AnimatorControllerParameterType.Float: return p.defaultFloat;
                case AnimatorControllerParameterType.Int: return p.defaultInt;
                case AnimatorControllerParameterType.Bool: return p.defaultBool;
                default: return false;
            }
        }

        private void Set(AnimatorControllerParameter p, object value)
        {
            if (p != null)
            {
                values[p.name] = value;
            }
        }

        public void SetTrigger(string name) { Set(FindParameter(name), true); }
        public void SetTrigger(int id) { Set(FindParameter(id), true); }
        public void ResetTrigger(string name) { Set(FindParameter(name), false); }
        public void ResetTrigger(int id) { Set(FindParameter(id), false); }
        public void SetBool(string name, bool value) { Set(FindParameter(name), value); }
        public void SetBool(int id, bool value) { Set(FindParameter(id), value); }
        public bool GetBool(string name) { return Get(FindParameter(name)) is bool b && b; }
        public bool GetBool(int id) { return Get(FindParameter(id)) is bool b && b; }
        public void SetFloat(string name, float value) { Set(FindParameter(name), value); }
        public void SetFloat(int id, float value) { Set(FindParameter(id), value); }
        /// <summary>
        /// dampTime and deltaTime are ignored and the value is set at once, unlike Unity, which
        /// moves the parameter toward the target over the damping time.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return Get(FindParameter(name)) is float f ? f : 0f; }
        public float GetFloat(int id) { return Get(FindParameter(id)) is float f ? f : 0f; }
        public void SetInteger(string name, int value) { Set(FindParameter(name), value); }
        public void SetInteger(int id, int value) { Set(FindParameter(id), value); }
        public int GetInteger(string name) { return Get(FindParameter(name)) is int i ? i : 0; }
        public int GetInteger(int id) { return Get(FindParameter(id)) is int i ? i : 0; }

        private bool IsTriggerSet(string name)
        {
            object v;
            return values.TryGetValue(name, out v) && v is bool && (bool)v;
        }

        // ---- states ----

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (m_Controller == null || m_Controller.FindState(stateName) == null)
            {
                Debug.LogWarning("Animator.Play: state could not be found: " + stateName);
                return;
            }
            pendingPlay = stateName;
            pendingPlayTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            AnimatorControllerState s = m_Controller == null ? null : m_Controller.FindState(stateNameHash);
            if (s != null)
            {
                Play(s.name, layer, normalizedTime);
            }
        }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }

        /// <summary>
        /// The transition duration is ignored and the state is entered at the next step with no
        /// blending, unlike Unity, which fades between the two states over that duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer); }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { Play(stateName); }

        public bool HasState(int layerIndex, int stateID)
        {
            return m_Controller != null && m_Controller.FindState(stateID) != null;
        }

        /// <summary>
        /// Always false in this stub, since Play and CrossFade switch state at once, unlike Unity,
        /// which reports true while a transition blends two states.
        /// </summary>
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null && m_Controller != null)
            {
                AnimatorControllerState s = m_Controller.DefaultState;
                return s == null ? new AnimatorStateInfo() : Info(s, 0f);
            }
            return current == null ? new AnimatorStateInfo() : Info(current, stateTime);
        }

        /// <summary>
        /// Always an empty state info in this stub, because no transition is ever in progress,
        /// unlike Unity, which gives the target state during a blend.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        /// <summary>
        /// The returned clip info carries only a weight of 1 and no clip, unlike Unity, whose clip
        /// info names the playing clip and its blend weight.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return current == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo() };
        }

        public string GetLayerName(int layerIndex)
        {
            return "Base Layer";
        }

        public float GetLayerWeight(int layerIndex)
        {
            return 1f;
        }

        /// <summary>
        /// The weight is discarded and GetLayerWeight always gives 1, unlike Unity, which stores a
        /// weight for each layer above the base one.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight)
        {
        }

        private static AnimatorStateInfo Info(AnimatorControllerState s, float time)
        {
            return new AnimatorStateInfo
            {
                stateName = s.name,
                stateTag = s.tag,
                stateLength = s.length,
                stateTime = time,
                stateSpeed = s.speed,
                stateLoop = s.loop
            };
        }

        // ---- the frame step ----

        private static void StepAll()
        {
            foreach (Animator a in playing.ToArray())
            {
                if (!a.destroyed && a.isActiveAndEnabled)
                {
                    a.Update(a.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
                }
            }
        }

        /// <summary>Runs the state machine by deltaTime seconds: transitions, time, events, behaviours.</summary>
        public void Update(float deltaTime)
        {
            if (m_Controller == null)
            {
                return;
            }
            if (current == null)
            {
                AnimatorControllerState start = m_Controller.DefaultState;
                if (start == null)
                {
                    return;
                }
                Enter(start, 0f);
            }
            if (pendingPlay != null)
            {
                AnimatorControllerState s = m_Controller.FindState(pendingPlay);
                pendingPlay = null;
                Exit();
                Enter(s, pendingPlayTime * s.length);
            }
            foreach (AnimatorControllerTransition t in m_Controller.transitions)
            {
                bool fromHere = string.IsNullOrEmpty(t.from) || t.from == "*" || t.from == "Any State" || t.from == current.name;
                if (fromHere && IsTriggerSet(t.trigger))
                {
                    AnimatorControllerState target = m_Controller.FindState(t.to);
                    values[t.trigger] = false;
                    if (target != null)
                    {
                        Exit();
                        Enter(target, 0f);
                    }
                    break;
                }
            }
            Advance(deltaTime * m_Speed);
        }

        private void Advance(float dt, int hops = 0)
        {
            AnimatorControllerState state = current;
            float before = stateTime;
            float length = Math.Max(state.length, 0f);
            stateTime += dt * state.speed;
            foreach (StateMachineBehaviour b in BehavioursOf(state))
            {
                b.OnStateUpdate(this, Info(state, stateTime), 0);
                if (current != state)
                {
                    return;
                }
            }
            FireEvents(state, before, Math.Min(stateTime, length));
            if (current != state || stateTime < length)
            {
                return;
            }
            if (state.loop && length > 0f)
            {
                while (stateTime >= length && current == state)
                {
                    stateTime -= length;
                    FireEvents(state, -1f, Math.Min(stateTime, length));
                }
            }
            else if (!string.IsNullOrEmpty(state.next))
            {
                AnimatorControllerState next = m_Controller.FindState(state.next);
                if (next != null)
                {
                    float rest = stateTime - length;
                    Exit();
                    Enter(next, 0f);
                    if (rest > 0f && next != state && hops < 8)
                    {
                        Advance(rest / Math.Max(state.speed, 0.0001f), hops + 1);
                    }
                }
            }
        }

        private void Enter(AnimatorControllerState state, float time)
        {
            current = state;
            stateTime = time;
            foreach (StateMachineBehaviour b in BehavioursOf(state))
            {
                b.OnStateEnter(this, Info(state, stateTime), 0);
            }
            if (time <= 0f)
            {
                FireEvents(state, -1f, 0f);
            }
        }

        private void Exit()
        {
            AnimatorControllerState state = current;
            if (state == null)
            {
                return;
            }
            foreach (StateMachineBehaviour b in BehavioursOf(state))
            {
                b.OnStateExit(this, Info(state, stateTime), 0);
            }
        }

        /// <summary>Each Animator gets its own copies of a state's behaviours, as in Unity.</summary>
        private StateMachineBehaviour[] BehavioursOf(AnimatorControllerState state)
        {
            StateMachineBehaviour[] copies;
            if (!behaviourCopies.TryGetValue(state, out copies))
            {
                copies = new StateMachineBehaviour[state.behaviours == null ? 0 : state.behaviours.Length];
                for (int i = 0; i < copies.Length; i++)
                {
                    copies[i] = state.behaviours[i] == null ? null : Instantiate(state.behaviours[i]);
                }
                copies = Array.FindAll(copies, b => b != null);
                behaviourCopies[state] = copies;
            }
            return copies;
        }

        /// <summary>Fires the events whose time lies in (from, to].</summary>
        private void FireEvents(AnimatorControllerState state, float from, float to)
        {
            if (state.events == null)
            {
                return;
            }
            float length = Math.Max(state.length, 0f);
            foreach (AnimationEvent e in state.events)
            {
                float t = Math.Min(e.time, length);
                if (t > from && t <= to)
                {
                    e.animatorStateInfo = Info(state, stateTime);
                    Dispatch(e);
                    if (destroyed || current != state)
                    {
                        return;
                    }
                }
            }
        }

        private void Dispatch(AnimationEvent e)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            bool received = false;
            foreach (Component c in gameObject.GetComponents<Behaviour>())
            {
                for (Type t = c.GetType(); t != null && t != typeof(object); t = t.BaseType)
                {
                    MethodInfo found = null;
                    foreach (MethodInfo m in t.GetMethods(flags))
                    {
                        if (m.Name == e.functionName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        {
                            found = m;
                            break;
                        }
                    }
                    if (found == null)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = found.GetParameters();
                    object[] args = null;
                    if (ps.Length == 1)
                    {
                        Type p = ps[0].ParameterType;
                        if (p == typeof(string)) args = new object[] { e.stringParameter };
                        else if (p == typeof(int)) args = new object[] { e.intParameter };
                        else if (p == typeof(float)) args = new object[] { e.floatParameter };
                        else if (p == typeof(bool)) args = new object[] { e.intParameter != 0 };
                        else if (p == typeof(AnimationEvent)) args = new object[] { e };
                        else if (p.IsEnum) args = new object[] { Enum.ToObject(p, e.intParameter) };
                        else if (typeof(Object).IsAssignableFrom(p)) args = new object[] { p.IsInstanceOfType(e.objectReferenceParameter) ? e.objectReferenceParameter : null };
                        else break;
                    }
                    Messages.Invoke(found, c, args);
                    received = true;
                    break;
                }
            }
            if (!received && e.messageOptions == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("AnimationEvent '" + e.functionName + "' on animated object '" + name + "' has no receiver!");
            }
        }
    }

    /// <summary>The legacy Animation component: Play only records that it plays.</summary>
    public class Animation : Behaviour
    {
        [SerializeField] private bool m_PlayAutomatically = true;
        [NonSerialized] private bool playingValue;

        public bool playAutomatically
        {
            get { return m_PlayAutomatically; }
            set { m_PlayAutomatically = value; }
        }

        public bool isPlaying
        {
            get { return playingValue; }
        }

        /// <summary>
        /// Only sets a flag: nothing is animated and isPlaying stays true until Stop, unlike Unity,
        /// where it turns false when the clip ends and Play returns false when there is no clip to
        /// play.
        /// </summary>
        public bool Play()
        {
            playingValue = true;
            return true;
        }

        /// <summary>
        /// The clip name is ignored and this always returns true, unlike Unity, which returns false
        /// for a clip the component does not have.
        /// </summary>
        public bool Play(string animation)
        {
            return Play();
        }

        public void Stop()
        {
            playingValue = false;
        }
    }
}
