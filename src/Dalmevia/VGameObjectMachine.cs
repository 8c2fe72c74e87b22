/*
 * State machine bound to one VGameObject. It forwards Animator normalized-time updates to the
 * trunk state and to every branch state that is a VGameObjectState, so those states can react to
 * animation progress.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Dalmevia
{
    /// <summary>
    /// GameObject状态机
    /// </summary>
    public class VGameObjectMachine : VStateMachine
    {
        protected VGameObject _gameobject;

        public VGameObjectMachine(VGameObject gb)
        {
            _gameobject = gb;
        }

        public VGameObject gameobject
        {
            get { return _gameobject; }
        }

        /// <summary>
        /// Returns null when the object is not of type T.
        /// </summary>
        public T GetGameObject<T>() where T : VGameObject
        {
            return _gameobject as T;
        }

        protected void OnAnimatorNormalizedUpdate(int stateNameHash, float normalizedTime)
        {
            if (trunkState is VGameObjectState)
            {
                (trunkState as VGameObjectState).OnAnimatorNormalizedUpdate(stateNameHash, normalizedTime);
            }
            for (int i = 0, count = _branchStates.Count; i < count; i++)
            {
                if (_branchStates[i] is VGameObjectState)
                {
                    (_branchStates[i] as VGameObjectState).OnAnimatorNormalizedUpdate(stateNameHash, normalizedTime);
                }
            }
        }
    }
}
