/*
 * Base for the panel states: on every entry it turns interaction off while keeping raycasts
 * blocked, then switches the base layer of the Animator to the state named by triggerParams.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevia
{
    public abstract class VBasePanelState : VState
    {
        private VBasePanelMachine _wbasePanelMachine;

        public VBasePanelState(VBasePanelMachine machine) : base(machine)
        {
            _wbasePanelMachine = machine;
        }

        /// <summary>
        /// 触发Animator的状态
        /// </summary>
        public virtual string triggerParams
        {
            get { return string.Empty; }
        }

        public VBasePanelMachine wbasePanelMachine
        {
            get { return _wbasePanelMachine; }
        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            if (base.DoEnter(preState, stateArgs))
            {
                wbasePanelMachine.basePanel.canvasGroup.interactable = false;
                wbasePanelMachine.basePanel.canvasGroup.blocksRaycasts = true;
                // 触发动画状态转变
                if (_wbasePanelMachine.basePanel.animator.isActiveAndEnabled && !string.IsNullOrEmpty(triggerParams) && _wbasePanelMachine.basePanel.animator.HasState(0, Animator.StringToHash(triggerParams)))
                {
                    // Skipped when the animator is already in that state, so the clip is not
                    // restarted. A zero duration switches at once.
                    if(!_wbasePanelMachine.basePanel.animator.GetCurrentAnimatorStateInfo(0).IsName(triggerParams))
                    {
                        _wbasePanelMachine.basePanel.animator.CrossFade(triggerParams, 0);
                    }
                }
                return true;
            }
            return false;
        }

        public override bool DoMerge(VStateArgs stateArgs)
        {
            base.DoMerge(stateArgs);
            // A merge request is always accepted, whatever the base returns.
            return true;
        }
    }
}
