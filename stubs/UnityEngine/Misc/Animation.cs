// Stand-in for the Unity engine (UnityEngine): legacy Animation with its states and clips, and Animator with its states,
// parameters, speed and layer weights. Time passes in EngineTick; no clip curves are sampled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2, BasedOnRenderers = 1 }

    public class AnimationClip : Object
    {
        public float length, frameRate = 30f;
        public WrapMode wrapMode;
        public bool legacy = true;
        public AnimationClip() { }
    }

    public class AnimationState
    {
        internal bool m_enabled;
        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
        public string name;
        public AnimationClip clip;
        public float speed = 1f, weight, time;
        public int layer;
        public WrapMode wrapMode;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_states = new List<AnimationState>();
        readonly List<KeyValuePair<string, float>> m_queue = new List<KeyValuePair<string, float>>();
        public AnimationClip clip;
        public bool playAutomatically = true, animatePhysics;
        public WrapMode wrapMode;
        public AnimationCullingType cullingType;

        internal override void ResetForCopy(GameObject owner)
        {
            base.ResetForCopy(owner);
            m_states = m_states.Select(s => new AnimationState(s.name, s.clip) { speed = s.speed, layer = s.layer, wrapMode = s.wrapMode }).ToList();
        }

        // A state is made on first use of a name; its clip keeps the length it was given (0 if none).
        AnimationState State(string name)
        {
            var s = m_states.FirstOrDefault(x => x.name == name);
            if (s == null)
            {
                var c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
                m_states.Add(s = new AnimationState(name, c));
            }
            return s;
        }
        public AnimationState this[string name] => State(name);
        public int GetClipCount() => m_states.Count;
        public AnimationClip GetClip(string name) => m_states.FirstOrDefault(x => x.name == name)?.clip;
        public void AddClip(AnimationClip c, string newName) { var s = State(newName); s.clip = c; }
        public IEnumerator GetEnumerator() => m_states.ToList().GetEnumerator();

        public bool isPlaying => m_states.Any(s => s.m_enabled);
        public bool IsPlaying(string name) => m_states.Any(s => s.name == name && s.m_enabled);

        string DefaultName => clip != null ? clip.name : m_states.FirstOrDefault()?.name;
        public bool Play() => Play(DefaultName, PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) => Play(DefaultName, mode);
        public bool Play(string name) => Play(name, PlayMode.StopSameLayer);
        public bool Play(string name, PlayMode mode)
        {
            if (string.IsNullOrEmpty(name)) return false;
            var s = State(name);
            foreach (var o in m_states) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.m_enabled = false; o.time = 0f; }
            if (!s.m_enabled) s.time = 0f;
            s.m_enabled = true; s.weight = 1f;
            return true;
        }
        public void CrossFade(string name) => Play(name);
        public void CrossFade(string name, float fadeLength) => Play(name);
        public void CrossFade(string name, float fadeLength, PlayMode mode) => Play(name, mode);
        public AnimationState PlayQueued(string name) => PlayQueued(name, QueueMode.CompleteOthers);
        public AnimationState PlayQueued(string name, QueueMode queue)
        {
            var s = State(name);
            if (queue == QueueMode.PlayNow || !isPlaying) Play(name); else m_queue.Add(new KeyValuePair<string, float>(name, -1f));
            return s;
        }
        public void Stop() { foreach (var s in m_states) { s.m_enabled = false; s.time = 0f; } m_queue.Clear(); }
        public void Stop(string name) { foreach (var s in m_states) if (s.name == name) { s.m_enabled = false; s.time = 0f; } }

        internal override void OnEngineMessage(string message)
        {
            base.OnEngineMessage(message);
            if (message == "OnEnable" && playAutomatically && clip != null && !isPlaying) Play();
        }

        internal override void EngineTick()
        {
            foreach (var s in m_states)
            {
                if (!s.m_enabled) continue;
                s.time += Time.deltaTime * s.speed;
                WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : (wrapMode != WrapMode.Default ? wrapMode : s.clip.wrapMode);
                if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) continue;
                if (s.speed >= 0f ? s.time >= s.length : s.time <= 0f) { s.m_enabled = false; s.time = 0f; }
            }
            if (m_queue.Count > 0 && !isPlaying) { string n = m_queue[0].Key; m_queue.RemoveAt(0); Play(n); }
        }
    }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal int m_layer, m_tagHash;
        internal float m_normalizedTime, m_length, m_speed;
        internal bool m_loop;
        public bool IsName(string name) => name == m_name || Animator.StringToHash(name) == fullPathHash || Animator.StringToHash(name) == shortNameHash;
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_tagHash;
        public int fullPathHash => m_name == null ? 0 : Animator.StringToHash("Base Layer." + m_name);
        public int shortNameHash => m_name == null ? 0 : Animator.StringToHash(m_name);
        public int nameHash => fullPathHash;
        public int tagHash => m_tagHash;
        public float normalizedTime => m_normalizedTime;
        public float length => m_length;
        public float speed => m_speed;
        public float speedMultiplier => 1f;
        public bool loop => m_loop;
    }

    public class Animator : Behaviour
    {
        class Layer { public string state; public int hash; public float time, weight; }
        Dictionary<int, object> m_params = new Dictionary<int, object>();
        List<Layer> m_layers = new List<Layer> { new Layer { weight = 1f } };
        readonly Dictionary<string, string> m_names = new Dictionary<string, string>();
        public float speed = 1f;
        public AnimatorCullingMode cullingMode;
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        // Length in seconds given to a state whose clip is not known.
        internal const float DefaultStateLength = 1f;

        internal override void ResetForCopy(GameObject owner)
        {
            base.ResetForCopy(owner);
            m_params = new Dictionary<int, object>(m_params);
            m_layers = m_layers.Select(l => new Layer { state = l.state, hash = l.hash, time = l.time, weight = l.weight }).ToList();
        }

        // Unity's name hash: CRC-32 of the UTF-8 text.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) crc = Texture2D.Crc(crc, b);
            return (int)~crc;
        }

        public int layerCount => m_layers.Count;
        Layer L(int i) { while (m_layers.Count <= i) m_layers.Add(new Layer()); return m_layers[i]; }
        public float GetLayerWeight(int layer) => L(layer).weight;
        public void SetLayerWeight(int layer, float w) => L(layer).weight = w;

        object P(int id) => m_params.TryGetValue(id, out var v) ? v : null;
        public void SetBool(string name, bool v) => m_params[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => m_params[id] = v;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => P(id) is bool b && b;
        public void SetInteger(string name, int v) => m_params[StringToHash(name)] = v;
        public void SetInteger(int id, int v) => m_params[id] = v;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => P(id) is int i ? i : 0;
        public void SetFloat(string name, float v) => m_params[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => m_params[id] = v;
        public void SetFloat(string name, float v, float dampTime, float deltaTime) => SetFloat(name, v);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => P(id) is float f ? f : 0f;
        public void SetTrigger(string name) => m_params[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_params[id] = true;
        public void ResetTrigger(string name) => m_params[StringToHash(name)] = false;
        public void ResetTrigger(int id) => m_params[id] = false;

        float Length(string state)
        {
            var c = runtimeAnimatorController?.animationClips.FirstOrDefault(a => a != null && a.name == state);
            return c != null && c.length > 0f ? c.length : DefaultStateLength;
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            int dot = stateName.LastIndexOf('.');
            string shortName = dot >= 0 ? stateName.Substring(dot + 1) : stateName;
            m_names[shortName] = shortName;
            Layer l = L(layer < 0 ? 0 : layer);
            if (l.state != shortName || !float.IsNegativeInfinity(normalizedTime)) l.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * Length(shortName);
            l.state = shortName; l.hash = StringToHash(shortName);
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string n = m_names.Keys.FirstOrDefault(k => StringToHash(k) == stateNameHash || StringToHash("Base Layer." + k) == stateNameHash);
            if (n != null) Play(n, layer, normalizedTime);
        }
        public void CrossFade(string stateName, float transitionDuration) => Play(stateName, -1, 0f);
        public void CrossFade(string stateName, float transitionDuration, int layer) => Play(stateName, layer, 0f);
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) => Play(stateName, layer, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            Layer l = L(layer);
            float len = l.state != null ? Length(l.state) : DefaultStateLength;
            // No controller graph: a state's tag is taken to be its own name.
            return new AnimatorStateInfo { m_name = l.state, m_layer = layer, m_tagHash = l.state != null ? l.hash : 0, m_length = len, m_normalizedTime = len > 0f ? l.time / len : 0f, m_speed = speed, m_loop = false };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => default(AnimatorStateInfo);
        public bool IsInTransition(int layer) => false;

        internal override void EngineTick() { foreach (var l in m_layers) if (l.state != null) l.time += Time.deltaTime * speed; }
    }
}
