/*
 * Closed panel state: after the base entry work, it stops the panel from catching raycasts and
 * moves it to the first sibling position, so the panel draws behind its siblings in the UI
 * hierarchy.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VBasePanelClosedState : VBasePanelState
    {
        public VBasePanelClosedState(VBasePanelMachine machine) : base(machine)
        {
        }

        public override string triggerParams
        {
            get { return VDefine.Closed; }
        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            if (base.DoEnter(preState, stateArgs))
            {
                wbasePanelMachine.basePanel.canvasGroup.blocksRaycasts = false;
                wbasePanelMachine.basePanel.gameobject.transform.SetAsFirstSibling();
                return true;
            }
            return false;
        }
    }
}
