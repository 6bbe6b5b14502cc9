// Stand-in for UnityEngine's animation types (Unity 4): no animation plays over time. An
// Animator keeps the parameters that the scripts set; an Animation or ParticleSystem keeps
// whether it was told to play.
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

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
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
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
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
