/*
 * Base for states run by a VGameObjectMachine: it records the local time of entry and of each
 * merge. DoUpdate completes the state once a configured timeout has passed and then asks the
 * machine to leave it.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Dalmevia
{
    /// <summary>
    /// GameObject内部状态. 可设置超时自动退出
    /// </summary>
    public abstract class VGameObjectState : VState
    {
        protected DateTime _enterDT;

        public VGameObjectState(VGameObjectMachine machine) : base(machine)
        {
        }

        public VGameObjectMachine gameObjectMachine
        {
            get { return machine as VGameObjectMachine; }
        }
        /// <summary>
        /// 超时退出的毫秒数,-1表示不超时
        /// </summary>
        protected virtual int _exitMillSecond
        {
            get { return -1; }
        }

        public virtual void OnAnimatorNormalizedUpdate(int stateNameHash, float normalizedTime)
        { 

        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            // The cast in gameObjectMachine yields null for any other machine. In that case the
            // state reports failure through DoComplete and refuses entry.
            if (null != this.gameObjectMachine)
            {
                if (base.DoEnter(preState, stateArgs))
                {
                    _enterDT = System.DateTime.Now;
                    return true;
                }
                return false;
            }
            DoComplete(stateArgs, false);
            return false;
        }

        public override bool DoMerge(VStateArgs stateArgs)
        {
            if (base.DoMerge(stateArgs))
            {
                // A merge restarts the timeout window.
                _enterDT = System.DateTime.Now;
                return true;
            }
            return false;
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
            if (_exitMillSecond != -1)
            {
                // For example, with a timeout of 500 and entry at time t, an update at t plus 501
                // ms marks the state complete.
                if ((DateTime.Now - _enterDT).TotalMilliseconds > _exitMillSecond)
                {
                    Debug.Log("state time out " + _exitMillSecond + " millsecond");
                    _phase = EStatePhase.Complete;
                }
            }

            // Completion from any source, a timeout or a phase set elsewhere, makes the state ask
            // the machine to leave it by its own type.
            if (_phase == EStatePhase.Complete)
            {
                gameObjectMachine.Leave(GetType());
            }
        }
    }
}
