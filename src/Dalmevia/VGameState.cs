/*
 * Base for the states of the top-level game machine: it accepts only VGameStateArgs or no args and
 * keeps them. It exposes the progress range they carry, which defaults to 0 through 1 when no args
 * were given.
 */
using UnityEngine;

namespace Dalmevia
{
    public abstract class VGameState : VState
    {
        private VGameStateArgs _gameStateArgs;

        public VGameState(VGameMachine machine) : base(machine)
        {
        }

        public VGameMachine gameMachine
        {
            get { return machine as VGameMachine; }
        }

        /// <summary>
        /// 为了检测和安装资源,比总进度高,此值为了特殊处理可能会绕过EStatePhase的规则
        /// </summary>
        public virtual float progress
        {
            // Subclasses map their own work into the range from progressStart to progressStart
            // plus progressTotal.
            get { return 0; }
        }

        public float progressStart
        {
            get {
                if(null != _gameStateArgs)
                {
                    return _gameStateArgs.progressStart;
                }
                return 0;
            }
        }

        public float progressEnd
        {
            get
            {
                if (null != _gameStateArgs)
                {
                    return _gameStateArgs.progressEnd;
                }
                return 1;
            }
        }

        public float progressTotal
        {
            get
            {
                if (null != _gameStateArgs)
                {
                    return _gameStateArgs.progressTotal;
                }
                return 1;
            }
        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            // Any other args type is logged and rejected. Both that case and a failed base entry
            // report failure through DoComplete with false.
            if (stateArgs is VGameStateArgs || null == stateArgs)
            {
                if (base.DoEnter(preState, stateArgs))
                {
                    _gameStateArgs = stateArgs as VGameStateArgs;
                    return true;
                }
            }
            else
            {
                Debug.LogError("参数错误");
            }
            DoComplete(stateArgs, false);
            return false;
        }
    }
}
