// Stand-in for UnityEngine's animation types (Unity 4): nothing is drawn. An Animator keeps the
// parameters that the scripts set and, when its controller (a RuntimeAnimatorController asset:
// layers, each with its idle state and the states that a parameter's value starts) is set, its
// layers' states: on a layer at its idle state, the first state whose parameter holds its value
// starts; it ends after its clip's length of game time, back to the idle state. No blending, no
// other transitions. An Animation or ParticleSystem keeps whether it was told to play.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string animation) { return Play(); }
        public void Stop() { isPlaying = false; }
    }

    public struct AnimatorStateInfo
    {
        public int nameHash { get; set; }
        public float normalizedTime { get; set; }
        public bool IsName(string name) { return nameHash == Animator.StringToHash(name); }
    }

    /// <summary>An Animator's states, as the controller asset holds them.</summary>
    public class RuntimeAnimatorController : ScriptableObject
    {
        public AnimatorLayer[] m_layers = new AnimatorLayer[0];
    }

    [System.Serializable]
    public class AnimatorLayer
    {
        /// <summary>The full name ("Layer.State") of the state the layer rests in.</summary>
        public string m_idle;
        public AnimatorState[] m_states = new AnimatorState[0];
    }

    /// <summary>A state that starts when its parameter holds the value (a bool holds 1 when true).</summary>
    [System.Serializable]
    public class AnimatorState
    {
        public string m_name;
        public string m_parameter;
        public int m_value;
        /// <summary>Its clip's length, in seconds.</summary>
        public float m_length;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        readonly Dictionary<int, KeyValuePair<AnimatorState, float>> _playing = new Dictionary<int, KeyValuePair<AnimatorState, float>>();
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();

        public static int StringToHash(string name) { return name.GetHashCode(); }

        T Get<T>(int id) { object v; return _parameters.TryGetValue(id, out v) ? (T)v : default(T); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { _parameters[id] = value; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { _parameters[id] = value; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { _parameters[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return Get<int>(id); }
        public void SetLayerWeight(int layerIndex, float weight) { _layerWeights[layerIndex] = weight; }
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (runtimeAnimatorController == null || layerIndex >= runtimeAnimatorController.m_layers.Length) return new AnimatorStateInfo();
            AnimatorLayer layer = runtimeAnimatorController.m_layers[layerIndex];
            KeyValuePair<AnimatorState, float> playing;
            if (_playing.TryGetValue(layerIndex, out playing) && Time.time >= playing.Value + playing.Key.m_length) _playing.Remove(layerIndex);
            if (!_playing.ContainsKey(layerIndex))
                foreach (AnimatorState state in layer.m_states)
                    if (Holds(state)) { _playing[layerIndex] = new KeyValuePair<AnimatorState, float>(state, Time.time); break; }
            if (!_playing.TryGetValue(layerIndex, out playing)) return new AnimatorStateInfo { nameHash = layer.m_idle == null ? 0 : StringToHash(layer.m_idle) };
            return new AnimatorStateInfo { nameHash = StringToHash(playing.Key.m_name), normalizedTime = (Time.time - playing.Value) / playing.Key.m_length };
        }

        bool Holds(AnimatorState state)
        {
            object value;
            if (!_parameters.TryGetValue(StringToHash(state.m_parameter), out value)) return false;
            return value is bool ? ((bool)value ? 1 : 0) == state.m_value : value is int && (int)value == state.m_value;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool playOnAwake = true;
        public bool enableEmission = true;
        public float duration = 5f;
        public float startLifetime = 5f;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Simulate(float t, bool withChildren = true, bool restart = true) { }
    }
}
