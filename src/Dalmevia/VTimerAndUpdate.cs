/*
 * Runs delayed callbacks from the module update. AddCallBack stores a VUnityCallBack under a new
 * id; each DoUpdate first removes ids queued for removal, then lets every stored callback check
 * its delay, and a due callback queues its event and its own id. The queued events are invoked
 * later in that same DoUpdate, and the id is removed on the next one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dalmevia {
    public class VUnityCallBack {
        private uint _callbackID;
        private float _startTime;
        private float _lastTime;
        private RegisterEvent _event;
        private object[] _args;
        private bool _isComplete = false;

        /// <summary>
        /// The delay is measured from Time.time at creation, so it scales with Time.timeScale: a
        /// delay of 0 fires on the first module update, while with timeScale 0 a positive delay
        /// never elapses.
        /// </summary>
        public VUnityCallBack(uint id, float time, RegisterEvent callback, params object[] args) {
            this._callbackID = id;
            this._lastTime = time;
            this._startTime = Time.time;
            this._event = callback;
            this._args = args;
            this._isComplete = false;
        }

        /// <summary>
        /// A due callback only queues work in the module's lists and never touches its dictionary,
        /// which DoUpdate is enumerating when it calls this.
        /// </summary>
        public void Update() {
            if (this._isComplete) {
                return;
            }
            if (Time.time - this._startTime >= this._lastTime) {
                this._isComplete = true;
                VCallBackEvent v_event = new VCallBackEvent();
                v_event.eventFunc = this._event;
                v_event.eventArgs = this._args;
                V.CallBackModule().AddEventList(v_event);
                V.CallBackModule().AddDestroyList(this._callbackID);
            }
        }
    }

    public class VCallBackEvent {
        public RegisterEvent eventFunc;
        public object[] eventArgs;
        public bool isComplete;
    }

    /// <summary>
    /// 计数器管理
    /// </summary>
    public class VCallBackModule : VModule {
        /// <summary>
        /// 计数器集合
        /// </summary>
        private Dictionary<uint, VUnityCallBack> _callbackDict = new Dictionary<uint, VUnityCallBack>();

        /// <summary>
        /// 当前计数ID索引
        /// </summary>
        private uint _currentIndex;

        /// <summary>
        /// 延迟删除队列
        /// </summary>
        private List<uint> _waitDestroyIDList = new List<uint>();

        /// <summary>
        /// 延迟事件队列
        /// </summary>
        private List<VCallBackEvent> _waitCompleteEventList = new List<VCallBackEvent>();

        public VCallBackModule() {

        }

        private bool _isClear = false;

        /// <summary>
        /// Ids start at 1 and count up; the returned id can be passed to RemoveCallBack to cancel
        /// before firing. After the uint wraps around, an id still held by a pending callback
        /// causes the new callback to be dropped without notice.
        /// </summary>
        public uint AddCallBack(float time, RegisterEvent callback, params object[] args) {
            this._currentIndex++;
            VUnityCallBack unityCallBack = new VUnityCallBack(this._currentIndex, time, callback, args);
            if (!this._callbackDict.ContainsKey(this._currentIndex)) {
                this._callbackDict.Add(this._currentIndex, unityCallBack);
            }
            return this._currentIndex;
        }

        public void RemoveCallBack(uint dwIndex) {
            if (this._callbackDict.ContainsKey(dwIndex)) {
                this._callbackDict.Remove(dwIndex);
            }
        }

        public void AddDestroyList(uint id) {
            if (!this._waitDestroyIDList.Contains(id)) {
                this._waitDestroyIDList.Add(id);
            }
        }

        public void AddEventList(VCallBackEvent eve) {
            if (!this._waitCompleteEventList.Contains(eve)) {
                this._waitCompleteEventList.Add(eve);
            }
        }

        public override void DoUpdate() {
            if (_isClear) {
                DoDestroy();
                _isClear = false;
                return;
            }
            // Removals run before the dictionary is enumerated, so the foreach below never sees it
            // change.
            int count = this._waitDestroyIDList.Count;
            if (count > 0) {
                for (int i = 0; i < count; i++) {
                    this.RemoveCallBack(this._waitDestroyIDList[i]);
                }
                this._waitDestroyIDList.Clear();
            }
            if (this._callbackDict.Count > 0) {
                foreach (var item in this._callbackDict) {
                    item.Value.Update();
                }
            }
            // Runs the events that became due in this update; a callback that calls AddCallBack
            // with delay 0 fires on the next update, not in this loop.
            count = this._waitCompleteEventList.Count;
            if (count > 0) {
                for (int i = 0; i < count; i++) {
                    if (!this._waitCompleteEventList[i].isComplete) {
                        this._waitCompleteEventList[i].eventFunc(this._waitCompleteEventList[i].eventArgs);
                        this._waitCompleteEventList[i].isComplete = true;
                    }
                }
                this._waitCompleteEventList.Clear();
            }
        }

        public override void DoDestroy() {
            this._callbackDict.Clear();
            this._waitDestroyIDList.Clear();
            this._waitCompleteEventList.Clear();
            base.DoDestroy();
        }
    }

}
