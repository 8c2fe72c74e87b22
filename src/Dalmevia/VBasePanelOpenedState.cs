/*
 * Opened panel state: it turns interaction back on after the base entry has turned it off, so only
 * an opened panel accepts input.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VBasePanelOpenedState : VBasePanelState
    {
        public VBasePanelOpenedState(VBasePanelMachine machine) : base(machine)
        {
        }

        public override string triggerParams
        {
            get { return VDefine.Opened; }
        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            if (base.DoEnter(preState, stateArgs))
            {
                wbasePanelMachine.basePanel.canvasGroup.interactable = true;
                return true;
            }
            return false;
        }
    }
}
