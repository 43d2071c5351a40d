// Stand-in for UnityEngine's Animator and ParticleSystem: the animator's parameters kept as state; no clip runs and
// no particle is made.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        // No clip runs, so every state lasts 0 seconds.
        public float length
        {
            get { return 0f; }
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public bool isInitialized
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
        }

        public void SetTrigger(string name)
        {
            _parameters[name] = true;
        }

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }
    }

    public class ParticleSystem : Component
    {
        public void Stop()
        {
        }
    }
}
