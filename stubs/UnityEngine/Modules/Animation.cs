// Stand-in for Animator, RuntimeAnimatorController, legacy Animation and AnimationClip: parameters and the played state are stored, nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public string playingState { get; private set; }

        T Get<T>(string name) => parameters.TryGetValue(name, out var v) && v is T t ? t : default;
        void Set(string name, object value) => parameters[name] = value;

        /// <summary>
        /// The trigger stays true here until it is overwritten, whereas Unity clears it once a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => Set(name, true);
        public void SetBool(string name, bool value) => Set(name, value);
        public bool GetBool(string name) => Get<bool>(name);
        public void SetInteger(string name, int value) => Set(name, value);
        public int GetInteger(string name) => Get<int>(name);
        public void SetFloat(string name, float value) => Set(name, value);
        public float GetFloat(string name) => Get<float>(name);
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => playingState = stateName;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool Play() => clip != null;
    }
}
