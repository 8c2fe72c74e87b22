/*
 * Base class for a state run by a VStateMachine, which moves its phase from Empty to Doing on
 * enter and back to Empty on leave; subclasses set Complete or Break to have the machine leave
 * them. The outcome of an enter or leave reaches the caller's onComplete callback through
 * DoComplete, deferred to the callback module.
 */
using UnityEngine;

namespace Dalmevia {
    /// <summary>
    /// 游戏状态
    /// </summary>
    public abstract class VState : VLogic {

        private VStateMachine _machine;
        protected EStatePhase _phase;
        private VStateArgs _wStateArgs;

        public VState(VStateMachine machine) {
            _machine = machine;
        }

        public VStateMachine machine {
            get {
                return _machine;
            }
        }

        public virtual EStateLevel level {
            get {
                return EStateLevel.Trunk;
            }
        }

        public virtual EStatePhase phase {
            get {
                return _phase;
            }
        }

        /// <summary>
        /// Refuses when no machine is set or the state is already Doing, and then reports failure
        /// to onComplete itself; on success the args are kept so DoLeave reports to the same
        /// callback.
        /// </summary>
        public virtual bool DoEnter(VState preState, VStateArgs stateArgs) {
            if (this._machine != null && this._phase != EStatePhase.Doing) {
                this._wStateArgs = stateArgs;
                this._phase = EStatePhase.Doing;
                return true;
            }
            else {
                DoComplete(stateArgs,false);
            }
            return false;
        }

        public virtual bool DoMerge(VStateArgs stateArgs) {
            return false;
        }

        /// <summary>
        /// Returns false when already Empty, so leaving twice reports once; onComplete gets true
        /// only if the phase was Complete, and false when leaving from Doing or Break.
        /// </summary>
        public virtual bool DoLeave(VState nextState) {
            //保存当前离开状态
            EStatePhase temp_previouseStatePhase = this._phase;
            if (this._phase != EStatePhase.Empty) {//离开的状态正在执行中
                this._phase = EStatePhase.Empty;//设置状态为 Empty
                DoComplete(this._wStateArgs, temp_previouseStatePhase == EStatePhase.Complete);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 通知状态切换结束
        /// </summary>
        /// <param name="stateArgs"></param>
        protected void DoComplete(VStateArgs stateArgs,bool isComplete) {
            //通知状态切换结束
            if (stateArgs != null && stateArgs.onComplete != null) {
                ///添加延迟调用
                V.CallBackModule().AddCallBack(0f, delegate (object[] args) {
                    stateArgs.onComplete(isComplete);
                });
            }
        }
    }
}
