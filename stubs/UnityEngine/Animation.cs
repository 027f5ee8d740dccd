// Stand-in for UnityEngine's animator: it keeps its parameters and the state it was told to play; no controller
// asset runs, so StateMachineBehaviours are only called by whoever drives them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo { }

    public class Animator : Behaviour
    {
        /// <summary>The parameters set (triggers and bools by name) and the state last played: the stand-in's record.</summary>
        public readonly Dictionary<string, bool> Parameters = new Dictionary<string, bool>();
        public int PlayedStateHash { get; private set; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) => Parameters[name] = true;
        public void SetBool(string name, bool value) => Parameters[name] = value;
        public void Play(int stateNameHash, int layer, float normalizedTime) => PlayedStateHash = stateNameHash;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
