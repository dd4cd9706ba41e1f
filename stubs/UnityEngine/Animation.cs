// Stands in for the Unity engine: Mecanim's Animator and the legacy Animation with their clocks, and AnimationCurve.
// No pose is computed: the animator keeps its parameters and its current state, whose normalized time runs with the clock.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal int _fullHash;
        internal float _normalizedTime;

        public int nameHash { get { return _fullHash; } }
        public float normalizedTime { get { return _normalizedTime; } }
    }

    public enum AvatarTarget { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum AvatarIKGoal { LeftHand, RightHand }
    public enum HumanBodyBones { Chest = 8, RightHand = 18 }

    public struct MatchTargetWeightMask
    {
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight) { }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Every state lasts one second here, so normalizedTime is seconds since entry times speed,
        /// while Unity measures it against the state's clip length.
        /// </summary>
        const float StateLength = 1f;
        [System.NonSerialized] readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        [System.NonSerialized] readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        [System.NonSerialized] readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();
        [System.NonSerialized] readonly Dictionary<int, float> _stateStart = new Dictionary<int, float>();

        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;

        public Vector3 rootPosition { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rootRotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 deltaPosition { get { return Vector3.zero; } }

        // Unity's hash of a state or parameter name: CRC-32 of its UTF-8 bytes.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void SetFloat(string name, float value) { _floats[StringToHash(name)] = value; }
        public float GetFloat(string name) { float v; return _floats.TryGetValue(StringToHash(name), out v) ? v : 0f; }
        public void SetBool(string name, bool value) { _bools[StringToHash(name)] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return _bools.TryGetValue(id, out v) && v; }
        /// <summary>
        /// A trigger stays set here until SetBool clears it, while in Unity the transition that
        /// uses it resets it.
        /// </summary>
        public void SetTrigger(string name) { _bools[StringToHash(name)] = true; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(stateName, 0, layer, normalizedTime); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(null, stateNameHash, layer, normalizedTime); }
        /// <summary>
        /// The duration is ignored: the new state starts at once with no blend, and IsInTransition
        /// stays false, while Unity blends over the duration.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(stateName, 0, layer, normalizedTime); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(null, stateNameHash, layer, normalizedTime); }

        void Enter(string stateName, int hash, int layer, float normalizedTime)
        {
            if (layer < 0) layer = 0;
            var info = new AnimatorStateInfo();
            info._fullHash = stateName == null ? hash : StringToHash(stateName.Contains(".") ? stateName : "Base Layer." + stateName);
            AnimatorStateInfo current;
            bool same = _states.TryGetValue(layer, out current) && current._fullHash == info._fullHash;
            _states[layer] = info;
            if (!float.IsNegativeInfinity(normalizedTime)) _stateStart[layer] = Time.time - normalizedTime * StateLength / Speed;
            else if (!same) _stateStart[layer] = Time.time;
        }

        float Speed { get { return speed == 0f ? 1e-6f : speed; } }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            _states.TryGetValue(layerIndex, out info);
            float start;
            _stateStart.TryGetValue(layerIndex, out start);
            info._normalizedTime = (Time.time - start) * speed / StateLength;
            return info;
        }
        public bool IsInTransition(int layerIndex) { return false; }

        /// <summary>
        /// Target matching and IK do nothing here, while Unity moves the body toward the goals.
        /// </summary>
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }

        // Without the rig, every bone stands at the body's root.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return transform; }
    }

    public enum WrapMode { Default = 0, Clamp = 1 }

    public class AnimationState
    {
        internal bool _playing;
        internal float _start;

        public float speed = 1f;
        public float length = 1f;

        float time { get { return _playing ? (Time.time - _start) * speed : 0f; } set { _start = Time.time - value / (speed == 0f ? 1e-6f : speed); } }
        public float normalizedTime { get { return time / length; } set { time = value * length; } }

        internal bool Running { get { return _playing && time < length; } }
    }

    // Legacy animation: named clips that play for their length.
    public class Animation : Behaviour
    {
        [System.NonSerialized] readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        public WrapMode wrapMode;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                // An unknown name makes a new state of length 1 here, and Play on it returns true,
                // while Unity gives null and false for a clip the Animation lacks.
                if (!_states.TryGetValue(name, out s)) _states[name] = s = new AnimationState();
                return s;
            }
        }

        public bool isPlaying { get { foreach (AnimationState s in _states.Values) if (s.Running) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s; return _states.TryGetValue(name, out s) && s.Running; }

        // The default clip is the art's: it plays under its own name here.
        public bool Play() { return Play("Default"); }
        public bool Play(string animation)
        {
            foreach (AnimationState other in _states.Values) other._playing = false;
            AnimationState s = this[animation];
            s._playing = true;
            s._start = Time.time;
            return true;
        }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        // Cubic Hermite between the keys around the time, held flat outside them.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            Keyframe last = keys[keys.Length - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (keys[i].time < time) i++;
            Keyframe a = keys[i - 1], b = keys[i];
            float dt = b.time - a.time;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }
}
