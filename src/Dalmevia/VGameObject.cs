/*
 * Base for scene objects that own a Unity GameObject and an optional state machine. The
 * constructor asks the virtual CreateMachine for a machine, initializes it and subscribes to its
 * enter and leave events. Each update callback runs the base logic first and then forwards to the
 * machine. DoDestroy unsubscribes and destroys the machine once, and always calls the base class.
 */
using System;
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 游戏对象
    /// </summary>
    public abstract class VGameObject : VLogic
    {
        //基础游戏对象
        protected GameObject _gameobject;

        //状态机
        private VGameObjectMachine _machine;

        /// <summary>
        /// 游戏对象
        /// </summary>
        public VGameObject()
        {
            // CreateMachine is virtual and runs from this constructor, before any derived
            // constructor body. An override therefore cannot rely on fields set in a derived
            // constructor.
            _machine = CreateMachine();
            if (_machine != null)
            {
                _machine.Initialize();
                _machine.onEnterState += OnEnterState;
                _machine.onLeaveState += OnLeaverState;
            }
        }

        /// <summary>
        /// 游戏对象名称
        /// </summary>
        public virtual string name
        {
            get
            {
                // The default name is the full type name, and the setter ignores its value.
                return GetType().ToString();
            }
            set
            {
                
            }
        }

        /// <summary>
        /// 对象变换信息
        /// </summary>
        public Transform transform
        {
            get
            {
                // Returns null while no game object is bound, e.g. after a subclass's DoDestroy
                // clears it.
                if (_gameobject != null)
                {
                    return _gameobject.transform;
                }

                return null;
            }
        }
       
        /// <summary>
        /// 对象基础信息,如:位置、方向、旋转等
        /// </summary>
        public GameObject gameobject
        {
            get { return _gameobject; }
        }

        /// <summary>
        /// 状态机
        /// </summary>
        public VGameObjectMachine machine
        {
            get { return _machine; }
        }

        /// <summary>
        /// 创建状态机
        /// </summary>
        /// <returns></returns>
        protected virtual VGameObjectMachine CreateMachine()
        {
            // With the default null machine, every machine step below is skipped.
            return null;
        }

        /// <summary>
        /// 进入某个状态
        /// </summary>
        /// <param name="stateType"></param>
        protected virtual void OnEnterState(Type stateType)
        {

        }

        /// <summary>
        /// 离开某个状态
        /// </summary>
        /// <param name="stateType"></param>
        protected virtual void OnLeaverState(Type stateType)
        {

        }

        /// <summary>
        /// 每帧更新
        /// </summary>
        public override void DoUpdate()
        {
            base.DoUpdate();

            if (_machine != null)
            {
                _machine.DoUpdate();
            }
        }

        /// <summary>
        /// 固定帧率更新
        /// </summary>
        public override void DoFixedUpdate()
        {
            base.DoFixedUpdate();

            if (_machine != null)
            {
                _machine.DoFixedUpdate();
            }
        }

        /// <summary>
        /// 对象更新
        /// </summary>
        public override void DoLateUpdate()
        {
            base.DoLateUpdate();

            if (_machine != null)
            {
                _machine.DoLateUpdate();
            }
        }

        /// <summary>
        /// ONGUI 更新
        /// </summary>
        public override void DoOnGUI()
        {
            base.DoOnGUI();

            if (_machine != null)
            {
                _machine.DoOnGUI();
            }
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public override void DoDestroy()
        {
            // The isDestroyed guard keeps a repeated DoDestroy from destroying the machine twice.
            // The base DoDestroy still runs each time.
            if (!isDestroyed)
            {
                if (_machine != null)
                {
                    _machine.onEnterState -= OnEnterState;
                    _machine.onLeaveState -= OnLeaverState;
                    _machine.DoDestroy();
                }
                _machine = null;
            }
            base.DoDestroy();
        }
    }
}//Dalmevia
