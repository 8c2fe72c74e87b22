/*
 * Closing panel state: it waits for the Animator to play the clip named by VDefine.Closing through
 * once, then enters the closed state.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VBasePanelClosingState : VBasePanelState
    {
        public VBasePanelClosingState(VBasePanelMachine machine) : base(machine)
        {
        }

        public override string triggerParams
        {
            get { return VDefine.Closing; }
        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            if (base.DoEnter(preState, stateArgs))
            { 
                return true;
            }
            return false;
        }

        AnimatorStateInfo _currentStateInfo;
        public override void DoUpdate()
        {
            base.DoUpdate();
            // 关闭的过程
            if (wbasePanelMachine.basePanel.animator.isActiveAndEnabled) {
                _currentStateInfo = wbasePanelMachine.basePanel.animator.GetCurrentAnimatorStateInfo(0);
                // normalizedTime reaches 1 when the first play of the clip ends, so the switch
                // waits for the closing animation to finish. While the animator is inactive,
                // nothing here moves the panel on.
                if (_currentStateInfo.IsName(triggerParams) && _currentStateInfo.normalizedTime >= 1)
                {
                    machine.Enter<VBasePanelClosedState>(null);
                }
            }
        }
    }
}
