/*
 * Runs one trunk state and any number of branch states, chosen from states registered by type.
 * Enter and Leave ask a state to DoEnter or DoLeave and, on success, queue its type with an enter
 * or leave mark. DoUpdate first delivers these queued changes to onEnterState and onLeaveState,
 * then leaves every state that reached Complete or Break and updates those that are Doing. Fixed,
 * late and GUI updates reach only Doing states. In lookup, leaving and isInState, a type matches
 * itself or any subclass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dalmevia {
    /// <summary>
    /// 游戏流程状态管理器
    /// 大流程状态:包括全局状态管理
    /// 游戏运行状态:在大流程状态中的trunk level时 管理整个游戏过程状态(进入游戏,游戏中,游戏结束...)
    /// 产品基本状态: 游戏中玩法阶段状态
    /// 附加状态:附加到其它状态的状态(多语言 对话 界面...)
    /// </summary>
    public abstract class VStateMachine : VModule {

        /// <summary>
        /// At most one trunk state; null between a leave and the next successful enter.
        /// </summary>
        private VState _trunkState = null;
        /// <summary>
        /// Parallel queues: entry i here is a state type and entry i of _stateMarkList is true for
        /// an enter and false for a leave; every write adds to or removes from both, so their
        /// counts always match.
        /// </summary>
        private List<Type> _changeStateList = new List<Type>();
        private List<bool> _stateMarkList = new List<bool>();

        public event Action<Type> onEnterState;
        public event Action<Type> onLeaveState;

        /// <summary>
        /// 类型到状态的映射
        /// </summary>
        private Dictionary<Type, VState> _type2StateDict = new Dictionary<Type, VState>();

        /// <summary>
        /// 支状态
        /// </summary>
        protected List<VState> _branchStates = new List<VState>();

        public Dictionary<Type, VState> type2StateDict {
            get {
                return _type2StateDict;
            }
        }

        /// <summary>
        /// 主状态 
        /// 只有当主状态为null时才可立即切换 主状态  主状态剩余时间=0&&支状态剩余时间>0
        /// </summary>
        public VState trunkState {
            get {
                return _trunkState;
            }
        }

        /// <summary>
        /// 支状态组
        /// </summary>
        public List<VState> branchStates {
            get {
                return _branchStates;
            }
        }

        /// <summary>
        /// 注册可用状态
        /// </summary>
        /// <param name="targetState"></param>
        protected void RegistState(VState targetState) {
            // A new state replaces a registered one whose key is its own type or a base of it, and
            // the old state is destroyed first. Example: with Loading registered, registering a
            // SubLoading derived from it destroys Loading and stores SubLoading under its own
            // type. Only the first match is replaced, and registering a base type while a subclass
            // is registered keeps both.
            if (targetState != null) {
                Type paramType = targetState.GetType();
                Type sourceType = null;
                foreach (var item in _type2StateDict) {
                    if (paramType == item.Key || paramType.IsSubclassOf(item.Key)) {
                        sourceType = item.Key;
                        break;
                    }
                }
                if (sourceType != null) {
                    _type2StateDict[sourceType].DoDestroy();
                    _type2StateDict.Remove(sourceType);
                }
                _type2StateDict.Add(paramType, targetState);
            }
            else {
                Debug.LogWarning("无法注册 Null state ……");
            }
        }

        /// <summary>
        /// 进入目标状态
        /// </summary>
        /// <param name="targetType"></param>
        public virtual bool Enter(Type targetType, VStateArgs stateArgs = null) {
            //阻止离开之后再进入目标状态
            bool preventEnter = false;
            // May return a registered subclass instance of targetType; see GetState.
            VState state = GetState(targetType);
            if (state != null) {
                //进入主状态
                if (state.level == EStateLevel.Trunk) {
                    //合并主状态
                    if (_trunkState == state && _trunkState.DoMerge(stateArgs)) {
                        return true;
                    }
                    VState temp_preTrunk = _trunkState;
                    //1.判断旧主状态是否可离开 2.记录前一个主状态
                    if (_trunkState == null || _trunkState.DoLeave(state)) {
                        //赋值给前一个状态
                        _trunkState = null;
                        if (temp_preTrunk != null) {
                            //通知 状态离开
                            this._changeStateList.Add(temp_preTrunk.GetType());
                            this._stateMarkList.Add(false);
                        }
                        // If DoEnter fails here, the old trunk has already left and the trunk
                        // stays null; base DoEnter reports that failure to onComplete itself, so
                        // the machine sends no second report.
                        if (state.DoEnter(temp_preTrunk, stateArgs)) {
                            _trunkState = state;
                            //通知 状态进入
                            this._changeStateList.Add(_trunkState.GetType());
                            this._stateMarkList.Add(true);
                            return true;
                        }
                    }
                    else {
                        preventEnter = true;
                    }
                }
                //支状态进入
                else {
                    //合并支状态
                    if (_branchStates.Contains(state) && state.DoMerge(stateArgs)) {
                        return true;
                    }
                    //1.判断旧支状态是否可离开 2.添加支状态到表
                    bool connectionState = true;
                    if (_branchStates.Contains(state)) {
                        if (state.DoLeave(null)) {
                            _branchStates.Remove(state);
                        }
                        else {
                            connectionState = false;
                        }
                    }
                    if (connectionState) {
                        //支状态进入
                        if (state.DoEnter(null, stateArgs)) {
                            _branchStates.Add(state);
                            //通知 状态进入
                            this._changeStateList.Add(state.GetType());
                            this._stateMarkList.Add(true);
                            return true;
                        }
                    }
                    else {
                        preventEnter = true;
                    }
                }
            }
            else {
                preventEnter = true;
                Debug.LogWarning("进入一个未注册的状态!");
            }
            ///防止异常情况不执行回调
            if (preventEnter) {
                if (stateArgs != null && stateArgs.onComplete != null) {
                    //添加延迟调用
                    V.CallBackModule().AddCallBack(0f, delegate (object[] args) {
                        stateArgs.onComplete(false);
                    });
                }
            }
            return false;
        }

        /// <summary>
        /// 进入目标状态
        /// </summary>
        /// <param name="targetType"></param>
        public virtual bool Enter<T>(VStateArgs stateArgs = null) where T : VState {
            return Enter(typeof(T), stateArgs);
        }

        /// <summary>
        /// 离开目标状态
        /// </summary>
        /// <param name="targetType"></param>
        /// <param name="targetState"></param>
        public virtual bool Leave(Type targetType) {
            // The trunk is checked first; if it matches, branches are not searched even when the
            // trunk refuses to leave, and false is returned.
            if (_trunkState != null && (_trunkState.GetType() == targetType || _trunkState.GetType().IsSubclassOf(targetType))) {
                if (_trunkState.DoLeave(null)) {//匹配到目标主状态则立即结束并跳出
                    //通知 状态离开
                    this._changeStateList.Add(_trunkState.GetType());
                    this._stateMarkList.Add(false);
                    _trunkState = null;
                    return true;
                }
            }
            else {
                Type type = null;
                // Takes the first matching branch that agrees to leave; a matching branch that
                // refuses is passed over and the search goes on.
                for (int i = 0, count = _branchStates.Count; i < count; i++) {
                    type = _branchStates[i].GetType();
                    if (type == targetType || type.IsSubclassOf(targetType)) {
                        if (_branchStates[i].DoLeave(null)) {
                            //通知 状态离开
                            this._changeStateList.Add(type);
                            this._stateMarkList.Add(false);
                            _branchStates.RemoveAt(i);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 离开目标状态
        /// </summary>
        /// <param name="targetType"></param>
        /// <param name="targetState"></param>
        public virtual bool Leave<T>() where T : VState {
            return Leave(typeof(T));
        }

        /// <summary>
        /// 主状态为null时执行
        /// </summary>
        protected virtual void WhileThunkStateIsNull() {
         
        }

        /// <summary>
        /// 获取指定状态类型的状态实例
        /// </summary>
        /// <param name="targetType"></param>
        /// <returns></returns>
        public VState GetState(Type targetType) {
            if (targetType == null) {
                return null;
            }
            // Returns the first registered state whose type equals or derives from targetType;
            // when several do, which comes first depends on Dictionary enumeration order.
            foreach (var item in _type2StateDict) {
                if (item.Key == targetType || item.Key.IsSubclassOf(targetType)) {
                    return item.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取指定状态类型的状态实例
        /// </summary>
        /// <param name="targetType"></param>
        /// <returns></returns>
        public T GetState<T>() where T : VState {
            return GetState(typeof(T)) as T;
        }

        /// <summary>
        /// 是否处于目标状态或子状态中
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public bool isInState<T>() where T : VState {
            // True if the trunk or any branch is T or a subclass of it, whatever its phase.
            Type paramType = typeof(T);
            Type typeFlag = _trunkState != null ? _trunkState.GetType() : null;
            if (typeFlag == paramType || (typeFlag != null && typeFlag.IsSubclassOf(paramType))) {
                return true;
            }
            foreach (var item in _branchStates) {
                typeFlag = item.GetType();
                if (typeFlag == paramType || typeFlag.IsSubclassOf(paramType)) {
                    return true;
                }
            }
            return false;
        }

        public override void DoUpdate() {
            base.DoUpdate();
            // Delivered in the order queued. The loop runs until the queues are empty, so an Enter
            // or Leave called from a handler is delivered in this same pass, while leaves made
            // further down in this update wait for the next DoUpdate.
            while (_changeStateList.Count != 0) {
                if (_stateMarkList[0]) {
                    if (onEnterState != null) {
                        onEnterState(_changeStateList[0]);
                    }
                }
                else {
                    if (onLeaveState != null) {
                        onLeaveState(_changeStateList[0]);
                    }
                }
                _changeStateList.RemoveAt(0);
                _stateMarkList.RemoveAt(0);
            }
            if (_trunkState != null) {
                // A trunk that set Complete or Break is left here, and its onComplete gets true
                // only for Complete; an Empty trunk is neither left nor updated.
                if (_trunkState.phase == EStatePhase.Complete ||
                    _trunkState.phase == EStatePhase.Break) {
                    Leave(_trunkState.GetType());
                }
                else if (_trunkState.phase == EStatePhase.Doing) {
                    _trunkState.DoUpdate();
                }
            }
            for (int i = 0, count = _branchStates.Count; i < count; i++) {
                // A Leave in the previous step removed a branch and shifted the rest left;
                // stepping back one reaches the element now at the freed index. Example: three
                // branches and the one at 0 leaves; on the next pass i=1 becomes 0 and count
                // becomes 2. A branch entered during this loop is updated from the next frame.
                if (count > _branchStates.Count) {
                    i--;
                    count--;
                }
                if (_branchStates[i].phase == EStatePhase.Complete ||
                    _branchStates[i].phase == EStatePhase.Break) {
                    Leave(_branchStates[i].GetType());
                }
                else if (_branchStates[i].phase == EStatePhase.Doing) {
                    _branchStates[i].DoUpdate();
                }
            }
            // Runs after the trunk check, so a trunk left above triggers this hook in the same
            // update.
            if (_trunkState == null) {
                WhileThunkStateIsNull();
            }
        }

        public override void DoFixedUpdate() {
            base.DoFixedUpdate();
            if (_trunkState != null && _trunkState.phase == EStatePhase.Doing) {
                _trunkState.DoFixedUpdate();
            }
            for (int i = 0, count = _branchStates.Count; i < count; i++) {
                // Same guard as in DoUpdate for a branch list that shrank during the loop.
                if (count > _branchStates.Count) {
                    i--;
                    count--;
                }
                if (_branchStates[i].phase == EStatePhase.Doing) {
                    _branchStates[i].DoFixedUpdate();
                }
            }
        }

        public override void DoLateUpdate() {
            base.DoLateUpdate();
            if (_trunkState != null && _trunkState.phase == EStatePhase.Doing) {
                _trunkState.DoLateUpdate();
            }
            for (int i = 0, count = _branchStates.Count; i < count; i++) {
                if (count > _branchStates.Count) {
                    i--;
                    count--;
                }
                if (_branchStates[i].phase == EStatePhase.Doing) {
                    _branchStates[i].DoLateUpdate();
                }
            }
        }

        public override void DoOnGUI() {
            base.DoOnGUI();
            if (_trunkState != null && _trunkState.phase == EStatePhase.Doing) {
                _trunkState.DoOnGUI();
            }
            for (int i = 0, count = _branchStates.Count; i < count; i++) {
                if (count > _branchStates.Count) {
                    i--;
                    count--;
                }
                if (_branchStates[i].phase == EStatePhase.Doing) {
                    _branchStates[i].DoOnGUI();
                }
            }
        }

        /// <summary>
        /// States are left before being destroyed, so their onComplete callbacks are still queued
        /// to the callback module; no leave notifications are queued, and every registered state is
        /// then destroyed and listeners dropped.
        /// </summary>
        public override void DoDestroy() {
            if (_trunkState != null) {
                _trunkState.DoLeave(null);
            }
            _trunkState = null;
            foreach (var item in _branchStates) {
                item.DoLeave(null);
            }
            _branchStates.Clear();
            foreach (var item in _type2StateDict) {
                item.Value.DoDestroy();
            }
            _type2StateDict.Clear();
            onEnterState = null;
            onLeaveState = null;
            base.DoDestroy();
        }
    }

}
