// Stand-in for UnityEditor.Animations (AnimatorController, its layers, state machines, states and transitions) and AnimationUtility:
// plain editable data that the stand-in Animator runs, and curve bindings read from and written to AnimationClip.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor.Animations
{
    public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }
    public enum AnimatorLayerBlendingMode { Override, Additive }

    [Serializable]
    public struct AnimatorCondition
    {
        [SerializeField] AnimatorConditionMode m_ConditionMode;
        [SerializeField] string m_ConditionEvent;
        [SerializeField] float m_EventTreshold;
        public AnimatorConditionMode mode { get => m_ConditionMode; set => m_ConditionMode = value; }
        public string parameter { get => m_ConditionEvent; set => m_ConditionEvent = value; }
        public float threshold { get => m_EventTreshold; set => m_EventTreshold = value; }
    }

    public class AnimatorTransitionBase : Object
    {
        [SerializeField] List<AnimatorCondition> m_Conditions = new List<AnimatorCondition>();
        [SerializeField] AnimatorState m_DstState;
        [SerializeField] AnimatorStateMachine m_DstStateMachine;
        [SerializeField] bool m_Solo, m_Mute, m_IsExit;
        protected AnimatorTransitionBase() { }
        public AnimatorCondition[] conditions { get => m_Conditions.ToArray(); set => m_Conditions = (value ?? new AnimatorCondition[0]).ToList(); }
        public AnimatorState destinationState { get => m_DstState; set => m_DstState = value; }
        public AnimatorStateMachine destinationStateMachine { get => m_DstStateMachine; set => m_DstStateMachine = value; }
        public bool solo { get => m_Solo; set => m_Solo = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool isExit { get => m_IsExit; set => m_IsExit = value; }
        public void AddCondition(AnimatorConditionMode mode, float threshold, string parameter) => m_Conditions.Add(new AnimatorCondition { mode = mode, threshold = threshold, parameter = parameter });
        public void RemoveCondition(AnimatorCondition condition) => m_Conditions.Remove(condition);
    }

    public class AnimatorStateTransition : AnimatorTransitionBase
    {
        [SerializeField] float m_TransitionDuration = 0.25f, m_TransitionOffset, m_ExitTime = 0.75f;
        [SerializeField] bool m_HasExitTime, m_HasFixedDuration = true, m_CanTransitionToSelf = true;
        public AnimatorStateTransition() { }
        public float duration { get => m_TransitionDuration; set => m_TransitionDuration = value; }
        public float offset { get => m_TransitionOffset; set => m_TransitionOffset = value; }
        public float exitTime { get => m_ExitTime; set => m_ExitTime = value; }
        public bool hasExitTime { get => m_HasExitTime; set => m_HasExitTime = value; }
        public bool hasFixedDuration { get => m_HasFixedDuration; set => m_HasFixedDuration = value; }
        public bool canTransitionToSelf { get => m_CanTransitionToSelf; set => m_CanTransitionToSelf = value; }
    }

    public class AnimatorState : Object
    {
        [SerializeField] Motion m_Motion;
        [SerializeField] float m_Speed = 1f;
        [SerializeField] string m_Tag = "";
        [SerializeField] bool m_WriteDefaultValues = true, m_IKOnFeet, m_Mirror;
        [SerializeField] List<AnimatorStateTransition> m_Transitions = new List<AnimatorStateTransition>();
        [SerializeField] List<StateMachineBehaviour> m_StateMachineBehaviours = new List<StateMachineBehaviour>();
        public AnimatorState() { }
        public Motion motion { get => m_Motion; set => m_Motion = value; }
        public float speed { get => m_Speed; set => m_Speed = value; }
        public string tag { get => m_Tag; set => m_Tag = value; }
        public bool writeDefaultValues { get => m_WriteDefaultValues; set => m_WriteDefaultValues = value; }
        public bool iKOnFeet { get => m_IKOnFeet; set => m_IKOnFeet = value; }
        public bool mirror { get => m_Mirror; set => m_Mirror = value; }
        public int nameHash => Animator.StringToHash(name);
        public AnimatorStateTransition[] transitions { get => m_Transitions.ToArray(); set => m_Transitions = (value ?? new AnimatorStateTransition[0]).ToList(); }
        public StateMachineBehaviour[] behaviours { get => m_StateMachineBehaviours.ToArray(); set => m_StateMachineBehaviours = (value ?? new StateMachineBehaviour[0]).ToList(); }
        public AnimatorStateTransition AddTransition(AnimatorState destinationState) => AddTransition(destinationState, false);
        public AnimatorStateTransition AddTransition(AnimatorState destinationState, bool defaultExitTime)
        {
            var t = new AnimatorStateTransition { destinationState = destinationState, hasExitTime = defaultExitTime };
            m_Transitions.Add(t);
            return t;
        }
        public AnimatorStateTransition AddExitTransition() { var t = new AnimatorStateTransition { isExit = true }; m_Transitions.Add(t); return t; }
        public void RemoveTransition(AnimatorStateTransition transition) => m_Transitions.Remove(transition);
        public T AddStateMachineBehaviour<T>() where T : StateMachineBehaviour => (T)AddStateMachineBehaviour(typeof(T));
        public StateMachineBehaviour AddStateMachineBehaviour(Type stateMachineBehaviourType)
        {
            var b = (StateMachineBehaviour)ScriptableObject.CreateInstance(stateMachineBehaviourType);
            m_StateMachineBehaviours.Add(b);
            return b;
        }
    }

    [Serializable]
    public struct ChildAnimatorState
    {
        [SerializeField] AnimatorState m_State;
        [SerializeField] Vector3 m_Position;
        public AnimatorState state { get => m_State; set => m_State = value; }
        public Vector3 position { get => m_Position; set => m_Position = value; }
    }

    [Serializable]
    public struct ChildAnimatorStateMachine
    {
        [SerializeField] AnimatorStateMachine m_StateMachine;
        [SerializeField] Vector3 m_Position;
        public AnimatorStateMachine stateMachine { get => m_StateMachine; set => m_StateMachine = value; }
        public Vector3 position { get => m_Position; set => m_Position = value; }
    }

    public class AnimatorStateMachine : Object
    {
        [SerializeField] List<ChildAnimatorState> m_ChildStates = new List<ChildAnimatorState>();
        [SerializeField] List<ChildAnimatorStateMachine> m_ChildStateMachines = new List<ChildAnimatorStateMachine>();
        [SerializeField] List<AnimatorStateTransition> m_AnyStateTransitions = new List<AnimatorStateTransition>();
        [SerializeField] List<StateMachineBehaviour> m_StateMachineBehaviours = new List<StateMachineBehaviour>();
        [SerializeField] AnimatorState m_DefaultState;
        public AnimatorStateMachine() { }
        public ChildAnimatorState[] states { get => m_ChildStates.ToArray(); set => m_ChildStates = (value ?? new ChildAnimatorState[0]).ToList(); }
        public ChildAnimatorStateMachine[] stateMachines { get => m_ChildStateMachines.ToArray(); set => m_ChildStateMachines = (value ?? new ChildAnimatorStateMachine[0]).ToList(); }
        public AnimatorStateTransition[] anyStateTransitions { get => m_AnyStateTransitions.ToArray(); set => m_AnyStateTransitions = (value ?? new AnimatorStateTransition[0]).ToList(); }
        public StateMachineBehaviour[] behaviours { get => m_StateMachineBehaviours.ToArray(); set => m_StateMachineBehaviours = (value ?? new StateMachineBehaviour[0]).ToList(); }
        public AnimatorState defaultState { get => m_DefaultState; set => m_DefaultState = value; }

        public AnimatorState AddState(string name) => AddState(name, Vector3.zero);
        public AnimatorState AddState(string name, Vector3 position)
        {
            var s = new AnimatorState { name = name };
            AddState(s, position);
            return s;
        }
        public void AddState(AnimatorState state, Vector3 position)
        {
            m_ChildStates.Add(new ChildAnimatorState { state = state, position = position });
            if (m_DefaultState == null) m_DefaultState = state;
        }
        public void RemoveState(AnimatorState state) { m_ChildStates.RemoveAll(c => c.state == state); if (m_DefaultState == state) m_DefaultState = m_ChildStates.FirstOrDefault().state; }
        public AnimatorStateMachine AddStateMachine(string name) => AddStateMachine(name, Vector3.zero);
        public AnimatorStateMachine AddStateMachine(string name, Vector3 position)
        {
            var m = new AnimatorStateMachine { name = name };
            m_ChildStateMachines.Add(new ChildAnimatorStateMachine { stateMachine = m, position = position });
            return m;
        }
        public AnimatorStateTransition AddAnyStateTransition(AnimatorState destinationState)
        {
            var t = new AnimatorStateTransition { destinationState = destinationState };
            m_AnyStateTransitions.Add(t);
            return t;
        }
        /// <summary>This machine's states and those of every sub-machine.</summary>
        internal IEnumerable<AnimatorState> AllStates() =>
            m_ChildStates.Select(c => c.state).Where(s => s != null).Concat(m_ChildStateMachines.Where(c => c.stateMachine != null).SelectMany(c => c.stateMachine.AllStates()));
    }

    [Serializable]
    public class AnimatorControllerLayer
    {
        [SerializeField] string m_Name = "";
        [SerializeField] AnimatorStateMachine m_StateMachine;
        [SerializeField] float m_DefaultWeight;
        [SerializeField] AnimatorLayerBlendingMode m_BlendingMode;
        [SerializeField] bool m_IKPass;
        [SerializeField] int m_SyncedLayerIndex = -1;
        [SerializeField] AvatarMask m_Mask;
        public string name { get => m_Name; set => m_Name = value; }
        public AnimatorStateMachine stateMachine { get => m_StateMachine; set => m_StateMachine = value; }
        public float defaultWeight { get => m_DefaultWeight; set => m_DefaultWeight = value; }
        public AnimatorLayerBlendingMode blendingMode { get => m_BlendingMode; set => m_BlendingMode = value; }
        public bool iKPass { get => m_IKPass; set => m_IKPass = value; }
        public int syncedLayerIndex { get => m_SyncedLayerIndex; set => m_SyncedLayerIndex = value; }
        public AvatarMask avatarMask { get => m_Mask; set => m_Mask = value; }
    }

    public sealed class AnimatorController : RuntimeAnimatorController
    {
        [SerializeField] List<AnimatorControllerLayer> m_AnimatorLayers = new List<AnimatorControllerLayer>();
        [SerializeField] List<AnimatorControllerParameter> m_AnimatorParameters = new List<AnimatorControllerParameter>();

        public AnimatorController() { }

        /// <summary>As in Unity, the layers and parameters are handed out as copies; assign them back to change the controller.</summary>
        public AnimatorControllerLayer[] layers
        {
            get => m_AnimatorLayers.Select(CopyLayer).ToArray();
            set => m_AnimatorLayers = (value ?? new AnimatorControllerLayer[0]).Select(CopyLayer).ToList();
        }
        public AnimatorControllerParameter[] parameters
        {
            get => m_AnimatorParameters.Select(CopyParam).ToArray();
            set => m_AnimatorParameters = (value ?? new AnimatorControllerParameter[0]).Select(CopyParam).ToList();
        }
        static AnimatorControllerLayer CopyLayer(AnimatorControllerLayer l) => new AnimatorControllerLayer
        { name = l.name, stateMachine = l.stateMachine, defaultWeight = l.defaultWeight, blendingMode = l.blendingMode, iKPass = l.iKPass, syncedLayerIndex = l.syncedLayerIndex, avatarMask = l.avatarMask };
        static AnimatorControllerParameter CopyParam(AnimatorControllerParameter p) => new AnimatorControllerParameter
        { name = p.name, type = p.type, defaultFloat = p.defaultFloat, defaultInt = p.defaultInt, defaultBool = p.defaultBool };

        public override AnimationClip[] animationClips =>
            m_AnimatorLayers.Where(l => l.stateMachine != null).SelectMany(l => l.stateMachine.AllStates()).Select(s => s.motion).OfType<AnimationClip>().ToArray();

        public void AddLayer(string name) => AddLayer(new AnimatorControllerLayer { name = MakeUniqueLayerName(name), stateMachine = new AnimatorStateMachine { name = name } });
        public void AddLayer(AnimatorControllerLayer layer) => m_AnimatorLayers.Add(CopyLayer(layer));
        public void RemoveLayer(int index) => m_AnimatorLayers.RemoveAt(index);
        public string MakeUniqueLayerName(string name)
        {
            var n = name; int i = 0;
            while (m_AnimatorLayers.Any(l => l.name == n)) n = name + " " + ++i;
            return n;
        }
        /// <summary>
        /// Calls the overload below, so a name already in the list adds nothing. Unity's
        /// AddParameter(name, type) instead changes the new parameter's name to a unique one and
        /// adds it.
        /// </summary>
        public void AddParameter(string name, AnimatorControllerParameterType type) => AddParameter(new AnimatorControllerParameter { name = name, type = type });
        public void AddParameter(AnimatorControllerParameter paramater) { if (m_AnimatorParameters.All(p => p.name != paramater.name)) m_AnimatorParameters.Add(CopyParam(paramater)); }
        public void RemoveParameter(int index) => m_AnimatorParameters.RemoveAt(index);
        public AnimatorState AddMotion(Motion motion) => AddMotion(motion, 0);
        public AnimatorState AddMotion(Motion motion, int layerIndex)
        {
            var s = m_AnimatorLayers[layerIndex].stateMachine.AddState(motion.name);
            s.motion = motion;
            return s;
        }
        public void SetStateEffectiveMotion(AnimatorState state, Motion motion) => state.motion = motion;

        /// <summary>A controller with one "Base Layer"; saved at path through the AssetDatabase.</summary>
        public static AnimatorController CreateAnimatorControllerAtPath(string path)
        {
            var c = new AnimatorController { name = System.IO.Path.GetFileNameWithoutExtension(path) };
            c.AddLayer("Base Layer");
            c.m_AnimatorLayers[0].defaultWeight = 1f;
            AssetDatabase.CreateAsset(c, path);
            return c;
        }
        public static AnimatorController CreateAnimatorControllerAtPathWithClip(string path, AnimationClip clip)
        {
            var c = CreateAnimatorControllerAtPath(path);
            c.AddMotion(clip);
            return c;
        }

        // ---- plain JSON form of a controller and its states, for the AssetDatabase's .controller files ----
        /// <summary>Writes the controller as JSON; clips and behaviours are written through objectRef (e.g. as asset guids), states by index.</summary>
        internal string ToJson(Func<Object, JToken> objectRef)
        {
            var states = new List<AnimatorState>(); var machines = new List<AnimatorStateMachine>();
            void Collect(AnimatorStateMachine m)
            {
                if (m == null || machines.Contains(m)) return;
                machines.Add(m);
                foreach (var c in m.states) if (c.state != null && !states.Contains(c.state)) states.Add(c.state);
                foreach (var c in m.stateMachines) Collect(c.stateMachine);
            }
            foreach (var l in m_AnimatorLayers) Collect(l.stateMachine);
            JToken Ref(Object o) => o == null ? JValue.CreateNull() : objectRef(o);
            JObject Trans(AnimatorStateTransition t) => new JObject
            {
                ["destination"] = t.destinationState == null ? -1 : states.IndexOf(t.destinationState), ["exit"] = t.isExit, ["mute"] = t.mute, ["solo"] = t.solo,
                ["hasExitTime"] = t.hasExitTime, ["exitTime"] = t.exitTime, ["duration"] = t.duration, ["offset"] = t.offset, ["hasFixedDuration"] = t.hasFixedDuration,
                ["conditions"] = new JArray(t.conditions.Select(c => new JObject { ["mode"] = c.mode.ToString(), ["parameter"] = c.parameter, ["threshold"] = c.threshold }))
            };
            // Some fields are not written here: a state's writeDefaultValues, iKOnFeet and mirror;
            // a layer's iKPass, syncedLayerIndex and avatarMask; a transition's
            // canTransitionToSelf; child positions; and behaviour field values, of which only the
            // type name is kept. These come back at their defaults after FromJson, whereas Unity's
            // .controller files keep them.
            var root = new JObject
            {
                ["name"] = name,
                ["parameters"] = new JArray(m_AnimatorParameters.Select(p => new JObject { ["name"] = p.name, ["type"] = p.type.ToString(), ["defaultFloat"] = p.defaultFloat, ["defaultInt"] = p.defaultInt, ["defaultBool"] = p.defaultBool })),
                ["states"] = new JArray(states.Select(s => new JObject
                {
                    ["name"] = s.name, ["speed"] = s.speed, ["tag"] = s.tag, ["motion"] = Ref(s.motion),
                    ["behaviours"] = new JArray(s.behaviours.Select(b => (JToken)b.GetType().FullName)),
                    ["transitions"] = new JArray(s.transitions.Select(Trans))
                })),
                ["machines"] = new JArray(machines.Select(m => new JObject
                {
                    ["name"] = m.name, ["default"] = m.defaultState == null ? -1 : states.IndexOf(m.defaultState),
                    ["states"] = new JArray(m.states.Select(c => states.IndexOf(c.state))),
                    ["machines"] = new JArray(m.stateMachines.Select(c => machines.IndexOf(c.stateMachine))),
                    ["any"] = new JArray(m.anyStateTransitions.Select(Trans))
                })),
                ["layers"] = new JArray(m_AnimatorLayers.Select(l => new JObject { ["name"] = l.name, ["machine"] = machines.IndexOf(l.stateMachine), ["defaultWeight"] = l.defaultWeight, ["blending"] = l.blendingMode.ToString() }))
            };
            return root.ToString(Formatting.Indented);
        }

        /// <summary>Reads what ToJson wrote; resolve turns a written object reference back into an object.</summary>
        internal static AnimatorController FromJson(string json, Func<JToken, Type, Object> resolve)
        {
            var root = JObject.Parse(json);
            var c = new AnimatorController { name = (string)root["name"] ?? "" };
            foreach (var p in root["parameters"] ?? new JArray())
                c.m_AnimatorParameters.Add(new AnimatorControllerParameter
                {
                    name = (string)p["name"], type = Enum.TryParse<AnimatorControllerParameterType>((string)p["type"], out var pt) ? pt : AnimatorControllerParameterType.Float,
                    defaultFloat = (float?)p["defaultFloat"] ?? 0f, defaultInt = (int?)p["defaultInt"] ?? 0, defaultBool = (bool?)p["defaultBool"] ?? false
                });
            var stateTokens = (root["states"] as JArray) ?? new JArray();
            var states = stateTokens.Select(s => new AnimatorState { name = (string)s["name"] ?? "", speed = (float?)s["speed"] ?? 1f, tag = (string)s["tag"] ?? "" }).ToList();
            var machineTokens = (root["machines"] as JArray) ?? new JArray();
            var machines = machineTokens.Select(m => new AnimatorStateMachine { name = (string)m["name"] ?? "" }).ToList();
            AnimatorStateTransition Trans(JToken t)
            {
                int d = (int?)t["destination"] ?? -1;
                var tr = new AnimatorStateTransition
                {
                    destinationState = d >= 0 && d < states.Count ? states[d] : null, isExit = (bool?)t["exit"] ?? false, mute = (bool?)t["mute"] ?? false, solo = (bool?)t["solo"] ?? false,
                    hasExitTime = (bool?)t["hasExitTime"] ?? false, exitTime = (float?)t["exitTime"] ?? 0.75f, duration = (float?)t["duration"] ?? 0.25f, offset = (float?)t["offset"] ?? 0f,
                    hasFixedDuration = (bool?)t["hasFixedDuration"] ?? true
                };
                foreach (var cond in t["conditions"] ?? new JArray())
                    tr.AddCondition(Enum.TryParse<AnimatorConditionMode>((string)cond["mode"], out var m) ? m : AnimatorConditionMode.If, (float?)cond["threshold"] ?? 0f, (string)cond["parameter"]);
                return tr;
            }
            for (int i = 0; i < states.Count; i++)
            {
                var s = stateTokens[i];
                var motion = s["motion"];
                if (motion != null && motion.Type != JTokenType.Null) states[i].motion = resolve(motion, typeof(Motion)) as Motion;
                states[i].transitions = (s["transitions"] ?? new JArray()).Select(Trans).ToArray();
                foreach (var b in s["behaviours"] ?? new JArray())
                {
                    var type = AnimationClip.FindType((string)b);
                    if (type != null && typeof(StateMachineBehaviour).IsAssignableFrom(type)) states[i].AddStateMachineBehaviour(type);
                }
            }
            for (int i = 0; i < machines.Count; i++)
            {
                var m = machineTokens[i];
                foreach (int si in m["states"] ?? new JArray()) if (si >= 0 && si < states.Count) machines[i].AddState(states[si], Vector3.zero);
                machines[i].stateMachines = (m["machines"] ?? new JArray()).Select(x => (int)x).Where(x => x >= 0 && x < machines.Count).Select(x => new ChildAnimatorStateMachine { stateMachine = machines[x] }).ToArray();
                machines[i].anyStateTransitions = (m["any"] ?? new JArray()).Select(Trans).ToArray();
                int def = (int?)m["default"] ?? -1;
                machines[i].defaultState = def >= 0 && def < states.Count ? states[def] : machines[i].defaultState;
            }
            foreach (var l in root["layers"] ?? new JArray())
            {
                int mi = (int?)l["machine"] ?? -1;
                c.m_AnimatorLayers.Add(new AnimatorControllerLayer
                {
                    name = (string)l["name"] ?? "", stateMachine = mi >= 0 && mi < machines.Count ? machines[mi] : new AnimatorStateMachine(),
                    defaultWeight = (float?)l["defaultWeight"] ?? 0f, blendingMode = Enum.TryParse<AnimatorLayerBlendingMode>((string)l["blending"], out var bm) ? bm : AnimatorLayerBlendingMode.Override
                });
            }
            return c;
        }
    }
}

namespace UnityEngine
{
    public enum AvatarMaskBodyPart { Root, Body, Head, LeftLeg, RightLeg, LeftArm, RightArm, LeftFingers, RightFingers, LeftFootIK, RightFootIK, LeftHandIK, RightHandIK, LastBodyPart }

    public sealed class AvatarMask : Object
    {
        [SerializeField] List<bool> m_Mask = Enumerable.Repeat(true, (int)AvatarMaskBodyPart.LastBodyPart).ToList();
        [SerializeField] List<string> m_Paths = new List<string>();
        [SerializeField] List<bool> m_Active = new List<bool>();
        public AvatarMask() { }
        public bool GetHumanoidBodyPartActive(AvatarMaskBodyPart index) => m_Mask[(int)index];
        public void SetHumanoidBodyPartActive(AvatarMaskBodyPart index, bool value) => m_Mask[(int)index] = value;
        public int transformCount { get => m_Paths.Count; set { while (m_Paths.Count < value) { m_Paths.Add(""); m_Active.Add(true); } if (value >= 0 && m_Paths.Count > value) { m_Paths.RemoveRange(value, m_Paths.Count - value); m_Active.RemoveRange(value, m_Active.Count - value); } } }
        public string GetTransformPath(int index) => m_Paths[index];
        public void SetTransformPath(int index, string path) => m_Paths[index] = path;
        public bool GetTransformActive(int index) => m_Active[index];
        public void SetTransformActive(int index, bool value) => m_Active[index] = value;
    }
}

namespace UnityEditor
{
    [Serializable]
    public struct EditorCurveBinding : IEquatable<EditorCurveBinding>
    {
        public string path;
        public Type type;
        public string propertyName;
        internal bool isPPtr;
        public bool isPPtrCurve => isPPtr;
        /// <summary>
        /// In this stub this is true only for object-reference curves. In Unity, bindings to
        /// discrete properties such as ints or enums also count as discrete without being PPtr
        /// curves.
        /// </summary>
        public bool isDiscreteCurve => isPPtr;
        public static EditorCurveBinding FloatCurve(string inPath, Type inType, string inPropertyName) => new EditorCurveBinding { path = inPath, type = inType, propertyName = inPropertyName };
        public static EditorCurveBinding PPtrCurve(string inPath, Type inType, string inPropertyName) => new EditorCurveBinding { path = inPath, type = inType, propertyName = inPropertyName, isPPtr = true };
        public bool Equals(EditorCurveBinding o) => path == o.path && type == o.type && propertyName == o.propertyName && isPPtr == o.isPPtr;
        public override bool Equals(object o) => o is EditorCurveBinding b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(path, type, propertyName);
        public static bool operator ==(EditorCurveBinding a, EditorCurveBinding b) => a.Equals(b);
        public static bool operator !=(EditorCurveBinding a, EditorCurveBinding b) => !a.Equals(b);
    }

    public struct ObjectReferenceKeyframe
    {
        public float time;
        public Object value;
    }

    public class AnimationClipSettings
    {
        public AnimationClip additiveReferencePoseClip;
        public float additiveReferencePoseTime;
        public float startTime;
        public float stopTime;
        public float orientationOffsetY;
        public float level;
        public float cycleOffset;
        public bool hasAdditiveReferencePose;
        public bool loopTime;
        public bool loopBlend;
        public bool loopBlendOrientation;
        public bool loopBlendPositionY;
        public bool loopBlendPositionXZ;
        public bool keepOriginalOrientation;
        public bool keepOriginalPositionY;
        public bool keepOriginalPositionXZ;
        public bool heightFromFeet;
        public bool mirror;
    }

    public static class AnimationUtility
    {
        /// <summary>The path of target from root, names joined by "/"; "" for root itself.</summary>
        public static string CalculateTransformPath(Transform targetTransform, Transform root)
        {
            var names = new List<string>();
            for (var t = targetTransform; t != null && t != root; t = t.parent) names.Insert(0, t.name);
            return string.Join("/", names);
        }
        public static GameObject GetAnimatedObject(GameObject root, EditorCurveBinding binding)
        {
            var t = string.IsNullOrEmpty(binding.path) ? root.transform : root.transform.Find(binding.path);
            return t != null ? t.gameObject : null;
        }

        public static AnimationClipSettings GetAnimationClipSettings(AnimationClip clip) => new AnimationClipSettings
        {
            additiveReferencePoseClip = clip.m_AdditiveReferencePoseClip as AnimationClip, additiveReferencePoseTime = clip.m_AdditiveReferencePoseTime, hasAdditiveReferencePose = clip.m_HasAdditiveReferencePose,
            startTime = clip.m_StartTime, stopTime = clip.m_StopTime < 0 ? clip.length : clip.m_StopTime, orientationOffsetY = clip.m_OrientationOffsetY, level = clip.m_Level, cycleOffset = clip.m_CycleOffset,
            loopTime = clip.m_LoopTime, loopBlend = clip.m_LoopBlend, loopBlendOrientation = clip.m_LoopBlendOrientation, loopBlendPositionY = clip.m_LoopBlendPositionY, loopBlendPositionXZ = clip.m_LoopBlendPositionXZ,
            keepOriginalOrientation = clip.m_KeepOriginalOrientation, keepOriginalPositionY = clip.m_KeepOriginalPositionY, keepOriginalPositionXZ = clip.m_KeepOriginalPositionXZ,
            heightFromFeet = clip.m_HeightFromFeet, mirror = clip.m_Mirror
        };
        public static void SetAnimationClipSettings(AnimationClip clip, AnimationClipSettings s)
        {
            clip.m_AdditiveReferencePoseClip = s.additiveReferencePoseClip; clip.m_AdditiveReferencePoseTime = s.additiveReferencePoseTime; clip.m_HasAdditiveReferencePose = s.hasAdditiveReferencePose;
            clip.m_StartTime = s.startTime; clip.m_StopTime = s.stopTime; clip.m_OrientationOffsetY = s.orientationOffsetY; clip.m_Level = s.level; clip.m_CycleOffset = s.cycleOffset;
            clip.m_LoopTime = s.loopTime; clip.m_LoopBlend = s.loopBlend; clip.m_LoopBlendOrientation = s.loopBlendOrientation; clip.m_LoopBlendPositionY = s.loopBlendPositionY; clip.m_LoopBlendPositionXZ = s.loopBlendPositionXZ;
            clip.m_KeepOriginalOrientation = s.keepOriginalOrientation; clip.m_KeepOriginalPositionY = s.keepOriginalPositionY; clip.m_KeepOriginalPositionXZ = s.keepOriginalPositionXZ;
            clip.m_HeightFromFeet = s.heightFromFeet; clip.m_Mirror = s.mirror;
        }

        static EditorCurveBinding Binding(AnimationClip.CurveEntry c) =>
            new EditorCurveBinding { path = c.path, type = AnimationClip.FindType(c.type), propertyName = c.propertyName, isPPtr = c.isPPtr };
        public static EditorCurveBinding[] GetCurveBindings(AnimationClip clip) => clip.m_Curves.Where(c => !c.isPPtr).Select(Binding).ToArray();
        public static EditorCurveBinding[] GetObjectReferenceCurveBindings(AnimationClip clip) => clip.m_Curves.Where(c => c.isPPtr).Select(Binding).ToArray();
        static AnimationClip.CurveEntry Entry(AnimationClip clip, EditorCurveBinding b, bool pptr) =>
            clip.m_Curves.FirstOrDefault(c => c.isPPtr == pptr && c.path == (b.path ?? "") && c.type == (b.type?.FullName ?? "") && c.propertyName == b.propertyName);

        public static AnimationCurve GetEditorCurve(AnimationClip clip, EditorCurveBinding binding)
        {
            var e = Entry(clip, binding, false);
            return e?.curve == null ? null : new AnimationCurve(e.curve.keys) { preWrapMode = e.curve.preWrapMode, postWrapMode = e.curve.postWrapMode };
        }
        public static void SetEditorCurve(AnimationClip clip, EditorCurveBinding binding, AnimationCurve curve)
        {
            clip.m_Curves.RemoveAll(c => !c.isPPtr && c.path == (binding.path ?? "") && c.type == (binding.type?.FullName ?? "") && c.propertyName == binding.propertyName);
            if (curve != null) clip.m_Curves.Add(new AnimationClip.CurveEntry { path = binding.path ?? "", type = binding.type?.FullName ?? "", propertyName = binding.propertyName, curve = new AnimationCurve(curve.keys) { preWrapMode = curve.preWrapMode, postWrapMode = curve.postWrapMode } });
        }
        public static void SetEditorCurves(AnimationClip clip, EditorCurveBinding[] bindings, AnimationCurve[] curves) { for (int i = 0; i < bindings.Length; i++) SetEditorCurve(clip, bindings[i], curves[i]); }
        public static ObjectReferenceKeyframe[] GetObjectReferenceCurve(AnimationClip clip, EditorCurveBinding binding) =>
            Entry(clip, binding, true)?.objectKeys.Select(k => new ObjectReferenceKeyframe { time = k.time, value = k.value }).ToArray();
        public static void SetObjectReferenceCurve(AnimationClip clip, EditorCurveBinding binding, ObjectReferenceKeyframe[] keyframes)
        {
            clip.m_Curves.RemoveAll(c => c.isPPtr && c.path == (binding.path ?? "") && c.type == (binding.type?.FullName ?? "") && c.propertyName == binding.propertyName);
            if (keyframes != null)
                clip.m_Curves.Add(new AnimationClip.CurveEntry
                {
                    path = binding.path ?? "", type = binding.type?.FullName ?? "", propertyName = binding.propertyName, isPPtr = true,
                    objectKeys = keyframes.OrderBy(k => k.time).Select(k => new AnimationClip.ObjectKey { time = k.time, value = k.value }).ToList()
                });
        }
        public static AnimationEvent[] GetAnimationEvents(AnimationClip clip) => clip.events;
        public static void SetAnimationEvents(AnimationClip clip, AnimationEvent[] events) => clip.events = events;
        public static AnimationClip[] GetAnimationClips(GameObject gameObject)
        {
            var list = new List<AnimationClip>();
            var animator = gameObject.GetComponent<Animator>();
            if (animator != null && animator.runtimeAnimatorController != null) list.AddRange(animator.runtimeAnimatorController.animationClips);
            var anim = gameObject.GetComponent<Animation>();
            if (anim != null) foreach (string n in anim) { var c = anim.GetClip(n); if (c != null && !list.Contains(c)) list.Add(c); }
            return list.Distinct().ToArray();
        }
        public static bool InAnimationMode() => AnimationMode.InAnimationMode();
    }

    public static class AnimationMode
    {
        static bool on;
        public static bool InAnimationMode() => on;
        public static void StartAnimationMode() => on = true;
        /// <summary>
        /// This stub only clears the flag. Unity's StopAnimationMode also restores the property
        /// values that sampling changed, but here sampled values stay on the objects.
        /// </summary>
        public static void StopAnimationMode() => on = false;
        public static void BeginSampling() { }
        public static void EndSampling() { }
        /// <summary>
        /// Samples straight onto the object without recording the earlier property values, so
        /// nothing is put back when animation mode stops.
        /// </summary>
        public static void SampleAnimationClip(GameObject gameObject, AnimationClip clip, float time) => clip.SampleAnimation(gameObject, time);
    }
}
