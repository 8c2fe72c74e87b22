/*
 * State machine that drives one panel through four states: closed, opening, opened and closing.
 * The states reach the panel through basePanel, and each entry changes the panel's canvas group
 * and its Animator.
 */
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 打开、关闭窗口状态机：关闭、正在关闭、打开、正在打开
    /// </summary>
    public class VBasePanelMachine : VStateMachine
    {
        private VBasePanel _basePanel;

        public VBasePanelMachine(VBasePanel panel)
        {
            _basePanel = panel;
        }

        public VBasePanel basePanel
        {
            get { return _basePanel; }
        }

        public override void Initialize()
        {
            base.Initialize();
            this.RegistState(new VBasePanelClosedState(this));
            this.RegistState(new VBasePanelClosingState(this));
            this.RegistState(new VBasePanelOpenedState(this));
            this.RegistState(new VBasePanelOpeningState(this));
        }

        protected override void WhileThunkStateIsNull()
        {
            // Enters the closed state before the base handling runs, so the panel falls back to
            // closed.
            this.Enter<VBasePanelClosedState>(null);
            base.WhileThunkStateIsNull();
        }
    }
}
