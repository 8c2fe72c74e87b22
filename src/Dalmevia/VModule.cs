/*
 * Holds a module's logic objects, at most one per exact type, and forwards each frame callback to
 * them in the order they were added. The dictionary gives lookup by type, and the key list fixes
 * the order that update, fixed update, late update, GUI and destroy all walk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 模块基类: 按类型保存自己的逻辑对象, 每帧按加入顺序转发给它们
    /// </summary>
    public class VModule : VLogic
    {
        protected Dictionary<Type, VLogic> _logicDict = new Dictionary<Type, VLogic>();
        protected List<Type> _logicDictKeyList = new List<Type>();

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// 加入一个逻辑, 同一类型只加入一次, 返回是否加入
        /// </summary>
        protected virtual bool AddLogic<T>() where T : VLogic, new()
        {
            Type type = typeof(T);
            if (_logicDict.ContainsKey(type))
            {
                Debug.LogError("重复添加" + type + "!");
                return false;
            }
            // Both collections must change together, because every loop reads the list and then
            // indexes the dictionary with its entry.
            _logicDict.Add(type, new T());
            _logicDictKeyList.Add(type);
            return true;
        }

        public T GetLogic<T>() where T : VLogic
        {
            return GetLogic(typeof(T)) as T;
        }

        /// <summary>
        /// 返回第一个类型相同或是其子类的逻辑, 没有则为 null
        /// </summary>
        public VLogic GetLogic(Type type)
        {
            VLogic logic;
            if (_logicDict.TryGetValue(type, out logic))
            {
                return logic;
            }
            // The fallback returns the first registered subclass of type in the order added, so if
            // two subclasses are registered the earlier one wins.
            for (int i = 0, imax = _logicDictKeyList.Count; i < imax; i++)
            {
                if (_logicDictKeyList[i].IsSubclassOf(type))
                {
                    return _logicDict[_logicDictKeyList[i]];
                }
            }
            return null;
        }

        public override void DoUpdate()
        {
            // Count is read on every pass, so a logic added during an update is also updated later
            // in that same loop.
            for (int i = 0; i < _logicDictKeyList.Count; i++)
            {
                _logicDict[_logicDictKeyList[i]].DoUpdate();
            }
        }

        public override void DoFixedUpdate()
        {
            for (int i = 0; i < _logicDictKeyList.Count; i++)
            {
                _logicDict[_logicDictKeyList[i]].DoFixedUpdate();
            }
        }

        public override void DoLateUpdate()
        {
            for (int i = 0; i < _logicDictKeyList.Count; i++)
            {
                _logicDict[_logicDictKeyList[i]].DoLateUpdate();
            }
        }

        public override void DoOnGUI()
        {
            for (int i = 0; i < _logicDictKeyList.Count; i++)
            {
                _logicDict[_logicDictKeyList[i]].DoOnGUI();
            }
        }

        public override void DoDestroy()
        {
            for (int i = 0; i < _logicDictKeyList.Count; i++)
            {
                // Logics already destroyed elsewhere are skipped, so DoDestroy runs once per
                // logic.
                if (!_logicDict[_logicDictKeyList[i]].isDestroyed)
                {
                    _logicDict[_logicDictKeyList[i]].DoDestroy();
                }
            }
            _logicDict.Clear();
            _logicDictKeyList.Clear();
            base.DoDestroy();
        }
    }
}
