/*
 * Opening panel state: it polls the base layer of the Animator and enters the opened state when
 * the clip named by VDefine.Opening has played to its end.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VBasePanelOpeningState : VBasePanelState
    {
        public VBasePanelOpeningState(VBasePanelMachine machine) : base(machine)
        {
        }

        public override string triggerParams
        {
            get { return VDefine.Opening; }
        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            if (base.DoEnter(preState, stateArgs))
            {
                return true;
            }
            return false;
        }

        private AnimatorStateInfo _currentStateInfo;
        public override void DoUpdate()
        {
            base.DoUpdate();
            // 打开的过程
            if (wbasePanelMachine.basePanel.animator.isActiveAndEnabled)
            {
                _currentStateInfo = wbasePanelMachine.basePanel.animator.GetCurrentAnimatorStateInfo(0);
                // IsName confirms that the crossfade started in the base DoEnter has taken effect
                // before normalizedTime is trusted. A value of 1 or more means the clip has
                // finished its first play.
                if (_currentStateInfo.IsName(triggerParams) && _currentStateInfo.normalizedTime >= 1)
                {
                    machine.Enter<VBasePanelOpenedState>(null);
                }
            }
        }
    }
}
